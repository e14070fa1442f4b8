using UnityEngine;

/// <summary>
/// Turns the screen between the games' landscape and the home screens' portrait.
/// </summary>
public class FullScreen
{
    public static FullScreen instance = new FullScreen();

    public bool isPortrait;

    public void ShowPortraid()
    {
        isPortrait = true;
        Debug.Log("Screen: portrait");
    }
}
