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

    /// <summary>Runs one typed command; false when it is quit. An exception is logged, as the engine loop logs one.</summary>
    public static bool Execute(string line)
    {
        try { return Run(line); }
        catch (Exception e) { Debug.LogException(e); return true; }
    }

    static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "frames": EngineLoop.RunFrames(int.Parse(words[1])); break;
            case "wait": EngineLoop.RunFor(Number(words[1])); break;
            case "click": Click(Find(string.Join(" ", words, 1, words.Length - 1))); break;
            case "drag": Drag(Find(string.Join(" ", words, 1, words.Length - 3)), new Vector2(Number(words[words.Length - 2]), Number(words[words.Length - 1]))); break;
            case "tap": Tap(new Vector2(Number(words[1]), Number(words[2]))); break;
            case "pinch": HostDevice.Pinch(Number(words[1]), Number(words[2])); break;
            case "hold": HostDevice.Hold(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]), words.Length > 5 ? new Vector2(Number(words[4]), Number(words[5])) : Vector2.zero); break;
            case "key": HostDevice.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); EngineLoop.RunFrame(); break;
            case "show": Show(words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : null); break;
            case "type": Type(words); break;
            case "pick": Pick(Find(string.Join(" ", words, 1, words.Length - 2)), int.Parse(words[words.Length - 1])); break;
            case "answer": Answer(string.Join(" ", words, 1, words.Length - 1)); break;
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

    /// <summary>An object by hierarchy path from its root ("Root/Child"), else by name; active objects first. A name
    /// may end in [N]: the Nth (from 0) of the siblings of that name.</summary>
    static GameObject Find(string path, bool report = true)
    {
        string[] names = path.Split('/');
        GameObject found = HostDevice.AllObjects().OrderBy(go => go.activeInHierarchy ? 0 : 1)
            .FirstOrDefault(go => Matches(go.transform, names));
        if (found == null && report) Console.WriteLine("Not found: " + path);
        return found;
    }

    /// <summary>True when the object and its parents have these names, from the last up to a root (a single name: the object's).</summary>
    static bool Matches(Transform t, string[] names)
    {
        for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || (t.name != names[i] && !(names[i].StartsWith(t.name + "[") && names[i] == t.name + SiblingIndex(t.gameObject)))) return false;
        return names.Length == 1 || t == null;
    }

    /// <summary>"[N]" when the object shares its name with siblings: its place among them, from 0; else "".</summary>
    static string SiblingIndex(GameObject go)
    {
        List<GameObject> named = HostDevice.SameNamedSiblings(go);
        return named.Count > 1 ? "[" + named.IndexOf(go) + "]" : "";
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

    /// <summary>`type PATH TEXT`: the longest start of the words that finds an object is its path, the rest is the text.</summary>
    static void Type(string[] words)
    {
        for (int n = words.Length - 1; n >= 1; n--)
        {
            GameObject field = Find(string.Join(" ", words, 1, n), false);
            if (field == null) continue;
            HostDevice.Type(field, string.Join(" ", words, n + 1, words.Length - n - 1));
            EngineLoop.RunFrame();
            return;
        }
        Console.WriteLine("Not found: " + string.Join(" ", words, 1, words.Length - 1));
    }

    static void Pick(GameObject target, int index)
    {
        if (target == null) return;
        HostDevice.Pick(target, index);
        EngineLoop.RunFrame();
    }

    /// <summary>The player presses the button with this title on the dialog shown last.</summary>
    static void Answer(string title)
    {
        MNPopup popup;
        lock (MNPopup.OpenPopups) popup = MNPopup.OpenPopups.LastOrDefault();
        if (popup == null) Console.WriteLine("No dialog open");
        else popup.Press(title);
        EngineLoop.RunFrame();
    }

    static void Tap(Vector2 position)
    {
        HostDevice.Touch(position, TouchPhase.Began, Vector2.zero);
        EngineLoop.RunFrame();
        HostDevice.Touch(position, TouchPhase.Ended, Vector2.zero);
        EngineLoop.RunFrame();
    }

    static void Show(string path)
    {
        GameObject target = path != null ? Find(path) : null;
        if (path != null && target == null) return;
        IEnumerable<GameObject> roots = target != null ? new[] { target } : HostDevice.Roots();
        foreach (GameObject root in roots) Print(root, 0);
    }

    static void Print(GameObject go, int depth)
    {
        string pad = new string(' ', depth * 2);
        Console.WriteLine(pad + go.name + SiblingIndex(go) + (go.activeInHierarchy ? "" : " [inactive]"));
        foreach (string text in HostDevice.Texts(go)) Console.WriteLine(pad + "  \"" + text + "\"");
        UnityEngine.UI.Dropdown dropdown = go.GetComponent<UnityEngine.UI.Dropdown>();
        if (dropdown != null) Console.WriteLine(pad + "  options: " + string.Join(" | ", dropdown.options));
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }
}
