/*
 * Builds the player's vehicle and the ghost vehicles that race beside it, and wires each one into
 * its animation, collision and particle controllers. SpawnVehicle and RespawnVehicle destroy the
 * current instances, wait one frame, then choose a class ID and instantiate, paint, parent and
 * place the player vehicle. SetupGhostVehicle and SetupPVPGhostVehicle clone the player's movement
 * controller into a free ghost slot and build a ghost body of the same class. The ghost setup
 * methods read currentVehicleClassID, so they depend on the player spawn path having run first.
 * ghostMaterial is shared between ghost setup and GhostFade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

public class GarageManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] GameObject vehicleParentObj;

    /// <summary>
    /// Player movement component; ClonePlayerController instantiates copies of it to serve as ghost
    /// controllers.
    /// </summary>
    [SerializeField] VehicleMovement vMover;
    /// <summary>
    /// Its vehicleArrangement is the live player vehicle instance, which the spawn and respawn
    /// paths destroy.
    /// </summary>
    public VehicleCollision vehicleCollision;
    [SerializeField] VehicleAnimationController vehicleAniController;
    [SerializeField] FollowAndDriftPFXController vehiclePFXController;
    [SerializeField] public CosmeticManager cosmeticMan;
    [SerializeField] GarageVehiclesData garageVehicleData;
    public GarageVehiclesData GarageVehData { get { return garageVehicleData; } }

    public VehicleArrangement va;

    /// <summary>
    /// Written by the player spawn path; the ghost setup methods read it so each ghost uses the
    /// player's class of prefab and materials.
    /// </summary>
    public string currentVehicleClassID;
    public string vehicleSkinID;

    /// <summary>
    /// Static, so one value is shared by every instance. When it holds Sprint_Car, Sprint_Truck,
    /// Sprint_Racer or RC_Car, it replaces the class string from the events manager; any other
    /// value leaves that string in place.
    /// </summary>
    public static VehicleType EditorOverrideVehicleType { get => editorOverrideVehicleType; set => editorOverrideVehicleType = value; }
    static VehicleType editorOverrideVehicleType;

    [Header("Player")]
    public Material defaultPlayerRacerMat;
    public Material defaultPlayerTruckMat;
    public Material defaultPlayerSprintMat;
    public Material defaultPlayerWheelRacerMat;
    public Material defaultPlayerWheelTruckMat;
    public Material defaultPlayerWheelSprintMat;

    [Header("Ghost")]
    [SerializeField] LayerMask ghostLayerMask;
    /// <summary>
    /// Resolved again on each ghost setup; GhostFade lowers _Alpha on whatever this holds at that
    /// time.
    /// </summary>
    Material ghostMaterial;
    Material ghostWheelMaterial;
    Texture ghostWheelTexture;
    [SerializeField] Material ghostMaterial_car;
    [SerializeField] Material ghostMaterial_racer;
    [SerializeField] Material ghostMaterial_truck;
    [SerializeField] Texture ghostWheelTexture_car;
    [SerializeField] Texture ghostWheelTexture_racer;
    [SerializeField] Texture ghostWheelTexture_truck;
    /// <summary>
    /// Ghost slots 1 to 3. A null slot is free; SetupGhostVehicleController fills it with a clone
    /// of the player controller.
    /// </summary>
    [System.NonSerialized]
    public VehicleMovement GhostVehicleController_1;
    [System.NonSerialized]
    public VehicleMovement GhostVehicleController_2;
    [System.NonSerialized]
    public VehicleMovement GhostVehicleController_3;
    [System.NonSerialized]
    public string ghostSkinID;
    [System.NonSerialized]
    public string ghostVehicleDecalNum = "00";

    public GameObject replayVehicleParentObj;
    public VehicleAnimationController replayAnimationController;
    public VehicleCollision replayCollision;

    /// <summary>
    /// Unity's Destroy is deferred until the end of the frame, and these fields are not cleared.
    /// The null checks only report a destroyed object as null once that frame has passed.
    /// </summary>
    public void DestroyVehicles()
    {
        if (vehicleCollision.vehicleArrangement != null)
            Destroy(vehicleCollision.vehicleArrangement.gameObject); 
        
        if (GhostVehicleController_1 != null)
            Destroy(GhostVehicleController_1.gameObject);

        if (GhostVehicleController_2 != null)
            Destroy(GhostVehicleController_2.gameObject);

        if (GhostVehicleController_3 != null)
            Destroy(GhostVehicleController_3.gameObject);
    }

    public void SpawnVehicle()
    {
        // The coroutine waits one frame before rebuilding, so the deferred destruction above has
        // completed by then.
        DestroyVehicles();
        StartCoroutine(SpawnVehicleCoroutine());
    }

    public void RespawnVehicle(bool respawnPlayer, bool respawnGhost) {
        StartCoroutine(RespawnVehiclesCR(respawnPlayer, respawnGhost));
    }

    IEnumerator SpawnVehicleCoroutine()
    {
        // Lets the deferred Destroy calls from DestroyVehicles finish before anything new is
        // instantiated.
        yield return null;

        if (vehicleCollision.vehicleArrangement != null)
            Destroy(vehicleCollision.vehicleArrangement.gameObject);
        
        // Starts from the event's class string; the switch below swaps in a fixed ID only when the
        // editor override names one of the four types.
        currentVehicleClassID = SpeedwayGameManager.Instance.eventsMan.vehicleTypeStr;
        switch (editorOverrideVehicleType) {
            case VehicleType.Sprint_Car:
                currentVehicleClassID = "sprintCar";
                break;
            case VehicleType.Sprint_Truck:
                currentVehicleClassID = "sprintTruck";
                break;
            case VehicleType.Sprint_Racer:
                currentVehicleClassID = "sprintRacer";
                break;
            case VehicleType.RC_Car:
                currentVehicleClassID = "rcCar";
                break;
        }

        va = GetVehicleArrangement(currentVehicleClassID, true);

        // The skin set comes from the profile's skin ID; GetSkin then picks the variant for this
        // arrangement's vehicle type.
        VehicleSkins mySkins = garageVehicleData.GetVehicleSkin(SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID);
        VehicleSkin thisSkin = mySkins.GetSkin(va.currentVehicleType);

        va.vehiclePaintHandler.PaintVehicle(SpeedwayGameManager.Instance.sprintPlayerProfile.playerNum.ToString(), SpeedwayGameManager.Instance.sprintPlayerProfile.playerName, thisSkin, CompoundTextureQuality.High);

        // Zeroing the local position and rotation makes the vehicle sit exactly at the parent's
        // origin and orientation.
        va.transform.SetParent(vehicleParentObj.transform);
        va.transform.localPosition = Vector3.zero;
        va.transform.localRotation = Quaternion.identity;

        va.SetupDriver(mySkins.GetDriverSkin());

        vehicleAniController.Setup(va);
        vehicleCollision.LoadInVehicle(va);

        vehiclePFXController.vehicleArrangement = va;
        vehiclePFXController.StopAfterburnerPFX();

        // Places the vehicle at the track's race start, facing along the direction of the first
        // route segment.
        vMover.PlaceAtStartPos(SprintGameplayManager.Instance.TrackManager.currentTrackData.raceStartPosition, SprintGameplayManager.Instance.TrackManager.currentTrackData.TrackRoute[0].Direction);
        // Ghosts are set up after the player vehicle because the ghost setup reads
        // currentVehicleClassID, which was assigned above.
        SprintGameplayManager.Instance.GhostCarMan.SetupGhostVehicles();
    }

    /// <summary>
    /// Same build steps as SpawnVehicleCoroutine, but the player half and the ghost half each run
    /// only when requested. Destruction happens before the one-frame wait. When both flags are
    /// false, the coroutine only waits a frame.
    /// </summary>
    IEnumerator RespawnVehiclesCR(bool respawnPlayer, bool respawnGhost) {
        
        if (respawnPlayer && vehicleCollision.vehicleArrangement != null) {
            Destroy(vehicleCollision.vehicleArrangement.gameObject);
        }

        if (respawnGhost) {
            if (GhostVehicleController_1 != null) {
                Destroy(GhostVehicleController_1.gameObject);
            }
            if (GhostVehicleController_2 != null) {
                Destroy(GhostVehicleController_2.gameObject);
            }
            if (GhostVehicleController_3 != null) {
                Destroy(GhostVehicleController_3.gameObject);
            }
        }

        yield return null;

        if (respawnPlayer) {
            if (vehicleCollision.vehicleArrangement != null)
                Destroy(vehicleCollision.vehicleArrangement.gameObject);

            currentVehicleClassID = SpeedwayGameManager.Instance.eventsMan.vehicleTypeStr;
            switch (editorOverrideVehicleType) {
                case VehicleType.Sprint_Car:
                    currentVehicleClassID = "sprintCar";
                    break;
                case VehicleType.Sprint_Truck:
                    currentVehicleClassID = "sprintTruck";
                    break;
                case VehicleType.Sprint_Racer:
                    currentVehicleClassID = "sprintRacer";
                    break;
                case VehicleType.RC_Car:
                    currentVehicleClassID = "rcCar";
                    break;
            }

            va = GetVehicleArrangement(currentVehicleClassID, true);

            VehicleSkins mySkins = garageVehicleData.GetVehicleSkin(SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID);
            VehicleSkin thisSkin = mySkins.GetSkin(va.currentVehicleType);

            va.vehiclePaintHandler.PaintVehicle(SpeedwayGameManager.Instance.sprintPlayerProfile.playerNum.ToString(), SpeedwayGameManager.Instance.sprintPlayerProfile.playerName, thisSkin, CompoundTextureQuality.High);

            va.transform.SetParent(vehicleParentObj.transform);
            va.transform.localPosition = Vector3.zero;
            va.transform.localRotation = Quaternion.identity;

            va.SetupDriver(mySkins.GetDriverSkin());

            vehicleAniController.Setup(va);
            vehicleCollision.LoadInVehicle(va);

            vehiclePFXController.vehicleArrangement = va;
            vehiclePFXController.StopAfterburnerPFX();

            vMover.PlaceAtStartPos(SprintGameplayManager.Instance.TrackManager.currentTrackData.raceStartPosition, SprintGameplayManager.Instance.TrackManager.currentTrackData.TrackRoute[0].Direction);
        }
        if (respawnGhost) {
            SprintGameplayManager.Instance.GhostCarMan.SetupGhostVehicles();
        }

    }

    /// <summary>
    /// Fills the first free ghost slot, checked in the order 1, 2, 3, using the matching opponent
    /// driver data. It then builds a ghost body, paints it, swaps in translucent ghost materials
    /// and attaches it to the slot's controller.
    /// </summary>
    public void SetupGhostVehicle()
    {
        int i = 0;
        ResourceDriverData driverData = null;
        if (SprintGameplayManager.Instance.GhostCarMan.ghost1Replayer.ghostVMover == null) {
            i = 1;
            driverData = SpeedwayGameManager.Instance.eventsMan.activeSprintData.OpponentDriver;
        }
        else if (SprintGameplayManager.Instance.GhostCarMan.ghost2Replayer.ghostVMover == null) {
            i = 2;
            driverData = SpeedwayGameManager.Instance.eventsMan.activeSprintData.OpponentDriver_2;
        }
        else if (SprintGameplayManager.Instance.GhostCarMan.ghost3Replayer.ghostVMover == null) {
            i = 3;
            driverData = SpeedwayGameManager.Instance.eventsMan.activeSprintData.OpponentDriver_3;
        }
        else {

        }

        SetupGhostVehicleController(i);

        // Seeds this ghost's tile position with the first tile coordinate of the route.
        SprintGameplayManager.Instance.TrackManager.UpdateGhostTilePos(SprintGameplayManager.Instance.TrackManager.RouteMan.routeByTileCoords[0].hAxis, SprintGameplayManager.Instance.TrackManager.RouteMan.routeByTileCoords[0].vAxis, i);
        
        VehicleArrangement ghostVA = GetVehicleArrangement(currentVehicleClassID, false);
        // Moves every collider of the ghost body onto the ghost layer and tags it GhostBody.
        UpdateCollisions(ghostVA, ghostLayerMask);

        VehicleSkin skin;
        // Get correct colors based on driver info
        if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Elimination_Race) {
            SocialChallengeReceive elimRecv = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).ReceiveData;

            ghostSkinID = elimRecv.playerProf.currentSkin;
            VehicleSkins mySkins = garageVehicleData.GetVehicleSkin(ghostSkinID);
            skin = mySkins.GetSkin(ghostVA.currentVehicleType);
            ghostVehicleDecalNum = elimRecv.playerProf.raceNum;

            ghostVA.vehiclePaintHandler.PaintVehicle(ghostVehicleDecalNum, elimRecv.playerProf.raceNick, skin, CompoundTextureQuality.High);
            // BatchMesh runs once the painted texture is ready.
            ghostVA.vehiclePaintHandler.OnTexturePainted += ghostVA.BatchMesh;

            ghostVA.SetupDriver(mySkins.GetDriverSkin());
        }
        else {
            ghostSkinID = driverData.VehicleSkinID;
            VehicleSkins mySkins = garageVehicleData.GetVehicleSkin(ghostSkinID);
            skin = mySkins.GetSkin(ghostVA.currentVehicleType);
            ghostVehicleDecalNum = driverData.RaceNumber;

            ghostVA.vehiclePaintHandler.PaintVehicle(driverData, skin, CompoundTextureQuality.High);
            ghostVA.vehiclePaintHandler.OnTexturePainted += ghostVA.BatchMesh;

            ghostVA.SetupDriver(mySkins.GetDriverSkin());
        }

        // A skin's custom ghost material takes priority. Otherwise the class decides, and any ID
        // other than sprintRacer or sprintTruck, rcCar included, gets the car material.
        if (skin.CustomGhostSkinMat != null) {
            ghostMaterial = skin.CustomGhostSkinMat;
        }
        else {
            switch (currentVehicleClassID) {
                case "sprintRacer":
                    ghostMaterial = ghostMaterial_racer;
                    break;
                case "sprintTruck":
                    ghostMaterial = ghostMaterial_truck;
                    break;
                case "sprintCar":
                default:
                    ghostMaterial = ghostMaterial_car;
                    break;
            }
        }
        // When the skin has no custom wheel material, every class branch assigns
        // ghostMaterial_racer.
        if(skin.CustomGhostWheelMat != null) {
            ghostWheelMaterial = skin.CustomGhostWheelMat;
        } else {
            switch (currentVehicleClassID) {
                case "sprintRacer":
                    ghostWheelMaterial = ghostMaterial_racer;
                    break;
                case "sprintTruck":
                    ghostWheelMaterial = ghostMaterial_racer;
                    break;
                case "sprintCar":
                default:
                    ghostWheelMaterial = ghostMaterial_racer;
                    break;
            }
        }
        // The wheel texture depends only on the class ID; skins cannot override it.
        switch (currentVehicleClassID) {
            case "sprintRacer":
                ghostWheelTexture = ghostWheelTexture_racer;
                break;
            case "sprintTruck":
                ghostWheelTexture = ghostWheelTexture_truck;
                break;
            case "sprintCar":
            default:
                ghostWheelTexture = ghostWheelTexture_car;
                break;
        }

        ghostVA.vehiclePaintHandler.ReplaceMaterial(ghostMaterial, false);
        // Restores full opacity, because GhostFade may have lowered _Alpha on this same material.
        ghostMaterial.SetFloat("_Alpha", 1f);
        // The lambda reads the ghostWheelTexture and ghostWheelMaterial fields when the event
        // fires, not when it is subscribed. A later ghost setup that reassigns them therefore
        // changes what this handler applies.
        ghostVA.vehiclePaintHandler.OnTexturePainted += new Action( () => { ghostVA.vehiclePaintHandler.UpdateWheelTexture(ghostWheelTexture, ghostWheelMaterial); });

        VehicleAnimationController animator = null;
        VehicleCollision collider = null;
        FollowAndDriftPFXController pfxController = null;
        // Collects the chosen slot's animator, collision and particle components, and tells that
        // controller which ghost number it is.
        switch (i) {
            case 1:
                animator = GhostVehicleController_1.vehicleAnimatorController;
                collider = GhostVehicleController_1.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_1.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_1.SetupGhost(i);
                break;
            case 2:
                animator = GhostVehicleController_2.vehicleAnimatorController;
                collider = GhostVehicleController_2.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_2.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_2.SetupGhost(i);
                break;
            case 3:
                animator = GhostVehicleController_3.vehicleAnimatorController;
                collider = GhostVehicleController_3.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_3.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_3.SetupGhost(i);
                break;
        }

        // The ghost body is parented under the slot's animator transform and zeroed, just as the
        // player vehicle is under vehicleParentObj.
        ghostVA.transform.SetParent(animator.transform);
        ghostVA.transform.localPosition = Vector3.zero;
        ghostVA.transform.localRotation = Quaternion.identity;

        animator.Setup(ghostVA);
        collider.LoadInVehicle(ghostVA);

        pfxController.vehicleArrangement = ghostVA;
        pfxController.StopAfterburnerPFX();

    }

    /// <summary>
    /// Always uses ghost slot 1. The body is not painted with a driver skin; its materials and
    /// wheel texture come from the class ID alone.
    /// </summary>
    public void SetupPVPGhostVehicle() {
        int i = 1;
        

        SetupGhostVehicleController(i);

        SprintGameplayManager.Instance.TrackManager.UpdateGhostTilePos(SprintGameplayManager.Instance.TrackManager.RouteMan.routeByTileCoords[0].hAxis, SprintGameplayManager.Instance.TrackManager.RouteMan.routeByTileCoords[0].vAxis, i);

        VehicleArrangement ghostVA = GetVehicleArrangement(currentVehicleClassID, false);
        UpdateCollisions(ghostVA, ghostLayerMask);

        switch (currentVehicleClassID) {
            case "sprintRacer":
                ghostMaterial = ghostMaterial_racer;
                ghostWheelTexture = ghostWheelTexture_racer;
                break;
            case "sprintTruck":
                ghostMaterial = ghostMaterial_truck;
                ghostWheelTexture = ghostWheelTexture_truck;
                break;
            case "sprintCar":
            default:
                ghostMaterial = ghostMaterial_car;
                ghostWheelTexture = ghostWheelTexture_car;
                break;
        }

        ghostVA.vehiclePaintHandler.ReplaceMaterial(ghostMaterial, false);
        ghostMaterial.SetFloat("_Alpha", 1f);
        // Assigning with = replaces any handlers already attached to OnTexturePainted.
        // ghostWheelMaterial is not set in this method, so it keeps the value from an earlier
        // SetupGhostVehicle call.
        ghostVA.vehiclePaintHandler.OnTexturePainted = new Action(() => { ghostVA.vehiclePaintHandler.UpdateWheelTexture(ghostWheelTexture, ghostWheelMaterial); });

        VehicleAnimationController animator = null;
        VehicleCollision collider = null;
        FollowAndDriftPFXController pfxController = null;
        switch (i) {
            case 1:
                animator = GhostVehicleController_1.vehicleAnimatorController;
                collider = GhostVehicleController_1.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_1.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_1.SetupGhost(i);
                break;
            case 2:
                animator = GhostVehicleController_2.vehicleAnimatorController;
                collider = GhostVehicleController_2.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_2.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_2.SetupGhost(i);
                break;
            case 3:
                animator = GhostVehicleController_3.vehicleAnimatorController;
                collider = GhostVehicleController_3.GetComponent<VehicleCollision>();
                pfxController = GhostVehicleController_3.GetComponent<FollowAndDriftPFXController>();
                GhostVehicleController_3.SetupGhost(i);
                break;
        }

        ghostVA.transform.SetParent(animator.transform);
        ghostVA.transform.localPosition = Vector3.zero;
        ghostVA.transform.localRotation = Quaternion.identity;

        animator.Setup(ghostVA);
        collider.LoadInVehicle(ghostVA);

        pfxController.vehicleArrangement = ghostVA;
        pfxController.StopAfterburnerPFX();
    }

    public void GhostFinishFadeOut()
    {
        StartCoroutine(GhostFade(GhostVehicleController_1));
    }

    /// <summary>
    /// Alpha drops by unscaled frame time each frame, so the fade takes about one real second
    /// whatever Time.timeScale is. At 60 fps that is roughly 60 frames, and the last value written
    /// can be slightly below zero.
    /// </summary>
    IEnumerator GhostFade(VehicleMovement vehicle)
    {
        var alpha = 1.0f;
        while (alpha > 0f)
        {
            alpha -= Time.unscaledDeltaTime;
            ghostMaterial.SetFloat("_Alpha",alpha);
            yield return null;
        }
        
    }

    /// <summary>
    /// Clones a controller only when the slot is empty. The clone is then registered as the
    /// matching replayer's ghost car, movement and particle controller. Numbers other than 1 to 3
    /// do nothing.
    /// </summary>
    public void SetupGhostVehicleController(int num)
    {
        switch (num) {
            case 1:
                if (GhostVehicleController_1 == null) {
                    GhostVehicleController_1 = ClonePlayerController();
                    SprintGameplayManager.Instance.GhostCarMan.ghost1Replayer.repReplayer.GhostCarReplayer = GhostVehicleController_1;
                    SprintGameplayManager.Instance.GhostCarMan.ghost1Replayer.ghostVMover = GhostVehicleController_1;
                    SprintGameplayManager.Instance.GhostCarMan.ghost1Replayer.ghostVPFXController = GhostVehicleController_1.GetComponent<FollowAndDriftPFXController>();
                }
                break;
            case 2:
                if (GhostVehicleController_2 == null) {
                    GhostVehicleController_2 = ClonePlayerController();
                    SprintGameplayManager.Instance.GhostCarMan.ghost2Replayer.repReplayer.GhostCarReplayer = GhostVehicleController_2;
                    SprintGameplayManager.Instance.GhostCarMan.ghost2Replayer.ghostVMover = GhostVehicleController_2;
                    SprintGameplayManager.Instance.GhostCarMan.ghost2Replayer.ghostVPFXController = GhostVehicleController_2.GetComponent<FollowAndDriftPFXController>();
                }
                break;
            case 3:
                if (GhostVehicleController_3 == null) {
                    GhostVehicleController_3 = ClonePlayerController();
                    SprintGameplayManager.Instance.GhostCarMan.ghost3Replayer.repReplayer.GhostCarReplayer = GhostVehicleController_3;
                    SprintGameplayManager.Instance.GhostCarMan.ghost3Replayer.ghostVMover = GhostVehicleController_3;
                    SprintGameplayManager.Instance.GhostCarMan.ghost3Replayer.ghostVPFXController = GhostVehicleController_3.GetComponent<FollowAndDriftPFXController>();
                }
                break;
        }
    }

    void UpdateCollisions(VehicleArrangement vehicle, LayerMask mask)
    {
        // Converts a single-bit mask to its layer index. For example, a mask value of 256 gives
        // log2 = 8. With several bits set, the truncation gives the highest set bit: 12 gives
        // 3.58, which becomes 3.
        var layerIndex = (int)Mathf.Log(mask.value, 2);
        var cols = vehicle.GetComponentsInChildren<Collider>();
        foreach (var col in cols)
        {
            col.tag = "GhostBody";
            col.gameObject.layer = layerIndex;
        }
    }

    /// <summary>
    /// The sprint car accepts three spellings, and unknown IDs fall back to it. rcCar always uses
    /// the player prefab, even when isPlayer is false.
    /// </summary>
    VehicleArrangement GetVehicleArrangement(string classID, bool isPlayer) {
        VehicleArrangement va;
        switch (classID) {
            case "sprintCar":
            case "SprintCar":
            case "Sprint Car":
                if (isPlayer) {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementPrefab(VehicleType.Sprint_Car));
                }
                else {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementGhostPrefab(VehicleType.Sprint_Car));
                }
                break;
            case "sprintRacer":
                if (isPlayer) {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementPrefab(VehicleType.Sprint_Racer));
                }
                else {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementGhostPrefab(VehicleType.Sprint_Racer));
                }
                break;
            case "sprintTruck":
                if (isPlayer) {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementPrefab(VehicleType.Sprint_Truck));
                }
                else {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementGhostPrefab(VehicleType.Sprint_Truck));
                }
                
                break;
            case "rcCar":
                va = Instantiate(garageVehicleData.GetVehicleArrangementPrefab(VehicleType.RC_Car));
                break;
            default:
                if (isPlayer) {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementPrefab(VehicleType.Sprint_Car));
                }
                else {
                    va = Instantiate(garageVehicleData.GetVehicleArrangementGhostPrefab(VehicleType.Sprint_Car));
                }
                break;
        }

        va.Setup(isPlayer);

        return va;
    }

    VehicleMovement ClonePlayerController() {
        // The clone is parented under this manager's transform.
        VehicleMovement ghostCar = Instantiate(vMover, transform);

        // Clears the cloned vehicle model from under the animator, so the ghost body can be
        // attached there later. Because Destroy is deferred, childCount and the indices stay
        // stable during this loop.
        for (int i = 0; i < ghostCar.vehicleAnimatorController.transform.childCount; i++)
            Destroy(ghostCar.vehicleAnimatorController.transform.GetChild(i).gameObject);

        // Only the first VictoryCamera found among the children is removed; the loop stops after
        // it.
        for (int i = 0; i < ghostCar.transform.childCount; i++)
        {
            var go = ghostCar.transform.GetChild(i);
            var cam = go.GetComponentInChildren<VictoryCamera>();
            if (cam)
            {
                Destroy(cam.gameObject);
                break;
            }
        }

        // The clone keeps no reference to the player's replay recorder.
        ghostCar.replayRecorder = null;

        return ghostCar;
    }
}
