/*
 * Drives the home, grade-class and live-class scenes through posted events and clicks, then checks
 * what the UI shows. Each test calls TestApp.Start first. Start gives a fresh data folder, resets
 * the engine, the download counters and DataManager, and boots from state.json, so tests share no
 * state. Post sends an event through EventDispatcher and then runs one frame, so the handlers' UI
 * changes are visible to the next assert. Objects are looked up by name among active ones, so a
 * null Find means hidden or destroyed. Engine.Reports is a log checked for sounds, events and
 * opened links.
 */
using QuanoLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The home, grade-class and live-class scenes on the example's state: parts 1 (score 90), 2
/// (called, Practice), 3 (WrapUp) and 4 (report).
/// </summary>
public class HomeTests
{
    /// <summary>
    /// Without the frame after PostEvent, UI changes made by the handlers would not yet show when
    /// the next assert runs.
    /// </summary>
    static void Post(EventID id, object param = null)
    {
        EventDispatcher.Instance.PostEvent(id, param);
        Engine.Frame();
    }

    [Fact]
    public void EachHomeEventSwitchesItsPanel()
    {
        TestApp.Start(DEFINESchool.SCENE_HOME);
        // The loading panel is up as soon as the scene starts and stays until SHOW_LOADING_ALL is
        // posted with false.
        Assert.NotNull(Engine.Find("PanelLoading"));
        Post(EventID.HOME_LOADING_PROFILE_SUCCESS, true);
        Assert.Equal("Lớp 1A", TestApp.Text("Title"));
        Assert.Equal("Level 1", TestApp.Text("Level"));
        Post(EventID.SHOW_LOADING_ALL, false);
        Assert.Null(Engine.Find("PanelLoading"));

        // HOME_SHOW_PART first shows only the waiting circle, and the part panel appears after 0.2
        // seconds of run time. By then the top panel, bottom menu and circle are gone.
        Post(EventID.HOME_SHOW_PART, true);
        Assert.NotNull(Engine.Find("WaitingCycle"));
        Assert.Null(Engine.Find("PanelPart"));
        Engine.Run(0.2f);
        Assert.NotNull(Engine.Find("PanelPart"));
        Assert.Null(Engine.Find("PanelTop"));
        Assert.Null(Engine.Find("BottomMenu"));
        Assert.Null(Engine.Find("WaitingCycle"));
        // A _positionLesson of 3 is shown as "Lesson 3" next to the lesson's name and image.
        Post(EventID.HOME_SHOW_INFO_PART, new LessonInfoSchool { _positionLesson = 3, _nameVI = "Động vật" });
        Assert.Equal("Lesson 3", TestApp.Text("LessonNum"));
        Assert.Equal("Động vật", TestApp.Text("LessonName"));
        Assert.Equal(120, TestApp.Find<Image>("LessonImage").sprite.rect.width);

        Post(EventID.HOME_SHOW_BLOCK_INPUT, true);
        Assert.NotNull(Engine.Find("BlockInput"));
        Post(EventID.HOME_SHOW_TODAY_LEARN);
        Assert.Equal("Thứ Hai", TestApp.Text("Weekday"));
        Post(EventID.HOME_SHOW_END_LEVEL_TOTAL);
        Assert.NotNull(Engine.Find("PanelEndLevelTotal(Clone)"));
        Assert.False(Engine.Find("Home").GetComponent<ScrollRect>().vertical);
        // After these four posts, CanvasPopup is expected to hold five children.
        foreach (EventID id in new[] { EventID.HOME_SHOW_REPORT, EventID.HOME_SHOW_VOTE_ENERGY, EventID.SHOW_NETWORK_DISCONNECT, EventID.HOME_SHOW_LEARN_GUIDE })
        {
            Post(id);
        }
        Assert.Equal(5, Engine.Find("CanvasPopup").transform.childCount);
    }

    [Fact]
    public void RoadmapPartsShowPassedCurrentOrLockedAndAClickPostsThePart()
    {
        TestApp.Start(DEFINESchool.SCENE_HOME);
        // With the loading circle ignored, the parts can be found right after the post, without
        // running the engine for a while.
        DataManager.Instance.quanoLioConfig.isIgnoreLoadingCircle = true;
        Post(EventID.HOME_SHOW_PART, true);
        // Part 1 is passed (score 90), so the icon in its second child is icon_on. Part 2 is the
        // current part, so it gets the highlight colour and no IconLearn#2. Part 3 is locked
        // (icon_off), and part 4 is the report.
        Assert.Equal("icon_on", TestApp.Find<Image>("Part1").transform.GetChild(1).GetComponent<Image>().sprite.name);
        Assert.Null(Engine.Find("IconLearn#2"));
        Assert.Equal((Color)new Color32(255, 220, 90, 255), TestApp.Find<Image>("Part2").color);
        Assert.Equal("icon_off", TestApp.Find<Image>("Part3").transform.GetChild(1).GetComponent<Image>().sprite.name);
        Assert.Equal("Report", TestApp.Find<HomePartSchool>("Part4")._data._name);

        // Clicking locked part 3 sets _isShowProgressGame and _idPart 3, then logs the click sound
        // before the HOME_ONCLICK_PART event. Clicking part 1 clears the flag again.
        TestApp.Click("Part3");
        Assert.True(DataManager.Instance.quanoLioConfig._isShowProgressGame);
        Assert.Equal(3, DataManager.Instance._homePartData._idPart);
        Assert.Equal(new[] { "play roadmap_onclick", "event HOME_ONCLICK_PART part 3" }, Engine.Reports.GetRange(Engine.Reports.Count - 2, 2));
        TestApp.Click("Part1");
        Assert.False(DataManager.Instance.quanoLioConfig._isShowProgressGame);
    }

    [Fact]
    public void TheTutorialPageFillsItsSectionsOpensItsLinksAndGoesBack()
    {
        TestApp.Start(DEFINESchool.SCENE_HOME);
        Post(EventID.HOME_SHOW_LEARN_GUIDE);
        // The tutorial popup fills its sections only after 0.5 seconds of run time, and the
        // Loading object is gone by then.
        Engine.Run(0.5f);
        Assert.Equal("Week 3", TestApp.Text("Week"));
        Assert.Equal("- Say this is a cat", TestApp.Text("Target(Clone)#2"));
        Assert.Null(Engine.Find("Loading"));
        TestApp.Click("ButtonVideo");
        TestApp.Click("ButtonDocument");
        Assert.Equal(new[] { "open https://example.com/animals.mp4", "open https://example.com/animals.pdf" }, Engine.Reports.GetRange(Engine.Reports.Count - 2, 2));
        TestApp.Click("ButtonBack");
        Assert.Null(Engine.Find("PopupLearnGuide(Clone)"));

        // With only week and name set, the vocabulary, sentence and target sections and the
        // document button all stay hidden.
        APIRequest.instance.dataTutorialSchool.data = new TutorialSchool { week = "Week 4", name = "Colours" };
        Post(EventID.HOME_SHOW_LEARN_GUIDE);
        Assert.Null(Engine.Find("Vocabulary"));
        Assert.Null(Engine.Find("TitleSentence"));
        Assert.Null(Engine.Find("TitleTarget"));
        Assert.Null(Engine.Find("ButtonDocument"));
        Engine.Find("PopupLearnGuide(Clone)").SetActive(false);

        // With null tutorial data, the week text is empty and no loading object is left showing.
        APIRequest.instance.dataTutorialSchool.data = null;
        Post(EventID.HOME_SHOW_LEARN_GUIDE);
        Assert.Equal("", TestApp.Text("Week"));
        Assert.Null(Engine.Find("Loading"));
    }

    [Fact]
    public void AGradeClassItemShowsSelectedAndTheOthersFade()
    {
        TestApp.Start("GradeClass");
        // Selecting Grade2 gives it the highlight colour, leaves Grade1 white and fades the Name
        // text to alpha 150.
        TestApp.Click("Grade2");
        Assert.Equal((Color)new Color32(255, 220, 90, 255), TestApp.Find<Image>("Grade2").color);
        Assert.Equal(Color.white, TestApp.Find<Image>("Grade1").color);
        Assert.Equal((Color)new Color32(77, 76, 76, 150), TestApp.Find<TMPro.TMP_Text>("Name").color);
    }

    [Fact]
    public void TheLiveClassBannerTracksItsViewClosesAndRegistersNow()
    {
        TestApp.Start("LiveClass");
        // Starting the scene alone logs the popup-view analytics and the marketing fetch.
        Assert.Contains("analytics: live class full popup view", Engine.Reports);
        Assert.Contains("marketing: fetch popup LiveclassFull", Engine.Reports);
        // Register Now scales the banner to zero, puts the waiting circle under Canvas2 and sets
        // both channel values. The purchase screen opens only after 0.5 seconds have run.
        TestApp.Click("ButtonRegisterNow");
        Assert.Equal(Vector3.zero, Engine.Find("BannerLiveClass").transform.localScale);
        Assert.Equal("Canvas2", Engine.Find("WaitingCycle").transform.parent.name);
        Assert.Equal(CHANNEL_INFO_PARENT.LiveClassFull, DataManager.Instance.jalnenixState.channelInfoParent);
        Assert.Equal(CHANNEL_TO_MHBL_FROM_SCENE.LIVECLASS, DataManager.Instance.jalnenixState.channelMHBLFromAnother);
        Assert.DoesNotContain("purchase screen: opened, unpaid", Engine.Reports);
        Engine.Run(0.5f);
        Assert.Contains("purchase screen: opened, unpaid", Engine.Reports);

        // Close destroys the banner and logs the close analytics.
        TestApp.Click("ButtonClose");
        Assert.Null(Engine.Find("BannerLiveClass"));
        Assert.Contains("analytics: live class full popup close", Engine.Reports);
    }
}
