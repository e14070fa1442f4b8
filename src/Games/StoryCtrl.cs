/*
 * Keeps the story game's asset bundle, a speech recognizer reference and a paused flag that
 * OnPauseGame sets and OnResumeGame clears.
 */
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

        public void AssignBundle(AssetBundle bundle)
        {
            mBundle = bundle;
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
