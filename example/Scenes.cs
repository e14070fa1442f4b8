// Builds each scene the way the engine loads it from the project's scene files.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuanoLio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Make;

/// <summary>
/// Each builder sets up by hand the objects and references its scene uses; Set fills fields by
/// name.
/// </summary>
public static class Scenes
{
    public const string KEO_THA = "GameKeoThaNew";
    public const string LIVE_CLASS = "LiveClass";
    public const string GRADE_CLASS = "GradeClass";

    /// <summary>
    /// The home roadmap's parts, as the home screen's loader would give them.
    /// </summary>
    public static JArray homeParts = new JArray();

    public static void RegisterAll()
    {
        SceneManager.Register(DEFINESchool.SCENE_HOME, Home);
        SceneManager.Register(DEFINESchool.SCENE_GAME, Game);
        // The part rating scene is only a label.
        SceneManager.Register(Define.SCENE_PART_RATING, () => Label("PartRating", null, "Part done"));
        SceneManager.Register(KEO_THA, KeoTha);
        SceneManager.Register(LIVE_CLASS, LiveClass);
        SceneManager.Register(GRADE_CLASS, GradeClass);
    }

    /// <summary>
    /// Builds the game scene around StatusManagerWhilePlayingGame, giving it each button, panel and
    /// prefab it reads.
    /// </summary>
    static void Game()
    {
        GameObject root = Obj("GameScene", null);
        StatusManagerWhilePlayingGame manager = root.AddComponent<StatusManagerWhilePlayingGame>();
        Transform canvas = Add<Canvas>("Canvas", root.transform).transform;
        manager.gameRoot = Obj("GameRoot", root.transform).transform;
        manager.canvas_2 = canvas;
        manager.mDefaultCamera = Obj("Camera", root.transform);
        manager.mDefaultCanvas = canvas.gameObject;
        manager.mExtraPlaceholder = Obj("ExtraGame", root.transform);
        manager.videoTexture = new RenderTexture(256, 256, 0);
        manager.listCharacter = new List<GameObject>();
        manager.buttonPause = Btn("ButtonPause", canvas, null).gameObject;
        // The cheat button and the skip video button both call OnClickSkipVideoButton.
        manager.mCheatNextBtn = Btn("ButtonCheatNext", canvas, manager.OnClickSkipVideoButton).gameObject;
        manager.panelQuitPrefab = QuitPanel(manager);
        // One slot per platform below G_PLATFORM_MINI_GAME, all null but the flash card game's;
        // G_PLATFORM_LVL_2_14 must index below that count or the next line throws.
        manager.GameType = new List<GameObject>(new GameObject[(int)eGamePlatform.G_PLATFORM_MINI_GAME]);
        manager.GameType[(int)eGamePlatform.G_PLATFORM_LVL_2_14] = FlashCardGame();
        Set(manager, "SkipVideoButton", Btn("ButtonSkipVideo", canvas, manager.OnClickSkipVideoButton, false).gameObject);
        Set(manager, "mGuideVnButton", Btn("ButtonGuide", canvas, manager.PlayAudioVNGuide).gameObject);
        Set(manager, "mReplayQuestion", Btn("ButtonReplay", canvas, manager.PlaybackQuestion).gameObject);
        Btn("ButtonSub", canvas, manager.OpenGameSub);
        Set(manager, "mVoiceSource", root.AddComponent<AudioSource>());
        Set(manager, "mDefaultClip", Silence("default_guide", 1f));
        Set(manager, "loading", Obj("Loading", canvas, false));

        GameSubSchool sub = Add<GameSubSchool>("GameSub", canvas, false);
        Set(sub, "_txtEn", Label("SubEn", sub.transform));
        Set(sub, "_txtVn", Label("SubVn", sub.transform));
        Set(manager, "_gameSubSchool", sub);

        GameRoundSchool round = Add<GameRoundSchool>("GameRound", canvas);
        ((RectTransform)round.transform).sizeDelta = new Vector2(100, 100);
        Set(round, "_slider", Img("RoundFill", round.transform));
        Set(round, "_num", Label("RoundNum", round.transform));
        Set(round, "_rectPoint", Obj("RoundPoint", round.transform).transform);
        // The round's own transform is also _rectSlider, which is why it is given a 100 by 100
        // size.
        Set(round, "_rectSlider", round.transform);
        Set(manager, "_gameRoundSchool", round);

        GameProgressSchool progress = Add<GameProgressSchool>("GameProgress", canvas);
        Set(progress, "_horizon", progress.gameObject.AddComponent<HorizontalLayoutGroup>());
        Set(progress, "_transParent", progress.transform);
        Set(progress, "_gameNumPrefab", GameNum());
        Set(manager, "_gameProgressSchool", progress);

        LoadingPanelController loading = Add<LoadingPanelController>("LoadingPanel", canvas);
        loading.panelLoading = loading.gameObject;
        Set(loading, "_txtProgress", Label("Progress", loading.transform));
        Set(loading, "_statusManager", manager);
        manager.loadingPanelController = loading;

        IntroPanelController intro = Add<IntroPanelController>("Intro", canvas);
        Set(intro, "_panel", Label("IntroPanel", intro.transform, "Listen!").gameObject);
        // The intro panel starts hidden; GetChild(0) finds that label only because it is the first
        // child made under intro.
        intro.transform.GetChild(0).gameObject.SetActive(false);
        Set(intro, "_audioSource", intro.gameObject.AddComponent<AudioSource>());
        manager.mIntroStep = intro;

        RoundStickerPanelController sticker = Add<RoundStickerPanelController>("Sticker", canvas);
        GameObject stickerPanel = Obj("StickerPanel", sticker.transform, false);
        Set(sticker, "_panel", stickerPanel);
        Set(sticker, "_imgBackground", Img("StickerBackground", stickerPanel.transform));
        Set(sticker, "_imgSticker", Img("StickerImage", stickerPanel.transform));
        Set(manager, "mRoundSticker", sticker);
    }

    /// <summary>
    /// Continue and skip close the panel as the pause button does.
    /// </summary>
    static GameObject QuitPanel(StatusManagerWhilePlayingGame manager)
    {
        GameObject panel = Obj("PanelQuit", null);
        panel.tag = "PanelQuit";
        panel.AddComponent<Canvas>();
        // Continue runs its action before the pause button's click, skip after it. Both need
        // buttonPause to carry a Button when clicked.
        Btn("Continue", panel.transform, () =>
        {
            manager.OnContinueAction();
            manager.buttonPause.GetComponent<Button>().onClick.Invoke();
        });
        Btn("Restart", panel.transform, manager.OnRestartAction);
        Btn("Quit", panel.transform, manager.OnQuitAction);
        Btn("Skip", panel.transform, () =>
        {
            manager.buttonPause.GetComponent<Button>().onClick.Invoke();
            manager.OnSkipAction();
        });
        return Prefab(panel);
    }

    /// <summary>
    /// The flash card game as a prefab for the manager's GameType list.
    /// </summary>
    static GameObject FlashCardGame()
    {
        GameObject root = Obj("FlashCardGame", null, false);
        GameFlashCardManager game = root.AddComponent<GameFlashCardManager>();
        GameObject card = Obj("Card", null, false);
        Image picture = Img("Picture", card.transform);
        picture.gameObject.AddComponent<AudioSource>();
        picture.gameObject.AddComponent<ImageContent>();
        // The card prefab holds the picture with its AudioSource and ImageContent.
        game.imageContentPrefab = Prefab(card);
        // The card parent sits inside the ScrollSnap pages object.
        game.ParentImagesContent = Obj("Cards", Add<ScrollSnap>("Pages", root.transform).transform);
        Button prev = Btn("ButtonPrev", root.transform, game.OnClickPrev);
        prev.interactable = false;
        game.btnPrev = prev.gameObject;
        Btn("ButtonNext", root.transform, game.OnClickNext);
        Set(game, "_btnContinue", Btn("ButtonContinue", root.transform, game.OnGameDone, false).gameObject);
        return Prefab(root);
    }

    /// <summary>
    /// One progress number prefab for GameProgressSchool's horizontal row.
    /// </summary>
    static GameObject GameNum()
    {
        GameObject root = Obj("GameNum", null);
        GameNumSchool num = root.AddComponent<GameNumSchool>();
        Set(num, "_objPassed", Obj("Passed", root.transform, false));
        Set(num, "_objConnect", Obj("Connect", root.transform));
        Set(num, "_imgCircle", Img("Circle", root.transform, Blank("circle", 40, 40)));
        Set(num, "_imgBorder", Img("Border", root.transform));
        Set(num, "_colorYellow", new Color32(255, 200, 0, 255));
        Set(num, "_colorBrown", new Color32(120, 70, 20, 255));
        Set(num, "_spCircleYellow", Blank("circle_yellow", 40, 40));
        Set(num, "_spConnectYellow", Blank("connect_yellow", 20, 4));
        Set(num, "_txtNum", Label("Num", root.transform));
        return Prefab(root);
    }

    static void Home()
    {
        HomeUIManagerSchool ui = Add<HomeUIManagerSchool>("Home", null);
        Transform home = ui.transform;
        Transform popup = Obj("CanvasPopup", home).transform;
        GameObject panelHome = Obj("PanelHome", home, false);
        Set(ui, "_panelHome", panelHome);
        Set(ui, "_txtTitle", Label("Title", panelHome.transform));
        Set(ui, "_txtLevel", Label("Level", panelHome.transform));
        Set(ui, "_verticalPanelHome", panelHome.AddComponent<VerticalLayoutGroup>());
        Set(ui, "_panelTop", Obj("PanelTop", home));
        GameObject panelPart = Obj("PanelPart", home, false);
        Set(ui, "_panelPart", panelPart);
        Set(ui, "_verticalPanelPart", panelPart.AddComponent<VerticalLayoutGroup>());
        Set(ui, "_imgLessonPart", Img("LessonImage", panelPart.transform));
        Set(ui, "_txtLessonNum", Label("LessonNum", panelPart.transform));
        Set(ui, "_txtLessonName", Label("LessonName", panelPart.transform));
        // One part per homeParts entry, under PanelPart.
        Parts(panelPart.transform);
        Set(ui, "_bottomMenu", Obj("BottomMenu", home));
        Set(ui, "_bottomFakePC", Obj("BottomFakePC", home));
        Set(ui, "_panelLoading", Obj("PanelLoading", home));
        Set(ui, "_blockInput", Obj("BlockInput", home, false));
        Set(ui, "_canvasPopup", popup);
        Set(ui, "_canvasNotSafePopup", Obj("CanvasNotSafePopup", home).transform);
        Set(ui, "_transHome", Obj("TransHome", home).transform);
        Set(ui, "_scrollRect", ui.gameObject.AddComponent<ScrollRect>());

        DownloadAllSourceForLessonSchool download = Add<DownloadAllSourceForLessonSchool>("PanelDownload", home, false);
        // The download button posts DOWNLOAD_START with a null value.
        Btn("ButtonDownload", download.transform, () => download.PostEvent(EventID.DOWNLOAD_START));
        Set(ui, "_panelDownload", download.gameObject);

        Set(ui, "_panelReport", Prefab(Label("PanelReport", null, "Report").gameObject));
        Set(ui, "_panelVoteEnergy", Prefab(Label("PanelVoteEnergy", null, "Vote energy").gameObject));
        Set(ui, "_panelEndLevelTotal", Prefab(Label("PanelEndLevelTotal", null, "Level done").gameObject));
        Set(ui, "_popupNetworkError", Prefab(Label("PopupNetworkError", null, "No network").gameObject));
        HomeTodaySchool today = Add<HomeTodaySchool>("PanelToday", null);
        Set(today, "_txtTime", Label("Weekday", today.transform));
        Set(ui, "_panelToday", Prefab(today.gameObject));
        Set(ui, "_popupLearnGuide", LearnGuide());

        foreach (EventID id in new[] { EventID.CAN_DOWNLOAD, EventID.DOWNLOAD_SUCCESS, EventID.DOWNLOAD_FAILED, EventID.HOME_ONCLICK_PART })
        {
            // C# gives each foreach pass its own id, so each listener reports the event it was
            // registered for. A HomePartData value adds its part id.
            ui.RegisterListener(id, param => Engine.Report("event " + id + (param is HomePartData part ? " part " + part._idPart : "")));
        }
    }

    /// <summary>
    /// Reads homeParts when the home scene is built, so Boot must have filled it before that load.
    /// Every entry needs _idPart, type, _scorePart, _isPartJalnenixCall and _isPartRepot, or the
    /// read throws; a missing _name only gives null.
    /// </summary>
    static void Parts(Transform parent)
    {
        foreach (JToken entry in homeParts)
        {
            // The name takes the id's text, so _idPart 3 makes "Part3", the name a click command
            // can use.
            HomePartSchool part = Add<HomePartSchool>("Part" + entry["_idPart"], parent);
            Set(part, "_imgBackground", part.gameObject.AddComponent<Image>());
            part.gameObject.AddComponent<Button>().onClick.AddListener(part.OnClickPart);
            Set(part, "_txtName", Label("Name", part.transform));
            Set(part, "_icon", Img("Icon", part.transform));
            Set(part, "_iconLearn", Obj("IconLearn", part.transform, false));
            HomePartConfig partConfig = new HomePartConfig();
            partConfig._colorNormal = Color.white;
            partConfig._colorSelected = new Color32(255, 220, 90, 255);
            partConfig._colorDisable = new Color32(180, 180, 180, 255);
            partConfig._iconON = Blank("icon_on", 40, 40);
            partConfig._iconOFF = Blank("icon_off", 40, 40);
            partConfig._partType = entry["type"].ToObject<PART_TYPE>();
            part.InitPart(partConfig);
            part.SetId((int)entry["_idPart"]);
            part.SetName((string)entry["_name"]);
            part.setPartJalnenixCall((bool)entry["_isPartJalnenixCall"]);
            part.SetScorePart((int)entry["_scorePart"]);
            // Only a true flag is passed on; false leaves the part as InitPart set it.
            if ((bool)entry["_isPartRepot"])
            {
                part.setPartReport(true);
            }
        }
    }

    /// <summary>
    /// The learn guide popup as a prefab.
    /// </summary>
    static GameObject LearnGuide()
    {
        LearnTutorialPartSchool guide = Add<LearnTutorialPartSchool>("PopupLearnGuide", null);
        Transform t = guide.transform;
        Set(guide, "_txtWeek", Label("Week", t));
        Set(guide, "_txtName", Label("Name", t));
        Set(guide, "_titleVocal", Label("TitleVocabulary", t, "Vocabulary").gameObject);
        Set(guide, "_txtVocal", Label("Vocabulary", t));
        Set(guide, "_titleSentence", Label("TitleSentence", t, "Sentences").gameObject);
        Set(guide, "_txtSentense", Label("Sentence", t));
        Set(guide, "_titleOKR", Label("TitleTarget", t, "Targets").gameObject);
        Set(guide, "_transOKR", Obj("Targets", t).transform);
        Set(guide, "_OKRPrefab", Prefab(Label("Target", null).gameObject));
        Set(guide, "_objPDF", Btn("ButtonDocument", t, guide.OnClickWatchDocument).gameObject);
        Btn("ButtonVideo", t, guide.OnClickWatchVideo);
        Btn("ButtonBack", t, guide.OnClickBack);
        Set(guide, "_objLoading", Obj("Loading", t));
        // Substring(9) drops "_vertical", so the objects are named Bottom, Mid and Top; the groups
        // start disabled.
        foreach (string name in new[] { "_verticalBottom", "_verticalMid", "_verticalTop" })
        {
            VerticalLayoutGroup group = Add<VerticalLayoutGroup>(name.Substring(9), t);
            group.enabled = false;
            Set(guide, name, group);
        }
        return Prefab(guide.gameObject);
    }

    /// <summary>
    /// A drag game with two built-in rounds of blank sprites.
    /// </summary>
    static void KeoTha()
    {
        Transform canvas = Add<Canvas>("Canvas", null).transform;
        GameKeoThaNewController game = Add<GameKeoThaNewController>("GameKeoTha", canvas);
        game.AnhNenOrVideo = Add<RawImage>("Background", canvas);
        game.spriteQues = Img("Question", canvas);
        game.Round = Add<Text>("Round", canvas);
        game.ParentItem = Obj("Items", canvas).transform;
        game.ParentVungChon = Obj("Zones", canvas).transform;

        GameObject item = Img("Item", null).gameObject;
        item.AddComponent<BoxCollider2D>();
        item.AddComponent<CanvasGroup>();
        item.AddComponent<ItemGameKeoThaNew>();
        Add<Text>("Text", item.transform);
        game.Item = Prefab(item);
        GameObject zone = Img("Zone", null).gameObject;
        zone.AddComponent<BoxCollider2D>();
        zone.AddComponent<VungChonGameKeoThaMoi>();
        Add<Text>("Text", zone.transform);
        game.VungChon = Prefab(zone);

        // Each row is one round: three items from words 0 to 2, then two zones from words 3 and 4.
        // Word 0 also names the question picture and voice.
        string[][] words = { new[] { "cat", "dog", "bird", "animals", "birds" }, new[] { "red", "blue", "one", "colours", "numbers" } };
        foreach (string[] w in words)
        {
            DataGameKeoThaNew data = new DataGameKeoThaNew();
            data.spriteQues = Blank("picture_" + w[0], 300, 200);
            data.localPosQues = new Vector3(0, 350, 0);
            data.voiceQues = Silence("voice_" + w[0], 2f);
            for (int i = 0; i < 3; i++)
            {
                data.spriteItem.Add(Blank("item_" + w[i], 100, 100));
                data.textItem.Add(w[i]);
                // Items sit at x -200, 0 and 200, y -250.
                data.localPosItem.Add(new Vector3(-200 + 200 * i, -250, 0));
            }
            for (int i = 0; i < 2; i++)
            {
                data.spriteVungChon.Add(Blank("zone_" + w[3 + i], 200, 200));
                data.textVungChon.Add(w[3 + i]);
                // Zones sit at x -150 and 150, y 100.
                data.localPosVungChon.Add(new Vector3(-150 + 300 * i, 100, 0));
            }
            game.listDataGameKeoThaNew.Add(data);
        }

        Image update = Img("UpdateItem", canvas, Blank("item_star", 80, 80));
        update.gameObject.AddComponent<CanvasGroup>();
        ItemGameKeoThaUpdate updateItem = update.gameObject.AddComponent<ItemGameKeoThaUpdate>();
        updateItem.startPos = new Vector3(350, -250, 0);
        // The update item begins at its startPos.
        update.transform.localPosition = updateItem.startPos;
    }

    /// <summary>
    /// Only the live class's VIP banner, under Canvas2.
    /// </summary>
    static void LiveClass()
    {
        LiveClassController live = Add<LiveClassController>("LiveClass", null);
        live.canvas2 = Add<Canvas>("Canvas2", live.transform);
        BannerLiveClassUnlockVIP banner = Add<BannerLiveClassUnlockVIP>("BannerLiveClass", live.canvas2.transform);
        banner.imgBackground = Img("BannerBackground", banner.transform);
        // The close image is the close button's own Image.
        banner.imgClose = Btn("ButtonClose", banner.transform, banner.CloseBanner).GetComponent<Image>();
        banner.audioSource = banner.gameObject.AddComponent<AudioSource>();
        Btn("ButtonRegisterNow", banner.transform, banner.RegisterNow);
    }

    static void GradeClass()
    {
        Transform list = Obj("GradeClass", null).transform;
        List<ItemGradeClassSchool> items = new List<ItemGradeClassSchool>();
        // Three grade items, Grade1 to Grade3.
        for (int i = 1; i <= 3; i++)
        {
            ItemGradeClassSchool item = Add<ItemGradeClassSchool>("Grade" + i, list);
            Set(item, "_img", item.gameObject.AddComponent<Image>());
            Set(item, "_txtName", Label("Name", item.transform, "Lớp " + i));
            Set(item, "_colorSelected", new Color32(255, 220, 90, 255));
            Set(item, "_colorTextFade", new Color32(77, 76, 76, 150));
            // A click selects its own item and unselects the others. items is read at click time,
            // so it holds all three even though later ones are added after this listener.
            item.gameObject.AddComponent<Button>().onClick.AddListener(() => items.ForEach(x =>
            {
                if (x == item)
                {
                    x.ShowSelected();
                }
                else
                {
                    x.ShowUnSelected();
                }
            }));
            items.Add(item);
        }
    }
}
