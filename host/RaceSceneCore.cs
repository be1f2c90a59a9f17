using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The race's debug level and vehicle picker: its dropdowns and search fields are its serialized references.</summary>
    static void BuildRaceEditorSettings()
    {
        new GameObject("InGameEditorSettings", typeof(RectTransform)).AddComponent(Type.GetType("UI.InGameEditorSettings, Game"));
    }
}
