using System;
using System.Globalization;
using QuanoLio;
using UnityEngine;

public class Define
{
    public static string SCENE_GAME = DEFINESchool.SCENE_GAME;
    public static string SCENE_PART_RATING = "BabiSchoolPartRating";

    public static string getNameScene()
    {
        return DEFINESchool.getNameScene();
    }

    public static bool isPC()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.LinuxPlayer;
    }

    /// <summary>
    /// Reads the server's time, such as "2026-12-14 08:30:00".
    /// </summary>
    public static DateTime ConvertStringtoDateTime(string _time)
    {
        return DateTime.Parse(_time, CultureInfo.InvariantCulture);
    }
}

public class LocalPathUtils
{
    /// <summary>
    /// The server's base address, ending with '/'; set by QUANOLIO_SERVER.
    /// </summary>
    public static string domain = Environment.GetEnvironmentVariable("QUANOLIO_SERVER") ?? "http://localhost:8080/";
}

public class AppConfig
{
    private static AppConfig instance = new AppConfig();

    /// <summary>
    /// Shows the debug button that skips to the next game.
    /// </summary>
    public bool mAllowNextGame;

    public static AppConfig GetInstance()
    {
        return instance;
    }
}
