using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host the way a player does: in this process through its typed commands, or as its own
/// process with a script on standard input. Saved data goes to a fresh folder.</summary>
static class Play
{
    static Play()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", NewDataDir());
    }

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh install of the game, launched in this process: a new saved-data folder, then the host's start.</summary>
    public static void Launch()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", NewDataDir());
        Host.Start();
    }

    /// <summary>A fresh install whose save already holds a player past the onboarding (the main steps and the ten extra
    /// sections done) and what <paramref name="save"/> writes, launched in this process.</summary>
    public static void LaunchPastOnboarding(Action save = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        save?.Invoke();
        StickPlayerPrefs.Save();
        Host.Start();
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds of game time; true if it held.</summary>
    public static bool Until(Func<bool> condition, float maxSeconds = 60f)
    {
        for (float t = 0f; t < maxSeconds; t += EngineLoop.FrameTime)
        {
            if (condition()) return true;
            EngineLoop.RunFrame();
        }
        return condition();
    }

    /// <summary>Starts the host in this process and runs the commands; returns what was printed.</summary>
    public static string Commands(params string[] lines)
    {
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Host.Start();
            foreach (string line in lines) Host.Execute(line);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    /// <summary>Starts the host program as a process with the script on its standard input; returns its output.</summary>
    public static string Process(string dataDir, params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA_DIR"] = dataDir;
        using (System.Diagnostics.Process host = System.Diagnostics.Process.Start(start))
        {
            host.StandardInput.Write(string.Join("\n", lines) + "\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }
    }

    /// <summary>Loads a scene of the given root objects, one component each, filled as the player fills a scene.</summary>
    public static GameObject[] Scene(params Type[] roots)
    {
        Host.Start();
        EngineLoop.RegisterScene(99, "Test", () =>
        {
            foreach (Type type in roots) new GameObject(type.Name).AddComponent(type);
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene(99);
        EngineLoop.RunFrame();
        return HostDevice.Roots().Where(go => go.scene.buildIndex == 99).ToArray();
    }

    public static T Spawn<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }
}
