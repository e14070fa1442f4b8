/*
 * Exercises the static helpers of DEFINESchool after TestApp.Start: mapping between level numbers
 * and level ids, the next available level worked out from the profile in
 * APIRequest.instance.profileUser, the input validators, loading an image from a cache file or
 * from the sample server, folder clean-up, scene loading, server time, the phone call and the
 * network state. Profile rebuilds the whole profile on each call, so each group of assertions
 * after it sees only the levels just passed. Server turns a path on the sample server into a path
 * on disk. Tests that write files work under a temp folder named with a fresh GUID, so runs don't
 * share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuanoLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DefineSchoolTests
{
    static string Server(string file)
    {
        return new Uri(LocalPathUtils.domain + file).LocalPath;
    }

    /// <summary>
    /// Each tuple becomes a LevelInfoSchool keyed by its id, with that one lesson as its only
    /// finished lesson; a null lastLog leaves schoolLastLog null, and a repeated id keeps the last
    /// tuple because the dictionary indexer overwrites.
    /// </summary>
    static void Profile(int? lastLog, params (string id, bool finished, string lesson)[] levels)
    {
        var infos = new Dictionary<string, LevelInfoSchool>();
        foreach (var l in levels)
        {
            infos[l.id] = new LevelInfoSchool { isFinishedLevel = l.finished, lessonFinished = new List<string> { l.lesson } };
        }
        APIRequest.instance.profileUser = new ProfileUser
        {
            data = new ProfileUserData
            {
                levelInfosSchool = infos,
                schoolLastLog = lastLog == null ? null : new SchoolLastLog { levelid = lastLog.Value }
            }
        };
    }

    /// Level mapping, new-available level with the no-data / no-last-log fallback, finished checks.
    [Fact]
    public void LevelRules()
    {
        TestApp.Start(null);
        // Ids 224, 225 and 230 map to levels 1, 2 and 3 and back again; an id outside these, such
        // as 226, gives level 0, and level 4 gives id 0.
        Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { 224, 225, 230, 226 }.Select(DEFINESchool.getLevelByLevelId));
        Assert.Equal(new[] { 224, 225, 230, 0 }, new[] { 1, 2, 3, 4 }.Select(DEFINESchool.GetLevelIdByLevel));

        // A profile with no data, and then one with data but no levels and no last log, both fall
        // back to level 1 (id 224), and nothing counts as complete or finished.
        APIRequest.instance.profileUser = new ProfileUser();
        Assert.Equal(1, DEFINESchool.getLevelNewAvailable());
        Profile(null);
        Assert.Equal(1, DEFINESchool.getLevelNewAvailable());
        Assert.Equal(224, DEFINESchool.getLevelIdNewAvailable());
        Assert.False(DEFINESchool.isCompleteLevelSchool("224"));
        Assert.False(DEFINESchool.isFinishedLevelSchool(224));
        Assert.False(DEFINESchool.isCompleteLessonSchool("L1"));

        // With 224 finished and no last log, the next level is 2, id 225.
        Profile(null, ("224", true, "L1"));
        Assert.Equal(2, DEFINESchool.getLevelNewAvailable());
        Assert.Equal(225, DEFINESchool.getLevelIdNewAvailable());

        // A last log at 225 gives level 2 even though 224 is not finished.
        Profile(225, ("224", false, "L1"));
        Assert.Equal(2, DEFINESchool.getLevelNewAvailable());

        // isExistLevel only asks whether the id has an entry, while isFinishLevel,
        // isCompleteLevelSchool and isFinishedLevelSchool also need that entry's isFinishedLevel;
        // an id with no entry, such as 230, counts as not finished.
        Profile(224, ("224", true, "L1"), ("225", false, "L2"));
        Assert.Equal(2, DEFINESchool.getLevelNewAvailable());
        Assert.True(DEFINESchool.isExistLevel("225"));
        Assert.False(DEFINESchool.isExistLevel("230"));
        Assert.True(DEFINESchool.isFinishLevel("224"));
        Assert.False(DEFINESchool.isFinishLevel("225"));
        Assert.False(DEFINESchool.isFinishLevel("230"));
        Assert.True(DEFINESchool.isCompleteLevelSchool("224"));
        Assert.False(DEFINESchool.isCompleteLevelSchool("225"));
        Assert.True(DEFINESchool.isFinishedLevelSchool(224));
        Assert.False(DEFINESchool.isFinishedLevelSchool(225));

        // The lesson check also follows jalnenixKeyInt.level: at level 2, L2 (listed under the
        // unfinished 225) counts as complete and L1 does not, and at level 3 L2 no longer does.
        DataManager.Instance.jalnenixKeyInt.level = 2;
        Assert.True(DEFINESchool.isCompleteLessonSchool("L2"));
        Assert.False(DEFINESchool.isCompleteLessonSchool("L1"));
        DataManager.Instance.jalnenixKeyInt.level = 3;
        Assert.False(DEFINESchool.isCompleteLessonSchool("L2"));

        // Finishing 225 with the last log at 224 moves the next level to 3, id 230; with 230
        // finished as well the result stays 3, the highest mapped level.
        Profile(224, ("225", true, "L2"));
        Assert.Equal(3, DEFINESchool.getLevelNewAvailable());
        Assert.Equal(230, DEFINESchool.getLevelIdNewAvailable());

        Profile(224, ("224", true, "L1"), ("230", true, "L3"));
        Assert.Equal(3, DEFINESchool.getLevelNewAvailable());
    }

    /// Each input check with a passing and a failing input, at the boundaries the code names.
    [Fact]
    public void InputChecks()
    {
        // Whitespace alone fails the text check. For phone numbers, nine digits starting with 9
        // pass, nine starting with 0 fail, ten starting with 0 pass and eight fail. "#a!" passes
        // the code check while "#!" fails, a four-digit OTP passes and a three-digit one fails,
        // and "kid@school", with no dot after the @, fails the email check.
        Assert.True(DEFINESchool.ValidateInputText("a"));
        Assert.False(DEFINESchool.ValidateInputText("  "));
        Assert.True(DEFINESchool.ValidateInputPhoneNumbers("912345678"));
        Assert.False(DEFINESchool.ValidateInputPhoneNumbers("012345678"));
        Assert.True(DEFINESchool.ValidateInputPhoneNumbers("0123456789"));
        Assert.False(DEFINESchool.ValidateInputPhoneNumbers("91234567"));
        Assert.True(DEFINESchool.ValidateInputCode("#a!"));
        Assert.False(DEFINESchool.ValidateInputCode("#!"));
        Assert.True(DEFINESchool.ValidateInputOTP("1234"));
        Assert.False(DEFINESchool.ValidateInputOTP("123"));
        Assert.True(DEFINESchool.CheckValidInputUsername("kid_1"));
        Assert.False(DEFINESchool.CheckValidInputUsername("@#"));
        Assert.True(DEFINESchool.CheckValidInputEmail("kid.one@school.vn"));
        Assert.False(DEFINESchool.CheckValidInputEmail("kid@school"));
    }

    /// A cached file fills the Image at once; otherwise the image is downloaded, saved and shown.
    [Fact]
    public void LoadImageCachedAndDownloaded()
    {
        TestApp.Start(null);
        // A GUID-named temp folder keeps this test's files apart from other runs.
        string dir = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N"));
        string cached = Path.Combine(dir, "cached.png");
        Directory.CreateDirectory(dir);
        File.Copy(Server("img/lesson.png"), cached);

        // The cached file exists, so the sprite is set during the call itself, with no frame run,
        // and it comes from the file; 120 is the width of the sample lesson.png.
        Image img = new GameObject("img").AddComponent<Image>();
        DEFINESchool.LoadImage("img/none.png", img, cached);
        Assert.NotNull(img.sprite);
        Assert.Equal(120f, img.sprite.rect.width);

        // The save path is in a subfolder that doesn't exist yet, so the saved file can only be
        // read back if LoadImage creates it; RunUntil runs frames for up to 5 seconds until the
        // downloaded sprite is set.
        string saved = Path.Combine(dir, "sub", "lesson.png");
        Image fresh = new GameObject("img").AddComponent<Image>();
        DEFINESchool.LoadImage("img/lesson.png", fresh, saved);
        Assert.True(Engine.RunUntil(() => fresh.sprite != null, 5f));
        Assert.Equal(File.ReadAllBytes(Server("img/lesson.png")), File.ReadAllBytes(saved));
        Assert.Equal(120f, fresh.sprite.rect.height);
        Directory.Delete(dir, true);
    }

    /// Each clean-up helper removes only what it names; a lesson is downloaded only when saved and on disk.
    [Fact]
    public void CleanUpAndDownloadedLesson()
    {
        TestApp.Start(null);
        string root = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N"));
        // Layout: root/top.txt, root/keep/inner.txt and an empty root/drop.
        Directory.CreateDirectory(Path.Combine(root, "keep"));
        Directory.CreateDirectory(Path.Combine(root, "drop"));
        File.WriteAllText(Path.Combine(root, "top.txt"), "x");
        File.WriteAllText(Path.Combine(root, "keep", "inner.txt"), "x");

        // Naming "keep" removes every other subfolder but leaves both the loose top-level file and
        // all of keep.
        DEFINESchool.DeleteAllSourceFolderIgnoreFolder(root, "keep");
        Assert.False(Directory.Exists(Path.Combine(root, "drop")));
        Assert.True(File.Exists(Path.Combine(root, "keep", "inner.txt")));
        Assert.True(File.Exists(Path.Combine(root, "top.txt")));

        // Only files directly in root go; files inside subfolders stay.
        DEFINESchool.DeleteAllSourceFile(root);
        Assert.False(File.Exists(Path.Combine(root, "top.txt")));
        Assert.True(File.Exists(Path.Combine(root, "keep", "inner.txt")));

        // The whole root goes, and a second call on the missing folder must not throw.
        DEFINESchool.DeleteAllSourceFolder(root);
        Assert.False(Directory.Exists(root));
        DEFINESchool.DeleteAllSourceFolder(root);

        // Saving the lesson id is not enough on its own: lesson 7 counts as downloaded only while
        // a folder named 7 exists under AudioClip, GameData or VideoGame in persistentDataPath,
        // and any one of the three suffices, as each is tried alone. Lesson 8 has a folder but no
        // saved id, so it gives false.
        PlayerPrefs.SetInt(DEFINESchool.LESSON_HAS_DOWNLOADED, 7);
        Assert.False(DEFINESchool._hasDownloadLesson(7));
        foreach (string kind in new[] { "AudioClip", "GameData", "VideoGame" })
        {
            string folder = Path.Combine(Application.persistentDataPath, kind, "7");
            Directory.CreateDirectory(folder);
            Assert.True(DEFINESchool._hasDownloadLesson(7));
            Directory.Delete(folder);
        }
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "GameData", "8"));
        Assert.False(DEFINESchool._hasDownloadLesson(8));
    }

    /// LoadScene switches at once; LoadSceneAsynch a frame later, hiding the waiting circle then.
    [Fact]
    public void SceneLoads()
    {
        TestApp.Start(null);
        // LoadScene changes the active scene within the call.
        DEFINESchool.LoadScene("GradeClass");
        Assert.Equal("GradeClass", DEFINESchool.getNameScene());

        // The waiting circle is shown first so that its removal can be seen: until a frame runs,
        // both the old scene and the circle remain, and one Engine.Frame brings in the new scene
        // and removes the circle.
        WaitingCycle.WaitingForResponse(DataManager.Instance.transform);
        DEFINESchool.LoadSceneAsynch(Define.SCENE_PART_RATING);
        Assert.Equal("GradeClass", DEFINESchool.getNameScene());
        Assert.NotNull(Engine.Find("WaitingCycle"));
        Engine.Frame();
        Assert.Equal(Define.SCENE_PART_RATING, DEFINESchool.getNameScene());
        Assert.Null(Engine.Find("WaitingCycle"));
    }

    /// Server time when configured, phone call and network state through the platform.
    [Fact]
    public void TimePhoneAndNetwork()
    {
        TestApp.Start(null);
        // Without dataConfig the local clock is used, checked to within 5 seconds; with it,
        // current_time from the config is parsed into the returned value.
        APIRequest.instance.dataConfig = null;
        Assert.True(Math.Abs((DEFINESchool.GetTimeCurrent() - DateTime.Now).TotalSeconds) < 5);
        APIRequest.instance.dataConfig = new DataConfig { data = new DataConfigDetail { current_time = "2024-05-06 07:08:09" } };
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), DEFINESchool.GetTimeCurrent());

        // PhoneCall opens a tel: URL, which the engine records as a line in Engine.Reports instead
        // of dialling.
        DEFINESchool.PhoneCall();
        Assert.Contains("open tel:+15550100000", Engine.Reports);

        // Only NotReachable counts as disconnected; carrier data counts as connected.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.True(DEFINESchool.isNetworkDisconnected());
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Assert.False(DEFINESchool.isNetworkDisconnected());
    }
}
