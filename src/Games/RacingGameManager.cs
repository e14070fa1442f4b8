using UnityEngine;

namespace RacingGame
{
    /// <summary>
    /// The racing game, loaded from its package; its end closes the part.
    /// </summary>
    public class GameManager : SchoolGameBase
    {
        public void SetBundleData(AssetBundle bundle)
        {
            mBundle = bundle;
        }
    }
}
