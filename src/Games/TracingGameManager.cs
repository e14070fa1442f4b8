using UnityEngine;

namespace TracingGame
{
    /// <summary>
    /// The tracing game, loaded from its package.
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
