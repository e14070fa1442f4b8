using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the app's state that the jobs' tests do not reach.
/// </summary>
public class AppStateTests
{
    [Fact]
    public void RoundLookUpsAnswerNothingForAStepOrRoundThatIsNotThere()
    {
        TestApp.Start(null);
        Assert.True(APIRequest.instance.IsExistsStepAndRound(101, 3));
        Assert.False(APIRequest.instance.IsExistsStepAndRound(101, 4));
        Assert.False(APIRequest.instance.IsExistsStepAndRound(999, 1));
        Assert.Null(APIRequest.instance.getRoundSubEn(999, 1));
        Assert.False(APIRequest.instance.IsExistsStepAudioVnInPart(999));
        Assert.True(APIRequest.instance.IsExistsStickerInStepAndRound(101, 2));
        Assert.False(APIRequest.instance.IsExistsStickerInStepAndRound(101, 1));
        APIRequest.instance.school_PartInfo = null;
        Assert.False(APIRequest.instance.IsExistsStepAndRound(101, 1));
        Assert.False(APIRequest.instance.IsExistsStepAudioVnInPart(101));
    }

    [Fact]
    public void AnEventReachesEveryLiveListenerButNotADestroyedOne()
    {
        TestApp.Start(null);
        MonoBehaviour kept = new GameObject("kept").AddComponent<SoundManager>();
        MonoBehaviour gone = new GameObject("gone").AddComponent<SoundManager>();
        object got = null;
        bool goneCalled = false;
        kept.RegisterListener(EventID.OnPause, param => got = param);
        gone.RegisterListener(EventID.OnPause, param => goneCalled = true);
        Object.Destroy(gone.gameObject);
        Engine.Frame();
        kept.PostEvent(EventID.OnPause, 5);
        Assert.Equal(5, got);
        Assert.False(goneCalled);
    }
}
