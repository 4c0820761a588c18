using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example host on a fresh prefs file and runs typed commands as a player would.
/// </summary>
public static class Host
{
    public static string PrefsFile;

    /// <summary>Sets the host up on a new prefs file (or the given one) and starts scene 0.</summary>
    public static void Start(string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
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
