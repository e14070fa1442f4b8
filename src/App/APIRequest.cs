using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MinoDorSchool;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The client of the app's server and the server's answers that the screens read.
/// </summary>
public class APIRequest
{
    public static APIRequest instance = new APIRequest();

    /// <summary>
    /// Game id -> the game's data, filled by the part downloads.
    /// </summary>
    public Dictionary<string, Data> dicData = new Dictionary<string, Data>();
    public DataListGame dataListGame = new DataListGame();
    public School_PartInfo school_PartInfo;
    public ProfileUser profileUser = new ProfileUser();
    public DataConfig dataConfig;
    public DataTutorialSchool dataTutorialSchool = new DataTutorialSchool();
    public UpPoint upPoint;

    /// <summary>
    /// Reads the part's games into dataListGame; false when the list can't be read.
    /// </summary>
    public async UniTask<bool> TaskGetListGame(int idPart)
    {
        WWW www = new WWW(LocalPathUtils.domain + "part/" + idPart + "/games.json");
        await UniTask.WaitUntil(() => www.isDone);
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("TaskGetListGame " + idPart + ": " + www.error);
            return false;
        }
        try
        {
            dataListGame = JsonConvert.DeserializeObject<DataListGame>(www.text);
        }
        catch (JsonException e)
        {
            Debug.LogError("TaskGetListGame " + idPart + ": " + e.Message);
            return false;
        }
        return dataListGame != null;
    }

    public School_StepDetail GetStep(int stepId)
    {
        if (school_PartInfo == null || school_PartInfo.data == null || school_PartInfo.data.lstGame == null)
        {
            return null;
        }
        return school_PartInfo.data.lstGame.Find(x => x.gameId == stepId);
    }

    private School_RoundDetail GetRound(int stepId, int roundPosition)
    {
        School_StepDetail step = GetStep(stepId);
        if (step == null || step.roundList == null)
        {
            return null;
        }
        return step.roundList.Find(x => x.roundPosition == roundPosition);
    }

    public bool IsExistsStepAndRound(int stepId, int roundPosition)
    {
        return GetRound(stepId, roundPosition) != null;
    }

    public string getRoundSubEn(int stepId, int roundPosition)
    {
        return GetRound(stepId, roundPosition)?.subEn;
    }

    public string getRoundSubVn(int stepId, int roundPosition)
    {
        return GetRound(stepId, roundPosition)?.subVn;
    }

    public string GetRoundAudioEnURL(int stepId, int roundPosition)
    {
        return GetRound(stepId, roundPosition)?.audioEn;
    }

    public string GetRoundAudioVnURL(int stepId, int roundPosition)
    {
        return GetRound(stepId, roundPosition)?.audioVn;
    }

    public bool IsExistsStepAudioVnInPart(int stepId)
    {
        return !string.IsNullOrEmpty(GetStep(stepId)?.audioIntroVn);
    }

    /// <summary>
    /// Games report a zero-based round, so round 0 is the round at position 1.
    /// </summary>
    public string GetStickerInStepAndRound(int stepId, int round)
    {
        return GetRound(stepId, round + 1)?.sticker;
    }

    public bool IsExistsStickerInStepAndRound(int stepId, int round)
    {
        return !string.IsNullOrEmpty(GetStickerInStepAndRound(stepId, round));
    }
}

/// <summary>
/// One game of a part: its platform code "platform.version", its questions and its files.
/// </summary>
[Serializable]
public class Data
{
    public int id;
    public string platform_code;
    public List<Question> questions = new List<Question>();
    public List<GameFile> files = new List<GameFile>();
    /// <summary>
    /// The game's package, empty for a game built from a template.
    /// </summary>
    public string bundle;
}

[Serializable]
public class Question
{
    public int id;
}

/// <summary>
/// A picture or sound of a game: the pool keeps it under its kind and name.
/// </summary>
[Serializable]
public class GameFile
{
    public string kind;
    public string name;
    public string url;
}

[Serializable]
public class DataListGame
{
    public List<Data> games;
}

[Serializable]
public class ProfileUser
{
    public ProfileUserData data;
}

[Serializable]
public class ProfileUserData
{
    /// <summary>
    /// Level id -> the user's progress in that level.
    /// </summary>
    public Dictionary<string, LevelInfoSchool> levelInfosSchool;
    public SchoolLastLog schoolLastLog;
    public SchoolInfo schoolInfo;
}

[Serializable]
public class LevelInfoSchool
{
    public bool isFinishedLevel;
    public List<string> lessonFinished = new List<string>();
}

[Serializable]
public class SchoolLastLog
{
    public int levelid;
}

[Serializable]
public class SchoolInfo
{
    public string school_current_class;
}

[Serializable]
public class DataConfig
{
    public DataConfigDetail data;
}

[Serializable]
public class DataConfigDetail
{
    public string current_time;
}

[Serializable]
public class DataTutorialSchool
{
    public TutorialSchool data;
}

[Serializable]
public class TutorialSchool
{
    public string week;
    public string name;
    public string vocalbulary;
    public string sentence;
    public string urlPdf;
    public string urlVideo;
    /// <summary>
    /// The lesson's targets, separated by ';'.
    /// </summary>
    public string target;
}

/// <summary>
/// The points of a part, sent to the server when the part ends: step id -> its score.
/// </summary>
[Serializable]
public class UpPoint
{
    public Dictionary<string, StepInfo> steps;
}

[Serializable]
public class StepInfo
{
    public int point;
    /// <summary>
    /// Turn -> the score of that round.
    /// </summary>
    public Dictionary<string, InfoPerRound> result;
}

[Serializable]
public class InfoPerRound
{
    public string content;
    public int point;
}
