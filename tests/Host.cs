using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example host on a fresh prefs file and runs typed commands as a player would.
/// </summary>
public static class Host
{
    public static string PrefsFile;
    static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>Sets the host up on a new prefs file (or the given one) and starts scene 0.</summary>
    public static void Start(string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        // A start is a new process: the game's static fields (SaveAndLoad's first-load flag, languageNum...) begin anew.
        if (initialStatics == null)
            initialStatics = typeof(SaveAndLoad).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> f in initialStatics) f.Key.SetValue(null, f.Value);
        Program.Setup(PrefsFile);
        Engine.Out = new StringWriter();
        Engine.Start();
    }

    /// <summary>Runs the commands, one a line, and returns what they printed.</summary>
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        Engine.Out = output;
        foreach (string c in commands) Engine.Execute(c);
        return output.ToString();
    }

    public static string Show() { return Run("show"); }
}
