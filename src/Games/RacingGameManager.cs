using UnityEngine;

namespace RacingGame
{
    /// <summary>
    /// The racing game, loaded from its package; its end closes the part.
    /// </summary>
    public class GameManager : SchoolGameBase
    {
        private AssetBundle mBundle;
        private int mGameId;

        public void SetBundleData(AssetBundle bundle)
        {
            mBundle = bundle;
        }

        public void SetGameID(int gameId)
        {
            mGameId = gameId;
        }
    }
}
