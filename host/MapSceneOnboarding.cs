using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The onboarding and garage objects of the map scene, and the onboarding prefabs of the persistent
/// OnBoardingManager that the Unity project holds and no code creates: the extra sections (one per
/// ExtraOnBoardingSteps value, with their step prompts) and the map onboarding prefab's objects of each step.</summary>
public static partial class Scenes
{
    static void BuildMapOnboarding()
    {
        BuildOnBoardingPrefabs(SpeedwayGameManager.Instance.onBoardingMan);
        BuildGarage();
    }

    /// <summary>The map's garage: the manager with its pedestal prefab (the three vehicles of a skin, their drivers,
    /// exhaust flame points and the equip effect), the garage camera moving one pedestal's width per pedestal, and
    /// the garage panel with the swipe area over the pedestal and the equip button.</summary>
    static void BuildGarage()
    {
        GameObject[] roots = mapManager.gameObject.scene.GetRootGameObjects();
        MenuGarageCamera garageCamera = Array.Find(roots, go => go.GetComponent<MenuGarageCamera>() != null).GetComponent<MenuGarageCamera>();

        var garageObject = new GameObject("garageMan");
        garageObject.transform.SetParent(mapManager.transform, false);
        MenuGarageManager garage = garageObject.AddComponent<MenuGarageManager>();
        garage.pedastalParent = new GameObject("pedastalParent").transform;
        garage.pedastalParent.SetParent(garageObject.transform, false);
        garage.garageCamera = garageCamera;
        garage.pedastalPrefab = PedestalPrefab(garageObject.transform);

        garageCamera.thisCamera = garageCamera.GetComponent<Camera>();
        garageCamera.xMovePerPedastal = garage.xPerPedastal;
        garageCamera.transform.localPosition = new Vector3(0f, 2f, -6f);

        var panelObject = new GameObject("garagePanel", typeof(RectTransform));
        panelObject.transform.SetParent(mapUI.transform, false);
        GarageMenuPanelUI panel = panelObject.AddComponent<GarageMenuPanelUI>();
        panel.menuGarageMan = garage;
        var swipe = new GameObject("SwipePanel", typeof(RectTransform));
        swipe.transform.SetParent(panelObject.transform, false);
        swipe.AddComponent<Image>();
    }

    /// <summary>The pedestal prefab, kept inactive under the garage, which instantiates and activates it.</summary>
    static GaragePedastalSetup PedestalPrefab(Transform parent)
    {
        var root = new GameObject("pedastalPrefab");
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        GaragePedastalSetup pedestal = root.AddComponent<GaragePedastalSetup>();
        pedestal.minSwipeDist = 75f;
        pedestal.sprintCarVehicle = PedestalVehicle("SprintCar", root.transform, -3f);
        pedestal.sprintRacerVehicle = PedestalVehicle("SprintRacer", root.transform, 0f);
        pedestal.sprintTruckVehicle = PedestalVehicle("SprintTruck", root.transform, 3f);
        pedestal.allDrivers = new[] { pedestal.sprintCarVehicle, pedestal.sprintRacerVehicle, pedestal.sprintTruckVehicle }
            .Select(v => Child(v.transform, "Driver").AddComponent<CharacterDriver>()).ToArray();
        pedestal.vehilcleFlames = new[] { Child(pedestal.sprintCarVehicle.transform, "Flame_L").transform, Child(pedestal.sprintCarVehicle.transform, "Flame_R").transform };
        pedestal.equipPFX = new[] { Child(root.transform, "EquipPFX").AddComponent<ParticleSystem>() };
        pedestal.allPFXToPause = new ParticleSystem[0];
        return pedestal;
    }

    static VehiclePaintHandler PedestalVehicle(string name, Transform pedestal, float x)
    {
        GameObject vehicle = Child(pedestal, name);
        vehicle.transform.localPosition = new Vector3(x, 0f, 0f);
        VehiclePaintHandler painter = vehicle.AddComponent<VehiclePaintHandler>();
        painter.bodyRenderer = Child(vehicle.transform, "Body").AddComponent<MeshRenderer>();
        painter.wheelRenderers = Enumerable.Range(1, 4).Select(i => Child(vehicle.transform, "Wheel_" + i).AddComponent<MeshRenderer>()).ToArray();
        return painter;
    }


    /// <summary>The sections and the map onboarding prefab's step objects, once per launch of the game.</summary>
    static void BuildOnBoardingPrefabs(OnBoardingManager onBoardingMan)
    {
        var sections = (List<OnBoardingSection>)Get(onBoardingMan, "allOBSections");
        if (sections.Count > 0) return;

        // Section prefabs, kept inactive beside the manager: the manager instantiates and activates them.
        GameObject holder = new GameObject("OBSections");
        holder.SetActive(false);
        holder.transform.SetParent(onBoardingMan.transform, false);
        for (int i = 1; i <= (int)ExtraOnBoardingSteps.Fast_Track_Box; i++)
            sections.Add(SectionPrefab((ExtraOnBoardingSteps)i, holder.transform));
        ((List<OnBoardingSection>)Get(onBoardingMan, "allOBSections_postOB")).Add(SectionPrefab(ExtraOnBoardingSteps.Rookie_Bobby_Lake, holder.transform));

        var mapPrefab = (OnBoardingMapManager)Get(onBoardingMan, "obMapManagerPrefab");
        var gamePrefab = (OnBoardingGameManager)Get(onBoardingMan, "obGameManagerPrefab");
        mapPrefab.activeOBSection = None<OnBoardingSection>();
        gamePrefab.activeOBSection = None<OnBoardingSection>();
        BuildMapStepObjects(mapPrefab);
    }

    /// <summary>A section prefab: its class, and its step prompts by step index (0 is none). A prompt that the
    /// player taps to go on carries a Button (the section wires it to FinishStep); the others point at the UI
    /// whose use moves the section on.</summary>
    static OnBoardingSection SectionPrefab(ExtraOnBoardingSteps step, Transform parent)
    {
        Type type = typeof(OnBoardingSection);
        string[] prompts;
        switch (step)
        {
            case ExtraOnBoardingSteps.Elite_Shortlands_Race:
                type = typeof(OBSection_EliteShortlandsRace);
                prompts = new[] { "Loading", "Pre_Race", "Drama_Intro", "Rolling_Start", "Racing", "Crashed*", "Loss", "Victory*" };
                break;
            case ExtraOnBoardingSteps.Play_Wolf_Point:
            case ExtraOnBoardingSteps.First_Revenge_Race:
                prompts = new[] { "Race_Prompt*", "Reward_Prompt*" };
                break;
            case ExtraOnBoardingSteps.Open_Daily_Box:
                type = typeof(OBSection_DailyBox);
                prompts = new[] { "Level_up_pending*", "Store_Prompt*", "DailyBox_Prompt*", "Hard_Currency", "Exit_Store*" };
                break;
            case ExtraOnBoardingSteps.Connect_Bobby_Lake:
                type = typeof(OBSection_BobbyLakeConnect);
                prompts = new[] { "Level_up_pending", "Enter_Edit_Mode", "Connect_BL" };
                break;
            case ExtraOnBoardingSteps.Achievement_Collect:
                type = typeof(OBSection_AchievementCollect);
                prompts = new[] { "MapReturn_AchievementEarned", "Go_to_Profile*", "Achievement_Collected*" };
                break;
            case ExtraOnBoardingSteps.Fast_Track_Box:
                type = typeof(OBSection_FastTrackBox);
                prompts = new[] { "Map_Prompt*", "Fast_Track_Popup*", "End_OnBoarding*" };
                break;
            default:
                // a race section: the swipe guide of the race
                prompts = new[] { "Swipe_Guide" };
                break;
        }

        GameObject root = new GameObject("OBSection_" + step, typeof(RectTransform));
        root.transform.SetParent(parent, false);
        var section = (OnBoardingSection)root.AddComponent(type);
        section.extraOBStepState = step;
        section.stepObjects = new GameObject[prompts.Length + 1];
        for (int i = 0; i < prompts.Length; i++)
        {
            string name = prompts[i].TrimEnd('*');
            GameObject prompt = PromptObject(i + 1 + "_" + name, root.transform, name.Replace('_', ' '));
            if (prompts[i].EndsWith("*")) prompt.AddComponent<Button>();
            section.stepObjects[i + 1] = prompt;
        }
        return section;
    }

    /// <summary>The map onboarding prefab's objects, one pair per main step that shows a prompt: the step's object
    /// and the one left on after it. A step that only the player's own use of the map UI finishes (entering edit
    /// mode, saving an edit, a box getting ready, returning to the map) has no button; the box steps' button opens
    /// the box popup; the other steps' button finishes the step.</summary>
    static void BuildMapStepObjects(OnBoardingMapManager prefab)
    {
        var finishedByMapUse = new HashSet<OnBoardingProgress>
        {
            OnBoardingProgress.Box_Unlock_Waiting, OnBoardingProgress.Box_Earned_To_Edit, OnBoardingProgress.Fourth_Map_Appearance_box,
            OnBoardingProgress.Fifth_Map_Appearance_3b, OnBoardingProgress.Edit_Mode_1, OnBoardingProgress.Edit_Mode_2b,
            OnBoardingProgress.Edit_Mode_3, OnBoardingProgress.Daily_Box_Finished,
        };
        var boxPreview = new HashSet<OnBoardingProgress>
        {
            OnBoardingProgress.Third_Map_Appearance, OnBoardingProgress.Fourth_Map_Appearance, OnBoardingProgress.Map_Box_Fast_Track,
        };

        foreach (OnBoardingProgress progress in Enum.GetValues(typeof(OnBoardingProgress)))
        {
            // no prompt: before the map, the in-race states, the races themselves and the end
            if (progress < OnBoardingProgress.Player_Profile_Setup || (progress > OnBoardingProgress.Player_Profile_Setup && progress < OnBoardingProgress.First_Map_Appearance)
                || progress.ToString().StartsWith("Playing_") || progress == OnBoardingProgress.OnBoarding_Completed)
                continue;

            var objects = new OnBoardingTutorialObjects { thisProgress = progress };
            objects.objForStep = PromptObject("Step_" + progress, prefab.transform, progress.ToString().Replace('_', ' '));
            objects.objAfterStep = PromptObject("After_" + progress, prefab.transform, null);
            if (boxPreview.Contains(progress))
                objects.objForStep.AddComponent<Button>().onClick.AddListener(prefab.CheckBoxPreview);
            else if (!finishedByMapUse.Contains(progress))
                objects.objForStep.AddComponent<Button>().onClick.AddListener(prefab.FinishOnBoardingStepStuff);
            if (progress == OnBoardingProgress.Map_Box_Fast_Track)
                objects.objAfterStep.AddComponent<Button>().onClick.AddListener(prefab.FinishOnBoardingStepStuff);
            prefab.tutorialObjects.Add(objects);

            if (progress == OnBoardingProgress.Player_Profile_Setup)
            {
                // the profile popup: the name and number the player types (the profile's defaults until then), the flag and the driver
                ResourceDriverData driver = StickJsonData.Drivers.GetData<ResourceDriverData>(0);
                prefab.playerNumText.text = driver.RaceNumber;
                ProfileNameField(prefab.playerNameText, objects.objForStep.transform).text = driver.DriverNickname;
                prefab.playerNumText.transform.SetParent(objects.objForStep.transform, false);
                prefab.playerFlag.transform.SetParent(objects.objForStep.transform, false);
                var driverObject = new GameObject("driverAni", typeof(RectTransform));
                driverObject.transform.SetParent(objects.objForStep.transform, false);
                prefab.driverAni = driverObject.AddComponent<DriverUIElement>();
            }
        }
    }

    /// <summary>The profile popup's name field, showing its text in the name text; its validation keeps the name it had
    /// when the player selected it if the edit ends with the field empty.</summary>
    static TMPro.TMP_InputField ProfileNameField(TMPro.TextMeshProUGUI nameText, Transform popup)
    {
        var fieldObject = new GameObject("playerNameField", typeof(RectTransform));
        fieldObject.transform.SetParent(popup, false);
        nameText.transform.SetParent(fieldObject.transform, false);
        var field = fieldObject.AddComponent<TMPro.TMP_InputField>();
        field.textComponent = nameText;
        var validation = fieldObject.AddComponent<InputFieldValidation>();
        Set(validation, "thisInputField", field);
        UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(field.onSelect, validation.PreEditCheck);
        UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(field.onEndEdit, validation.PostEditCheck);
        return field;
    }

    /// <summary>An inactive UI object with its prompt text (none when null).</summary>
    static GameObject PromptObject(string name, Transform parent, string text)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        if (text != null)
        {
            var label = new GameObject("Text", typeof(RectTransform));
            label.transform.SetParent(go.transform, false);
            label.AddComponent<TMPro.TextMeshProUGUI>().text = text;
        }
        return go;
    }


}
