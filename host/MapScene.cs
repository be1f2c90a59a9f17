using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildMetaMap()
    {
        Roots(typeof(MetaMapManager), typeof(EventSystem));
        var camera = new GameObject("MapCamera", typeof(Camera), typeof(PhysicsRaycaster)) { tag = "MainCamera" };
        camera.AddComponent<MetaMapCameraController>().cam = camera.GetComponent<Camera>();
        new GameObject("MapUI", typeof(RectTransform), typeof(GraphicRaycaster), typeof(MetaMapUIManager));
        new GameObject("MenuGarageCamera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion), typeof(MenuGarageCamera));
        BuildMapOnboarding();
    }
}
