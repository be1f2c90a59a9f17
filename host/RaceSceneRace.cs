using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The race scene's cameras and UI, as the Unity scene holds them: the race, intro, crash, victory and dev
/// cameras, the HUD, the results and crash panels with their buttons, the victory screenshot and the hot lap damage.</summary>
public static partial class Scenes
{
    static void BuildRaceStage(SprintGameplayManager playMan, VehicleMovement vm)
    {
        IntroCameraManager intro;
        TopDownCamera topDown;
        FirstPersonCamera firstPerson;
        playMan.ScoreMan = new GameObject("ScoreMan", typeof(GarteNo.Sprint.Rewards.OnlineScoreManager)).AddComponent<ScoreManager>();
        playMan.ScoreMan.transform.SetParent(playMan.transform, false);
        playMan.ScoreMan.replaySaveLoad = new GameObject("ReplaySaveLoad").AddComponent<ReplayDataSaveLoad>();
        playMan.ScoreMan.replaySaveLoad.transform.SetParent(playMan.ScoreMan.transform, false);
        playMan.ScoreMan.replaySaveLoad.mobileFilename = "SprintReplays";

        BuildRaceCameras(playMan, vm, out intro, out topDown, out firstPerson);
        BuildVehicleFeel(vm);
        BuildCollisionParticles(playMan, vm);
        BuildRaceUI(playMan, vm, intro, topDown, firstPerson);
    }

    /// <summary>The vehicle's handling on each track surface (gear speeds, turn rates, shift times), and the curves of its
    /// fake drift: the body swings out into the drift, holds it and rights itself.</summary>
    static void BuildVehicleFeel(VehicleMovement vm)
    {
        VehicleMovementSchemes schemes = vm.GetComponent<VehicleMovementSchemes>();
        schemes.vMover = vm;
        schemes.allMovementSurfaces = new[]
        {
            new MovementDetailsForSurface
            {
                thisSurfType = TrackSurfaceTypes.Default,
                orderedGearSpeeds = vm.orderedGearSpeeds, orderedTurningAngles = vm.orderedTurningAngles,
                orderedAccelTimes = vm.orderedAccelTimes, orderedDecelTimes = vm.orderedDecelTimes,
            },
            new MovementDetailsForSurface
            {
                thisSurfType = TrackSurfaceTypes.Asphalt,
                orderedGearSpeeds = new[] { 24f, 31f, 38f, 45f, 52f, 60f },
                orderedTurningAngles = new[] { 180f, 170f, 160f, 150f, 140f, 130f },
                orderedAccelTimes = new[] { 0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.4f },
                orderedDecelTimes = new[] { 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f },
            },
        };

        VehicleFakeDrift drift = vm.vehicleAnimatorController.GetComponent<VehicleFakeDrift>();
        drift.drift90Curve = drift.drift180Curve = drift.drift270Curve = drift.drift360Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        drift.holdDriftCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        drift.rightDriftCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    }

    /// <summary>The particles of a hit: a prefab for each collision group (kept under an inactive holder, as a prefab is
    /// outside the scene), each disposing of itself once played.</summary>
    static void BuildCollisionParticles(SprintGameplayManager playMan, VehicleMovement vm)
    {
        GameObject prefabs = new GameObject("RacePrefabs");
        prefabs.SetActive(false);
        var settings = ScriptableObject.CreateInstance<ParticleCollisionSettings>();
        settings.defaultCollisionPrefab = RaceParticlePrefab("CollisionPFX", prefabs.transform);
        settings.barrierCollisionPrefab = RaceParticlePrefab("BarrierCollisionPFX", prefabs.transform);
        playMan.ParticleCollisionSettings = settings;
        vm.GetComponent<VehicleCollision>().genericCollisionPFXPrefab = settings.defaultCollisionPrefab;
    }

    static GameObject RaceParticlePrefab(string name, Transform holder)
    {
        var pfx = new GameObject(name, typeof(ParticleSystem));
        pfx.transform.SetParent(holder, false);
        pfx.AddComponent(System.Type.GetType("ParticleDisposer, Game"));
        return pfx;
    }

    /// <summary>A camera rig: the camera and the CameraSetup that makes it the one the race is seen through.</summary>
    static CameraSetup RaceCameraRig(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(Camera));
        if (parent != null) go.transform.SetParent(parent, false);
        CameraSetup setup = go.AddComponent<CameraSetup>();
        setup.thisCamera = go.GetComponent<Camera>();
        return setup;
    }

    static void BuildRaceCameras(SprintGameplayManager playMan, VehicleMovement vm, out IntroCameraManager intro, out TopDownCamera topDown, out FirstPersonCamera firstPerson)
    {
        // the race camera, behind the player's vehicle
        CameraSetup gameCam = RaceCameraRig("GameCamera");
        gameCam.gameObject.tag = "MainCamera";
        BetterCameraFollow follow = gameCam.gameObject.AddComponent<BetterCameraFollow>();
        follow.thisCamera = gameCam;
        follow.target = vm;
        playMan.GameCamera = gameCam.thisCamera;

        // the intro: cameras around the start line until the player taps to play, then the pre race fly-by
        intro = new GameObject("IntroCameras").AddComponent<IntroCameraManager>();
        intro.mainCam = gameCam.thisCamera;
        Vector3[] introSpots = { new Vector3(-30f, 12f, -30f), new Vector3(60f, 18f, 20f), new Vector3(-20f, 25f, 90f) };
        for (int i = 0; i < introSpots.Length; i++)
        {
            CameraSetup rig = RaceCameraRig("IntroCamera_" + (i + 1), intro.transform);
            rig.transform.position = introSpots[i];
            rig.transform.eulerAngles = new Vector3(20f, 45f + 120f * i, 0f);
            rig.gameObject.AddComponent<IntroCamera>().thisCam = rig.thisCamera;
        }
        CameraSetup drama = RaceCameraRig("PreRaceDramaCamera", intro.transform);
        PreRaceDramaCamera dramaCam = drama.gameObject.AddComponent<PreRaceDramaCamera>();
        dramaCam.thisCamSetup = drama;
        dramaCam.playerObj = vm;
        dramaCam.betterCam = follow;
        dramaCam.startPos1 = new Vector3(-6f, 2f, 10f);
        dramaCam.startEul1 = new Vector3(5f, 150f, 0f);
        dramaCam.endPos1 = new Vector3(6f, 2f, 10f);
        dramaCam.endEul1 = new Vector3(5f, 210f, 0f);
        dramaCam.startPos2 = new Vector3(4f, 3f, -8f);
        dramaCam.startEul2 = new Vector3(10f, -20f, 0f);
        dramaCam.endPos2 = new Vector3(0f, 8f, -10f);
        dramaCam.endEul2 = new Vector3(25f, 0f, 0f);
        intro.nextPreRaceCamera = dramaCam;

        // the crash camera
        CrashCameraManager crashCams = new GameObject("CrashCameras").AddComponent<CrashCameraManager>();
        CameraSetup crashRig = RaceCameraRig("CrashFollowCamera", crashCams.transform);
        CrashFollowCamera crashFollow = crashRig.gameObject.AddComponent<CrashFollowCamera>();
        crashFollow.thisCamera = crashRig;
        crashCams.currentCamera = crashFollow;
        crashCams.CameraRaycastMask = new LayerMask { value = 1 };

        // the victory camera on the player's vehicle (the ghosts' copies lose it), orbiting it after the race, and the
        // screenshot of it
        VictoryCamera victory = new GameObject("VictoryCamera").AddComponent<VictoryCamera>();
        victory.transform.SetParent(vm.transform, false);
        CameraSetup victoryRig = RaceCameraRig("VictoryChildCamera", victory.transform);
        victoryRig.transform.localPosition = new Vector3(0f, 3f, -9f);
        victory.vMover = vm;
        victory.extraOffset = new Vector3(0f, 1f, 0f);
        Set(victory, "childCamera", victoryRig);
        Set(victory, "rotationPerSecond", new Vector3(0f, 20f, 0f));
        SprintVictoryScreenshotCamera screenshotCam = victory.gameObject.AddComponent<SprintVictoryScreenshotCamera>();
        screenshotCam.thisCamera = victoryRig.thisCamera;
        screenshotCam.vicCamera = victory;
        playMan.victoryScreenshotCam = screenshotCam;

        // the dev cameras: from above and from the driver's seat
        topDown = new GameObject("TopDownCamera").AddComponent<TopDownCamera>();
        topDown.thisCamera = RaceCameraRig("TopDownChildCamera", topDown.transform);
        topDown.playerFollowObj = vm.gameObject;
        topDown.topDownCameraOffset = new Vector3(0f, 0f, -60f);
        topDown.gameObject.SetActive(false);
        firstPerson = new GameObject("FirstPersonCamera").AddComponent<FirstPersonCamera>();
        firstPerson.thisCamera = RaceCameraRig("FirstPersonChildCamera", firstPerson.transform);
        firstPerson.playerObj = vm;
        firstPerson.offset = new Vector3(0f, 1.2f, 0.2f);
        firstPerson.gameObject.SetActive(false);
    }

    static GameObject RaceUI(string name, Transform parent, params System.Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (System.Type type in components) go.AddComponent(type);
        return go;
    }

    static Button RaceButton(string name, Transform parent, string label)
    {
        Button button = RaceUI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        RaceUI("Label", button.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = label;
        return button;
    }

    static TextMeshProUGUI RaceText(string name, Transform parent, string text)
    {
        TextMeshProUGUI label = RaceUI(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Image[] RaceImages(string name, Transform parent, int count)
    {
        var images = new Image[count];
        for (int i = 0; i < count; i++) images[i] = RaceUI(name + "_" + (i + 1), parent, typeof(Image)).GetComponent<Image>();
        return images;
    }

    static void BuildRaceUI(SprintGameplayManager playMan, VehicleMovement vm, IntroCameraManager intro, TopDownCamera topDown, FirstPersonCamera firstPerson)
    {
        Transform canvas = new GameObject("RaceCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
        BuildHotLapDamage(canvas, vm);

        GameHUDDisplay hud = RaceUI("GameHUD", canvas, typeof(GameHUDDisplay)).GetComponent<GameHUDDisplay>();
        playMan.gameHudObj = hud.gameObject;

        GameObject tapToPlay = RaceUI("TapToPlay", canvas);
        RaceText("Text", tapToPlay.transform, "TAP TO PLAY");
        tapToPlay.SetActive(false);
        Set(intro, "tapToPlayObject", tapToPlay);
        intro.crossFadeImage = RaceUI("CrossFadeImage", canvas, typeof(RawImage)).GetComponent<RawImage>();
        intro.crossFadeImage.gameObject.SetActive(false);

        // the dev panel: the dev cameras
        GameObject dev = RaceUI("DevPanel", canvas);
        RaceButton("TopDownCameraButton", dev.transform, "TOP DOWN").onClick.AddListener(topDown.ActivateCamera);
        RaceButton("FirstPersonCameraButton", dev.transform, "FIRST PERSON").onClick.AddListener(firstPerson.ActivateCamera);
        playMan.DevParentOBJ = dev;

        GameOverUI gameOver = RaceUI("GameOverUI", canvas, typeof(GameOverUI)).GetComponent<GameOverUI>();
        playMan.gameOverUI = gameOver;
        Set(gameOver, "objectsToHideOnGameOver", new System.Collections.Generic.List<GameObject> { hud.gameObject });

        // the crash: "crashed", then the restart panel
        GameObject crashPanels = RaceUI("CrashPanels", gameOver.transform);
        GameObject crashPanel = RaceUI("CrashPanel", crashPanels.transform);
        RaceText("Text", crashPanel.transform, "CRASHED!");
        gameOver.crashRestartPanel = RaceUI("CrashRestartPanel", crashPanel.transform);
        Button crashRestart = RaceButton("RestartButton", gameOver.crashRestartPanel.transform, "RESTART");
        Button crashMenu = RaceButton("MenuButton", gameOver.crashRestartPanel.transform, "MAP");
        RaceButton("HeadstartButton", gameOver.crashRestartPanel.transform, "HEAD START").onClick.AddListener(gameOver.HeadstartVideo);
        gameOver.crashRestartTimerPanel = RaceUI("CrashRestartTimerPanel", crashPanel.transform);
        gameOver.crashTryAgainPanel = RaceUI("CrashTryAgainPanel", crashPanel.transform);
        Set(gameOver, "crashPanelsParentObj", crashPanels);
        Set(gameOver, "crashPanel", crashPanel);

        // after the crash: share the crash, or restart
        GameObject sharing = RaceUI("SharingPanel", gameOver.transform);
        Button sharingRestart = RaceButton("RestartButton", sharing.transform, "RESTART");
        Button sharingMenu = RaceButton("MenuButton", sharing.transform, "MAP");
        Set(gameOver, "sharingPanel", sharing);

        // the results
        VictoryPanelUI victory = BuildVictoryPanel(gameOver.transform);
        Set(gameOver, "victoryPanel", victory.gameObject);
        GameObject defeat = (GameObject)Get(victory, "trackDefeatObject");
        Button defeatRestart = RaceButton("RestartButton", defeat.transform, "RESTART");
        Button defeatMenu = RaceButton("MenuButton", defeat.transform, "MAP");
        Button collect = (Button)Get(victory, "_collectButton");
        SprintUIAnimationScript collectAni = collect.gameObject.AddComponent<SprintUIAnimationScript>();
        collectAni.thisRectTransform = (RectTransform)collect.transform;
        collectAni.doScale = true;
        collectAni.fromScale = Vector3.one;
        collectAni.toScale = Vector3.one * 0.8f;
        collectAni.animationTimer = 0.5f;
        collectAni.ignoreTimeScale = true;
        collectAni.animationOnComplete = None<SprintUIAnimationScript>();
        gameOver.gachaCollectButtonAni = collectAni;

        gameOver.allRestartButtons = new[] { crashRestart, sharingRestart, defeatRestart };
        gameOver.allMenuButtons = new[] { crashMenu, sharingMenu, defeatMenu };
        gameOver.allContinueButtons = new[] { collect };
        gameOver.allRestartPanels = new[] { gameOver.crashRestartPanel, defeat };

        // the victory screenshot: framed, taken, shared
        VictorySSPreview preview = RaceUI("VictorySSPreview", canvas, typeof(VictorySSPreview)).GetComponent<VictorySSPreview>();
        SprintVictoryScreenshotCamera screenshotCam = playMan.victoryScreenshotCam;
        preview.victorySSCam = screenshotCam;
        screenshotCam.previewScreenshotUI = preview;
        preview.takeSSObj = RaceUI("TakeScreenshot", preview.transform);
        RaceButton("TakeScreenshotButton", preview.takeSSObj.transform, "SNAP").onClick.AddListener(preview.TakeScreenshot);
        preview.ssPreviewObj = RaceUI("ScreenshotPreview", preview.transform);
        preview.screenshotPreviewImage = RaceUI("ScreenshotImage", preview.ssPreviewObj.transform, typeof(RawImage)).GetComponent<RawImage>();
        RaceButton("ShareButton", preview.ssPreviewObj.transform, "SHARE").onClick.AddListener(preview.ShareScreenshot);
        RaceButton("DoubleRewardButton", preview.ssPreviewObj.transform, "DOUBLE").onClick.AddListener(preview.OfferDoubleRewardPanel);
        ((Button)Get(victory, "_shareButton")).onClick.AddListener(preview.EnableSSCameraMode);
        preview.gameObject.SetActive(false);
    }

    /// <summary>What the track's hot lap zones act on: the car's own collider, tagged as the player (a child of its body, so
    /// the ghosts' copies lose it with the player's vehicle); the damage shown over the screen; and the wall dropped in
    /// front of the car when the damage is full.</summary>
    static void BuildHotLapDamage(Transform canvas, VehicleMovement vm)
    {
        GameObject carCollider = new GameObject("PlayerCollider", typeof(BoxCollider)) { tag = "Player", layer = LayerMask.NameToLayer("Ignore Raycast") };
        carCollider.transform.SetParent(vm.vehicleAnimatorController.transform, false);
        carCollider.GetComponent<BoxCollider>().isTrigger = true;

        HotLapCrashHandler hotLap = RaceUI("HotLapDamage", canvas, typeof(HotLapCrashHandler)).GetComponent<HotLapCrashHandler>();
        hotLap.damageSpriteObj = RaceUI("DamageImage", hotLap.transform, typeof(Image)).GetComponent<Image>();
        hotLap.tempForcedCrashObj = new GameObject("ForcedCrashWall", typeof(BoxCollider)) { tag = "CrashColliders" };
        hotLap.tempForcedCrashObj.transform.SetParent(vm.transform, false);
        hotLap.tempForcedCrashObj.transform.localPosition = new Vector3(0f, 0f, 3f);
        hotLap.tempForcedCrashObj.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
    }

    static VictoryPanelUI BuildVictoryPanel(Transform parent)
    {
        VictoryPanelUI victory = RaceUI("VictoryPanel", parent, typeof(VictoryPanelUI)).GetComponent<VictoryPanelUI>();
        victory.gameObject.SetActive(false);
        GameObject won = RaceUI("TrackVictory", victory.transform);
        Set(victory, "trackVictoryObj", won);
        Set(victory, "victorySticky", RaceImages("VictorySticky", won.transform, 3));
        Set(victory, "_collectButton", RaceButton("CollectButton", won.transform, "COLLECT"));
        Set(victory, "_shareButton", RaceButton("ShareButton", won.transform, "SHARE"));
        victory.victoryBoxObj = RaceUI("VictoryBox", won.transform);
        victory.boxDriverUI = RaceUI("OpponentDriver", victory.victoryBoxObj.transform, typeof(DriverUIElement)).GetComponent<DriverUIElement>();

        GameObject lost = RaceUI("TrackDefeat", victory.transform);
        Set(victory, "trackDefeatObject", lost);
        Set(victory, "failedSticky", RaceImages("FailedSticky", lost.transform, 3));
        victory.failureOppObj = RaceUI("FailureOpponent", lost.transform);
        victory.failureOppTimeDiffText = RaceText("TimeDiffText", victory.failureOppObj.transform, "");

        victory.singlePrizeXValue = 0f;
        victory.doublePrizeXValues = new[] { -120f, 120f };
        victory.triplePrizeXValues = new[] { -240f, 0f, 240f };
        return victory;
    }


}
