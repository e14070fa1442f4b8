/*
 * Drives the game scene of part 1 through TestApp, Engine and the sample server: entering and
 * downloading the part, steps that fail to load, card navigation, round stickers, the round
 * counter and progress dots, the end of the part with its points upload, the quit panel, subtitles
 * and guide audio, and the score callbacks of StatusManagerWhilePlayingGame. Most tests start from
 * Enter and move through the cards with NextCard, reading the shown card through Card. Sounds and
 * opened URLs appear as lines in Engine.Reports, which is cleared before an exact check. Tests
 * that change the server work on a copy from TestApp.CopyServer and point LocalPathUtils.domain at
 * it before loading the scene.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene on part 1 of the sample server: flashcard games 101 (cat, dog, bird) and 102
/// (red, blue), five rounds in all.
/// </summary>
public class GameSceneTests
{
    /// <summary>
    /// Enters the part and waits out the first step's intro.
    /// </summary>
    static StatusManagerWhilePlayingGame Enter()
    {
        TestApp.Start(DEFINESchool.SCENE_GAME);
        // Four seconds must cover both loading and the intro, which the first test shows ending
        // three seconds after its panel appears.
        Engine.Run(4);
        return Object.FindObjectOfType<StatusManagerWhilePlayingGame>();
    }

    /// <summary>
    /// The shown card is known by the sprite name on the Image called Picture, such as "cat" for
    /// game 101's first card.
    /// </summary>
    static string Card()
    {
        return TestApp.Find<Image>("Picture").sprite.name;
    }

    /// <summary>
    /// The extra second lets the card change and its second play of the sound finish before the
    /// next check.
    /// </summary>
    static void NextCard()
    {
        TestApp.Click("ButtonNext");
        Engine.Run(1);
    }

    [Fact]
    public void EnteringAPartDownloadsItBuildsItsGamesAndPlaysTheIntroBeforeTheFirstCard()
    {
        TestApp.Start(DEFINESchool.SCENE_GAME);
        // Loading runs over frames: RunUntil waits up to 5 seconds for the intro panel, which
        // stops time (timeScale 0) once the loading panel has gone.
        Assert.True(Engine.RunUntil(() => Engine.Find("IntroPanel") != null, 5));
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(Engine.Find("LoadingPanel"));
        // Both games of the part are built under GameRoot, the first card is cat, the counter
        // reads round 1 of 5 (three cards of 101 and two of 102), and the intro of 101 is the last
        // sound played.
        Assert.Equal(new[] { 101, 102 }, LessonAndPartIdentity.partIdentity[0].listStepsId);
        Assert.Equal(2, Engine.Find("GameRoot").transform.childCount);
        Assert.Equal("cat", Card());
        Assert.Equal("1/5", TestApp.Text("RoundNum"));
        Assert.Equal("play intro_101", Engine.Reports.Last());

        // Three more seconds end the intro: time runs again, the panel is gone, and the first
        // card's sound is the only report.
        Engine.Reports.Clear();
        Engine.Run(3);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Engine.Find("IntroPanel"));
        Assert.Equal(new[] { "play cat" }, Engine.Reports);

        // A server that lacks one of the part's pictures: the failure stays on the loading panel.
        string server = TestApp.CopyServer();
        File.Delete(Path.Combine(server, "img", "bird.png"));
        // Starting with no scene lets the domain be switched to the copy before the game scene
        // loads.
        TestApp.Start(null);
        LocalPathUtils.domain = "file://" + server + "/";
        SceneManager.LoadScene(DEFINESchool.SCENE_GAME);
        Engine.Run(3);
        Assert.Equal("Download failed", TestApp.Text("Progress"));
    }

    [Fact]
    public void StepsWhosePackagesFailToLoadKeepTheirPlaceShowNothingAndCanBeSkipped()
    {
        // Part 1 starts with a story and a large game whose packages can't be loaded.
        string server = TestApp.CopyServer();
        string games = Path.Combine(server, "part", "1", "games.json");
        JObject part = JObject.Parse(File.ReadAllText(games));
        // AddFirst puts each step at the front, so the order becomes 103, 104, then the original
        // games; each new step has no questions or files, and its bundle path names a picture.
        foreach (var (id, code) in new[] { (104, "20.1"), (103, "23.1") })
        {
            ((JArray)part["games"]).AddFirst(new JObject
            {
                ["id"] = id, ["platform_code"] = code, ["questions"] = new JArray(), ["files"] = new JArray(),
                ["bundle"] = "img/cat.png"
            });
        }
        File.WriteAllText(games, part.ToString());
        TestApp.Start(null);
        LocalPathUtils.domain = "file://" + server + "/";
        SceneManager.LoadScene(DEFINESchool.SCENE_GAME);
        // The loading panel still closes, so the failing steps don't stop the part from starting.
        Engine.Run(2);
        Assert.Null(Engine.Find("LoadingPanel"));

        // Each pass opens the quit panel with Escape, skips one failing step and waits a second;
        // after two skips, game 101's first card is shown.
        for (int i = 0; i < 2; i++)
        {
            Engine.PressKey(KeyCode.Escape);
            Engine.Frame();
            TestApp.Click("Skip");
            Engine.Run(1);
        }
        Assert.Equal("cat", Card());
    }

    [Fact]
    public void NextAndPrevMoveTheCardsWithTheirSoundAndWrapWhileContinueShowsOnTheLastCard()
    {
        Enter();
        Engine.Reports.Clear();
        // Next plays the new card's sound at once and again within the next second, and the card
        // becomes dog.
        TestApp.Click("ButtonNext");
        Assert.Equal(new[] { "play dog" }, Engine.Reports);
        Engine.Run(1);
        Assert.Equal(new[] { "play dog", "play dog" }, Engine.Reports);
        Assert.Equal("dog", Card());
        // Continue appears only on a game's last card (bird, third of three) and goes away again
        // on stepping back.
        Assert.Null(Engine.Find("ButtonContinue"));
        NextCard();
        Assert.Equal("bird", Card());
        Assert.NotNull(Engine.Find("ButtonContinue"));

        TestApp.Click("ButtonPrev");
        Engine.Run(1);
        Assert.Equal("dog", Card());
        Assert.Null(Engine.Find("ButtonContinue"));
        // Next on the last card wraps to the first; there, Prev is not interactable and cat's
        // sound plays.
        NextCard();
        NextCard();
        Assert.Equal("cat", Card());
        Assert.False(TestApp.Find<Button>("ButtonPrev").interactable);
        Assert.Equal("play cat", Engine.Reports.Last());
    }

    [Fact]
    public void ContinueShowsTheRoundStickerWhilePausedAndMovesToTheNextGame()
    {
        Enter();
        // lstGame[1].roundList[1] is game 102's second and last round; its sticker path doesn't
        // exist on the server.
        APIRequest.instance.school_PartInfo.data.lstGame[1].roundList[1].sticker = "img/missing.png";
        NextCard();
        NextCard();
        // Continue on bird shows game 101's 150 by 150 round sticker with audio paused, while the
        // card under it is already red.
        TestApp.Click("ButtonContinue");
        Assert.NotNull(Engine.Find("StickerPanel"));
        Assert.True(AudioListener.pause);
        Image sticker = TestApp.Find<Image>("StickerImage");
        Assert.Equal(new Vector2(150, 150), sticker.sprite.rect.size);
        Assert.Equal("red", Card());

        // Within 2.5 seconds the sticker panel closes and audio resumes.
        Engine.Run(2.5f);
        Assert.Null(Engine.Find("StickerPanel"));
        Assert.False(AudioListener.pause);

        // The last round's sticker is missing on the server: the first round's is not shown again.
        Engine.Run(4);
        // Next then reaches blue, game 102's last card, and Continue with the missing sticker
        // leaves the same StickerImage with no sprite.
        NextCard();
        TestApp.Click("ButtonContinue");
        Engine.Run(1);
        Assert.Null(sticker.sprite);
    }

    [Fact]
    public void TheRoundCounterAndTheProgressDotsFollowTheSteps()
    {
        Enter();
        // There is one progress dot per game, the number starts in colour (255, 200, 0), and no
        // game is marked Passed yet.
        Assert.Equal(2, Engine.Find("GameProgress").transform.childCount);
        Assert.Equal((Color)new Color32(255, 200, 0, 255), TestApp.Find<TMPro.TMP_Text>("Num").color);
        Assert.Null(Engine.Find("Passed"));
        NextCard();
        // The fill is the round over the total: 2 / 5 = 0.4.
        Assert.Equal("2/5", TestApp.Text("RoundNum"));
        Assert.Equal(0.4f, TestApp.Find<Image>("RoundFill").fillAmount, 3);
        NextCard();
        // Continue at the end of game 101, plus six seconds for the sticker and the next game's
        // start, leads to round 4 of 5 (red) with one game marked Passed.
        TestApp.Click("ButtonContinue");
        Engine.Run(6);
        Assert.Equal("4/5", TestApp.Text("RoundNum"));
        Assert.NotNull(Engine.Find("Passed"));

        // With _isShowProgressGame turned off right after the start, no GameProgress is built.
        TestApp.Start(DEFINESchool.SCENE_GAME);
        DataManager.Instance.quanoLioConfig._isShowProgressGame = false;
        Engine.Run(1);
        Assert.Null(Engine.Find("GameProgress"));
    }

    [Fact]
    public void AfterTheLastGameThePointsAreSentAndTheHomeOrRatingSceneLoads()
    {
        // Runs once for a part that is not final and once for a final one; the points file is
        // deleted first so that the check reads this run's upload.
        foreach (bool isPartFinal in new[] { false, true })
        {
            string points = Path.Combine(Program.ServerFolder(), "upload", "points_1.json");
            if (File.Exists(points))
            {
                File.Delete(points);
            }
            Enter();
            // The flag is set after Enter, so it only has to hold by the time the part ends.
            DataManager.Instance.jalnenixKeyBool.isPartFinal = isPartFinal;
            // Bird, Continue, six seconds to reach game 102, then blue and Continue finish the
            // last game; one frame later the next scene is active.
            NextCard();
            NextCard();
            TestApp.Click("ButtonContinue");
            Engine.Run(6);
            NextCard();
            TestApp.Click("ButtonContinue");
            Engine.Frame();
            // A final part goes to the rating scene and any other part goes home; either way
            // timeScale and the audio pause are reset, and the upload gives step 102 a point of
            // 100.
            Assert.Equal(isPartFinal ? Define.SCENE_PART_RATING : DEFINESchool.SCENE_HOME, SceneManager.GetActiveScene().name);
            Assert.True(DataManager.Instance.jalnenixKeyBool.isFromSceneGame);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);
            JObject sent = JObject.Parse(File.ReadAllText(points));
            Assert.Equal(100, (int)sent["steps"]["102"]["point"]);
        }
    }

    [Fact]
    public void EscapeOrThePauseButtonTogglesTheQuitPanelWhoseButtonsAct()
    {
        StatusManagerWhilePlayingGame manager = Enter();
        // Escape, read on the next frame, opens the quit panel and sets timeScale to 0; the pause
        // button closes it again and sets time back to 1.
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.NotNull(Engine.Find("PanelQuit(Clone)"));
        Assert.Equal(0f, Time.timeScale);
        manager.buttonPause.GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
        Assert.Null(Engine.Find("PanelQuit(Clone)"));
        Assert.Equal(1f, Time.timeScale);

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        // Continue closes the panel without waiting for a frame.
        TestApp.Click("Continue");
        Assert.Null(Engine.Find("PanelQuit(Clone)"));
        Assert.Equal(1f, Time.timeScale);

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        // Skip leaves game 101, and its first card after a second is red.
        TestApp.Click("Skip");
        Engine.Run(1);
        Assert.Equal("red", Card());

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        // Restart reloads the game scene at once, so a new manager exists.
        TestApp.Click("Restart");
        Assert.NotSame(manager, Object.FindObjectOfType<StatusManagerWhilePlayingGame>());
        Assert.Equal(DEFINESchool.SCENE_GAME, SceneManager.GetActiveScene().name);

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        // Quit goes home within half a second and sets the game state to QUIT.
        TestApp.Click("Quit");
        Engine.Run(0.5f);
        Assert.Equal(DEFINESchool.SCENE_HOME, SceneManager.GetActiveScene().name);
        Assert.Equal(STATE_GAME.QUIT, DataManager.Instance.jalnenixState.stateGame);
    }

    [Fact]
    public void TheSubtitleButtonTogglesTheRoundTextAndTheGuideButtonsPlayTheRoundAudioOrTheDefault()
    {
        Enter();
        // The subtitle button shows the round's English and Vietnamese lines, and a second press
        // removes GameSub.
        TestApp.Click("ButtonSub");
        Assert.Equal("This is a cat.", TestApp.Text("SubEn"));
        Assert.Equal("Đây là con mèo.", TestApp.Text("SubVn"));
        TestApp.Click("ButtonSub");
        Assert.Null(Engine.Find("GameSub"));

        // Replay plays the round's English guide and Guide the Vietnamese one; on the dog card,
        // Guide falls back to default_guide.
        TestApp.Click("ButtonReplay");
        Assert.Equal("play guide_en", Engine.Reports.Last());
        TestApp.Click("ButtonGuide");
        Assert.Equal("play guide_vn", Engine.Reports.Last());
        NextCard();
        TestApp.Click("ButtonGuide");
        Assert.Equal("play default_guide", Engine.Reports.Last());
    }

    [Fact]
    public void ScoreCallbacksFillUpPointAndTheSkipVideoButtonMovesOn()
    {
        StatusManagerWhilePlayingGame manager = Enter();
        // Two scores for question 1 of step 101 keep a single entry holding the later point, 8;
        // step 101's point is 100, and SetFinalGameScore records 70 for step 102.
        manager.SetGamePointObject(101, 1, "cat", 5, 3, "flashcard", "");
        manager.SetGamePointObject(101, 1, "cat", 8, 3, "flashcard", "");
        manager.SetFinalGameScore(102, 70, 10, "flashcard", "");
        Assert.Equal(8, APIRequest.instance.upPoint.steps["101"].result["1"].point);
        Assert.Single(APIRequest.instance.upPoint.steps["101"].result);
        Assert.Equal(100, APIRequest.instance.upPoint.steps["101"].point);
        Assert.Equal(70, APIRequest.instance.upPoint.steps["102"].point);

        // With both L1 flags set, the skip-video button is shown, and clicking it reaches game
        // 102's red card within a second; HideSkipVideoButton then removes it.
        DataManager.Instance.jalnenixConfigL1.isL1 = true;
        DataManager.Instance.jalnenixConfigL1.isInFirstPart = true;
        manager.ShowSkipVideoButton();
        TestApp.Click("ButtonSkipVideo");
        Engine.Run(1);
        Assert.Equal("red", Card());
        manager.HideSkipVideoButton();
        Assert.Null(Engine.Find("ButtonSkipVideo"));
    }
}
