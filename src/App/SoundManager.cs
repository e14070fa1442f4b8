/*
 * Sound effects are found by clip name in the inspector list and played one-shot, so they can
 * overlap. Pausing works through AudioListener, which covers every AudioSource, not only these
 * two.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named sound effects and pauses or resumes all sound at once.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource fxSource;
    [SerializeField] AudioSource musicSource;
    [SerializeField] List<AudioClip> _listFx = new List<AudioClip>();

    private void Awake()
    {
        instance = this;
    }

    public void PlayFxSound(string _name)
    {
        // Matches by exact clip name; with two clips of one name, the first in the list wins.
        AudioClip clip = _listFx.Find(x => x.name == _name);
        if (clip == null)
        {
            Debug.LogWarning("No sound: " + _name);
            return;
        }
        fxSource.PlayOneShot(clip);
    }

    public void PauseFxAndMusic()
    {
        AudioListener.pause = true;
    }

    public void PlayFxAndMusic()
    {
        AudioListener.pause = false;
    }

    public void StopfxSource()
    {
        fxSource.Stop();
    }

    public void PauseIsPlayMusicBackGround(bool _isPause)
    {
        if (musicSource == null)
        {
            return;
        }
        if (_isPause)
        {
            musicSource.Pause();
        }
        else if (!musicSource.isPlaying)
        {
            musicSource.Play();
        }
    }
}
