using UnityEngine;

namespace StoryGame
{
    /// <summary>
    /// The level 3 story game, loaded from its package.
    /// </summary>
    public class StoryCtrl : SchoolGameBase
    {
        public CustomSpeechRecognizer customSpeechRecognizer;
        public bool isPaused;

        private AssetBundle mBundle;
        private int mGameId;

        public void AssignBundle(AssetBundle bundle)
        {
            mBundle = bundle;
        }

        public void SetGameID(int gameId)
        {
            mGameId = gameId;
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
}
