using UnityEngine;

namespace TracingGame
{
    /// <summary>
    /// The tracing game, loaded from its package.
    /// </summary>
    public class GameManager : SchoolGameBase
    {
        public void SetBundleData(AssetBundle bundle)
        {
            mBundle = bundle;
        }
    }
}
