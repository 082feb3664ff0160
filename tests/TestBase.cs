using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Per test: a fresh engine (Engine.Reset: every object, so the game's singletons such as
/// Party.party or Inventory.Inv compare null again), an empty data folder for saves and
/// PlayerPrefs, printed lines kept in Output, and the title page loaded as the program starts it.
/// Run feeds typed lines to the example's Commands as a player would type them.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    protected StringWriter Output;
    /// <summary>False once a line ended the session (quit or Application.Quit).</summary>
    protected bool Running { get; private set; }
    Commands commands;

    protected GameTest()
    {
        Directory.CreateDirectory(DataDir);
        Engine.DataRoot = DataDir;
        StartProgram();
    }

    /// <summary>Starts the program (again) on the same data folder: the title page, scene 0.</summary>
    protected void StartProgram()
    {
        Engine.Reset();
        // Plug-in state the engine reset does not own: sound volumes and the list of sounds played.
        Engine.Out = TextWriter.Null;
        MasterAudio.MasterVolumeLevel = 1f;
        MasterAudio.PlaylistMasterVolume = 1f;
        MasterAudio.played.Clear();
        Engine.Out = Output = new StringWriter();
        Scenes.Register();
        Engine.LoadFirstScene(0);
        commands = new Commands();
        Running = true;
    }

    /// <summary>Runs typed lines and returns what they printed.</summary>
    protected string Run(params string[] lines)
    {
        int from = Output.GetStringBuilder().Length;
        foreach (string line in lines)
            Running = commands.Run(line);
        return Output.GetStringBuilder().ToString(from, Output.GetStringBuilder().Length - from);
    }

    /// <summary>From the title page: New Game, a difficulty button (OnCasual ... OnImpossible), and the level's first frames.</summary>
    protected void NewGame(string difficultyButton = "OnNormal")
    {
        Run("call Controller OnNewGame", "call Controller " + difficultyButton, "wait 0.5");
        Assert.Equal(1, Application.loadedLevel);
    }

    protected static T Get<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object " + name);
        return go.GetComponent<T>();
    }

    public void Dispose()
    {
        Engine.Reset();
        Engine.Out = TextWriter.Null;
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
