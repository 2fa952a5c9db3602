using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh scene through the player's own builders, with a persistent-data folder
// and a copy of the voice server's folder of its own; what the game prints is kept in Output.
public abstract class GameTest
{
    protected readonly string Data = Directory.CreateTempSubdirectory("data").FullName;
    protected readonly string Server = Directory.CreateTempSubdirectory("server").FullName;
    readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "server"))) dir = Path.GetDirectoryName(dir);
        foreach (var file in Directory.GetFiles(Path.Combine(dir, "stubs", "server"))) File.Copy(file, Path.Combine(Server, Path.GetFileName(file)));
        Application.persistentDataPath = Data;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        TitleManager.SkipStart = false;
        Scenes.Register();
        Scenes.Settings.VersionURLReleaseAndroid = "file://" + Server + "/version.txt";
        Scenes.Settings.AssetBundleURLReleaseAndroid = "file://" + Server + "/voice.bundle";
        GlobalSettings.ResetMainTalkSequence(Scenes.Settings);
        Console.SetOut(output);
    }

    protected string Output { get { return output.ToString(); } }

    // The voices as a first start would have downloaded them.
    protected void Downloaded()
    {
        File.Copy(Path.Combine(Server, "voice.bundle"), Path.Combine(Data, "voice.bundle"));
        GlobalSettings.SetDateVersion(File.ReadAllText(Path.Combine(Server, "version.txt")));
    }

    protected void Load(string scene)
    {
        SceneManager.LoadSceneAsync(scene);
        PlayerLoop.Frame();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Program.Run(command);
    }

    // Runs frames until the condition holds, at most that much game time.
    protected static void Until(Func<bool> condition, float seconds = 60)
    {
        for (float t = 0; t < seconds && !condition(); t += PlayerLoop.FrameTime) PlayerLoop.Frame();
        Assert.True(condition());
    }

    protected static bool Active(string name) { return GameObject.Find(name) != null; }

    protected static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}
