using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Scene 1, the meta map: its roots, then what each area's part of the scene holds (other areas add their
/// own partial files with one call line here).</summary>
public static partial class Scenes
{
    static MetaMapManager mapManager;
    static MetaMapUIManager mapUI;

    static void BuildMetaMap()
    {
        mapManager = new GameObject("MetaMapManager").AddComponent<MetaMapManager>();
        Roots(typeof(EventSystem));
        var camera = new GameObject("MapCamera", typeof(Camera), typeof(PhysicsRaycaster)) { tag = "MainCamera" };
        camera.AddComponent<MetaMapCameraController>().cam = camera.GetComponent<Camera>();
        mapUI = new GameObject("MapUI", typeof(RectTransform), typeof(GraphicRaycaster), typeof(MetaMapUIManager)).GetComponent<MetaMapUIManager>();
        new GameObject("MenuGarageCamera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion), typeof(MenuGarageCamera));

        MapWorld();
        MapCamera(camera.GetComponent<MetaMapCameraController>());
        MapPanels();
        CityPanel();
        MainMenu();
    }

    // ------------------------------------ { helpers }--------------------------------------------

    /// <summary>A child object with a component, named as the inspector field it fills (a UI child under UI).</summary>
    static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static GameObject Child(Component parent, string name) { return Child<Transform>(parent, name).gameObject; }

    /// <summary>A button under the parent whose onClick calls the script method, as set in the inspector.</summary>
    static Button ButtonTo(Component parent, string name, UnityEngine.Events.UnityAction call)
    {
        Button button = Child<Button>(parent, name);
        button.onClick.AddListener(call);
        return button;
    }

    /// <summary>An object reference left empty (None) in the inspector: a reference that compares equal to null.</summary>
    static T None<T>() where T : Component
    {
        var go = new GameObject("None");
        T missing = go.AddComponent<T>();
        UnityEngine.Object.DestroyImmediate(go);
        return missing;
    }

    // ------------------------------------ { map world }--------------------------------------------

    /// <summary>The map's cities and bases (spawned from the data by MetaTileBuilder), base taps and the base
    /// earners' collect threshold.</summary>
    static void MapWorld()
    {
        var builder = Child<MetaTileBuilder>(mapManager, "metaTileBuilder");
        mapManager.metaTileBuilder = builder;
        builder.cityTilePrefab = CityTilePrefab("cityTilePrefab");
        builder.baseTilePrefab = CityTilePrefab("baseTilePrefab");

        var clicks = Child<BaseClickHandler>(mapManager, "baseClickHandler");
        mapManager.baseClickHandler = clicks;
        clicks.currentCityBase = None<CityBaseTileHandler>();

        var idle = Child<IdleEarnManager>(mapManager, "idleMan");
        mapManager.idleMan = idle;
        idle.collectThreshold = 0.9f;
    }

    /// <summary>A city or base: tapped through its touch collider (the stadium's box, over the road tiles), and the camera stands at its hold point when
    /// its panel is open (looking down at it, the panel below).</summary>
    static CityBaseTileHandler CityTilePrefab(string name)
    {
        var city = EngineLoop.NewPrefab(name, typeof(CityBaseTileHandler)).GetComponent<CityBaseTileHandler>();
        city.touchCollider.transform.localPosition = new Vector3(0f, 1f, 0f);
        city.touchCollider.transform.localScale = new Vector3(1.5f, 2f, 1.5f);
        city.cameraHoldPos.localPosition = new Vector3(0f, 10.6f, -12.6f);
        city.cameraHoldPos.localEulerAngles = new Vector3(45f, 0f, 0f);
        return city;
    }

    // ------------------------------------ { camera }--------------------------------------------

    /// <summary>The map camera: 45 degrees down, 15 units from the point it looks at (its zDepth), over the main
    /// base at first; a steeper, nearer edit view.</summary>
    static void MapCamera(MetaMapCameraController metaCam)
    {
        Set(metaCam, "_minZoomFOV", 35f);
        Set(metaCam, "_maxZoomFOV", 60f);
        Set(metaCam, "_editorZoomSpeed", 0.1f);
        Set(metaCam, "_mobileZoomSpeed", 0.05f);
        Set(metaCam, "standardViewEulerAngles", new Vector3(45f, 0f, 0f));
        Set(metaCam, "editViewEulerAngles", new Vector3(60f, 0f, 0f));
        metaCam.startOffset = new Vector3(0f, 10.6f, -10.6f);
        metaCam.editModeOffset = new Vector3(0f, 10.4f, -6f);
        ResourceCityData main = StickJsonData.Cities.GetData<ResourceCityData>(mapManager.metaTileBuilder.mainBaseID);
        metaCam.transform.position = new Vector3(main.x, 0f, main.y) + metaCam.startOffset;
        metaCam.transform.eulerAngles = new Vector3(45f, 0f, 0f);
        metaCam.cam.fieldOfView = 35f;
        mapManager.metaCam = metaCam;
    }

    // ------------------------------------ { panels }--------------------------------------------

    /// <summary>The map UI's plain screens, each its own object (the constant top bar, settings, gacha).</summary>
    static void MapPanels()
    {
        mapUI.constantPanel = Child<SprintUIScreen>(mapUI, "constantPanel");
        mapUI.constantPanel.screenID = "constant";
        mapUI.settingsPanel = Child<SprintUIScreen>(mapUI, "settingsPanel");
        mapUI.settingsPanel.screenID = "settings";
        mapUI.gachaPanel = Child<SprintUIScreen>(mapUI, "gachaPanel");
        mapUI.gachaPanel.screenID = "gacha";
    }

    // ------------------------------------ { city panel }--------------------------------------------

    /// <summary>The city/base panel: its back buttons, race, collect, leaderboard and special event buttons.</summary>
    static void CityPanel()
    {
        var panel = Child<CityInfoUI>(mapUI, "cityUIPanel");
        mapUI.cityUIPanel = panel;
        panel.screenID = "city";
        panel.currentCityRef = None<CityBaseTileHandler>();
        panel.backButtons = new[] { ButtonTo(panel, "backButton", panel.CloseCity).gameObject };

        panel.singlePrizeXValue = 0f;
        panel.doublePrizeXValues = new[] { -110f, 110f };
        panel.triplePrizeXValues = new[] { -220f, 0f, 220f };

        panel.playPanel = Child(panel, "playPanel");
        ButtonTo(panel.playPanel.transform, "raceButton", panel.RaceCity);
    }

    // ------------------------------------ { main menu }--------------------------------------------

    static void MainMenu()
    {
    }
}
