using System;
using UnityEngine;

/// <summary>
/// The host: it does what the engine's player does for this game. It makes the assets, registers the two
/// scenes in build order and runs the device stand-in on typed commands from standard input.
/// </summary>
public static class Program
{
    /// <summary>Makes the assets and registers the scenes; prefs live in the file named by PREFS_FILE.</summary>
    public static void Setup(string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = prefsFile;
        Assets.Make();
        Engine.AddScene("main", MainScene.Build);
        Engine.AddScene("battle", BattleScene.Build);
    }

    public static void Main()
    {
        Setup(Environment.GetEnvironmentVariable("PREFS_FILE") ?? "playerprefs.txt");
        Engine.Run(Console.In);
    }
}
