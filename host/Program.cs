using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The start: it does the Unity player's part. It loads scene 0, runs frames and reads the typed commands
/// of the device (touch screen and display) from standard input.</summary>
public static class Host
{
    public static int Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Execute(line)) break;
        Quit();
        return 0;
    }

    /// <summary>Launches the game: as a fresh start of the player, whatever ran before in this process ends.</summary>
    public static void Start()
    {
        EngineLoop.Shutdown();
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineLoop.RunFrame();
    }

    public static void Quit()
    {
        EngineLoop.Quit();
        PlayerPrefs.Save();
    }

    /// <summary>Runs one typed command; false when it is quit.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "frames": EngineLoop.RunFrames(int.Parse(words[1])); break;
            case "wait": EngineLoop.RunFor(Number(words[1])); break;
            case "click": Click(Find(words[1])); break;
            case "drag": Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3]))); break;
            case "tap": Tap(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "pinch": HostDevice.Pinch(Number(words[1]), Number(words[2])); break;
            case "hold": HostDevice.Hold(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]), words.Length > 5 ? new Vector2(Number(words[4]), Number(words[5])) : Vector2.zero); break;
            case "key": HostDevice.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); EngineLoop.RunFrame(); break;
            case "show": Show(words.Length > 1 ? Find(words[1]) : null); break;
            case "focus": EngineLoop.Focus(words[1] == "on"); EngineLoop.RunFrame(); break;
            case "prefs": Prefs(); break;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + words[0]); break;
        }
        return true;
    }

    /// <summary>The device's saved keys, then the keys of the game's save file.</summary>
    static void Prefs()
    {
        foreach (KeyValuePair<string, string> pref in HostDevice.SavedKeys()) Console.WriteLine(pref.Key + " = " + pref.Value);
        string save = Path.Combine(Application.persistentDataPath, "StickSprintSave.stk");
        if (!File.Exists(save)) return;
        foreach (KeyValuePair<string, string> pref in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(save)))
            Console.WriteLine(pref.Key + " = " + pref.Value);
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>An object by hierarchy path from its root ("Root/Child"), else by name; active objects first.</summary>
    static GameObject Find(string path)
    {
        GameObject found = HostDevice.AllObjects().OrderBy(go => go.activeInHierarchy ? 0 : 1)
            .FirstOrDefault(go => HostDevice.PathOf(go) == path || (path.IndexOf('/') < 0 && go.name == path));
        if (found == null) Console.WriteLine("Not found: " + path);
        return found;
    }

    static void Click(GameObject target)
    {
        if (target == null) return;
        HostDevice.Click(target);
        EngineLoop.RunFrame();
    }

    static void Drag(GameObject target, Vector2 delta)
    {
        if (target == null) return;
        HostDevice.Drag(target, delta);
    }

    static void Tap(Vector2 position)
    {
        HostDevice.Touch(position, TouchPhase.Began, Vector2.zero);
        EngineLoop.RunFrame();
        HostDevice.Touch(position, TouchPhase.Ended, Vector2.zero);
        EngineLoop.RunFrame();
    }

    static void Show(GameObject target)
    {
        IEnumerable<GameObject> roots = target != null ? new[] { target } : HostDevice.Roots();
        foreach (GameObject root in roots) Print(root, 0);
    }

    static void Print(GameObject go, int depth)
    {
        string pad = new string(' ', depth * 2);
        Console.WriteLine(pad + go.name + (go.activeInHierarchy ? "" : " [inactive]"));
        foreach (string text in HostDevice.Texts(go)) Console.WriteLine(pad + "  \"" + text + "\"");
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }
}
