using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh through the host, with its own data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Engine.Reset();
        Application.LogWriter = Log;
        Settings.Data = new SettingsData();
    }

    /// <summary>Runs host commands, one a line, and returns what they print.</summary>
    protected static string Host(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands)
            GameHost.Execute(command, output);
        return output.ToString();
    }

    protected static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object named " + name);
        return go.GetComponent<T>();
    }

    public void Dispose()
    {
        Engine.Reset();
        Application.LogWriter = Console.Error;
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
