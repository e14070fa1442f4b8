/*
 * Keeps a game id and a playing flag, set and cleared by the methods.
 */
using UnityEngine;

public class VideoGame : SchoolGameBase
{
    public int gameId;
    public bool isPlaying;

    public void PlayVideo()
    {
        isPlaying = true;
    }

    public void PauseVideo()
    {
        isPlaying = false;
    }
}
