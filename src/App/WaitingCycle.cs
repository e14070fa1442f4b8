using UnityEngine;

/// <summary>
/// The one waiting spinner, shown under whichever parent asks for it.
/// </summary>
public class WaitingCycle
{
    private static GameObject mCycle;

    public static void WaitingForResponse(Transform parent)
    {
        if (mCycle == null)
        {
            mCycle = new GameObject("WaitingCycle");
        }
        mCycle.transform.SetParent(parent);
        mCycle.SetActive(true);
    }

    public static void HideCycle()
    {
        if (mCycle != null)
        {
            mCycle.SetActive(false);
        }
    }
}
