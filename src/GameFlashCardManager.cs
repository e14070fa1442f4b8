/*
 * Builds one card per question from the shared data pool and lets the player step through them
 * with Next and Prev. After each scroll-snap move it waits half a second, then plays that card's
 * audio. Start reads the question data for gameID, hides pause, builds the cards and reports the
 * first round; the intro-end callback plays the first card's clip. Every move reports the new
 * index through the round callback and refreshes the parent manager's sub-state. OnGameDone
 * reports the next round and advances the parent step only when more than one game is configured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

/// <summary>
/// Flashcard activity: one card per question, stepped with Next/Prev; currentIndex is the index of
/// the shown card and is reported through the round callbacks.
/// </summary>
public class GameFlashCardManager : MonoBehaviour
{
	public delegate void GetRoundCallback(int mStepId, int mRoundIndex);

	public delegate void IntroStateCallback(int mStepId);

	public delegate void NextRoundCallback(int mStepId, int mRoundIndex);

	private StatusManagerWhilePlayingGame gameManager;

	[HideInInspector]
	public int gameID;

	private Data data;

	public GameObject imageContentPrefab;

	public GameObject ParentImagesContent;

	public GameObject btnPrev;

	private float timer;

	private List<GameObject> listImageContent = new List<GameObject>();

	private bool _isFirst = true;

	private bool isNextQuestion;

	[SerializeField]
	private GameObject _btnContinue;

	private int currentIndex;

	private IntroStateCallback mIntroStateCallback;

	private NextRoundCallback mNextRoundCallback;

	private GetRoundCallback mGetRoundCallback;

	private void Start()
	{
		gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
		// Null-conditional: with no intro step, DoActionAfterIntroEnd is never registered.
		gameManager.mIntroStep?.RegisterIntroEndCallbackLocal(DoActionAfterIntroEnd);
		// Data is keyed by the game ID as text, the same key later used for GameDataPool.
		data = APIRequest.instance.dicData[gameID.ToString()];
		if (gameManager)
		{
			gameManager.buttonPause.SetActive(false);
		}
		isNextQuestion = true;
		timer = 0f;
		FillData();
		DeliverGetRoundState();
		// Only a count of exactly one sets this flag; OnGameDone likewise advances the step only
		// when the count is above one.
		if (DataManager.Instance.quanoLioConfig._countGame == 1)
		{
			DataManager.Instance.quanoLioConfig.isOneGameOneSticker = true;
		}
	}

	private void DoActionAfterIntroEnd(int currentStepId)
	{
		// Waits half a second, matching the delay after each card change, before playing card 0.
		TaskUtil.Delay(this, delegate
		{
			listImageContent[0].transform.GetChild(0).GetComponent<AudioSource>().Play();
		}, 0.5f);
	}

	/// <summary>
	/// Cards are built in question order, so a list index is both the question index and a
	/// currentIndex value. The intro callback fires before any card exists. Card 0 is activated
	/// explicitly, which needs at least one question.
	/// </summary>
	private void FillData()
	{
		DeliverStartIntroState();
		for (int i = 0; i < data.questions.Count; i++)
		{
			int id = data.questions[i].id;
			GameObject imageContent = Instantiate(imageContentPrefab, ParentImagesContent.transform);
			// Child 0 of the prefab must carry both the Image and the AudioSource.
			imageContent.transform.GetChild(0).GetComponent<Image>().sprite = SetSpriteQuestionDirect(id);
			imageContent.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
			imageContent.transform.GetChild(0).GetComponent<AudioSource>().clip = SetQuestionAudioClip(id);
			listImageContent.Add(imageContent);
		}
		listImageContent[0].SetActive(true);
	}

	/// <summary>
	/// Linear search of the quesImg sprites for a resourceName equal to the ID as text, so ID 12
	/// matches "12". A negative ID, a missing group or no match gives null.
	/// </summary>
	private Sprite SetSpriteQuestionDirect(int questionId)
	{
		List<Sprite_Details> sprites;
		if (questionId >= 0 && GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("quesImg", out sprites))
		{
			for (int i = 0; i < sprites.Count; i++)
			{
				if (sprites[i].resourceName == questionId.ToString())
				{
					return sprites[i].sprite;
				}
			}
		}
		return null;
	}

	private AudioClip SetQuestionAudioClip(int questionId)
	{
		List<Audio_Details> audios;
		// Same lookup as the sprite one, over the audio group and without the negative-ID check.
		if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("audio", out audios))
		{
			for (int i = 0; i < audios.Count; i++)
			{
				if (audios[i].resourceName.Equals(questionId.ToString()))
				{
					return audios[i].audio;
				}
			}
		}
		return null;
	}

	public void OnClickNext()
	{
		StartCoroutine(ShowNextCard());
	}

	/// <summary>
	/// Advances one card; stepping past the last card wraps to the first. For 3 cards
	/// currentIndex goes 1, 2, then back to 0.
	/// </summary>
	private IEnumerator ShowNextCard()
	{
		timer = 0f;
		currentIndex++;
		if (currentIndex < listImageContent.Count)
		{
			_btnContinue.SetActive(false);
			btnPrev.GetComponent<Button>().interactable = true;
			// Reaching the last card clears isNextQuestion; the wrap branch sets it back.
			if (currentIndex == listImageContent.Count - 1)
			{
				isNextQuestion = false;
			}
			ParentImagesContent.transform.parent.GetComponent<ScrollSnap>().NextScreen();
			yield return new WaitForSeconds(0.5f);
			listImageContent[currentIndex].transform.GetChild(0).GetComponent<AudioSource>().Play();
		}
		else
		{
			isNextQuestion = true;
			currentIndex = 0;
			btnPrev.GetComponent<Button>().interactable = false;
			ParentImagesContent.transform.parent.GetComponent<ScrollSnap>().ChangePage(0);
			yield return new WaitForSeconds(0.5f);
			listImageContent[currentIndex].transform.GetChild(0).GetComponent<AudioSource>().Play();
		}
		// Continue shows only on the last card: with 3 cards it appears at index 2 and hides again
		// after the wrap to 0.
		if (currentIndex == listImageContent.Count - 1)
		{
			_btnContinue.SetActive(true);
		}
		else
		{
			_btnContinue.SetActive(false);
		}
		DeliverGetRoundState();
		gameManager?.UpdateGameSub();
	}

	public void OnClickPrev()
	{
		StartCoroutine(ShowPreviousCard());
	}

	public void OnGameDone()
	{
		DeliverNextRoundState();
		if (DataManager.Instance.quanoLioConfig._countGame > 1)
		{
			gameManager.NextStep(gameID);
		}
	}

	/// <summary>
	/// Unlike ShowNextCard, this reports the round before scrolling and waiting. At card 0 it does
	/// nothing except keep Prev disabled.
	/// </summary>
	private IEnumerator ShowPreviousCard()
	{
		timer = 0f;
		isNextQuestion = true;
		if (currentIndex > 0)
		{
			_btnContinue.SetActive(false);
			currentIndex--;
			DeliverGetRoundState();
			gameManager?.UpdateGameSub();
			ParentImagesContent.transform.parent.GetComponent<ScrollSnap>().PreviousScreen();
			yield return new WaitForSeconds(0.5f);
			listImageContent[currentIndex].transform.GetChild(0).GetComponent<AudioSource>().Play();
		}
		if (currentIndex == 0)
		{
			btnPrev.GetComponent<Button>().interactable = false;
		}
	}

	public void RegisterIntroStateCallback(IntroStateCallback callback)
	{
		mIntroStateCallback = callback;
	}

	private void DeliverStartIntroState()
	{
		mIntroStateCallback?.Invoke(gameID);
	}

	public void RegisterNextRoundCallback(NextRoundCallback callback)
	{
		mNextRoundCallback = callback;
	}

	/// <summary>
	/// Reports the index of the card shown at the moment of the call.
	/// </summary>
	public void DeliverNextRoundState()
	{
		mNextRoundCallback?.Invoke(gameID, currentIndex);
	}

	public void RegisterGetRoundCallback(GetRoundCallback callback)
	{
		mGetRoundCallback = callback;
	}

	private void DeliverGetRoundState()
	{
		mGetRoundCallback?.Invoke(gameID, currentIndex);
	}
}
