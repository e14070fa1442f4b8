using System;
using UnityEngine;

/// <summary>
/// What the game scene hands a game: the callbacks for its intro, rounds, end and scores. The
/// games' play lives in their own prefabs and packages.
/// </summary>
public class SchoolGameBase : MonoBehaviour
{
    protected int mGameId;
    protected AssetBundle mBundle;
    protected Action<int> mIntroStateCallback;
    protected Action<int, int> mNextRoundCallback;
    protected Action<int, int> mGetRoundCallback;
    protected Action<int> mEndgame;
    protected Action<int, int, string, int, int, string, string> mUpPointHandler;
    protected Action<int, int, int, string, string> mUpFinalPointHandler;

    public void SetGameID(int gameId)
    {
        mGameId = gameId;
    }

    public void RegisterIntroStateCallback(Action<int> callback)
    {
        mIntroStateCallback = callback;
    }

    public void RegisterNextRoundCallback(Action<int, int> callback)
    {
        mNextRoundCallback = callback;
    }

    public void RegisterGetRoundCallback(Action<int, int> callback)
    {
        mGetRoundCallback = callback;
    }

    public void RegisterEndgame(Action<int> callback)
    {
        mEndgame = callback;
    }

    public void RegisterUpPointHandler(Action<int, int, string, int, int, string, string> callback)
    {
        mUpPointHandler = callback;
    }

    public void RegisterUpFinalPointHandler(Action<int, int, int, string, string> callback)
    {
        mUpFinalPointHandler = callback;
    }
}
