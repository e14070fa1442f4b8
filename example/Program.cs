// The start: does the engine's part for the project's scenes, then takes typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Exit code 2 when no scene is named; 0 after quit or end of input.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example SCENE [STATE.json]   scenes: " + string.Join(", ", DEFINESchool.SCENE_HOME, DEFINESchool.SCENE_GAME,
                Define.SCENE_PART_RATING, Scenes.KEO_THA, Scenes.LIVE_CLASS, Scenes.GRADE_CLASS));
            return 2;
        }
        // Boot must come before the first scene load, since the scene builders read the
        // DataManager and Scenes.homeParts that it fills.
        Boot(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "state.json"));
        SceneManager.LoadScene(args[0]);
        Engine.Frame();
        string line;
        // Reads until end of input or quit. A failing command only prints its message, so the loop
        // goes on.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Command(line.Trim()))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// What the app has before the named scene: its kept objects, the server's address and the
    /// state that the earlier screens leave.
    /// </summary>
    public static void Boot(string statePath)
    {
        // Only with QUANOLIO_SERVER unset does the domain point at the stubs/server folder as a
        // file URL; DataGameMapper puts it in front of URLs with no scheme.
        if (Environment.GetEnvironmentVariable("QUANOLIO_SERVER") == null)
        {
            LocalPathUtils.domain = "file://" + ServerFolder() + "/";
        }
        Engine.Building = true;
        GameObject app = new GameObject("App");
        app.AddComponent<DataManager>();
        SoundManager sound = app.AddComponent<SoundManager>();
        sound.fxSource = app.AddComponent<AudioSource>();
        // Set by name, as musicSource and _listFx are private serialized fields.
        Make.Set(sound, "musicSource", app.AddComponent<AudioSource>());
        Make.Set(sound, "_listFx", new List<AudioClip> { Make.Silence("roadmap_onclick", 0.3f) });
        Engine.Building = false;

        // dataManager, apiRequest and parts must be present or this throws; homeParts must be an
        // array.
        JObject state = JObject.Parse(File.ReadAllText(statePath));
        // PopulateObject writes only the fields named in the JSON; the rest keep their defaults.
        JsonConvert.PopulateObject(state["dataManager"].ToString(), DataManager.Instance);
        JsonConvert.PopulateObject(state["apiRequest"].ToString(), APIRequest.instance);
        LessonAndPartIdentity.partIdentity = state["parts"].ToObject<List<PartResourcesStatus>>();
        Scenes.homeParts = (JArray)state["homeParts"];
        HomeLessonSchool lesson = DataManager.Instance._homeLessonCurrentSchool;
        // Path.Combine keeps a rooted _path as it is; a null one becomes the folder itself.
        lesson._path = Path.Combine(Application.persistentDataPath, lesson._path ?? "");
        Scenes.RegisterAll();
    }

    /// <summary>
    /// The server stand-in's folder: stubs/server of this checkout.
    /// </summary>
    public static string ServerFolder()
    {
        // Walks up from the binary's folder; the nearest stubs/server wins, and none anywhere
        // throws.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "server")))
            {
                return Path.Combine(dir.FullName, "stubs", "server");
            }
        }
        throw new DirectoryNotFoundException("stubs/server");
    }

    /// <summary>
    /// Returns false only for quit; any other line, known or not, keeps the loop going.
    /// </summary>
    static bool Command(string line)
    {
        // At most three words, so the third keeps its spaces: drag's "DX DY" and post's JSON. A
        // blank line gives none and is skipped.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "click":
                Engine.Click(Target(words[1]));
                Engine.Frame();
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                break;
            case "drag":
                string[] move = words[2].Split(' ');
                Engine.Drag(Target(words[1]), new Vector2(float.Parse(move[0]), float.Parse(move[1])));
                break;
            case "post":
                EventID id = Enum.Parse<EventID>(words[1]);
                // No value posts null; HOME_SHOW_INFO_PART gets a LessonInfoSchool, other events a
                // plain Json.NET value.
                object value = words.Length < 3 ? null : id == EventID.HOME_SHOW_INFO_PART
                    ? JsonConvert.DeserializeObject<LessonInfoSchool>(words[2]) : JsonConvert.DeserializeObject(words[2]);
                // Json.NET reads whole numbers as long, so they are handed on as int.
                EventDispatcher.Instance.PostEvent(id, value is long number ? (int)number : value);
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(float.Parse(words[1]));
                break;
            case "load":
                SceneManager.LoadScene(words[1]);
                Engine.Frame();
                break;
            case "show":
                Console.Write(Engine.Screen());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: click NAME[#N] | key KEY | drag NAME[#N] DX DY | post EVENT [JSON value] | wait SECONDS | load SCENE | show | quit");
                break;
        }
        return true;
    }

    static GameObject Target(string name)
    {
        GameObject go = Engine.Find(name);
        if (go == null)
        {
            throw new ArgumentException("no active object " + name);
        }
        return go;
    }
}
