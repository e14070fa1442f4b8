/*
 * A part's download is made by one mapper, found again through a static list by part id, code,
 * gender and flow. StartNewData fetches the part's game list, then downloads each game's bundle
 * and files under persistentDataPath/GameData/lesson id/game id. Each file is read back into
 * sprites or audio clips, grouped by kind. The first failure stops the whole part and reaches the
 * error callbacks. A cancel stops it silently. Only a complete run marks the part done and calls
 * the success callbacks. All mappers share one cancellation source and the file counters in
 * DEFINESchool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using QuanoLio;
using UnityEngine;

/// <summary>
/// Downloads one part: its games into APIRequest.dicData and their files into GameDataPool.
/// </summary>
public class DataGameMapper
{
    /// <summary>
    /// Static and shared by every part; AddInstance is called on an instance but writes here.
    /// </summary>
    private static List<DataGameMapper> mInstances = new List<DataGameMapper>();
    /// <summary>
    /// Replaced on each cancel, so only runs started before the cancel see it cancelled.
    /// </summary>
    private static CancellationTokenSource mCancellation = new CancellationTokenSource();

    private int mPartId = -1;
    private string mPartCode;
    private int mGender;
    private int mFlow;
    private bool mIsDone;
    private Action<string, int, string> mDownloadError;
    private Action<string, int, string> mDownloadSuccess;

    public void AddInstance(DataGameMapper mapper)
    {
        mInstances.Add(mapper);
    }

    public static bool IsInstanceExists(int idPart, string code, int gender, int flow)
    {
        return GetInstanceByPartId(idPart, code, gender, flow) != null;
    }

    public static DataGameMapper GetInstanceByPartId(int idPart, string code, int gender, int flow)
    {
        // All four keys must match. Before StartNewData has run, a mapper has part id -1 and a
        // null code.
        return mInstances.Find(x => x.mPartId == idPart && x.mPartCode == code && x.mGender == gender && x.mFlow == flow);
    }

    public void RegisterDownloadError(Action<string, int, string> callback)
    {
        mDownloadError += callback;
    }

    /// <summary>
    /// A download that has already ended calls the new callback at once.
    /// </summary>
    public void RegisterDownloadSuccess(Action<string, int, string> callback)
    {
        mDownloadSuccess += callback;
        // Callbacks registered earlier are called once the run ends; a late one is called here at
        // once.
        if (mIsDone)
        {
            callback(mPartId.ToString(), 200, string.Empty);
        }
    }

    /// <summary>
    /// Stops the downloads under way; their parts stay not done.
    /// </summary>
    public static void UseCancellationTokenSource()
    {
        // Cancellation is checked only between awaits, so a request in flight still finishes
        // before the run stops.
        mCancellation.Cancel();
        mCancellation = new CancellationTokenSource();
        // Unfinished mappers are dropped, so IsInstanceExists is false for them and a new mapper
        // can be made.
        mInstances.RemoveAll(x => !x.mIsDone);
    }

    /// <summary>
    /// Files already on disk are kept unless again is set.
    /// </summary>
    public async UniTask StartNewData(int idPart, bool again = false)
    {
        // Taken now, so a later swap of the source cannot hide a cancel made during this run.
        CancellationToken token = mCancellation.Token;
        PartResourcesStatus part = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == idPart);
        mPartId = idPart;
        mPartCode = part.currentPartCode;
        mGender = part.currentGender;
        mFlow = part.currentFlow;
        // Cleared first so the loading panel does not start the games during a re-download.
        part.statusDoneResources = false;

        bool isSuccess = await APIRequest.instance.TaskGetListGame(idPart);
        if (token.IsCancellationRequested)
        {
            return;
        }
        List<Data> games = APIRequest.instance.dataListGame.games;
        if (!isSuccess || games == null)
        {
            OnError(404, "no game list for part " + idPart);
            return;
        }
        List<int> steps = new List<int>();
        foreach (Data game in games)
        {
            APIRequest.instance.dicData[game.id.ToString()] = game;
            GameResources pool = new GameResources();
            string folder = $"{Application.persistentDataPath}/GameData/{DataManager.Instance._homeLessonCurrentSchool._id}/{game.id}";
            // Adds the file count plus one when there is a bundle: 3 files and a bundle add 4. The
            // totals are never reset here, so they add up across parts.
            DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD += game.files.Count + (string.IsNullOrEmpty(game.bundle) ? 0 : 1);
            if (!string.IsNullOrEmpty(game.bundle))
            {
                pool.mBundleDataPath = $"{folder}/{Path.GetFileName(game.bundle)}";
                // On failure the error callbacks have already run in DownloadFile; on cancel no
                // callback runs. Either way the part stays not done.
                if (!await DownloadFile(game.bundle, pool.mBundleDataPath, again) || token.IsCancellationRequested)
                {
                    return;
                }
            }
            foreach (GameFile file in game.files)
            {
                string path = $"{folder}/{Path.GetFileName(file.url)}";
                if (!await DownloadFile(file.url, path, again) || token.IsCancellationRequested)
                {
                    return;
                }
                // The file is read back from disk whether it was just downloaded or already kept.
                WWW www = new WWW("file://" + path);
                await UniTask.WaitUntil(() => www.isDone);
                // Only a .wav ending makes audio; every other file is turned into a sprite.
                if (path.EndsWith(".wav"))
                {
                    AddFile(pool.allAudio, file.kind, new Audio_Details { resourceName = file.name, audio = www.GetAudioClip() });
                }
                else
                {
                    Texture2D tex = www.texture;
                    // The sprite covers the whole texture, with its pivot at the centre.
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
                    sprite.name = Path.GetFileNameWithoutExtension(path);
                    AddFile(pool.allSprite, file.kind, new Sprite_Details { resourceName = file.name, sprite = sprite });
                }
            }
            GameDataPool.resources[game.id.ToString()] = pool;
            // Marked game by game, so games before a failure stay marked while the part is not
            // done.
            LessonAndPartIdentity.statusDownloadStep[game.id] = true;
            steps.Add(game.id);
        }
        // Step ids follow the order of the server's game list.
        part.listStepsId = steps;
        part.statusDoneResources = true;
        mIsDone = true;
        mDownloadSuccess?.Invoke(idPart.ToString(), 200, string.Empty);
    }

    private async UniTask<bool> DownloadFile(string url, string path, bool again)
    {
        if (again || !File.Exists(path))
        {
            WWW www = new WWW(url.Contains("://") ? url : LocalPathUtils.domain + url);
            await UniTask.WaitUntil(() => www.isDone);
            if (!string.IsNullOrEmpty(www.error))
            {
                OnError(404, www.error);
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, www.bytes);
        }
        // A kept file counts as downloaded too, so a cached part reaches the total at once.
        DEFINESchool.TOTAL_FILE_DOWNLOADED++;
        return true;
    }

    /// <summary>
    /// Groups files by kind, making the kind's list on first use.
    /// </summary>
    private static void AddFile<T>(Dictionary<string, List<T>> files, string kind, T file)
    {
        if (!files.ContainsKey(kind))
        {
            files.Add(kind, new List<T>());
        }
        files[kind].Add(file);
    }

    private void OnError(int code, string error)
    {
        Debug.LogError("DataGameMapper part " + mPartId + ": " + error);
        mDownloadError?.Invoke(mPartId.ToString(), code, error);
    }
}
