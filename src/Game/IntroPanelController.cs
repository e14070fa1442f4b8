using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Plays a step's Vietnamese intro while the game is paused, then hands the step back.
/// </summary>
public class IntroPanelController : MonoBehaviour
{
    [SerializeField] GameObject _panel;
    [SerializeField] AudioSource _audioSource;

    private Action<int> mIntroEndCallback;
    private Action<int> mIntroEndCallbackLocal;

    public void RegisterIntroEndCallback(Action<int> callback)
    {
        mIntroEndCallback = callback;
    }

    /// <summary>
    /// The game's own callback, called after the scene's.
    /// </summary>
    public void RegisterIntroEndCallbackLocal(Action<int> callback)
    {
        mIntroEndCallbackLocal = callback;
    }

    public void Init(int stepId)
    {
        _panel.SetActive(true);
        PlayIntro(stepId).Forget();
    }

    private async UniTaskVoid PlayIntro(int stepId)
    {
        _audioSource.clip = await IntroGamesController.GetAudioClip(APIRequest.instance.GetStep(stepId).audioIntroVn);
        _audioSource.Play();
        await UniTask.WaitUntil(() => !_audioSource.isPlaying);
        mIntroEndCallback?.Invoke(stepId);
        mIntroEndCallbackLocal?.Invoke(stepId);
    }

    public void ResetPanel()
    {
        _panel.SetActive(false);
    }
}
