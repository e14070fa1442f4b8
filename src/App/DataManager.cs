using System;
using QuanoLio;
using UnityEngine;

public enum STATE_GAME
{
    NONE,
    PLAYING,
    QUIT
}

public enum CHANNEL_INFO_PARENT
{
    NONE,
    LiveClassFull
}

public enum CHANNEL_TO_MHBL_FROM_SCENE
{
    NONE,
    LIVECLASS
}

public enum REGISTER_RESULT_SOURCE
{
    NONE,
    LiveClassFull
}

[Serializable]
public class QuanoLioConfig
{
    public int _countGame;
    public bool isOneGameOneSticker;
    public bool _isDownloadIntro;
    public bool _isShowProgressGame;
    public bool isIgnoreLoadingCircle;
    public bool isUsingVolumeDefault;
}

[Serializable]
public class JalnenixState
{
    public CHANNEL_INFO_PARENT channelInfoParent;
    public CHANNEL_TO_MHBL_FROM_SCENE channelMHBLFromAnother;
    public STATE_GAME stateGame;
}

[Serializable]
public class JalnenixKeyInt
{
    public int idPart;
    /// <summary>
    /// This default stays when the state file leaves level out, since Boot populates the object in
    /// place.
    /// </summary>
    public int level = DEFINESchool.LEVEL_DEFAULT;
}

[Serializable]
public class JalnenixKeyBool
{
    public bool isLessonComplete;
    public bool isFromSceneGame;
    public bool isPartFinal;
}

[Serializable]
public class JalnenixConfigL1
{
    public bool isL1;
    public bool isInFirstPart;
}

[Serializable]
public class HomeLessonSchool
{
    public int _id;
    public string _urlImg;
    public string _path;
}

/// <summary>
/// The app's state, kept across scenes: what the earlier screens chose and the flags the game
/// scene reads.
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Boot reads it right after adding the component.
    /// </summary>
    public static DataManager Instance;

    public QuanoLioConfig quanoLioConfig = new QuanoLioConfig();
    public JalnenixState jalnenixState = new JalnenixState();
    public JalnenixKeyInt jalnenixKeyInt = new JalnenixKeyInt();
    public JalnenixKeyBool jalnenixKeyBool = new JalnenixKeyBool();
    public JalnenixConfigL1 jalnenixConfigL1 = new JalnenixConfigL1();
    public HomeLessonSchool _homeLessonCurrentSchool = new HomeLessonSchool();
    public HomePartData _homePartData = new HomePartData();

    private void Awake()
    {
        // A second DataManager destroys its own object, so the first one stays; it also survives
        // scene loads.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public int getIdLevel()
    {
        // Returns the id for the stored level, not the level itself.
        return DEFINESchool.GetLevelIdByLevel(jalnenixKeyInt.level);
    }

    public int getIdPart()
    {
        return jalnenixKeyInt.idPart;
    }

    /// <summary>
    /// Lets the full-screen popup show again.
    /// </summary>
    public void ResetShowPopup()
    {
        PlayerPrefs.SetString(DEFINESchool.KEY_SHOW_POPUP_FULL, DEFINESchool.NO);
    }
}
