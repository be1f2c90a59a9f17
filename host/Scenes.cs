using System;
using UnityEngine;

/// <summary>The scenes of the build, as the Unity player has them: each builder creates the scene's root objects
/// with their components; the engine stand-in fills their serialized references.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene(0, "Loading", () => Roots(typeof(SprintAndroidLauncher), typeof(LoadingSceneStarter)));
        EngineLoop.RegisterScene(1, "MetaMap", BuildMetaMap);
        EngineLoop.RegisterScene(2, "Race", () => Roots());
    }

    static void BuildMetaMap()
    {
        Roots(typeof(MetaMapManager), typeof(UnityEngine.EventSystems.EventSystem));
        var camera = new GameObject("MapCamera", typeof(Camera), typeof(UnityEngine.EventSystems.PhysicsRaycaster)) { tag = "MainCamera" };
        camera.AddComponent<MetaMapCameraController>().cam = camera.GetComponent<Camera>();
        new GameObject("MapUI", typeof(RectTransform), typeof(UnityEngine.UI.GraphicRaycaster), typeof(MetaMapUIManager));
        new GameObject("MenuGarageCamera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion), typeof(MenuGarageCamera));
    }

    static void Roots(params Type[] components)
    {
        foreach (Type type in components) new GameObject(type.Name).AddComponent(type);
    }
}
