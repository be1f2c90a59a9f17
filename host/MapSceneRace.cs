using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The race area's part of the map scene: the startup prompt.</summary>
    static void BuildMapRace()
    {
        BuildGamePrompt();
    }

    /// <summary>The startup prompt over the map: what the remote config asks for (a compulsory update...), else it
    /// closes. Its prompt prefab is kept under an inactive holder, as a prefab is outside the scene.</summary>
    static void BuildGamePrompt()
    {
        ShowGamePrompt prompt = new GameObject("GamePrompt", typeof(RectTransform)).AddComponent<ShowGamePrompt>();
        GameObject prefabs = new GameObject("GamePromptPrefabs");
        prefabs.SetActive(false);
        GameObject update = new GameObject("CompulsoryUpdatePrompt", typeof(RectTransform));
        update.transform.SetParent(prefabs.transform, false);
        var text = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        text.transform.SetParent(update.transform, false);
        text.text = "A new version of Stick Sprint is out: update the game to keep racing.";
        Set(prompt, "_compulsaryUpdateObject", update);
    }
}
