/*
 * Downloads lesson 11 and its parts from sample server files and checks what is saved, pooled and
 * logged. Each test waits with Engine.RunUntil, with a timeout in seconds, for event lines in
 * Engine.Reports. Success is checked by the saved lesson id and the pooled sprites and audio, and
 * failure by DOWNLOAD_FAILED or isDownloadError. Server paths come from LocalPathUtils.domain,
 * which tests repoint at their own folders after Start.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The home screen's download of the lesson's two parts from the sample server.
/// </summary>
public class LessonDownloadTests
{
    /// <summary>
    /// This is an exact match against a whole logged line.
    /// </summary>
    static bool Reported(string line)
    {
        return Engine.Reports.Contains(line);
    }

    [Fact]
    public void TheDownloadPanelCanDownloadEveryPartAndSavesTheLessonAndOpensAgain()
    {
        TestApp.Start(DEFINESchool.SCENE_HOME);
        EventDispatcher.Instance.PostEvent(EventID.HOME_SHOW_DOWNLOAD, null);
        // CAN_DOWNLOAD is logged while lesson 11 is not yet marked as downloaded.
        Assert.True(Engine.RunUntil(() => Reported("event CAN_DOWNLOAD"), 5));
        Assert.False(DEFINESchool._hasDownloadLesson(11));

        TestApp.Click("ButtonDownload");
        Assert.True(Engine.RunUntil(() => Reported("event DOWNLOAD_SUCCESS"), 10));
        // After success, lesson 11 is saved and every part is done. The 14 counted files end up
        // pooled by game id "201", and the intro audio is written under AudioClip/11.
        Assert.Equal(11, PlayerPrefs.GetInt(DEFINESchool.LESSON_HAS_DOWNLOADED));
        Assert.True(DEFINESchool._hasDownloadLesson(11));
        Assert.Equal(new[] { 201 }, LessonAndPartIdentity.partIdentity[1].listStepsId);
        Assert.True(LessonAndPartIdentity.partIdentity.All(x => x.statusDoneResources));
        Assert.Equal(14, DEFINESchool.TOTAL_FILE_DOWNLOADED);
        Assert.Equal("dog", GameDataPool.resources["201"].allSprite["quesImg"].Find(x => x.resourceName == "2").sprite.name);
        Assert.Equal(1f, GameDataPool.resources["201"].allAudio["audio"][0].audio.length);
        Assert.True(File.Exists(Application.persistentDataPath + "/AudioClip/11/intro_201.wav"));

        // Each pass clears the log and hides the panel, so it checks that reopening posts
        // CAN_DOWNLOAD again.
        for (int i = 0; i < 2; i++)
        {
            Engine.Reports.Clear();
            Engine.Find("PanelDownload").SetActive(false);
            EventDispatcher.Instance.PostEvent(EventID.HOME_SHOW_DOWNLOAD, null);
            Assert.True(Engine.RunUntil(() => Reported("event CAN_DOWNLOAD"), 5));
        }
    }

    [Fact]
    public void LeavingTheHomeSceneWhileAPartFailsToDownloadSavesNoLesson()
    {
        string server = TestApp.CopyServer();
        // Deleting one image makes a part's download fail.
        File.Delete(Path.Combine(server, "img", "bird.png"));
        TestApp.Start(DEFINESchool.SCENE_HOME);
        // This is set after Start, which boots the app, so downloads read the modified copy.
        LocalPathUtils.domain = "file://" + server + "/";
        EventDispatcher.Instance.PostEvent(EventID.HOME_SHOW_DOWNLOAD, null);
        Assert.True(Engine.RunUntil(() => Reported("event CAN_DOWNLOAD"), 5));
        TestApp.Click("ButtonDownload");
        Engine.Run(1);
        Assert.True(DEFINESchool.isDownloadError);

        // Leaving the scene after the error must not save lesson 11.
        SceneManager.LoadScene("GradeClass");
        Engine.Run(1);
        Assert.NotEqual(11, PlayerPrefs.GetInt(DEFINESchool.LESSON_HAS_DOWNLOADED));
    }

    [Fact]
    public void APartWhoseGameListCantBeReadPostsDownloadFailed()
    {
        TestApp.Start(DEFINESchool.SCENE_HOME);
        // Part 9's game list can't be read from the server, so DOWNLOAD_FAILED is posted and
        // CAN_DOWNLOAD never follows, even after another second.
        LessonAndPartIdentity.partIdentity.Add(new PartResourcesStatus { partIdentity = 9 });
        EventDispatcher.Instance.PostEvent(EventID.HOME_SHOW_DOWNLOAD, null);
        Assert.True(Engine.RunUntil(() => Reported("event DOWNLOAD_FAILED"), 5));
        Engine.Run(1);
        Assert.False(Reported("event CAN_DOWNLOAD"));
    }

    [Fact]
    public void AGameFileTheServerLacksCallsTheErrorCallbacksAndLeavesThePartNotDone()
    {
        // No scene is loaded. A one-game server is written by hand, and its only file points at an
        // image that does not exist.
        TestApp.Start(null);
        string server = Path.Combine(Application.persistentDataPath, "server");
        Directory.CreateDirectory(server + "/part/1");
        File.WriteAllText(server + "/part/1/games.json",
            "{\"games\":[{\"id\":7,\"platform_code\":\"14.1\",\"questions\":[{\"id\":1}],\"files\":[{\"kind\":\"quesImg\",\"name\":\"1\",\"url\":\"img/none.png\"}]}]}");
        LocalPathUtils.domain = "file://" + server + "/";
        string error = null;
        DataGameMapper mapper = new DataGameMapper();
        // The mapper is added to the static instance list that TestApp.Start clears.
        mapper.AddInstance(mapper);
        mapper.RegisterDownloadError((content, code, text) => error = text);
        // The success callback throws, marking success as a path this test does not expect.
        mapper.RegisterDownloadSuccess((content, code, text) => throw new InvalidOperationException());
        mapper.StartNewData(1).Forget();
        Assert.True(Engine.RunUntil(() => error != null, 2));
        Assert.False(LessonAndPartIdentity.partIdentity[0].statusDoneResources);
        Assert.False(GameDataPool.resources.ContainsKey("7"));
    }
}
