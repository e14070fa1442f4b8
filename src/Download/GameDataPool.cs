using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The downloaded pictures and sounds of each game, by game id.
/// </summary>
public class GameDataPool
{
    public static Dictionary<string, GameResources> resources = new Dictionary<string, GameResources>();
}

public class GameResources
{
    /// <summary>
    /// Kind -> the pictures of that kind, such as "quesImg".
    /// </summary>
    public Dictionary<string, List<Sprite_Details>> allSprite = new Dictionary<string, List<Sprite_Details>>();
    public Dictionary<string, List<Audio_Details>> allAudio = new Dictionary<string, List<Audio_Details>>();
    /// <summary>
    /// The game's package on disk, empty for a game built from a template.
    /// </summary>
    public string mBundleDataPath = string.Empty;
}

public class Sprite_Details
{
    public string resourceName;
    public Sprite sprite;
}

public class Audio_Details
{
    public string resourceName;
    public AudioClip audio;
}
