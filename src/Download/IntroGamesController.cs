using System.IO;
using System.Text;
using Cysharp.Threading.Tasks;
using MinoDorSchool;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The steps' intro audio and the part's points, to and from the server.
/// </summary>
public static class IntroGamesController
{
    private static string IntroFolder()
    {
        return $"{Application.persistentDataPath}/AudioClip/{DataManager.Instance._homeLessonCurrentSchool._id}";
    }

    /// <summary>
    /// Keeps the Vietnamese intro of each of the part's steps on disk, where GetAudioClip finds it.
    /// </summary>
    public static async UniTask GetGameDatasByPart(int idPart)
    {
        WWW www = new WWW(LocalPathUtils.domain + "part/" + idPart + "/info.json");
        await UniTask.WaitUntil(() => www.isDone);
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("GetGameDatasByPart " + idPart + ": " + www.error);
            return;
        }
        School_PartInfo info = JsonConvert.DeserializeObject<School_PartInfo>(www.text);
        foreach (School_StepDetail step in info.data.lstGame)
        {
            if (string.IsNullOrEmpty(step.audioIntroVn))
            {
                continue;
            }
            WWW audio = new WWW(FullUrl(step.audioIntroVn));
            await UniTask.WaitUntil(() => audio.isDone);
            if (string.IsNullOrEmpty(audio.error))
            {
                Directory.CreateDirectory(IntroFolder());
                File.WriteAllBytes($"{IntroFolder()}/{Path.GetFileName(step.audioIntroVn)}", audio.bytes);
            }
        }
    }

    /// <summary>
    /// Sends the current part's points.
    /// </summary>
    public static async UniTask UpPointByPart()
    {
        string body = JsonConvert.SerializeObject(APIRequest.instance.upPoint);
        WWW www = new WWW(LocalPathUtils.domain + "upload/points_" + DataManager.Instance.getIdPart() + ".json", Encoding.UTF8.GetBytes(body));
        await UniTask.WaitUntil(() => www.isDone);
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("UpPointByPart: " + www.error);
        }
    }

    /// <summary>
    /// The clip at the address, from the intro folder when it was kept there; null when it fails.
    /// </summary>
    public static async UniTask<AudioClip> GetAudioClip(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }
        string path = $"{IntroFolder()}/{Path.GetFileName(url)}";
        WWW www = new WWW(File.Exists(path) ? "file://" + path : FullUrl(url));
        await UniTask.WaitUntil(() => www.isDone);
        return string.IsNullOrEmpty(www.error) ? www.GetAudioClip() : null;
    }

    private static string FullUrl(string url)
    {
        return url.Contains("://") ? url : LocalPathUtils.domain + url;
    }
}
