namespace MiniGameFrameWork
{
    /// <summary>
    /// A mini game loaded from a package.
    /// </summary>
    public class EduMiniGame : SchoolGameBase
    {
        public float mLimitTime;
        public ISpeakHandler mIspeakHandler;
        public bool isPaused;

        public void SetGameId(int gameId)
        {
            mGameId = gameId;
        }

        public void StartIntro()
        {
            mIntroStateCallback?.Invoke(mGameId);
        }

        public void OnPauseGame()
        {
            isPaused = true;
        }

        public void OnResumeGame()
        {
            isPaused = false;
        }
    }

    /// <summary>
    /// A speaking game's handle on the speech plug-in, handed in with the game's package.
    /// </summary>
    public interface ISpeakHandler
    {
        void SetSpeechPlugin(CustomSpeechRecognizer speechRecognizer);
    }
}
