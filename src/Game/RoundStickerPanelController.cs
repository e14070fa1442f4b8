using System;
using System.Collections;
using QuanoLio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the sticker a round earns while the game is paused, then hands the step back.
/// </summary>
public class RoundStickerPanelController : MonoBehaviour
{
    [SerializeField] GameObject _panel;
    [SerializeField] Image _imgBackground;
    [SerializeField] Image _imgSticker;
    [SerializeField] float _showTime = 2f;

    private Action<int> mIntroEndCallback;

    public void LoadBg(int idPart)
    {
        DEFINESchool.LoadImage($"part/{idPart}/sticker_bg.png", _imgBackground, $"{Application.persistentDataPath}/Sticker/{idPart}/bg.png");
    }

    public void RegisterIntroEndCallback(Action<int> callback)
    {
        mIntroEndCallback = callback;
    }

    public void Init(int stepId, int round)
    {
        string url = APIRequest.instance.GetStickerInStepAndRound(stepId, round);
        _imgSticker.sprite = null;
        DEFINESchool.LoadImage(url, _imgSticker, $"{Application.persistentDataPath}/Sticker/{System.IO.Path.GetFileName(url)}");
        _panel.SetActive(true);
        StartCoroutine(ShowSticker(stepId));
    }

    /// <summary>
    /// Counts real time, since the game is paused while the sticker shows.
    /// </summary>
    private IEnumerator ShowSticker(int stepId)
    {
        yield return new WaitForSecondsRealtime(_showTime);
        mIntroEndCallback?.Invoke(stepId);
    }

    public void ResetPanel()
    {
        _panel.SetActive(false);
    }
}
