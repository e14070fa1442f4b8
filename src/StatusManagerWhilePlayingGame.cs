/*
 * Runs one lesson part in the game scene. Start looks up the part's resource record and calls
 * DataGameMapper.StartNewData for it. Setting _StartInstantiateGames to true runs
 * CreateListPartGame, which builds one GameObject per step into listGame, keeps only the entry at
 * serialStep active, and wires each game's callbacks back into this class. Games report scores
 * into APIRequest.instance.upPoint, which PrepareUpPointObj creates. They pause and resume the
 * scene through the intro, sticker and round callbacks, and call NextStep to advance serialStep.
 * Once serialStep passes the last entry, OnPartEnded loads the next scene, and OnDestroy unloads
 * every bundle kept in listAssetBundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuanoLio;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using TracingGame;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using FormationGame;
using StoryGame;

/// <summary>
/// Most members are virtual or protected, so a subclass can replace how steps are loaded, paused
/// and quit. The step index serialStep, listGame and listAssetBundle are the state those members
/// share.
/// </summary>
public class StatusManagerWhilePlayingGame : MonoBehaviour
{
    /// <summary>
    /// Gets the DataGameMapper only when the part's resources are not yet done. CreateListPartGame
    /// destroys it and sets this field to null, so nothing may use it after the step list is built.
    /// </summary>
    public LoadingPanelController loadingPanelController;
    public CustomSpeechRecognizer customSpeechRecognizer;

    public Material newMat2;
    public Transform gameRoot;

    /// <summary>
    /// Parent canvas for the quit panel that CheckAndCreatePanelQuit creates.
    /// </summary>
    public Transform canvas_2;
    public GameObject buttonPause;
    public GameObject btnBack;
    /// <summary>
    /// Shown only when AppConfig's mAllowNextGame is true; hidden otherwise.
    /// </summary>
    public GameObject mCheatNextBtn; //Debug
    public GameObject buttonPanelSkip;
    public GameObject panelQuitPrefab;
    /// <summary>
    /// Its contents are discarded and released once every step has been instantiated.
    /// </summary>
    public RenderTexture videoTexture;

    /// <summary>
    /// Indexed directly by platform code for built-in steps that have no bundle path, so element N
    /// must be the prefab for platform code N. A code past the end of the list throws an
    /// out-of-range exception.
    /// </summary>
    public List<GameObject> GameType;
    public List<GameObject> listCharacter;
    /// <summary>
    /// Turned off together with mDefaultCanvas when a racing extra game loads. Both are turned back
    /// on in OnPartEnded.
    /// </summary>
    public GameObject mDefaultCamera;
    public GameObject mDefaultCanvas;

    /// <summary>
    /// Shown only when jalnenixConfigL1 reports isL1 and isInFirstPart.
    /// </summary>
    [SerializeField] protected GameObject SkipVideoButton;
    [SerializeField] protected GameObject loading;

    /// <summary>
    /// Holds one entry per step, in listStepsId order, so serialStep can index it directly. A
    /// loaded racing extra game is the only step that adds nothing.
    /// </summary>
    protected List<GameObject> listGame = new List<GameObject>();
    /// <summary>
    /// Bundles stay loaded while their instantiated games live. UnloadAllBundle unloads them with
    /// Unload(true), which also destroys the assets loaded from them.
    /// </summary>
    protected List<AssetBundle> listAssetBundle = new List<AssetBundle>();
    /// <summary>
    /// Index of the active step in listGame. It starts at 0, and NextStep raises it by one. A value
    /// equal to listGame.Count means the part is over.
    /// </summary>
    protected int serialStep;

    /// <summary>
    /// Setting true starts CreateListPartGame and at once stores false again, so the getter reads
    /// false afterwards. Every later assignment of true starts another build that appends to
    /// listGame.
    /// </summary>
    public bool _StartInstantiateGames
    {
        get => _startInstantiateGames;
        set
        {
            _startInstantiateGames = value;
            if (_startInstantiateGames)
            {
                _startInstantiateGames = false;
                StartCoroutine(CreateListPartGame());
            }
        }
    }

    protected bool _startInstantiateGames;

    /// <summary>
    /// Coroutines cannot return values, so LoadMiniGame and LoadExtraGame leave their instance
    /// here. CreateListPartGame reads it and resets it to null so the next step starts from null.
    /// </summary>
    protected GameObject mGamePlaceholder;
    /// <summary>
    /// Flipped by OpenGameSub and cleared by ResetSub. UpdateGameSub refreshes the subtitle text
    /// only while it is true.
    /// </summary>
    bool _isShowSub = false;
    [SerializeField]
    private GameSubSchool _gameSubSchool;
    [SerializeField]
    private GameRoundSchool _gameRoundSchool;
    [SerializeField]
    private GameProgressSchool _gameProgressSchool;
    /// <summary>
    /// Read from DataManager in Start. It is used to find the part's resource record and to reload
    /// that part's data after a bundle fails to load.
    /// </summary>
    private int mCurrentPartId = -1;
    /// <summary>
    /// Last round index reported through GetCurrentRound. Every per-round lookup uses mCurrentRound
    /// + 1: the starting -1 gives round 0, and a reported round 2 gives round 3.
    /// </summary>
    private int mCurrentRound = -1;
    /*************************************************
     * Description:
     * Fields to managers intro steps.
     *************************************************/
    private int mGameIdHasNextEndRound;
    /// <summary>
    /// Shared record for the current part, found by part id. Its listStepsId sets the order and
    /// number of steps.
    /// </summary>
    private PartResourcesStatus mCurrentPartResources;
    public IntroPanelController mIntroStep;

    /// <summary>
    /// Shows a sticker between rounds. Its end callback is DoActionAfterShowRoundSticker, which
    /// resumes play.
    /// </summary>
    [SerializeField] RoundStickerPanelController mRoundSticker;
    [SerializeField] GameObject mGuideVnButton;
    [SerializeField] GameObject mReplayQuestion;
    /// <summary>
    /// Plays guide and question audio. mDefaultClip is the fallback when a clip cannot be fetched.
    /// </summary>
    [SerializeField] AudioSource mVoiceSource;
    [SerializeField] AudioClip mDefaultClip;

    [SerializeField] Transform mStickerCanvas;

    /// <summary>
    /// Stores (step, round) pairs whose sticker has already been shown, so each sticker appears at
    /// most once for this component's lifetime.
    /// </summary>
    private List<StickerRoundDisplay> mShowStickerList;

    /// <summary>
    /// The racing extra game is parented here instead of under gameRoot.
    /// </summary>
    public GameObject mExtraPlaceholder;

    /// <summary>
    /// The sticker list is created here, before Start, so it exists before any game can report a
    /// round.
    /// </summary>
    void Awake()
    {
        mShowStickerList = new();
    }

    void Start()
    {
        // _countGame stays -1 until CreateListPartGame sets it to the number of steps. The static
        // download and round counters are zeroed because static values carry over from any earlier
        // scene.
        DataManager.Instance.quanoLioConfig._countGame = -1;
        QuanoLio.DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
        QuanoLio.DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
        QuanoLio.DEFINESchool.CURRENT_ROUND = 0;
        QuanoLio.DEFINESchool.TOTAL_ROUND = 0;
        mCurrentPartId = DataManager.Instance.getIdPart();
        // The record found here backs GetCurrentStepId, PrepareUpPointObj and the step loop. Start
        // reads its statusDoneResources on the next lines.
        mCurrentPartResources = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == mCurrentPartId);
        //Debug
        DataManager.Instance.ResetShowPopup();
        serialStep = 0;

        // The pause button and Escape share one toggle. Opening the quit panel pauses the game,
        // and closing it passes false to OnApplicationPause.
        buttonPause.GetComponent<Button>().onClick.AddListener(() =>
        {
            CheckAndCreatePanelQuit(OnApplicationPause);
        });

        // Registered before any game exists, so the first intro a step requests already has
        // somewhere to return.
        mIntroStep?.RegisterIntroEndCallback(DoActionAfterIntroEnd);

        // Both branches call StartNewData for the part. The else branch also hands the mapper to
        // the loading panel and tells it to track the download.
        if (mCurrentPartResources.statusDoneResources)
        {
            DataGameMapper mDataGameMapper = new DataGameMapper();
            mDataGameMapper.AddInstance(mDataGameMapper);
            mDataGameMapper.StartNewData(mCurrentPartId).Forget();
        }
        else
        {
            DataGameMapper mDataGameMapper = new DataGameMapper();
            mDataGameMapper.AddInstance(mDataGameMapper);
            mDataGameMapper.StartNewData(mCurrentPartId).Forget();
            loadingPanelController.SetCurrentDownloadGames(mDataGameMapper);
            loadingPanelController.isStartGetResourcesGame = true;
        }

        // Stays hidden until CreateListPartGame has built every step and turns it back on.
        buttonPause.SetActive(false);

        //Debug
        if (AppConfig.GetInstance().mAllowNextGame)
        {
            mCheatNextBtn.SetActive(true);
        }
        else
        {
            mCheatNextBtn.SetActive(false);
        }

        // MaterialUpdater runs once here and again after the games are instantiated, so objects
        // created in between are processed too.
        MaterialUpdater mp = new();
        StartCoroutine(mp.UpdateDeprecatedMaterials());

        mRoundSticker?.LoadBg(mCurrentPartId);
        mRoundSticker?.RegisterIntroEndCallback(DoActionAfterShowRoundSticker);
        
        // Fetches round data for the round display that UpdateRoundGame feeds.
        _gameRoundSchool.FetchDataRound();
    }

    public virtual void ShowLoading(bool _isShow)
    {
        if (loading)
        {
            loading.SetActive(_isShow);
        }
    }

    /// <summary>
    /// The button appears only in the first part of level 1, and only when the reference is
    /// assigned.
    /// </summary>
    public virtual void ShowSkipVideoButton()
    {
        if (DataManager.Instance.jalnenixConfigL1.isL1 && DataManager.Instance.jalnenixConfigL1.isInFirstPart
                                                       && SkipVideoButton)
        {
            SkipVideoButton.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing outside the game scene or while the quit panel is open, so the skip button
    /// stays as it was in those cases.
    /// </summary>
    public virtual void HideSkipVideoButton()
    {
        if (!Define.getNameScene().Equals(Define.SCENE_GAME))
        {
            return;
        }

        if (GameObject.FindGameObjectWithTag("PanelQuit"))
        {
            return;
        }

        if (SkipVideoButton)
        {
            SkipVideoButton.SetActive(false);
        }
    }

    /// <summary>
    /// On Android the back key arrives as KeyCode.Escape, so it opens or closes the quit panel like
    /// the pause button does.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CheckAndCreatePanelQuit(OnApplicationPause);
        }
    }

    /// <summary>
    /// Loads a bundle from disk and instantiates its "MiniGame" prefab, inactive, under parent. The
    /// instance is handed back through mGamePlaceholder. If the bundle won't load, the file is
    /// deleted, the part is marked not done and its data is fetched again, and the load is retried
    /// once. If the retry fails too, mGamePlaceholder is left as it was, which the caller has set
    /// to null.
    /// </summary>
    public virtual IEnumerator LoadMiniGame(string bundleDatapath, Transform parent, string bundleId)
    {
        // Frees assets that nothing references before a new bundle is loaded.
        Resources.UnloadUnusedAssets();
        AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
        yield return assetBundleRequest;
        var myLoadedAssetBundle = assetBundleRequest.assetBundle;
        if (myLoadedAssetBundle == null)
        {
            DeletedFile(bundleDatapath).Forget();
            
            // The retry runs only when the part list has entries. WaitUntil has no timeout, so the
            // coroutine waits for as long as statusDoneResources stays false.
            if(LessonAndPartIdentity.partIdentity is {Count: > 0})
            {
                int idPart = mCurrentPartId;
                var partResources = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == idPart);

                partResources.statusDoneResources = false;
                
                DataGameMapper dataGameMapper = new DataGameMapper();
                dataGameMapper.StartNewData(idPart, true).Forget();
                // Waits until the refetch sets statusDoneResources back to true.
                yield return new WaitUntil(() => partResources.statusDoneResources == true);
                
                assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
                yield return assetBundleRequest;
                myLoadedAssetBundle = assetBundleRequest.assetBundle;
            }
        }

        if (myLoadedAssetBundle != null)
        {
            // The bundle must contain a GameObject asset named exactly "MiniGame".
            AssetBundleRequest gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("MiniGame");
            yield return gameLoadingRequest;
            GameObject gameLoadingPrefab = gameLoadingRequest.asset as GameObject;
            if (gameLoadingPrefab != null)
            {
                mGamePlaceholder = Instantiate(gameLoadingPrefab, parent.transform);
                mGamePlaceholder.gameObject.name = "MiniGame";
                mGamePlaceholder.gameObject.SetActive(false);
                // The bundle is kept only when its prefab was instantiated. Otherwise it is
                // unloaded along with all its assets.
                listAssetBundle.Add(myLoadedAssetBundle);
            }
            else
            {
                myLoadedAssetBundle.Unload(true);
            }
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Opens the file with Truncate and FileShare.None, which empties it and fails if another
    /// handle holds it. Only after that open succeeds is the file closed and deleted. Callers start
    /// this with Forget, so exceptions thrown here go to UniTask's unhandled-exception path and do
    /// not stop the calling coroutine.
    /// </summary>
    protected async virtual UniTaskVoid DeletedFile(string bundleDatapath)
    {
        FileInfo fileInfo = new FileInfo(bundleDatapath);
        FileStream fileStream = null;
        try
        {
            fileStream = fileInfo.Open(FileMode.Truncate, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException e)
        {
            // The finally block still runs after this throw, and there fileStream is null, so the
            // file is kept and only an error is logged.
            throw new IOException(String.Concat("DeletedFile Exeption: ", bundleDatapath));
        }
        finally
        {
            if (fileStream != null)
            {
                Debug.LogError("LoadMiniGame CheckFile CLOSE File");
                fileStream.Close();

                try
                {
                    if (File.Exists(bundleDatapath))
                    {
                        // The Exists check guards the delete for the case where the file was
                        // removed while it was open.
                        File.Delete(bundleDatapath);
                    }
                }
                catch (Exception exception)
                {
                    throw new NullReferenceException(string.Concat("DeletedFile Exeption: ", bundleDatapath, ", ",
                        exception.Message));
                }
            }
            else
            {
                Debug.LogError("LoadMiniGame CheckFile File is Null");
            }
        }

        await UniTask.Delay(10);
    }

    /// <summary>
    /// Handles only the tracing and racing platforms; any other code loads nothing and leaves
    /// mGamePlaceholder untouched. Both branches use LoadMiniGame's delete, refetch and retry-once
    /// pattern, except there is no check that the part list is non-empty. Tracing ends through
    /// NextStep and moves to the next step. Racing ends through OnExtraGameDone and ends the whole
    /// part.
    /// </summary>
    protected virtual IEnumerator LoadExtraGame(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        AssetBundleCreateRequest assetBundleRequest;
        AssetBundle myLoadedAssetBundle = null;

        if (platformID == eGamePlatform.G_PLATFORM_EXTRA_TRACING)
        {
            assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
            yield return assetBundleRequest;
            myLoadedAssetBundle = assetBundleRequest.assetBundle;
            if (myLoadedAssetBundle == null)
            {
                DeletedFile(bundleData).Forget();

                int idPart = mCurrentPartId;
                var partResources = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == idPart);
                partResources.statusDoneResources = false;

                DataGameMapper dataGameMapper = new DataGameMapper();
                dataGameMapper.StartNewData(idPart, true).Forget();
                yield return new WaitUntil(() => partResources.statusDoneResources == true);
                assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                yield return assetBundleRequest;
                myLoadedAssetBundle = assetBundleRequest.assetBundle;
            }

            if (myLoadedAssetBundle != null)
            {
                var gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("TracingGame");
                yield return gameLoadingRequest;

                GameObject gameLoadingPrefab = gameLoadingRequest.asset as GameObject;
                if (gameLoadingPrefab != null)
                {
                    mGamePlaceholder = Instantiate(gameLoadingPrefab, parent.transform);
                    // The game manager gets the bundle so it can load its own assets from it. The
                    // same bundle also goes into listAssetBundle so that UnloadAllBundle frees it.
                    mGamePlaceholder.GetComponent<TracingGame.GameManager>().SetBundleData(myLoadedAssetBundle);
                    mGamePlaceholder.GetComponent<TracingGame.GameManager>().SetGameID(gameID);
                    mGamePlaceholder.GetComponent<TracingGame.GameManager>().RegisterEndgame(NextStep);
                    mGamePlaceholder.GetComponent<TracingGame.GameManager>().RegisterUpPointHandler(SetGamePointObject);
                    mGamePlaceholder.GetComponent<TracingGame.GameManager>()
                        .RegisterUpFinalPointHandler(SetFinalGameScore);
                    listAssetBundle.Add(myLoadedAssetBundle);

                    mGamePlaceholder.gameObject.name = "GameExtraTracing";
                }
                else
                {
                    myLoadedAssetBundle.Unload(true);
                }
            }
        }

        else if (platformID == eGamePlatform.G_PLATFORM_EXTRA_RACING)
        {
            assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
            yield return assetBundleRequest;
            myLoadedAssetBundle = assetBundleRequest.assetBundle;

            if (myLoadedAssetBundle == null)
            {
                DeletedFile(bundleData).Forget();

                int idPart = mCurrentPartId;
                var partResources =
                    LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == idPart);
                partResources.statusDoneResources = false;

                DataGameMapper dataGameMapper = new DataGameMapper();
                dataGameMapper.StartNewData(idPart, true).Forget();
                yield return new WaitUntil(() => partResources.statusDoneResources == true);
                assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                yield return assetBundleRequest;
                myLoadedAssetBundle = assetBundleRequest.assetBundle;
            }

            if (myLoadedAssetBundle != null)
            {
                var gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("GameExtra");
                yield return gameLoadingRequest;

                GameObject gameLoadingPrefab = gameLoadingRequest.asset as GameObject;
                if (gameLoadingPrefab != null)
                {
                    // The parent argument is not used here: racing games always go under
                    // mExtraPlaceholder.
                    mGamePlaceholder = Instantiate(gameLoadingPrefab, mExtraPlaceholder.transform);
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().SetBundleData(myLoadedAssetBundle);
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().SetGameID(gameID);
                    // When a racing game ends, OnExtraGameDone ends the part without visiting any
                    // remaining steps.
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>().RegisterEndgame(OnExtraGameDone);
                    mGamePlaceholder.GetComponent<RacingGame.GameManager>()
                        .RegisterUpPointHandler(SetGamePointObject);

                    mGamePlaceholder.GetComponent<RacingGame.GameManager>()
                        .RegisterUpFinalPointHandler(SetFinalGameScore);
                    listAssetBundle.Add(myLoadedAssetBundle);

                    mGamePlaceholder.name = "GameExtra";
                }
                else
                {
                    myLoadedAssetBundle.Unload(true);
                }
            }
        }
    }

    /// <summary>
    /// True for the two platforms that LoadExtraGame handles.
    /// </summary>
    protected bool IsExtraGame(eGamePlatform platform)
    {
        if (platform == eGamePlatform.G_PLATFORM_EXTRA_RACING ||
            platform == eGamePlatform.G_PLATFORM_EXTRA_TRACING)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the story bundle synchronously, so the frame waits for the disk read. Unlike the other
    /// loaders it has no retry. It returns null when the platform is not STORY_LVL3, when the
    /// bundle fails to load, or when the bundle has no "StoryGameCtrl" prefab.
    /// </summary>
    protected virtual GameObject LoadStoryLvl3Game(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        if (platformID == eGamePlatform.G_PLATFORM_STORY_LVL3)
        {
            AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(bundleData);

            if (myLoadedAssetBundle == null)
            {
                return null;
            }

            var gameLoadingPrefab = myLoadedAssetBundle.LoadAsset<GameObject>("StoryGameCtrl");
            if (gameLoadingPrefab != null)
            {
                GameObject mStorty = Instantiate(gameLoadingPrefab, parent);
                // Created inactive; NextStep activates it when its step comes up.
                mStorty.SetActive(false);
                StoryCtrl storyControll = mStorty.GetComponent<StoryCtrl>();
                storyControll.AssignBundle(myLoadedAssetBundle);
                storyControll.SetGameID(gameID);
                storyControll.RegisterEndgame(NextStep);
                storyControll.RegisterUpPointHandler(SetGamePointObject);
                storyControll.RegisterUpFinalPointHandler(SetFinalGameScore);
                // All story steps share the scene's speech recognizer.
                storyControll.customSpeechRecognizer = customSpeechRecognizer;
                listAssetBundle.Add(myLoadedAssetBundle);
                mStorty.name = "StoryGameCtrl";
                return mStorty;
            }
            else
            {
                myLoadedAssetBundle.Unload(true);
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds listGame in step order and then starts the first step. Each step id is mapped to a
    /// platform code and a bundle path. Bundle paths are loaded through LoadExtraGame,
    /// LoadStoryLvl3Game, GameLoader or LoadMiniGame. An empty path instantiates a built-in prefab.
    /// Every game is created inactive with its end, score, intro and round callbacks pointing back
    /// here. Only after the whole list exists do the loading panel, progress bar and pause button
    /// change.
    /// </summary>
    public virtual IEnumerator CreateListPartGame()
    {
        // The score structure must exist before any game is created, because score callbacks look
        // up their step's entry by id and would fail if it were missing.
        PrepareUpPointObj();
        yield return new WaitForSeconds(0.2f);
        PartResourcesStatus getPartResources = mCurrentPartResources;

        for (int i = 0; i < getPartResources.listStepsId.Count; i++)
        {
            int platform_id = 0;
            int game_id = getPartResources.listStepsId[i];
            // Looks up the pool by the step id's text. A step with no pool entry throws
            // KeyNotFoundException and stops the build.
            string path = GameDataPool.resources[game_id.ToString()].mBundleDataPath;
            // The platform code is the integer before the first dot of platform_code. For example,
            // "12.3" gives 12, and text that is not a number throws FormatException.
            platform_id = int.Parse(APIRequest.instance.dicData[getPartResources.listStepsId[i].ToString()]
                .platform_code.Split('.')[0]);

            // A non-empty path means the step comes from a downloaded bundle. An empty path means
            // it is built into the app.
            if (!String.IsNullOrEmpty(path))
            {
                if (IsExtraGame((eGamePlatform) platform_id))
                {
                    yield return StartCoroutine(LoadExtraGame((eGamePlatform) platform_id, getPartResources.listStepsId[i],
                        path, gameRoot));

                    // A racing extra game that loaded is not added to listGame. The default camera
                    // and canvas are turned off so the game's own view is used. Any other extra
                    // game takes its step's entry, null when it failed to load.
                    if (platform_id == (int) eGamePlatform.G_PLATFORM_EXTRA_RACING && mGamePlaceholder)
                    {
                        mDefaultCamera.SetActive(false);
                        mDefaultCanvas.SetActive(false);
                    }
                    else
                    {
                        listGame.Add(mGamePlaceholder);
                        mGamePlaceholder?.SetActive(false);
                        mGamePlaceholder = null;
                    }
                }
                else if (platform_id == (int) eGamePlatform.G_PLATFORM_STORY_LVL3)
                {
                    GameObject Story = LoadStoryLvl3Game((eGamePlatform) platform_id, getPartResources.listStepsId[i],
                        path, gameRoot);
                    // A null is added when the story package or its prefab fails to load. That
                    // keeps the indexes aligned, and every use of listGame skips a null entry.
                    listGame.Add(Story);
                }
                else if (platform_id >= (int) eGamePlatform.G_PLATFORM_MINI_GAME)
                {
                    AssetBundle bundle = GameLoader.Instance.GetAssetBundle(path);
                    if (bundle == null)
                    {
                        // As with a story that fails to load, the step keeps a null entry.
                        listGame.Add(null);
                        continue;
                    }
                    // GameLoader creates the game from an already loaded bundle. The callbacks are
                    // registered before SetupGame, so they are in place when setup runs.
                    IBigGame instanceGame =
                        GameLoader.Instance.LoadGame(bundle, (eGamePlatform) platform_id, gameRoot);

                    instanceGame.SetGameID(getPartResources.listStepsId[i]);
                    instanceGame.SetAssetBundle(bundle);
                    instanceGame.RegisterEndgame(NextStep);
                    instanceGame.RegisterUpPointHandler(SetGamePointObject);
                    instanceGame.RegisterUpFinalPointHandler(SetFinalGameScore);
                    instanceGame.SetupGame();
                    instanceGame.gameObject.SetActive(false);
                    listGame.Add(instanceGame.gameObject);
                }
                else
                {
                    // Bundle-based codes below G_PLATFORM_MINI_GAME load through LoadMiniGame and
                    // are then treated as EduMiniGame packages.
                    yield return StartCoroutine(LoadMiniGame(path, gameRoot, game_id.ToString()));

                    // The step keeps a null entry when its package fails or has no EduMiniGame, so
                    // the indexes stay aligned.
                    listGame.Add(null);
                    if (mGamePlaceholder != null)
                    {
                        var eduMiniGame = mGamePlaceholder.GetComponent<MiniGameFrameWork.EduMiniGame>();
                        if (eduMiniGame != null)
                        {
                            eduMiniGame.SetGameId(getPartResources.listStepsId[i]);
                            // Every EduMiniGame step gets the same 600-second limit, whatever it
                            // was built with.
                            eduMiniGame.mLimitTime = 600f;
                            eduMiniGame.RegisterEndgame(NextStep);
                            eduMiniGame.RegisterUpPointHandler(SetGamePointObject);
                            eduMiniGame.RegisterUpFinalPointHandler(SetFinalGameScore);
                            eduMiniGame.RegisterIntroStateCallback(StartIntroByStep);
                            eduMiniGame.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            eduMiniGame.RegisterGetRoundCallback(GetCurrentRound);
                            eduMiniGame.mIspeakHandler?.SetSpeechPlugin(customSpeechRecognizer);
                            // The placeholder becomes the step's entry only when the instance has
                            // an EduMiniGame. An instance without one stays in the scene but is
                            // never listed.
                            listGame[listGame.Count - 1] = mGamePlaceholder;
                        }

                        mGamePlaceholder = null;
                    }
                }
            }
            else
            {
                GameObject instanceGame = null;
                if (platform_id == (int) eGamePlatform.G_PLATFORM_VIETCHU_BANNAU)
                {
                    // This platform's prefab is loaded from Resources instead of GameType.
                    instanceGame = Instantiate(Resources.Load<GameObject>("GameVietChuNew_Resource"), gameRoot);
                }
                else
                {
                    instanceGame = Instantiate(GameType[platform_id], gameRoot);
                }

                // Each platform exposes its id and callbacks on a different component, so wiring
                // is done case by case. Platforms not listed get no id, and cases with no null
                // check throw if the component is missing.
                switch (platform_id)
                {
                    case (int) eGamePlatform.G_PLATFORM_LVL1_2:
                        Game_1_Demo.BindingDatasGame1 game1 = instanceGame.GetComponent<Game_1_Demo.BindingDatasGame1>();
                        if (game1 != null)
                        {
                            game1.gameID = getPartResources.listStepsId[i];
                            game1.RegisterIntroStateCallback(StartIntroByStep);
                            game1.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            game1.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_LVL_2_3:
                        Game_2.BindingDatasGame2 game2 = instanceGame.GetComponent<Game_2.BindingDatasGame2>();
                        if (game2)
                        {
                            game2.gameID = getPartResources.listStepsId[i];
                            game2.RegisterIntroStateCallback(StartIntroByStep);
                            game2.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            game2.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_LVL_4:
                        instanceGame.GetComponent<Game_4.BindingDatasGame4>().gameID =
                            getPartResources.listStepsId[i];
                        break;
                    case (int) eGamePlatform.G_PLATFORM_DRAG_AND_DROP:
                        GameKeoThaController keothaController = instanceGame.GetComponent<GameKeoThaController>();
                        if (keothaController)
                        {
                            keothaController.gameId = getPartResources.listStepsId[i];
                            keothaController.RegisterIntroStateCallback(StartIntroByStep);
                            keothaController.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            keothaController.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_POINT_TYPE_1:
                        GameSpeechController gameSpeech1 =
                            instanceGame.GetComponentInChildren<GameSpeechController>(true);
                        if (gameSpeech1)
                        {
                            gameSpeech1.gameId = getPartResources.listStepsId[i];
                            // Both speech platforms use GameSpeechController; this flag is the
                            // only thing that tells them apart, true here and false for
                            // POINT_TYPE_2.
                            gameSpeech1.ISpeakLoai1 = true;
                            gameSpeech1.RegisterIntroStateCallback(StartIntroByStep);
                            gameSpeech1.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            gameSpeech1.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;

                    case (int) eGamePlatform.G_PLATFORM_POINT_TYPE_2:
                        GameSpeechController gameSpeech2 =
                            instanceGame.GetComponentInChildren<GameSpeechController>(true);
                        if (gameSpeech2)
                        {
                            gameSpeech2.gameId = getPartResources.listStepsId[i];
                            gameSpeech2.ISpeakLoai1 = false;
                            gameSpeech2.RegisterIntroStateCallback(StartIntroByStep);
                            gameSpeech2.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            gameSpeech2.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;

                    case (int) eGamePlatform.G_PLATFORM_VIDEO:
                        VideoGame videoGame = instanceGame.GetComponent<VideoGame>();
                        if (videoGame)
                        {
                            videoGame.gameId = getPartResources.listStepsId[i];
                            // Video steps register only the intro callback; they report no rounds.
                            videoGame.RegisterIntroStateCallback(StartIntroByStep);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_VIETCHU_BANNAU:
                        instanceGame.GetComponent<NumberController>().gameId = getPartResources.listStepsId[i];
                        break;

                    case (int) eGamePlatform.G_PLATFORM_LVL_2_7:
                        instanceGame.GetComponent<Game2NewController>().gameId = getPartResources.listStepsId[i];
                        break;

                    case (int) eGamePlatform.G_PLATFORM_LVL_1_12:
                        BindingDatasGame12 game12 = instanceGame.GetComponent<BindingDatasGame12>();
                        if (game12)
                        {
                            game12.gameID = getPartResources.listStepsId[i];
                            game12.RegisterIntroStateCallback(StartIntroByStep);
                            game12.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            game12.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_LVL_2_14:
                        GameFlashCardManager flashCard = instanceGame.GetComponent<GameFlashCardManager>();
                        if (flashCard)
                        {
                            flashCard.gameID = mGameIdHasNextEndRound;
                            flashCard.gameID = getPartResources.listStepsId[i];
                            flashCard.RegisterIntroStateCallback(StartIntroByStep);
                            flashCard.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            flashCard.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                    case (int) eGamePlatform.G_PLATFORM_LVL_L2_15:
                        instanceGame.GetComponent<GameThuyetTrinhManager>().gameID = getPartResources.listStepsId[i];
                        break;

                    case (int) eGamePlatform.G_PLATFORM_REMOTE_VIDEO:
                        instanceGame.GetComponent<VideoGame>().gameId = getPartResources.listStepsId[i];
                        break;

                    case (int) eGamePlatform.G_PLATFORM_STORY_FLASHCARD:
                        GameFlashCardStoryController flashCardStory =
                            instanceGame.GetComponent<GameFlashCardStoryController>();
                        if (flashCardStory)
                        {
                            flashCardStory.gameID = mGameIdHasNextEndRound;
                            flashCardStory.gameID = getPartResources.listStepsId[i];
                            flashCardStory.RegisterIntroStateCallback(StartIntroByStep);
                            flashCardStory.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            flashCardStory.RegisterGetRoundCallback(GetCurrentRound);
                        }

                        break;
                }

                // Each built-in step is listed whether or not its component was found.
                listGame.Add(instanceGame);
            }
        }

        // Done once all steps exist, so any earlier contents of the video texture are dropped.
        videoTexture.DiscardContents();
        videoTexture.Release();

        loadingPanelController.OnListGameLoadingDone();
        // Published step count; DoActionAfterShowRoundSticker reads it to decide whether a sticker
        // ends a single-step part.
        DataManager.Instance.quanoLioConfig._countGame = listGame.Count;
        if (DataManager.Instance.quanoLioConfig._isShowProgressGame)
        {
            // The progress bar is sized to the number of steps and starts at serialStep, which is
            // still 0 here.
            _gameProgressSchool.InitData(listGame.Count);
            _gameProgressSchool.ShowCurrentProgressGame(serialStep);
        }
        else
        {
            _gameProgressSchool.gameObject.SetActive(false);
        }
        
        if (listGame.Count > 0)
        {
            
            // Only step 0 is activated; NextStep activates each later step in turn.
            listGame[0]?.SetActive(true);
            if (listGame[0] != null && listGame[0].CompareTag("Video"))
            {
                // A video step starts without the guide and replay buttons, and its volume setting
                // is taken from the part info.
                ShowIntroGuideBtn(false);
                ShowIntroReplayBtn(false);
                UpdateVolumeVideo(0);
            }

            var eduMiniGame = listGame[0]?.GetComponent<MiniGameFrameWork.EduMiniGame>();
            if (eduMiniGame)
            {
                // An EduMiniGame gets 0.1 seconds of scaled time after activation before its intro
                // starts.
                yield return new WaitForSeconds(0.1f);
                eduMiniGame.StartIntro();
            }
        }
        else
        {
            yield return null;
        }

        loadingPanelController.panelLoading.gameObject.SetActive(false);
        // The loading panel and its controller are destroyed once the list is ready, and the field
        // is cleared on the next lines.
        Destroy(loadingPanelController.panelLoading.gameObject);
        Destroy(loadingPanelController);
        PopupManager.HideAll();
        loadingPanelController = null;

        // Play can now be paused, since every step exists.
        buttonPause.SetActive(true);
        
        MaterialUpdater mp = new();
        StartCoroutine(mp.UpdateDeprecatedMaterials());
        
        // Runs after instantiation, so every renderer created from the bundles is found.
        ChangeShaderTypeOnSpineAnim();
    }

    /// <summary>
    /// Searches gameRoot, inactive objects included. Materials using the "Spine/Skeleton" shader
    /// are switched to "Sprites/Default". Particle systems whose name contains "starexplosion", in
    /// any case, and that have children get newMat2 and a first burst of 5 particles. The changes
    /// go through sharedMaterial, so every renderer using the same material asset sees them.
    /// </summary>
    protected virtual void ChangeShaderTypeOnSpineAnim()
    {
        Shader _spineShader = Shader.Find("Sprites/Default");
        
        MeshRenderer[] meshRenderers = gameRoot.GetComponentsInChildren<MeshRenderer>(true);

        if (meshRenderers is {Length: > 0})
        {
            // One try wraps the whole loop, so the first exception logs and skips every renderer
            // after it.
            try
            {
                foreach (var spine_renderer in meshRenderers)
                {
                    if (spine_renderer.sharedMaterial != null && spine_renderer.sharedMaterial.shader != null)
                    {
                        if ("Spine/Skeleton".Equals(spine_renderer.sharedMaterial.shader.name))
                        {
                            spine_renderer.sharedMaterial.shader = _spineShader;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

        }


        ParticleSystem[] particleRenderers = gameRoot.GetComponentsInChildren<ParticleSystem>(true);

        if (particleRenderers is {Length: > 0})
        {
            try
            {
                foreach (var particleSystem in particleRenderers)
                {
                    if (particleSystem.gameObject.name.ToLower().Contains("starexplosion") && particleSystem.transform.childCount > 0)
                    {
                        particleSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial = newMat2;
                        
                        // GetBurst(0) throws when the system has no bursts; the catch below logs
                        // it and ends the particle loop.
                        ParticleSystem.Burst mBurst = particleSystem.emission.GetBurst(0);
                        mBurst.count = 5;
                        particleSystem.emission.SetBurst(0, mBurst);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    /// <summary>
    /// Creates a fresh upPoint with one StepInfo per step id, keyed by the id's text. Four
    /// platforms start at 100 points and code 16 at 1; every other code keeps StepInfo's default.
    /// If an id repeats, the first StepInfo is kept and only its result dictionary is replaced
    /// again.
    /// </summary>
    private void PrepareUpPointObj()
    {
        PartResourcesStatus getPartResources = mCurrentPartResources;

        APIRequest.instance.upPoint = new UpPoint();
        APIRequest.instance.upPoint.steps = new Dictionary<string, StepInfo>();

        for (int i = 0; i < getPartResources.listStepsId.Count; i++)
        {
            StepInfo _step = new StepInfo();
            var platform_id = int.Parse(APIRequest.instance.dicData[getPartResources.listStepsId[i].ToString()]
                .platform_code.Split('.')[0]);
            switch (platform_id)
            {
                case (int) eGamePlatform.G_PLATFORM_LVL_2_7:
                case (int) eGamePlatform.G_PLATFORM_LVL_2_14:
                case (int) eGamePlatform.G_PLATFORM_LVL_L2_15:
                case (int) eGamePlatform.G_PLATFORM_REMOTE_VIDEO:
                    _step.point = 100;
                    break;
                case 16:
                    _step.point = 1;
                    break;
            }

            if (!APIRequest.instance.upPoint.steps.ContainsKey(getPartResources.listStepsId[i].ToString()))
            {
                APIRequest.instance.upPoint.steps.Add(getPartResources.listStepsId[i].ToString(), _step);
            }

            // Each step starts with an empty per-round result map, including a duplicate id whose
            // StepInfo was kept.
            APIRequest.instance.upPoint.steps[getPartResources.listStepsId[i].ToString()].result =
                new Dictionary<string, InfoPerRound>();
        }
    }

    /// <summary>
    /// Stores one entry per turn under the game's id. A later report for the same turn replaces the
    /// earlier one. An id that PrepareUpPointObj did not add throws KeyNotFoundException.
    /// </summary>
    public virtual void SetGamePointObject(int gameId, int turn, string turnContent, int score, int time,
        string typeGame, string rateTimeOut)
    {
        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(turn.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result[turn.ToString()] =
                CreateInfoPerRound(turnContent, score);
        }
        else
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(turn.ToString(),
                CreateInfoPerRound(turnContent, score));
        }
    }
    
    /// <summary>
    /// Overwrites the starting point set in PrepareUpPointObj with the game's final score.
    /// </summary>
    public virtual void SetFinalGameScore(int gameId, int finalScore, int time, string typeGame, string rateTimeOut)
    {
        APIRequest.instance.upPoint.steps[gameId.ToString()].point = finalScore;
    }
    
    private InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        InfoPerRound infoPerRound = new InfoPerRound();
        infoPerRound.content = contentString;
        infoPerRound.point = point;
        return infoPerRound;
    }

    /*************************************************
     * Description:
     * Methods to managers intro steps.
     * According to partID or stepID.
     **************************************************/

    private void StartIntroByStep(int stepId)
    {
        if (mIntroStep)
        {
            if (APIRequest.instance.IsExistsStepAudioVnInPart(stepId))
            {
                OnApplicationPause(true);
                mIntroStep.Init(stepId);
            }
        }
    }

    /// <summary>
    /// Uses the same test as StartIntroByStep but only answers it, without pausing or showing
    /// anything.
    /// </summary>
    public bool isExistIntro(int stepId)
    {
        if (mIntroStep && APIRequest.instance.IsExistsStepAudioVnInPart(stepId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subtitles are cleared on every round change. A sticker is shown only when one is configured
    /// for the pair and has not been shown yet. The pair is recorded before Init, so a repeated
    /// round report cannot show it twice. All audio and the game are paused until
    /// DoActionAfterShowRoundSticker resumes them.
    /// </summary>
    private void ShowStickerByStepAndRound(int stepId, int round)
    {
        if (mRoundSticker)
        {
            ResetSub();
            if (APIRequest.instance.IsExistsStickerInStepAndRound(stepId, round) &&
                !IsStickerDisplayed(stepId, round))
            {
                mShowStickerList.Add(new StickerRoundDisplay()
                {
                    stepId = stepId,
                    roundId = round
                });
                AudioListener.pause = true;
                OnApplicationPause(true);
                mRoundSticker.Init(stepId, round);
            }
        }
        else
        {
            ResetSub();
            Debug.LogError("null Round Sticker");
        }
    }

    private bool IsStickerDisplayed(int stepId, int round)
    {
        if (mShowStickerList != null && mShowStickerList.Count > 0)
        {
            if (mShowStickerList.Exists(x => x.stepId == stepId && x.roundId == round))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Games report their round here. The buttons and the round display are refreshed, and both use
    /// mCurrentRound + 1.
    /// </summary>
    private void GetCurrentRound(int stepId, int round)
    {
        mCurrentRound = round;
        CheckUIByRound();
        UpdateRoundGame();
    }

    /// <summary>
    /// True when the current step's platform is LVL_2_14, L2_15 or REMOTE_VIDEO. A step id missing
    /// from dicData gives false.
    /// </summary>
    private bool IsUpPointExtraGames()
    {
        int serial = GetCurrentStepId();
        if (APIRequest.instance.dicData.ContainsKey(serial.ToString()))
        {
            var platformID = int.Parse(APIRequest.instance.dicData[serial.ToString()]
                .platform_code.Split('.')[0]);
            if (platformID == (int)eGamePlatform.G_PLATFORM_LVL_2_14
                || platformID == (int)eGamePlatform.G_PLATFORM_LVL_L2_15
                || platformID == (int)eGamePlatform.G_PLATFORM_REMOTE_VIDEO
                )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns 0 when serialStep is outside the list, for example once it equals Count after the
    /// last step. Callers then look up step 0.
    /// </summary>
    private int GetCurrentStepId()
    {
        PartResourcesStatus getPartResources = mCurrentPartResources;
        int stepId = 0;
        if (getPartResources.listStepsId.Count > 0 &&
            serialStep >= 0
            && serialStep <= getPartResources.listStepsId.Count - 1
           )
        {
            stepId = getPartResources.listStepsId[serialStep];
        }
        return stepId;
    }

    /// <summary>
    /// Skipping ends the current step just as if it had finished.
    /// </summary>
    public virtual void OnClickSkipVideoButton()
    {
        int serial = GetCurrentStepId();

        NextStep(serial);
    }

    /// <summary>
    /// The argument is not read: the next step is always serialStep + 1, whichever game calls.
    /// Nothing happens while the quit panel is open. The loop activates the new step and hides
    /// every other one. Once serialStep reaches Count, the first pass hides entry 0, calls
    /// OnPartEnded and stops. For example, with 3 steps, going from 2 to 3 ends the part. With an
    /// empty list the loop does not run.
    /// </summary>
    public virtual void NextStep(int idGame)
    {
        if (GameObject.FindGameObjectWithTag("PanelQuit"))
        {
            return;
        }

        serialStep++;
        for (int i = 0; i < listGame.Count; i++)
        {
            if (serialStep < listGame.Count)
            {
                if (i == serialStep)
                {
                    listGame[i]?.SetActive(true);
                    // Per-step refresh: progress, subtitles, round display and video volume, then
                    // the mini-game intro if there is one.
                    _gameProgressSchool.ShowCurrentProgressGame(serialStep);
                    ResetSub();
                    UpdateRoundGame();
                    UpdateVolumeVideo(i);
                    StartCoroutine(WaitToIntroMiniGame(listGame[i]));
                    if (listGame[i] != null && listGame[i].CompareTag("Video"))
                    {
                        // Video steps hide the pause button and the round buttons; every other
                        // step shows the pause button.
                        buttonPause.SetActive(false);
                        ShowIntroGuideBtn(false);
                        ShowIntroReplayBtn(false);
                    }
                    else
                    {
                        buttonPause.SetActive(true);
                    }
                }
                else
                {
                    listGame[i]?.SetActive(false);
                }
            }
            else
            {
                listGame[i]?.SetActive(false);
                OnPartEnded();
                break;
            }
        }
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time and then starts the intro, but only when the object has an
    /// EduMiniGame. A null object does nothing.
    /// </summary>
    private IEnumerator WaitToIntroMiniGame(GameObject mMiniGame)
    {
        var eMinigame = mMiniGame?.GetComponent<MiniGameFrameWork.EduMiniGame>();

        if (eMinigame)
        {
            yield return new WaitForSeconds(0.1f);
            eMinigame.StartIntro();
        }
    }

    private void ContinueAStep()
    {
        OnContinueAction();
    }

    /// <summary>
    /// Resumes play first and then resets the intro panel for its next use.
    /// </summary>
    private void DoActionAfterIntroEnd(int currentStepId)
    {
        ContinueAStep();
        mIntroStep.ResetPanel();
    }
    /// <summary>
    /// Refreshes the subtitle text for the current round only while subtitles are shown. A round
    /// without configuration clears and hides them.
    /// </summary>
    public void UpdateGameSub()
    {
        int serial = GetCurrentStepId();
        var round = mCurrentRound + 1;
        if (APIRequest.instance.IsExistsStepAndRound(serial, round))
        {
            string ivVn, ivEn;
            ivEn = APIRequest.instance.getRoundSubEn(serial, round);
            ivVn = APIRequest.instance.getRoundSubVn(serial, round);
            if (_isShowSub)
            {
                _gameSubSchool.InitData(ivEn, ivVn);
            }
        }
        else
        {
            ResetSub();
        }
    }
    /// <summary>
    /// Resumes play after a sticker. A part with at most one step can end here. In one-sticker mode
    /// it advances when CURRENT_ROUND equals TOTAL_ROUND; otherwise only once CURRENT_ROUND is past
    /// it. For example, with TOTAL_ROUND 3 the first mode advances at round 3 and the second at
    /// round 4.
    /// </summary>
    private void DoActionAfterShowRoundSticker(int currentStepId)
    {
        ContinueAStep();
        mRoundSticker?.ResetPanel();

        if (DataManager.Instance.quanoLioConfig._countGame <= 1)
        {
            if (DataManager.Instance.quanoLioConfig.isOneGameOneSticker)
            {
                if (DEFINESchool.CURRENT_ROUND == DEFINESchool.TOTAL_ROUND)
                {
                    NextStep(mGameIdHasNextEndRound);
                }
            }
            else
            {
                if (DEFINESchool.CURRENT_ROUND > DEFINESchool.TOTAL_ROUND)
                {
                    NextStep(mGameIdHasNextEndRound);
                }
            }
        }
    }

    /// <summary>
    /// Turns the default view back on, since a racing game may have turned it off, and then leaves
    /// the scene.
    /// </summary>
    public void OnPartEnded()
    {
        mDefaultCamera.SetActive(true);
        mDefaultCanvas.SetActive(true);
        
        GoToPartRatingScene();
    }

    /// <summary>
    /// Starts the score upload without waiting for it. Time scale is reset to 1, because a paused
    /// scene would otherwise carry timeScale 0 into the next one. isPartFinal picks the rating
    /// scene or home.
    /// </summary>
    private void GoToPartRatingScene()
    {
        IntroGamesController.UpPointByPart().Forget();
        
        Time.timeScale = 1;
        SoundManager.instance.PlayFxAndMusic();
        DataManager.Instance.jalnenixKeyBool.isFromSceneGame = true;
        if (DataManager.Instance.jalnenixKeyBool.isPartFinal)
        {
            DEFINESchool.LoadScene(Define.SCENE_PART_RATING);
        }
        else
        {
            DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        }
    }

    /// <summary>
    /// Racing extra games end the whole part, whichever step they were.
    /// </summary>
    public void OnExtraGameDone(int gameid)
    {
        OnPartEnded();
    }

    public virtual void OnClickQuitGame()
    {
        DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
    }

    /// <summary>
    /// Nothing is played after the last step, when serialStep equals Count, or for a step whose
    /// game failed to load.
    /// </summary>
    public virtual void PlayCurrentVideo()
    {
        if (listGame != null && serialStep < listGame.Count && listGame[serialStep] != null)
        {
            if (listGame[serialStep].CompareTag("Video") && listGame[serialStep].activeSelf)
            {
                listGame[serialStep].GetComponent<VideoGame>()?.PlayVideo();
            }
        }
    }

    /// <summary>
    /// Only the current step's video is paused, and only while it is active and tagged "Video".
    /// </summary>
    protected virtual void PauseCurrentVideo()
    {
        if (listGame != null && serialStep < listGame.Count && listGame[serialStep] != null)
        {
            if (listGame[serialStep].CompareTag("Video") && listGame[serialStep].activeSelf)
            {
                listGame[serialStep].GetComponent<VideoGame>()?.PauseVideo();
            }
        }
    }

    /// <summary>
    /// Unity also sends this message when the app is paused or resumed, so system interruptions use
    /// the same path as manual pauses. Pausing sets timeScale to 0, posts OnPause, and pauses
    /// video, sound and the current mini-game or story. Unpausing resumes only time, video and
    /// sound. The game itself resumes through OnStepResume, which OnContinueAction calls.
    /// </summary>
    protected void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Time.timeScale = 0;
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnPause);
            }

            PauseCurrentVideo();
            SoundManager.instance.PauseFxAndMusic();
            // The guard skips the step-level pause after the last step and for a step that failed
            // to load.
            if (serialStep < listGame.Count && listGame[serialStep] != null)
            {
                var eduMiniGame = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
                if (eduMiniGame)
                {
                    eduMiniGame.OnPauseGame();
                }

                var storyCtrl = listGame[serialStep].GetComponent<StoryCtrl>();
                if (storyCtrl)
                {
                    storyCtrl.OnPauseGame();
                }
            }
        }
        else
        {
            Time.timeScale = 1;
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnUnPause);
            }

            PlayCurrentVideo();
            SoundManager.instance.PlayFxAndMusic();
        }
    }

    /// <summary>
    /// Mirrors the pause branch of OnApplicationPause for the current step's EduMiniGame and
    /// StoryCtrl.
    /// </summary>
    public virtual void OnStepResume()
    {
        if (serialStep < listGame.Count && listGame[serialStep] != null)
        {
            var eduMiniGame = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
            if (eduMiniGame)
            {
                eduMiniGame.OnResumeGame();
            }

            var storyCtrl = listGame[serialStep].GetComponent<StoryCtrl>();
            if (storyCtrl)
            {
                storyCtrl.OnResumeGame();
            }
        }
    }

    /// <summary>
    /// Does nothing once the rating scene is loaded. Otherwise it toggles the panel, which is found
    /// by its "PanelQuit" tag: with no panel it pauses and opens one, and with one present it
    /// unpauses and destroys it. Destroy takes effect at the end of the frame.
    /// </summary>
    protected virtual void CheckAndCreatePanelQuit(Action<bool> action)
    {
        if (!SceneManager.GetSceneByName(Define.SCENE_PART_RATING).isLoaded)
        {
            GameObject panelQuit = GameObject.FindGameObjectWithTag("PanelQuit");
            if (panelQuit == null)
            {
                action.Invoke(true);
                panelQuit = Instantiate(panelQuitPrefab, canvas_2);
                // overrideSorting lets the panel's canvas draw above the rest of canvas_2.
                panelQuit.GetComponent<Canvas>().overrideSorting = true;
            }
            else
            {
                action.Invoke(false);
                Destroy(panelQuit);
            }
        }
    }

    private void OnApplicationQuit()
    {
        DataGameMapper.UseCancellationTokenSource();
    }

    /// <summary>
    /// Clears the shared download status, unloads every bundle and cancels the mapper's work. The
    /// lists are then set to null, so nothing may use them after this.
    /// </summary>
    private void OnDestroy()
    {
        LessonAndPartIdentity.statusDownloadStep.Clear();
        UnloadAllBundle();
        DataGameMapper.UseCancellationTokenSource();
        listCharacter = null;
        listAssetBundle = null;
    }

    /// <summary>
    /// Shows the loading overlay first. Every listed game is then shrunk to zero scale, so nothing
    /// is drawn once its bundle assets are gone. Unloaded entries are set to null, so a second
    /// call, such as OnDestroy after OnUserQuitPart, skips them.
    /// </summary>
    protected virtual void UnloadAllBundle()
    {
        ShowLoading(true);

        if (listAssetBundle.Count > 0)
        {
            foreach (var game in listGame.Where(x => x != null))
            {
                game.transform.localScale = Vector3.zero;
            }

            for (int i = 0; i < listAssetBundle.Count; i++)
            {
                if (listAssetBundle[i] != null)
                {
                    listAssetBundle[i].Unload(true);
                    listAssetBundle[i] = null;
                }
            }
        }
    }

    public void OnUserQuitPart()
    {
        UnloadAllBundle();
    }

    /// <summary>
    /// Resumes after a pause, an intro or a sticker: sound, video, time scale and then the step
    /// itself.
    /// </summary>
    public virtual void OnContinueAction()
    {
        SoundManager.instance.StopfxSource();
        SoundManager.instance.PlayFxAndMusic();
        PlayCurrentVideo();
        Time.timeScale = 1;
        OnStepResume();
    }

    /// <summary>
    /// Reloads the game scene, which builds the whole part again from step 0.
    /// </summary>
    public void OnRestartAction()
    {
        SoundManager.instance.StopfxSource();
        Caching.ClearCache();
        Time.timeScale = 1;
        DEFINESchool.LoadScene(DEFINESchool.SCENE_GAME);
    }

    /// <summary>
    /// Marks the state as QUIT, unloads the bundles and turns the screen back to portrait. The home
    /// scene loads 0.1 seconds later, from the coroutine.
    /// </summary>
    public virtual void OnQuitAction()
    {
        SoundManager.instance.StopfxSource();

        Caching.ClearCache();
        // DelayTimeToQuit sets timeScale back to 1 first, because the 0.1 second wait would never
        // finish while the game is paused.
        StartCoroutine(DelayTimeToQuit());
        DataManager.Instance.jalnenixState.stateGame = STATE_GAME.QUIT;
        OnUserQuitPart();
        FullScreen.instance.ShowPortraid();
    }

    /// <summary>
    /// Audio volume and background music are restored before the scene changes.
    /// </summary>
    IEnumerator DelayTimeToQuit()
    {
        Time.timeScale = 1;
        AudioListener.volume = 1;
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
        yield return new WaitForSeconds(0.1f);
        OnClickQuitGame();
    }

    /// <summary>
    /// Resumes time and sound, then after 0.1 seconds ends the current step through
    /// OnClickSkipVideoButton.
    /// </summary>
    public void OnSkipAction()
    {
        SoundManager.instance.StopfxSource();
        SoundManager.instance.PlayFxAndMusic();

        Time.timeScale = 1;
        StartCoroutine(DelayTimeToSkip());
    }

    IEnumerator DelayTimeToSkip()
    {
        AudioListener.volume = 1;
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
        yield return new WaitForSeconds(0.1f);
        OnClickSkipVideoButton();
    }

    /// <summary>
    /// Plays the VN guide audio for the current step and round, if that pair is configured.
    /// </summary>
    public void PlayAudioVNGuide()
    {
        int serial = GetCurrentStepId();
        var round = mCurrentRound + 1;
        if (APIRequest.instance.IsExistsStepAndRound(serial, round))
        {
            PlayGuideAudio(APIRequest.instance.GetRoundAudioVnURL(serial, round)).Forget();
        }
    }

    /// <summary>
    /// Toggles the subtitle panel for the current round. It shows the EN and VN text when turned on
    /// and clears it when turned off. A round without configuration resets the subtitles instead.
    /// </summary>
    public void OpenGameSub()
    {
        int serial = GetCurrentStepId();
        var round = mCurrentRound + 1;
        if (APIRequest.instance.IsExistsStepAndRound(serial, round))
        {
            string ivVn, ivEn;
            ivEn = APIRequest.instance.getRoundSubEn(serial, round);
            ivVn = APIRequest.instance.getRoundSubVn(serial, round);
            _isShowSub = !_isShowSub;
            if (_isShowSub)
            {
                _gameSubSchool.InitData(ivEn, ivVn);
                _gameSubSchool.gameObject.SetActive(true);
            }
            else
            {
                _gameSubSchool.InitData(string.Empty, string.Empty);
                _gameSubSchool.gameObject.SetActive(false);
            }
        }
        else
        {
            ResetSub();
        }
    }

    /// <summary>
    /// Always leaves subtitles hidden and off, so the next OpenGameSub turns them on.
    /// </summary>
    public void ResetSub()
    {
        _isShowSub = false;
        _gameSubSchool.InitData(string.Empty, string.Empty);
        _gameSubSchool.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the guide button when either subtitle text is non-empty, and the replay button when an
    /// EN audio URL exists. A step and round pair with no configuration hides both and logs the
    /// pair.
    /// </summary>
    public void CheckUIByRound()
    {
        int serial = GetCurrentStepId();
        var round = mCurrentRound + 1;

        if (APIRequest.instance.IsExistsStepAndRound(serial, round))
        {
            string ivVn, ivEn;
            ivEn = APIRequest.instance.getRoundSubEn(serial, round);
            ivVn = APIRequest.instance.getRoundSubVn(serial, round);

            if (!String.IsNullOrEmpty(ivEn) || !String.IsNullOrEmpty(ivVn))
            {
                ShowIntroGuideBtn(true);
            }
            else
            {
                ShowIntroGuideBtn(false);
            }

            if (String.IsNullOrEmpty(APIRequest.instance.GetRoundAudioEnURL(serial, round)))
            {
                ShowIntroReplayBtn(false);
            }
            else
            {
                ShowIntroReplayBtn(true);
            }
        }
        else
        {
            ShowIntroGuideBtn(false);
            ShowIntroReplayBtn(false);
            Debug.LogError("Not config: " + serial + " ---:RoundID: " + round);
        }
    }

    private void ShowIntroGuideBtn(bool _isShowGuide)
    {
        if (mGuideVnButton)
        {
            mGuideVnButton.SetActive(_isShowGuide);
        }
    }

    private void ShowIntroReplayBtn(bool _isShowReplay)
    {
        if (mReplayQuestion)
        {
            mReplayQuestion.SetActive(_isShowReplay);
        }
    }

    /// <summary>
    /// Passes the current step id and the one-based round to the round display.
    /// </summary>
    public void UpdateRoundGame()
    {
        int serial = GetCurrentStepId();
        var roundId = mCurrentRound + 1;

        _gameRoundSchool.UpdateRound(serial, roundId);
    }

    /// <summary>
    /// The index only picks the object to check for the "Video" tag. The volume setting itself is
    /// looked up by the current step id, so the two must refer to the same step, which holds when
    /// _index equals serialStep. Without part info nothing changes.
    /// </summary>
    private void UpdateVolumeVideo(int _index)
    {
        if (listGame[_index] != null)
        {
            if (listGame[_index].CompareTag("Video"))
            {
                if (APIRequest.instance.school_PartInfo == null ||
                    APIRequest.instance.school_PartInfo.data == null)
                {
                    return;
                }

                var stepDetail = APIRequest.instance.school_PartInfo.data.lstGame.FirstOrDefault(x => x.gameId == GetCurrentStepId());

                if (stepDetail != null)
                {
                    DataManager.Instance.quanoLioConfig.isUsingVolumeDefault = stepDetail.isUsingVolumeDefault;
                }
            }
        }
    }
    /// <summary>
    /// Replays the EN question audio for the current round.
    /// </summary>
    public void PlaybackQuestion()
    {
        int serial = GetCurrentStepId();
        var round = mCurrentRound + 1;
        if (APIRequest.instance.IsExistsStepAndRound(serial, round))
        {
            PlayGuideAudio(APIRequest.instance.GetRoundAudioEnURL(serial, round)).Forget();
        }
    }

    /// <summary>
    /// Nothing plays without a voice source. If the clip cannot be fetched, the default clip plays
    /// instead.
    /// </summary>
    private async UniTaskVoid PlayGuideAudio(string mUrl)
    {
        if (mVoiceSource)
        {
            var mIvAudioClip = await IntroGamesController.GetAudioClip(mUrl);
            if (mIvAudioClip)
            {
                mVoiceSource.clip = mIvAudioClip;
                mVoiceSource.Play();
            }
            else
            {
                mVoiceSource.clip = mDefaultClip;
                mVoiceSource.Play();
            }
        }
    }

    /// <summary>
    /// Returns null when no guide button is assigned.
    /// </summary>
    public RectTransform GuideVNBtnTransform()
    {
        return mGuideVnButton?.GetComponent<RectTransform>();
    }
}
