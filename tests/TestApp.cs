using System;
using System.Collections;
using System.IO;
using System.Reflection;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the app as the example does, on the example's state file and server data, with a fresh
/// data folder and no state left from an earlier test.
/// </summary>
public static class TestApp
{
    public static void Start(string scene)
    {
        string data = Path.Combine(Path.GetTempPath(), "quanolio-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("QUANOLIO_DATA", data);
        Engine.Reset();
        APIRequest.instance = new APIRequest();
        GameDataPool.resources.Clear();
        LessonAndPartIdentity.statusDownloadStep.Clear();
        ((IList)typeof(DataGameMapper).GetField("mInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        DEFINESchool._totalPartLoaded = DEFINESchool._totalPartNeedDownload = 0;
        DEFINESchool.TOTAL_FILE_DOWNLOADED = DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
        DEFINESchool.isDownloadError = false;
        DataManager.Instance = null;
        Program.Boot(Path.Combine(AppContext.BaseDirectory, "state.json"));
        if (scene != null)
        {
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }
    }

    /// <summary>
    /// A copy of the sample server in a temp folder, for a test that changes its files.
    /// </summary>
    public static string CopyServer()
    {
        string server = Path.Combine(Path.GetTempPath(), "quanolio-server-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Program.ServerFolder(), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(server, Path.GetRelativePath(Program.ServerFolder(), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return server;
    }

    public static T Find<T>(string name) where T : Component
    {
        GameObject go = Engine.Find(name);
        Assert.True(go != null, "no active " + name);
        return go.GetComponent<T>();
    }

    public static string Text(string name)
    {
        return Find<TMPro.TMP_Text>(name).text;
    }

    /// <summary>
    /// Clicks the named active object and runs a frame.
    /// </summary>
    public static void Click(string name)
    {
        Assert.True(Engine.Find(name) != null, "no active " + name);
        Engine.Click(Engine.Find(name));
        Engine.Frame();
    }
}
