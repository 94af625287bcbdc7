using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Starts the game as a player does, on its own copy of the data, and plays it through the example's commands.</summary>
static class Game
{
    /// <summary>A new run at the Title scene; Application.dataPath points at a fresh copy of the data.</summary>
    public static void Start(int seed = 1)
    {
        // Clear what an earlier test left behind before this run sets anything up.
        Engine.Reset();
        // A fixed seed makes every random draw repeat from run to run, so the asserted hands and
        // decks stay the same.
        UnityEngine.Random.InitState(seed);
        // A random folder name gives each run its own copy, so files one test saves never reach
        // another test or the shipped data.
        var copy = Path.Combine(Path.GetTempPath(), "crossstones-" + Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(copy, "Resources"));
        foreach (var file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "Assets", "Resources")))
            File.Copy(file, Path.Combine(copy, "Resources", Path.GetFileName(file)));
        // Point at the copy before any scene loads, so every read and write from here on uses it.
        Application.dataPath = copy;
        Scenes.RegisterAll();
        Engine.LoadScene("Title");
        Engine.Frame();
    }

    /// <summary>A command as typed in the example, then a tenth of a second of frames (a player's pace); it must report nothing.</summary>
    public static void Do(string command)
    {
        // An empty reply means the command was accepted.
        Assert.Equal("", Commands.Execute(command));
        Engine.Run(0.1f);
    }

    public static void Frame() => Engine.Frame();

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void WaitFor(System.Func<bool> condition, float seconds = 10) => Assert.True(Engine.RunUntil(condition, seconds));

    public static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string DataFile(string name) => Path.Combine(Application.dataPath, "Resources", name);
}
