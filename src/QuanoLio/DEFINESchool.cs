/*
 * Static helpers and shared state for the school screens. They cover scene names and scene
 * loading, and a two-way mapping between level numbers 1–3 and level ids 224, 225 and 230. They
 * also answer progress queries against the level dictionary in APIRequest.instance.profileUser,
 * validate input, and cache downloaded images on disk. Some static counters are shared: the
 * download component sets _totalPartNeedDownload, waits for _totalPartLoaded to match it and
 * resets both, while GameRoundSchool writes CURRENT_ROUND and TOTAL_ROUND. LoadImage reads an
 * image from its cache path when the file exists; otherwise a coroutine downloads it, writes it
 * with SaveImage and reads it back with LoadImageByte.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using MinoDorSchool;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuanoLio
{
    public class DEFINESchool
    {
        public static BottomMenuSchool _currentMenu = BottomMenuSchool.NONE;

        public static float TIME_LOADING = 0.15f;
        public static string SCENE_HOME = "School_Home";
        public static string SCENE_FIRST_SCENE = "School_FirstScene";
        public static string SCENE_SETTING = "School_Account";
        public static string SCENE_LEVEL = "School_Level";
        public static string SCENE_GAME = "BabiSchoolGame";
        public static string SCENE_LESSON_STICKERS = "BabiSchoolLessonStickers";
        public static string SCENE_VIDEO_CALL = "VideoCall";
        public static string SCENE_ALL_LESSON = "School_AllLesson";
        /// <summary>
        /// Resolves to "&lt;persistentDataPath&gt;/LessonThumb" when the class is first
        /// initialised.
        /// </summary>
        public static string PATH_LOCAL = string.Format("{0}/{1}", Application.persistentDataPath, "LessonThumb");
        public static string SELECTED_LEVEL_ID = "SELECTED_LEVEL_ID";
        public static string SELECTED_WEEK = "SELECTED_WEEK";
        public static string SELECTED_WEEK_INDEX = "SELECTED_WEEK_INDEX";
        public static string SELECTED_WEEK_INDEX_MAX = "SELECTED_WEEK_INDEX_MAX";
        public static string SELECTED_NAME = "SELECTED_NAME";
        public static string SELECTED_NAME_VI = "SELECTED_NAME_VI";
        public static string KEY_SAVE_DELETE = "KEY_SAVE_DELETE";
        public static string KEY_TIME_SAVE = "KEY_TIME_SAVE";
        public static string KEY_TIME_LOGIN = "KEY_TIME_LOGIN";
        public static string KEY_RESET_LOGIN = "KEY_RESET_LOGIN";
        public static string KEY_SHOW_POPUP_FULL = "KEY_SHOW_POPUP_FULL";
        public static string NO = "NO";
        public static string YES = "YES";
        public static string ID_LESSON_PREVIOUS = "PreviousLessonClick";
        /// <summary>
        /// GameRoundSchool sets CURRENT_ROUND to the round being shown, and adds one to TOTAL_ROUND
        /// for each round it numbers in FetchDataRound.
        /// </summary>
        public static int CURRENT_ROUND = 0;
        public static int TOTAL_ROUND = 0;

        public static string JSON_PROFILE_OFFLINE = "JSON_PROFILE_OFFLINE";
        public static string JSON_ALL_LESSON_OFFLINE = "JSON_ALL_LESSON_OFFLINE";
        public static string JSON_LESSON_DEATAILS_OFFLINE = "JSON_LESSON_DEATAILS_OFFLINE";
        public static string JSON_LIST_GAME_DETAILS_OFFLINE = "JSON_LIST_GAME_DETAILS_OFFLINE";
        public static string JSON_LEVEL_OFFLINE = "JSON_LEVEL_OFFLINE";
        public static string JSON_TUTORIAL_OFFLINE = "JSON_TUTORIAL_OFFLINE";
        public static string JSON_ENERGY = "JSON_ENERGY";

        public static int LEVEL_DEFAULT = 1;
        /// <summary>
        /// ID_LEVEL_DEFAULT is the id that getLevelByLevelId maps to level 1. It is used when the
        /// profile has no last school log.
        /// </summary>
        public static int ID_LEVEL_DEFAULT = 224;

        /// <summary>
        /// These counters are reset to zero when the download component is destroyed.
        /// </summary>
        public static int TOTAL_FILE_DOWNLOADED = 0;
        public static int TOTAL_FILE_NEED_DOWNLOAD = 0;

        /// <summary>
        /// Each DownloadSouceByPart success callback increments _totalPartLoaded.
        /// StartDownloadAllSource sets _totalPartNeedDownload to the part count and waits until the
        /// two are equal.
        /// </summary>
        public static int _totalPartLoaded = 0;
        public static int _totalPartNeedDownload = 0;
        /// <summary>
        /// PlayerPrefs key that holds one lesson id, written after every part of that lesson has
        /// downloaded. Because only one id is kept, _hasDownloadLesson recognises only the most
        /// recently completed lesson.
        /// </summary>
        public static string LESSON_HAS_DOWNLOADED = "LESSON_HAS_DOWNLOADED";

        /// <summary>
        /// Set to true by a part's download-error callback.
        /// </summary>
        public static bool isDownloadError = false;

        public static bool isVipSchool()
        {
            return false;
        }

        public static void LoadSceneAsynch(string _name)
        {
            // The completion callback hides the waiting indicator once the scene has finished
            // loading.
            SceneManager.LoadSceneAsync(_name).completed += LoadSceneCompleted;
        }

        public static void LoadSceneCompleted(AsyncOperation asyncOperation)
        {
            WaitingCycle.HideCycle();
        }

        public static void LoadScene(string _name)
        {
            SceneManager.LoadScene(_name);
            // After the load is requested, the asset cache is cleared, garbage collection is
            // forced and assets with no remaining references are unloaded.
            Caching.ClearCache();
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public static string getNameScene()
        {
            return SceneManager.GetActiveScene().name;
        }

        public static void PhoneCall()
        {
            string text = "tel:+15550100000";
            if (!string.IsNullOrEmpty(text))
            {
                Application.OpenURL(text);
            }
        }
        public static bool isNetworkDisconnected()
        {
            // Only "not reachable" counts as disconnected, so either carrier data or a local
            // network counts as connected.
            return Application.internetReachability == NetworkReachability.NotReachable;
        }

        
        /// <summary>
        /// Picks the level number the child should play next. For example, if 224 is finished and
        /// 225 and 230 have no entries, the chosen id is 224; because it is finished the result is
        /// 1 + 1 = 2. With no profile data or no last log, the default id 224 is used. profileUser
        /// itself must be non-null.
        /// </summary>
        public static int getLevelNewAvailable()
        {
            int _levelIdLast = -1;
            if (APIRequest.instance.profileUser.data == null || APIRequest.instance.profileUser.data.schoolLastLog == null)
            {
                _levelIdLast = ID_LEVEL_DEFAULT;
            }
            else
            {
                // Later checks overwrite earlier ones. The chosen id is 230 if it has an entry,
                // else 225 if it has an entry, else 224 only if it is finished, else it stays -1.
                if (isFinishLevel("224")) _levelIdLast = 224;
                if (isExistLevel("225")) _levelIdLast = 225;
                if (isExistLevel("230")) _levelIdLast = 230;
            }

            if (APIRequest.instance.profileUser.data != null && APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(_levelIdLast.ToString())))
            {
                if (APIRequest.instance.profileUser.data.levelInfosSchool[_levelIdLast.ToString()].isFinishedLevel)
                {
                    // A finished level advances to the next number, capped at 3, so finishing
                    // level 3 (id 230) still returns 3.
                    if (getLevelByLevelId(_levelIdLast) + 1 < 3) return getLevelByLevelId(_levelIdLast) + 1;
                    else return 3;
                }
                else
                {
                    return getLevelByLevelId(_levelIdLast);
                }
            }
            else
            {
                // This branch runs when the chosen id has no entry. It uses the profile's last
                // logged level id when the profile has data, otherwise the chosen id. Ids other
                // than 224, 225 and 230, including -1, map to 0.
                return getLevelByLevelId(APIRequest.instance.profileUser.data?.schoolLastLog?.levelid ?? _levelIdLast);
            }
        }

        /// <summary>
        /// Does no null checks, so profile data and its levelInfosSchool dictionary must already
        /// exist.
        /// </summary>
        public static bool isExistLevel(string _levelId)
        {
            return APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(_levelId));
        }

        public static bool isFinishLevel(string _levelId)
        {
            // The && short-circuits, so the dictionary indexer runs only for a key known to exist.
            return isExistLevel(_levelId) && APIRequest.instance.profileUser.data.levelInfosSchool[_levelId].isFinishedLevel;
        }

        /// <summary>
        /// id cua lvel dang choi
        /// </summary>
        public static int getLevelIdNewAvailable()
        {
            // Round-trips through the level number. For example, available level 2 gives id 225,
            // and level 0 gives 0.
            return GetLevelIdByLevel(getLevelNewAvailable());
        }

        /// <summary>
        /// Unlike isFinishLevel, this version is null-safe: a missing profile, a missing dictionary
        /// or an absent key all give false.
        /// </summary>
        public static bool isCompleteLevelSchool(string _levelId)
        {
            if (APIRequest.instance.profileUser.data != null && APIRequest.instance.profileUser.data.levelInfosSchool != null &&
                                APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(_levelId)) && APIRequest.instance.profileUser.data.levelInfosSchool[_levelId].isFinishedLevel)
                return true;
            return false;
        }

        /// <summary>
        /// Searches only the level returned by DataManager.Instance.getIdLevel(). It returns true
        /// only when that level's entry lists _lessonId in lessonFinished; in every other case it
        /// returns false.
        /// </summary>
        public static bool isCompleteLessonSchool(string _lessonId)
        {
            if (APIRequest.instance.profileUser.data != null && APIRequest.instance.profileUser.data.levelInfosSchool != null)
            {
                if (APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(DataManager.Instance.getIdLevel().ToString())))
                {
                    if (APIRequest.instance.profileUser.data.levelInfosSchool[DataManager.Instance.getIdLevel().ToString()].lessonFinished.Exists(x => x.Equals(_lessonId)))
                        return true;
                }
                else
                {
                    return false;
                }

            }

            return false;
        }

        public static bool ValidateInputText(string text)
        {
            // Rejects null, empty and whitespace-only text.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The input must not be null. A number starting with "0" needs at least 10 characters, and
        /// any other needs at least 9. For example, "012345678" fails, "12345678" fails and
        /// "123456789" passes.
        /// </summary>
        public static bool ValidateInputPhoneNumbers(string numbers)
        {
            if (numbers.StartsWith("0") && numbers.Length < 10)
            {
                return false;
            }
            if (numbers.Length < 9)
            {
                return false;
            }
            return true;
        }

        public static bool ValidateInputCode(string code)
        {
            // The pattern has no anchors, so it matches when the trimmed text contains at least
            // one ASCII letter or digit anywhere. For example, "#a!" passes and "###" fails.
            var r = new System.Text.RegularExpressions.Regex("[a-zA-Z0-9]");
            if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(code) || !r.IsMatch(code.Trim()))
            {
                return false;
            }

            return true;
        }

        public static bool ValidateInputOTP(string otp)
        {
            // Only the length is checked, so any four or more characters pass. A null value would
            // throw.
            if (otp.Length < 4)
            {
                return false;
            }

            return true;
        }

        public static bool CheckValidInputUsername(string textInput)
        {
            if (string.IsNullOrEmpty(textInput) || string.IsNullOrWhiteSpace(textInput))
            {
                return false;
            }

            // Only letters, digits and underscores are allowed.
            var r = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9_]+$");

            if (!r.IsMatch(textInput))
            {
                return false;
            }

            return true;
        }

        public static bool CheckValidInputEmail(string textInput)
        {
            var r = new System.Text.RegularExpressions.Regex(
                @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");

            if (!r.IsMatch(textInput))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a level id to its level number; any other id gives 0.
        /// </summary>
        public static int getLevelByLevelId(int _levelId)
        {
            if (_levelId == 224) return 1;
            if (_levelId == 225) return 2;
            if (_levelId == 230) return 3;
            return 0;
        }

        /// <summary>
        /// Inverse of getLevelByLevelId; any other level number gives 0.
        /// </summary>
        public static int GetLevelIdByLevel(int _level)
        {
            if (_level == 1) return 224;
            if (_level == 2) return 225;
            if (_level == 3) return 230;
            return 0;
        }

        public static bool isFinishedLevelSchool(int _levelId)
        {
            // Null-safe check by integer id. A missing profile, an empty dictionary or an entry
            // that is not finished all give false.
            if (APIRequest.instance.profileUser != null && APIRequest.instance.profileUser.data != null &&
                APIRequest.instance.profileUser.data.levelInfosSchool != null && APIRequest.instance.profileUser.data.levelInfosSchool.Count > 0)
            {
                var _mDictionary = APIRequest.instance.profileUser.data.levelInfosSchool;
                if (_mDictionary != null)
                {
                    if (_mDictionary.ContainsKey(_levelId.ToString()) &&
                        _mDictionary[_levelId.ToString()].isFinishedLevel)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        public static void LoadImage(string _url, Image _img, string _path)
        {
            if (string.IsNullOrEmpty(_url))
                return;
            if (!_url.Contains("https://")) _url = LocalPathUtils.domain + _url;
            // The cache is keyed only by _path. An existing file is used without contacting _url,
            // and a missing file triggers a download that will create it.
            if (!File.Exists(_path))
            {
                DownloadImage(_url, _path, _img);
            }
            else
            {
                if (_img != null)
                {
                    byte[] bytes = File.ReadAllBytes(_path);
                    // The 8x8 size is only a starting value; LoadImage resizes the texture to the
                    // decoded image.
                    Texture2D tex = new Texture2D(8, 8);
                    tex.LoadImage(bytes);

                    // The sprite uses the bottom-left pivot and 1 pixel per unit.
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 1f);
                    _img.sprite = sprite;
                }
            }
        }

        public static void DownloadImage(string _url, string _pathSave, Image _img = null)
        {
            WWW _www = new WWW(_url);
            // The WWW request starts when it is constructed. The coroutine runs on
            // DataManager.Instance because a static class cannot host coroutines itself.
            DataManager.Instance.StartCoroutine(DownloadImageProgress(_www, _pathSave, _url, _img));
        }

        public static IEnumerator DownloadImageProgress(WWW _www, string _savePath, string _url, Image _img = null)
        {
            // Suspends until the request has finished, whether it succeeded or failed.
            yield return _www;
            if (string.IsNullOrEmpty(_www.error))
            {
                // The bytes are written to disk first and then read back, so the sprite is built
                // from the cached file. This sprite has a centred pivot.
                SaveImage(_savePath, _www.bytes);
                if (_img != null)
                {
                    byte[] bytes = LoadImageByte(_savePath);
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);

                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
                    _img.sprite = sprite;
                }
            }
            else
            {
                // On failure nothing is written and the image keeps its current sprite.
                Debug.Log("Error: " + _www.error + " --url: " + _url);
            }
            // The request is disposed after either outcome.
            _www.Dispose();
        }

        public static void SaveImage(string path, byte[] imageBytes)
        {
            if (string.IsNullOrEmpty(path))
                return;
            // Creates any missing parent folders so the write does not fail for lack of a
            // directory.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            try
            {
                File.WriteAllBytes(path, imageBytes);
            }
            catch (Exception e)
            {
                // Write failures are only logged, so callers cannot tell that nothing was saved.
                Debug.LogWarning("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Returns null when the folder or file is missing. It also returns null when the read
        /// throws, because assetBytes is still null at that point.
        /// </summary>
        public static byte[] LoadImageByte(string path)
        {
            byte[] assetBytes = null;
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Debug.LogWarning("Directory does not exist");
                return null;
            }

            if (!File.Exists(path))
            {
                Debug.Log("File does not exist");
                return null;
            }

            try
            {
                assetBytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error: " + e.Message);
            }

            return assetBytes;
        }

        public static DateTime GetTimeCurrent()
        {
            if (APIRequest.instance.dataConfig == null)
                return DateTime.Now;
            // Uses the server time from the config when a config is loaded, otherwise device local
            // time. Convert.ToDateTime parses with the current culture and throws FormatException
            // on text it cannot read.
            return Convert.ToDateTime(APIRequest.instance.dataConfig.data.current_time);
        }

        public static bool _hasDownloadLesson(int _idLesson)
        {
            // Compares the single lesson id stored after the last complete download with this
            // lesson.
            bool _saveIDLesson = PlayerPrefs.GetInt(LESSON_HAS_DOWNLOADED) == _idLesson;
            string folderPathAudio = $"{Application.persistentDataPath}/{"AudioClip"}/{_idLesson}";
            string folderPathAsset = $"{Application.persistentDataPath}/{"GameData"}/{_idLesson}";
            string folderPathVideo = $"{Application.persistentDataPath}/{"VideoGame"}/{_idLesson}";
            bool _hasFolderAudio = Directory.Exists(folderPathAudio);
            bool _hasFolderAsset = Directory.Exists(folderPathAsset);
            bool _hasFolderVideo = Directory.Exists(folderPathVideo);
            // The non-short-circuit | simply ORs the flags. The lesson counts as downloaded only
            // when its id was the last one saved and at least one of its audio, game-data or video
            // folders exists.
            if (_saveIDLesson && (_hasFolderAudio | _hasFolderAsset | _hasFolderVideo))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder and everything under it. Any exception is swallowed, which can leave
        /// a partial delete.
        /// </summary>
        public static void DeleteAllSourceFolder(string _pathDeleFolder)
        {
            try
            {
                if (Directory.Exists(_pathDeleFolder))
                {
                    DirectoryInfo directory = new DirectoryInfo(_pathDeleFolder);
                    directory?.Delete(true);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Deletes each subfolder whose name differs from _nameFolderIgnore under a case-sensitive
        /// comparison. Top-level files are kept, and an exception stops the loop, leaving the
        /// remaining folders in place.
        /// </summary>
        public static void DeleteAllSourceFolderIgnoreFolder(string _pathDeleteFolderFull, string _nameFolderIgnore)
        {
            try
            {
                if (Directory.Exists(_pathDeleteFolderFull))
                {
                    DirectoryInfo directory = new DirectoryInfo(_pathDeleteFolderFull);
                    if (directory != null)
                    {
                        var t = directory.GetDirectories();
                        if (t != null && t.Length > 0)
                        {
                            foreach (var item in t)
                            {
                                if (!item.Name.Equals(_nameFolderIgnore))
                                {
                                    item.Delete(true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Deletes only the top-level files; subfolders and their contents are kept. An exception
        /// stops the loop and is swallowed.
        /// </summary>
        public static void DeleteAllSourceFile(string _pathDeleFolder)
        {
            try
            {
                if (Directory.Exists(_pathDeleFolder))
                {
                    DirectoryInfo directory = new DirectoryInfo(_pathDeleFolder);
                    if (directory != null)
                    {
                        var t = directory.GetFiles();
                        if (t != null && t.Length > 0)
                        {
                            foreach (var file in t)
                            {
                                file.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
