/*
 * Runs one city or base tile on the meta map. GetEventData builds its labels, sprint tiers,
 * special-event badge, stadium meshes and linked or grey visuals on the first call, then does a
 * lighter refresh on later calls once dataGrabbed is set. Road links are CityBaseConnection chains
 * of tiles. NewConnection and AddTileFromTile grow them through the recursive AddTileToConnection,
 * which branches through NewSplitConnection, and RemoveConnection cuts them back when a tile is
 * pulled. ConnectCityBase passes the main-base link along the chains to other bases and starts the
 * first-unlock reward sequence. Pointer taps, map and edit mode swaps, idle-earner fill display
 * and chain animations make up the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Receives pointer down and up through the event system on its touchCollider, so a tap is a down
/// and an up on this same object.
/// </summary>
[SelectionBase]
public class CityBaseTileHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Must be assigned before GetEventData runs, because that method reads isMainBase from it;
    /// SwapToMapMode also reads the sector and ActivateCityBase reads the coordinates.
    /// </summary>
    [NonSerialized] public MetaTileData thisMetaTileData;
    /// <summary>
    /// Key for the CityData lookup, the sprint lookups, the last-played preference key and the ID
    /// passed to each tile in ConnectionActivated; GetEventData overwrites it with the ID returned
    /// by CityData.
    /// </summary>
    public string cityBaseID;
    public bool isMainBase;
    /// <summary>
    /// Set by GetEventData for the main base and by ConnectCityBase; decides between the coloured
    /// and the grey stadium and base visuals, and whether a tap opens the tile.
    /// </summary>
    public bool isConnectedToMainBase;
    /// <summary>
    /// Read only in ConnectCityBase, where true skips the first-unlock reward and sequence.
    /// </summary>
    public bool wasConnectedToMainBase;
    public Collider touchCollider;    
    /// <summary>
    /// Hidden on data setup, activation, deactivation and edit mode; turned on only at the end of
    /// the first-unlock sequence in OpenAfterDelay.
    /// </summary>
    public GameObject[] justActivatedObjects;
    public Transform cameraHoldPos;
    public Canvas cityBaseWorldCanvas;
    public GameObject cityBaseInactiveObj;    
    public TextMeshProUGUI cityBaseNameInactiveText;    
    public GameObject cityBaseActiveObj;
    public TextMeshProUGUI cityBaseNameActiveText;
    [Space]
    public GameObject vsOpponentParentObj;
    public GameObject specialEventParentObj;
    [Space]
    public GameObject activeSpecialEventObj_H2H;
    public GameObject activeSpecialEventObj_SC;
    public GameObject activeSpecialEventObj_RR;
    public GameObject activeSpecialEventObj_CT;
    [Space]
    public GameObject mapModeObj;
    public GameObject editModeObj;
    public GameObject spaceModeIndicatorObj;
    public GameObject brokenConnectionObj;
    /// <summary>
    /// False until the first GetEventData finishes; after that, GetEventData takes the refresh
    /// branch instead of the full setup.
    /// </summary>
    private bool dataGrabbed;

    // City Variables
    [Header("City")]
    public bool isCity;
    /// <summary>
    /// The sprint PlayThisCity launches when no unlocked special event applies; it is set to the
    /// highest unlocked tier in the order rookie, pro, elite.
    /// </summary>
    public ResourceSprintData currentSprint;    
    /// <summary>
    /// The three tier sprints are fetched once on the first GetEventData and reused by the refresh
    /// branch.
    /// </summary>
    [NonSerialized] public ResourceSprintData rookieSprint;
    [NonSerialized] public ResourceSprintData proSprint;
    [NonSerialized] public ResourceSprintData eliteSprint;
    /// <summary>
    /// The city's current special event; the first setup assigns it only when one exists, and the
    /// refresh branch also clears it to null.
    /// </summary>
    public ResourceSprintData activeSpecialEvent;
    /// <summary>
    /// True only when the event's format category is Unlocked; UpdateInactiveCityBaseAppearance
    /// also shows the badge for Waiting, but PlayThisCity starts the event only when this is true.
    /// </summary>
    public bool specialEventUnlocked;
    public GameObject rookieDisplayObj;
    public GameObject proDisplayObj;
    public GameObject champDisplayObj;
    /// <summary>
    /// Animated while the elite best result is not 1 and stopped once it is.
    /// </summary>
    public SprintUIAnimationScript trophiesToEarnAni;
    /// <summary>
    /// Coloured stadiums, one per vehicle type for map mode and one for edit mode; GetEventData
    /// switches on the pair that matches the rookie sprint's vehicle and gives it the painted mesh
    /// from metaTileBuilder.
    /// </summary>
    [SerializeField] private GameObject sprintCarStadium;
    [SerializeField] private GameObject sprintTruckStadium;
    [SerializeField] private GameObject sprintRacerStadium;
    [SerializeField] private GameObject sprintCarStadium_editMode;
    [SerializeField] private GameObject sprintTruckStadium_editMode;
    [SerializeField] private GameObject sprintRacerStadium_editMode;
    [SerializeField] private MeshFilter sprintCarMeshFilter;
    [SerializeField] private MeshFilter sprintTruckMeshFilter;
    [SerializeField] private MeshFilter sprintRacerMeshFilter;
    [SerializeField] private MeshFilter sprintCarMeshFilter_editMode;
    [SerializeField] private MeshFilter sprintTruckMeshFilter_editMode;
    [SerializeField] private MeshFilter sprintRacerMeshFilter_editMode;

    /// <summary>
    /// Grey versions of the stadiums, used instead of the coloured set while the tile is not linked
    /// to the main base, with the disconnected meshes.
    /// </summary>
    [Space]
    [SerializeField] private GameObject sprintCarStadium_grey;
    [SerializeField] private GameObject sprintTruckStadium_grey;
    [SerializeField] private GameObject sprintRacerStadium_grey;
    [SerializeField] private GameObject sprintCarStadium_editMode_grey;
    [SerializeField] private GameObject sprintTruckStadium_editMode_grey;
    [SerializeField] private GameObject sprintRacerStadium_editMode_grey;
    [SerializeField] private MeshFilter sprintCarMeshFilter_grey;
    [SerializeField] private MeshFilter sprintTruckMeshFilter_grey;
    [SerializeField] private MeshFilter sprintRacerMeshFilter_grey;
    [SerializeField] private MeshFilter sprintCarMeshFilter_editMode_grey;
    [SerializeField] private MeshFilter sprintTruckMeshFilter_editMode_grey;
    [SerializeField] private MeshFilter sprintRacerMeshFilter_editMode_grey;

    // Base Variables
    [Header("Base")]
    public bool isBase;    
    public TextMeshProUGUI fillIndicatorText;    
    public Image fillBar;
    /// <summary>
    /// Replaces the fill bar once the summed earnings reach the summed caps.
    /// </summary>
    [SerializeField] private GameObject baseFullIndicatorObj;
    /// <summary>
    /// Set when the special-event badge is shown and cleared when the city falls back to the
    /// opponent panel.
    /// </summary>
    [NonSerialized] public bool showingSEUI;

    /// <summary>
    /// May be left unassigned; UpdateNutIndicator checks it for null before use.
    /// </summary>
    [SerializeField] private GameObject nutIndicatorObj;

    // Usefuls
    private bool clicked;
    /// <summary>
    /// Each connection is a chain of road tiles leading away from this tile; connectedChain[0] is
    /// the tile next to it, which is what ClearConnection and NewConnection match on.
    /// </summary>
    public List<CityBaseConnection> cityBaseConnections = new List<CityBaseConnection>();    
    /// <summary>
    /// Summed by the fill display, the tap-to-collect check and CollectAllLocalEarners;
    /// RemoveConnection drops the earners whose connectionRef chain loses its far base.
    /// </summary>
    public List<BaseIdleEarners> allIdleEarners = new List<BaseIdleEarners>();
    public List<BaseIdleEarners> possibleEarners = new List<BaseIdleEarners>();   
    /// <summary>
    /// Saved to player prefs as a DateTime.ToBinary string by PlayThisCity and read back in
    /// GetEventData; DateTime.MinValue when nothing is stored.
    /// </summary>
    public DateTime lastPlayedTime;
    /// <summary>
    /// Set when the earned-to-cap ratio reaches the idle collect threshold; Update applies it to
    /// the nut indicator every frame.
    /// </summary>
    private bool areEnoughNutsAvailableToDisplayIndicator;

    // Connection Animation Variables
    private List<string> lastCityIDCheck = new List<string>();
    /// <summary>
    /// Largest pointer travel, in screen pixels, that still counts as a tap; for example, down at
    /// (100,100) and up at (130,140) is 50, which still opens the tile.
    /// </summary>
    float distForClick = 50f;
    Vector2 startPos = Vector2.zero;
    /// <summary>
    /// Set each time a tile joins a chain and cleared by ConnectionValid when it plays the
    /// connection animation.
    /// </summary>
    bool animateNextTime;

    // Animation Variables
    IEnumerator cityAniCR;

    /// <summary>
    /// Plain base visuals for map and edit mode, with grey versions shown while the base is not
    /// linked to the main base.
    /// </summary>
    public GameObject baseMapObj;
    public GameObject baseMapObj_grey;
    public GameObject baseEditObj;
    public GameObject baseEditObj_grey;

    [Space]
    public GameObject[] rookieCompleteAnimations;
    public GameObject[] proCompleteAnimations;
    public GameObject[] eliteCompleteAnimations;

    //********************
    public ResourceCityData CityData
    {
        // Looks up the city record by cityBaseID on every access; GetEventData null-checks the
        // result before using it.
        get { return StickJsonData.Cities.GetData<ResourceCityData>(cityBaseID); }
    }

    /// <summary>
    /// Start.
    /// </summary>
    void Start()
    {
        // The world-space canvas uses the meta map camera so that its UI renders and receives
        // events from that view.
        cityBaseWorldCanvas.worldCamera = MetaMapManager.Instance.metaCam.cam;

        // All tier completion effects start hidden until a victory turns them on.
        for (int i = 0; i < rookieCompleteAnimations.Length; i++)
        {
            rookieCompleteAnimations[i].SetActive(false);
        }

        for (int i = 0; i < proCompleteAnimations.Length; i++)
        {
            proCompleteAnimations[i].SetActive(false);
        }

        for (int i = 0; i < eliteCompleteAnimations.Length; i++)
        {
            eliteCompleteAnimations[i].SetActive(false);
        }
    }    

    /// <summary>
    /// On Pointer Down.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {        
        // Stores the press position so that OnPointerUp can tell a tap from a drag.
        clicked = true;
        startPos = eventData.position;        
    }

    /// <summary>
    /// On Pointer Up.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Handles the release only when the press began on this tile.
        if (clicked)
        {
            // While base clicking is allowed, a short tap opens the tile. Otherwise any release
            // replays this tile's connection animation, whatever the distance.
            if (MetaMapManager.Instance.baseClickHandler.canClickOnBase)
            {
                // Compares the screen distance against distForClick; a drag longer than 50 pixels
                // does nothing.
                float distanceTo = Vector2.Distance(startPos, eventData.position);
                if (distanceTo <= distForClick)
                {
                    // Calls the overload that may collect idle earnings instead of opening the
                    // base.
                    ActivateCityBase(false);
                    SpeedwayGameManager.Instance.soundMan.PlaySFX(SoundFX.Swipe);
                }
            }
            else
            {
                AnimateCityConnections();
            }

            // Cleared so the next release needs a new press.
            clicked = false;
        }
    }

    /// <summary>
    /// Get Event Data.
    /// </summary>
    public void GetEventData()
    {
        // The first call does the full setup, including sprint fetching, unlocking and stadium
        // choice. Later calls go to the refresh branch below, which re-derives the visuals from
        // the cached sprints.
        if (!dataGrabbed)
        {
            // The main base counts as linked to itself, so its coloured visuals and unlocks apply
            // right away.
            isMainBase = thisMetaTileData.isMainBase;
            if (isMainBase)
            {
                isConnectedToMainBase = true;
            }
            // Stays empty when no city record is found, so both labels go blank and the GameObject
            // keeps its name.
            string cityName = string.Empty;

            if (CityData != null)
            {
                // The ID stored in the record replaces the serialized one, and all later lookups
                // use it.
                cityBaseID = CityData.ID;
                cityName = CityData.CityName;

                if (isCity)
                {
                    gameObject.name = "City " + cityBaseID;
                }
                else
                {
                    gameObject.name = "Base " + cityBaseID;
                }
            }

            cityBaseNameActiveText.text = cityName;
            cityBaseNameInactiveText.text = cityName;

            // Linked tiles show the active label object and unlinked tiles show the inactive one.
            if (isMainBase || isConnectedToMainBase)
            {
                cityBaseActiveObj.SetActive(true);
                cityBaseInactiveObj.SetActive(false);
            }
            else
            {
                cityBaseActiveObj.SetActive(false);
                cityBaseInactiveObj.SetActive(true);
            }            

            // Sprint, special-event and stadium setup runs for anything that is not a base.
            if (!isBase)
            {
                // We need to know which sprints are unlocked.
                if (rookieSprint == null)
                {
                    rookieSprint = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(cityBaseID, RacingLevel.Rookie);
                    if (rookieSprint != null)
                    {
                        // A linked city gets its rookie sprint unlocked automatically, so
                        // currentSprint can be set just below.
                        if (isMainBase || isConnectedToMainBase)
                        {
                            if (!rookieSprint.IsUnlocked)
                            {
                                SpeedwayGameManager.Instance.progressMan.UnlockSprint(rookieSprint.SprintID);
                            }
                        }

                        // The tiers are checked in the order rookie, pro, elite, so currentSprint
                        // ends on the highest unlocked one. For example, with rookie and pro
                        // unlocked and elite locked, it ends as pro.
                        if (rookieSprint.IsUnlocked)
                        {
                            currentSprint = rookieSprint;
                        }

                        // A best result of 1 on a tier shows that tier's trophy display.
                        if (rookieSprint.BestSprintResult == 1)
                        {
                            rookieDisplayObj.SetActive(true);
                        }
                        else
                        {
                            rookieDisplayObj.SetActive(false);
                        }
                    }
                }

                if (proSprint == null)
                {
                    proSprint = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(cityBaseID, RacingLevel.Pro);
                    if (proSprint != null)
                    {
                        if (proSprint.IsUnlocked)
                        {
                            currentSprint = proSprint;
                        }

                        if (proSprint.BestSprintResult == 1)
                        {
                            proDisplayObj.SetActive(true);
                        }
                        else
                        {
                            proDisplayObj.SetActive(false);
                        }
                    }
                }

                if (eliteSprint == null)
                {
                    eliteSprint = SpeedwayGameManager.Instance.eventsMan.GetSprintForCity(cityBaseID, RacingLevel.Elite);
                    if (eliteSprint != null)
                    {
                        if (eliteSprint.IsUnlocked)
                        {
                            currentSprint = eliteSprint;
                        }

                        // The elite tier also drives trophiesToEarnAni, which stops once the elite
                        // best result is 1.
                        if (eliteSprint.BestSprintResult == 1)
                        {
                            champDisplayObj.SetActive(true);
                            trophiesToEarnAni.StopAnimation();
                        }
                        else
                        {
                            champDisplayObj.SetActive(false);
                            trophiesToEarnAni.BeginAnimation();
                        }
                    }
                }                

                // Need to know if there is a Special Event for this City, too.
                ResourceSprintData activeSpecialEventSprint = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetActiveSpecialEventForCityID(cityBaseID);
                // When the city has an active special event, the special-event panel replaces the
                // versus-opponent panel, and specialEventUnlocked records whether the event's
                // format category is Unlocked.
                if (activeSpecialEventSprint != null)
                {
                    vsOpponentParentObj.SetActive(false);
                    specialEventParentObj.SetActive(true);

                    activeSpecialEvent = activeSpecialEventSprint;                    

                    if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(activeSpecialEvent.RaceFormat).CurrentStatus == SpecialEventStatus.Unlocked)
                    {
                        specialEventUnlocked = true;
                    }
                    else
                    {
                        specialEventUnlocked = false;
                    }
                }
                else
                {
                    vsOpponentParentObj.SetActive(true);
                    specialEventParentObj.SetActive(false);
                }

                // Reads back the value PlayThisCity stored under the same key; FromBinary reverses
                // ToBinary, and an empty value yields DateTime.MinValue.
                string prefLastPlayedTime = string.Format("CityLastPlayedTimestamp_{0}", cityBaseID);
                string lastPlayedTimeString = StickPlayerPrefs.GetString(prefLastPlayedTime, string.Empty);

                if (string.IsNullOrEmpty(lastPlayedTimeString))
                {
                    lastPlayedTime = DateTime.MinValue;
                }
                else
                {
                    long lastPlay = Convert.ToInt64(lastPlayedTimeString);
                    lastPlayedTime = DateTime.FromBinary(lastPlay);
                }

                // Set correct stadium.
                #region Setting Track

                // Turn off all first.
                if (sprintCarStadium.activeSelf) sprintCarStadium.SetActive(false);
                if (sprintTruckStadium.activeSelf) sprintTruckStadium.SetActive(false);
                if (sprintRacerStadium.activeSelf) sprintRacerStadium.SetActive(false);
                if (sprintCarStadium_editMode.activeSelf) sprintCarStadium_editMode.SetActive(false);
                if (sprintTruckStadium_editMode.activeSelf) sprintTruckStadium_editMode.SetActive(false);
                if (sprintRacerStadium_editMode.activeSelf) sprintRacerStadium_editMode.SetActive(false);

                if (sprintCarStadium_grey.activeSelf) sprintCarStadium_grey.SetActive(false);
                if (sprintTruckStadium_grey.activeSelf) sprintTruckStadium_grey.SetActive(false);
                if (sprintRacerStadium_grey.activeSelf) sprintRacerStadium_grey.SetActive(false);
                if (sprintCarStadium_editMode_grey.activeSelf) sprintCarStadium_editMode_grey.SetActive(false);
                if (sprintTruckStadium_editMode_grey.activeSelf) sprintTruckStadium_editMode_grey.SetActive(false);
                if (sprintRacerStadium_editMode_grey.activeSelf) sprintRacerStadium_editMode_grey.SetActive(false);


                // The stadium is chosen only from the rookie sprint's vehicle, and any other
                // vehicle type falls to the sprint-car default. The linked state picks the painted
                // or the disconnected mesh from the shared builder, applied to the map and edit
                // variants alike.
                if (rookieSprint != null)
                {
                    switch (rookieSprint.Vehicle)
                    {
                        case VehicleType.Sprint_Car:
                        default:

                            if (isConnectedToMainBase)
                            {
                                sprintCarStadium.SetActive(true);
                                sprintCarStadium_editMode.SetActive(true);

                                sprintCarMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh;
                                sprintCarMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh;
                            }
                            else
                            {
                                sprintCarStadium_grey.SetActive(true);
                                sprintCarStadium_editMode_grey.SetActive(true);

                                sprintCarMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh_Disconnected;
                                sprintCarMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh_Disconnected;
                            }

                            break;
                        case VehicleType.Sprint_Truck:

                            if (isConnectedToMainBase)
                            {
                                sprintTruckStadium.SetActive(true);
                                sprintTruckStadium_editMode.SetActive(true);
                                
                                sprintTruckMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh;
                                sprintTruckMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh;
                            }
                            else
                            {
                                sprintTruckStadium_grey.SetActive(true);
                                sprintTruckStadium_editMode_grey.SetActive(true);

                                sprintTruckMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh_Disconnected;
                                sprintTruckMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh_Disconnected;
                            }

                            break;
                        case VehicleType.Sprint_Racer:

                            if (isConnectedToMainBase)
                            {
                                sprintRacerStadium.SetActive(true);                                
                                sprintRacerStadium_editMode.SetActive(true);

                                sprintRacerMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh;
                                sprintRacerMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh;
                            }
                            else
                            {
                                sprintRacerStadium_grey.SetActive(true);
                                sprintRacerStadium_editMode_grey.SetActive(true);

                                sprintRacerMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh_Disconnected;
                                sprintRacerMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh_Disconnected;
                            }

                            break;
                    }
                }

                #endregion
            }
            else
            {
                // This is a BASE.

                baseMapObj.SetActive(false);
                baseMapObj_grey.SetActive(false);

                baseEditObj.SetActive(false);
                baseEditObj_grey.SetActive(false);

                // A base shows exactly one of the coloured or grey pairs after the four objects
                // are switched off above.
                if (isMainBase || isConnectedToMainBase)
                {                    
                    baseMapObj.SetActive(true);
                    baseEditObj.SetActive(true);
                }
                else
                {                    
                    baseMapObj_grey.SetActive(true);
                    baseEditObj_grey.SetActive(true);
                }
            }

            // Runs after activeSpecialEvent is set so that the badge reflects this setup.
            UpdateInactiveCityBaseAppearance();

            for (int i = 0; i < justActivatedObjects.Length; i++)
            {
                justActivatedObjects[i].SetActive(false);
            }
            // Set last, so a later call takes the refresh branch.
            dataGrabbed = true;
        }
        else
        {
            // The refresh re-applies the linked or unlinked label objects, since ConnectCityBase
            // may have changed the state since setup.
            if (isConnectedToMainBase || isMainBase)
            {
                cityBaseActiveObj.SetActive(true);
                cityBaseInactiveObj.SetActive(false);
            }
            else
            {
                cityBaseActiveObj.SetActive(false);
                cityBaseInactiveObj.SetActive(true);
            }

            if (isCity)
            {
                // Picks currentSprint with explicit priority, elite then pro then rookie, from the
                // cached tier sprints, and re-applies each tier's trophy display.
                if (rookieSprint != null)
                {
                    if (eliteSprint.IsUnlocked)
                    {
                        currentSprint = eliteSprint;
                    }
                    else if (proSprint.IsUnlocked)
                    {
                        currentSprint = proSprint;
                    }
                    else
                    {
                        currentSprint = rookieSprint;
                    }

                    if (eliteSprint.BestSprintResult == 1)
                    {
                        champDisplayObj.SetActive(true);
                        trophiesToEarnAni.StopAnimation();
                    }
                    else
                    {
                        champDisplayObj.SetActive(false);
                        trophiesToEarnAni.BeginAnimation();
                    }

                    if (proSprint.BestSprintResult == 1)
                    {
                        proDisplayObj.SetActive(true);
                    }
                    else
                    {
                        proDisplayObj.SetActive(false);
                    }

                    if (rookieSprint.BestSprintResult == 1)
                    {
                        rookieDisplayObj.SetActive(true);
                    }
                    else
                    {
                        rookieDisplayObj.SetActive(false);
                    }

                    // Set correct stadium.
                    #region Setting Track

                    // Turn off all first.
                    sprintCarStadium.SetActive(false);
                    // Unlike the first setup, all twelve stadium objects are switched off without
                    // checking their state, then the same vehicle-based choice follows.
                    sprintTruckStadium.SetActive(false);
                    sprintRacerStadium.SetActive(false);
                    sprintCarStadium_editMode.SetActive(false);
                    sprintTruckStadium_editMode.SetActive(false);
                    sprintRacerStadium_editMode.SetActive(false);
                    sprintCarStadium_grey.SetActive(false);
                    sprintTruckStadium_grey.SetActive(false);
                    sprintRacerStadium_grey.SetActive(false);
                    sprintCarStadium_editMode_grey.SetActive(false);
                    sprintTruckStadium_editMode_grey.SetActive(false);
                    sprintRacerStadium_editMode_grey.SetActive(false);

                    switch (rookieSprint.Vehicle)
                    {
                        case VehicleType.Sprint_Car:
                        default:

                            if (isConnectedToMainBase)
                            {
                                sprintCarStadium.SetActive(true);
                                sprintCarStadium_editMode.SetActive(true);

                                sprintCarMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh;
                                sprintCarMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh;
                            }
                            else
                            {
                                sprintCarStadium_grey.SetActive(true);
                                sprintCarStadium_editMode_grey.SetActive(true);

                                sprintCarMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh_Disconnected;
                                sprintCarMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintCarPaintedMesh_Disconnected;
                            }
                            
                            break;
                        case VehicleType.Sprint_Truck:

                            if (isConnectedToMainBase)
                            {
                                sprintTruckStadium.SetActive(true);
                                sprintTruckStadium_editMode.SetActive(true);

                                sprintTruckMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh;
                                sprintTruckMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh;
                            }
                            else
                            {
                                sprintTruckStadium_grey.SetActive(true);
                                sprintTruckStadium_editMode_grey.SetActive(true);

                                sprintTruckMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh_Disconnected;
                                sprintTruckMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintTruckPaintedMesh_Disconnected;
                            }
                            
                            break;
                        case VehicleType.Sprint_Racer:

                            if (isConnectedToMainBase)
                            {
                                sprintRacerStadium.SetActive(true);
                                sprintRacerStadium_editMode.SetActive(true);

                                sprintRacerMeshFilter.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh;
                                sprintRacerMeshFilter_editMode.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh;
                            }
                            else
                            {
                                sprintRacerStadium_grey.SetActive(true);
                                sprintRacerStadium_editMode_grey.SetActive(true);

                                sprintRacerMeshFilter_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh_Disconnected;
                                sprintRacerMeshFilter_editMode_grey.mesh = MetaMapManager.Instance.metaTileBuilder.SprintRacerPaintedMesh_Disconnected;
                            }
                            
                            break;
                    }

                    #endregion                    
                }

                // Need to know if there is a Special Event for this City, too.
                ResourceSprintData activeSpecialEventSprint = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetActiveSpecialEventForCityID(cityBaseID);
                // The refresh assigns null when no event is active, so PlayThisCity then falls
                // back to currentSprint.
                activeSpecialEvent = activeSpecialEventSprint;

                if (activeSpecialEventSprint != null)
                {
                    vsOpponentParentObj.SetActive(false);
                    specialEventParentObj.SetActive(true);

                    if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(activeSpecialEvent.RaceFormat).CurrentStatus == SpecialEventStatus.Unlocked)
                    {
                        specialEventUnlocked = true;
                    }
                    else
                    {
                        specialEventUnlocked = false;
                    }
                }
                else
                {
                    vsOpponentParentObj.SetActive(true);
                    specialEventParentObj.SetActive(false);
                }

                string prefLastPlayedTime = string.Format("CityLastPlayedTimestamp_{0}", cityBaseID);
                string lastPlayedTimeString = StickPlayerPrefs.GetString(prefLastPlayedTime, string.Empty);

                if (string.IsNullOrEmpty(lastPlayedTimeString))
                {
                    lastPlayedTime = DateTime.MinValue;
                }
                else
                {
                    long lastPlay = Convert.ToInt64(lastPlayedTimeString);
                    lastPlayedTime = DateTime.FromBinary(lastPlay);
                }
            }
            else
            {
                // A base refreshes the same coloured or grey choice as in the first setup.
                baseMapObj.SetActive(false);
                baseMapObj_grey.SetActive(false);

                baseEditObj.SetActive(false);
                baseEditObj_grey.SetActive(false);

                if (isMainBase || isConnectedToMainBase)
                {                    
                    baseMapObj.SetActive(true);
                    baseEditObj.SetActive(true);
                }
                else
                {
                    baseMapObj_grey.SetActive(true);
                    baseEditObj_grey.SetActive(true);
                }
            }

            // Updates the badges after the special-event state is refreshed.
            UpdateInactiveCityBaseAppearance();


            for (int i = 0; i < justActivatedObjects.Length; i++)
            {
                justActivatedObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clear Connection
    /// </summary>
    /// <param name="connectingGrabTile"></param>
    public void ClearConnection(GrabbableTile connectingGrabTile)
    {
        // Removes every chain that starts at the given tile, including branches that share that
        // first tile.
        cityBaseConnections.RemoveAll(x => x.connectedChain[0].thisTile == connectingGrabTile);
    }

    /// <summary>
    /// New Connection.
    /// </summary>
    /// <param name="connectingGrabTile"></param>
    public void NewConnection(GrabbableTile connectingGrabTile, Direction fromDirection)
    {
        // Only one chain starts from each neighbouring tile, so a repeated call for the same tile
        // does nothing.
        bool foundExistingConnection = cityBaseConnections.Exists(x => x.connectedChain[0].thisTile == connectingGrabTile);

        if (!foundExistingConnection)
        {
            // The chain is added to the list before it is walked, so the loop check inside
            // AddTileToConnection can remove it again.
            CityBaseConnection newConnection = new CityBaseConnection(this);
            cityBaseConnections.Add(newConnection);
            AddTileToConnection(connectingGrabTile, fromDirection, newConnection);
        }

    }
    /// <summary>
    /// New Split Connection.
    /// </summary>
    /// <param name="connectionThusFar"></param>
    /// <param name="splitToDirection"></param>
    public void NewSplitConnection(CityBaseConnection connectionThusFar, Direction splitToDirection)
    {
        // The branch starts as a clone of the chain so far, ending at the junction tile; its last
        // entry's exit is then pointed down the branch.
        CityBaseConnection newSplitConnection = connectionThusFar.Clone();
        newSplitConnection.connectedChain[newSplitConnection.connectedChain.Count - 1].toDirection = splitToDirection;
        var tile = newSplitConnection.connectedChain[newSplitConnection.connectedChain.Count - 1];
        GrabbableTile newTile = tile.thisTile;
        cityBaseConnections.Add(newSplitConnection);

        bool foundConnectedBase = false;
        // Further city base connections in branch.
        switch (newSplitConnection.connectedChain[newSplitConnection.connectedChain.Count - 1].toDirection)
        {
            case Direction.Up:
                if (newTile.northCityBase != null && newTile.northCityBase != this)
                {
                    newSplitConnection.connectedBase = newTile.northCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Down:
                if (newTile.southCityBase != null && newTile.southCityBase != this)
                {
                    newSplitConnection.connectedBase = newTile.southCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Right:
                if (newTile.eastCityBase != null && newTile.eastCityBase != this)
                {
                    newSplitConnection.connectedBase = newTile.eastCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Left:
                if (newTile.westCityBase != null && newTile.westCityBase != this)
                {
                    newSplitConnection.connectedBase = newTile.westCityBase;
                    foundConnectedBase = true;
                }
                break;
        }

        // Only bases mark their chain tiles as connectedToBase.
        if (foundConnectedBase && isBase)
        {
            CheckForBaseConnections();
        }

        // Continues the branch into the neighbour on its exit side, entering it from the opposite
        // side. A neighbour already in the chain means a loop, and the branch is discarded.
        switch (tile.toDirection)
        {
            case Direction.Up:
                if (newTile.northConnection != null)
                {
                    bool loopExists = newSplitConnection.connectedChain.Exists(x => x.thisTile == newTile.northConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.northConnection, Direction.Down, newSplitConnection);
                    }
                    else
                    {
                        cityBaseConnections.Remove(newSplitConnection);
                    }
                }
                break;
            case Direction.Down:

                if (newTile.southConnection != null)
                {
                    bool loopExists = newSplitConnection.connectedChain.Exists(x => x.thisTile == newTile.southConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.southConnection, Direction.Up, newSplitConnection);
                    }
                    else
                    {
                        cityBaseConnections.Remove(newSplitConnection);
                    }
                }
                break;
            case Direction.Right:

                if (newTile.eastConnection != null)
                {
                    bool loopExists = newSplitConnection.connectedChain.Exists(x => x.thisTile == newTile.eastConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.eastConnection, Direction.Left, newSplitConnection);
                    }
                    else
                    {
                        cityBaseConnections.Remove(newSplitConnection);
                    }
                }

                break;
            case Direction.Left:

                if (newTile.westConnection != null)
                {
                    bool loopExists = newSplitConnection.connectedChain.Exists(x => x.thisTile == newTile.westConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.westConnection, Direction.Right, newSplitConnection);
                    }
                    else
                    {
                        cityBaseConnections.Remove(newSplitConnection);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Add Tile to Connection.
    /// </summary>
    /// <param name="existingTile"></param>
    /// <param name="addedTile"></param>
    /// <param name="toDirection"></param>
    public void AddTileFromTile(GrabbableTile existingTile, GrabbableTile addedTile, Direction toDirection)
    {
        // For a tile placed beside existing chain ends. toDirection is the new tile's side facing
        // existingTile, so it matches chains whose last exit points the opposite way. For example,
        // a chain ending with an Up exit and a tile placed above it, passed as Down.
        List<CityBaseConnection> connectionsWithEndpointTile = GetConnectionsWithTileEndpoint(existingTile, toDirection);
        for (int i = 0; i < connectionsWithEndpointTile.Count; i++)
        {
            AddTileToConnection(addedTile, toDirection, connectionsWithEndpointTile[i]);
        }
    }

    /// <summary>
    /// Add Tile to Connection (Recursion).
    /// </summary>
    /// <param name="newTile"></param>
    /// <param name="dir"></param>
    private void AddTileToConnection(GrabbableTile newTile, Direction dir, CityBaseConnection connectionToAddTo)
    {
        // Appends the tile with its entry side, then works out its exit, branches, any base
        // reached and the next tile, recursing once per added tile.
        ConnectionChainTile newTileData = new ConnectionChainTile();
        newTileData.thisTile = newTile;
        newTileData.fromDirection = dir;
        connectionToAddTo.connectedChain.Add(newTileData);
        // Tells the tile which city or base it now carries the road for.
        newTile.ConnectionActivated(cityBaseID);

        bool foundToDir = false;
        bool foundConnectedBase = false;

        // The tile takes this tile's current main-base link state.
        newTile.connectedToMain = isConnectedToMainBase;
        // Tell the player to animate next time there's a task to do.
        animateNextTime = true;

        // Each in/out pair on the tile is treated as a two-way link. The first pair touching the
        // entry side gives the exit, and each further match spawns a branch. For example, a T tile
        // entered from Down with pairs Down-Up and Down-Right continues Up and branches Right.
        for (int i = 0; i < newTile.allConnectionDirections.Count; i++)
        {
            if (newTile.allConnectionDirections[i].directionIn == dir)
            {
                if (!foundToDir)
                {
                    newTileData.toDirection = newTile.allConnectionDirections[i].directionOut;
                    foundToDir = true;
                }
                else
                {
                    // Found a new branch.
                    NewSplitConnection(connectionToAddTo, newTile.allConnectionDirections[i].directionOut);
                }

            }
            else if (newTile.allConnectionDirections[i].directionOut == dir)
            {
                if (!foundToDir)
                {
                    newTileData.toDirection = newTile.allConnectionDirections[i].directionIn;
                    foundToDir = true;
                }
                else
                {
                    // Found a new branch.
                    NewSplitConnection(connectionToAddTo, newTile.allConnectionDirections[i].directionIn);
                }
            }
        }

        // Other city base connections.
        switch (newTileData.toDirection)
        {
            // A base reached on the exit side ends the link search for this chain by setting
            // connectedBase; the walk below still goes on if a neighbour tile exists.
            case Direction.Up:
                if (newTile.northCityBase != null && newTile.northCityBase != this)
                {
                    connectionToAddTo.connectedBase = newTile.northCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Down:
                if (newTile.southCityBase != null && newTile.southCityBase != this)
                {
                    connectionToAddTo.connectedBase = newTile.southCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Right:
                if (newTile.eastCityBase != null && newTile.eastCityBase != this)
                {
                    connectionToAddTo.connectedBase = newTile.eastCityBase;
                    foundConnectedBase = true;
                }
                break;
            case Direction.Left:
                if (newTile.westCityBase != null && newTile.westCityBase != this)
                {
                    connectionToAddTo.connectedBase = newTile.westCityBase;
                    foundConnectedBase = true;
                }
                break;
        }

        // Reaching a base clears the broken marker that RemoveConnection leaves in
        // lastConnectedBase, so CheckShowInvalidTiles no longer flags this chain.
        if (foundConnectedBase)
        {
            connectionToAddTo.lastConnectedBase = null;
            if (isBase)
            {
                CheckForBaseConnections();
            }
        }

        // Recurses into the neighbour on the exit side, entering it from the opposite side. The
        // walk stops when there is no neighbour, and a neighbour already in the chain drops the
        // whole chain.
        switch (newTileData.toDirection)
        {
            case Direction.Up:
                if (newTile.northConnection != null)
                {
                    bool loopExists = connectionToAddTo.connectedChain.Exists(x => x.thisTile == newTile.northConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.northConnection, Direction.Down, connectionToAddTo);
                    }
                    else
                    {
                        cityBaseConnections.Remove(connectionToAddTo);
                    }
                }
                break;
            case Direction.Down:
                if (newTile.southConnection != null)
                {
                    bool loopExists = connectionToAddTo.connectedChain.Exists(x => x.thisTile == newTile.southConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.southConnection, Direction.Up, connectionToAddTo);
                    }
                    else
                    {
                        cityBaseConnections.Remove(connectionToAddTo);
                    }
                }
                break;
            case Direction.Right:
                if (newTile.eastConnection != null)
                {
                    bool loopExists = connectionToAddTo.connectedChain.Exists(x => x.thisTile == newTile.eastConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.eastConnection, Direction.Left, connectionToAddTo);
                    }
                    else
                    {
                        cityBaseConnections.Remove(connectionToAddTo);
                    }
                }

                break;
            case Direction.Left:
                if (newTile.westConnection != null)
                {
                    bool loopExists = connectionToAddTo.connectedChain.Exists(x => x.thisTile == newTile.westConnection);

                    if (!loopExists)
                    {
                        AddTileToConnection(newTile.westConnection, Direction.Right, connectionToAddTo);
                    }
                    else
                    {
                        cityBaseConnections.Remove(connectionToAddTo);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Get Connections with this Tile as the End Point.
    /// </summary>
    /// <param name="lastTile"></param>
    /// <param name="toDirection"></param>
    /// <returns></returns>
    private List<CityBaseConnection> GetConnectionsWithTileEndpoint(GrabbableTile lastTile, Direction toDirection)
    {
        // Only the last tile of each chain is checked, together with that tile's exit direction
        // against the opposite of toDirection.
        List<CityBaseConnection> foundConnections = new List<CityBaseConnection>();
        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            GrabbableTile checkTile = cityBaseConnections[i].connectedChain[cityBaseConnections[i].connectedChain.Count - 1].thisTile;
            if (checkTile == lastTile)
            {
                switch (cityBaseConnections[i].connectedChain[cityBaseConnections[i].connectedChain.Count - 1].toDirection)
                {
                    case Direction.Up:
                        if (toDirection == Direction.Down)
                        {
                            foundConnections.Add(cityBaseConnections[i]);
                        }
                        break;
                    case Direction.Down:
                        if (toDirection == Direction.Up)
                        {
                            foundConnections.Add(cityBaseConnections[i]);
                        }
                        break;
                    case Direction.Right:
                        if (toDirection == Direction.Left)
                        {
                            foundConnections.Add(cityBaseConnections[i]);
                        }
                        break;
                    case Direction.Left:
                        if (toDirection == Direction.Right)
                        {
                            foundConnections.Add(cityBaseConnections[i]);
                        }
                        break;
                }
            }            
        }

        return foundConnections;
    }

    /// <summary>
    /// Remove Connection.
    /// </summary>
    /// <param name="removedTile"></param>
    public void RemoveConnection(GrabbableTile removedTile)
    {
        // Every chain that contains the tile is cut from that tile to its end. For example,
        // removing C from [A,B,C,D] leaves [A,B], and C and D lose connectedToBase and redraw
        // their lines.
        bool removedConnection = false;
        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            var foundTile = cityBaseConnections[i].connectedChain.Exists(x => x.thisTile == removedTile);

            if (foundTile)
            {
                int index = cityBaseConnections[i].connectedChain.FindIndex(x => x.thisTile == removedTile);
                var removedChainRange = cityBaseConnections[i].connectedChain.GetRange(index, cityBaseConnections[i].connectedChain.Count - index);
                foreach (ConnectionChainTile removedChainRangeState in removedChainRange)
                {
                    removedChainRangeState.thisTile.connectedToBase = false;                    
                    removedChainRangeState.thisTile.grabTileAnimation.UpdateLineAppearance(false);
                }                

                cityBaseConnections[i].connectedChain.RemoveRange(index, cityBaseConnections[i].connectedChain.Count - index);

                // A chain that had reached a base keeps it as lastConnectedBase so it can be shown
                // as broken. Its connectedBase is cleared, the base flags are re-marked and the
                // earners tied to this chain are removed.
                if (cityBaseConnections[i].connectedBase != null)
                {
                    cityBaseConnections[i].lastConnectedBase = cityBaseConnections[i].connectedBase;
                    cityBaseConnections[i].connectedBase = null;
                    if (isBase)
                    {
                        CheckForBaseConnections();
                    }

                    allIdleEarners.RemoveAll(x => x.connectionRef == cityBaseConnections[i]);
                }

                removedConnection = true;

                // A chain cut at its first tile is empty and is removed; i steps back so the next
                // chain isn't skipped.
                if (cityBaseConnections[i].connectedChain.Count <= 0)
                {
                    cityBaseConnections.RemoveAt(i);
                    i--;
                }
            }
        }

        if (removedConnection)
        {
            // Cutting can leave branches that match an earlier chain exactly, so the duplicates
            // are removed.
            ClearDuplicateRoutes();
        }
    }

    /// <summary>
    /// Check for a Path Connected to Bases.
    /// </summary>
    private void CheckForBaseConnections()
    {
        // Only sets connectedToBase to true on tiles of chains that reach a base; RemoveConnection
        // clears the flag on cut tiles.
        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            if (cityBaseConnections[i].connectedBase != null)
            {
                for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
                {
                    cityBaseConnections[i].connectedChain[j].thisTile.connectedToBase = true;
                }
            }
        }        
    }

    private void ClearDuplicateRoutes()
    {
        // Compares every pair and collects the later chain of each matching pair. Removal happens
        // after the loops so the indices stay stable, and a chain collected twice is simply not
        // found the second time.
        List<CityBaseConnection> duplicatesToRemove = new List<CityBaseConnection>();
        for (int i = 0; i < cityBaseConnections.Count - 1; i++)
        {
            for (int j = i + 1; j < cityBaseConnections.Count; j++)
            {
                if (i != j)
                {
                    if (CheckMatch(cityBaseConnections[i].connectedChain, cityBaseConnections[j].connectedChain))
                    {
                        duplicatesToRemove.Add(cityBaseConnections[j]);
                    }
                }
            }
        }

        for (int i = 0; i < duplicatesToRemove.Count; i++)
        {
            cityBaseConnections.Remove(duplicatesToRemove[i]);
        }
    }

    /// <summary>
    /// Chains match when they have the same length and, at each position, the same tile, entry side
    /// and exit side; two empty chains match.
    /// </summary>
    private bool CheckMatch(List<ConnectionChainTile> list_1, List<ConnectionChainTile> list_2)
    {
        bool foundMatch = true;

        if (list_1.Count != list_2.Count)
        {
            return false;
        }

        for (int i = 0; i < list_1.Count; i++)
        {
            if (list_1[i].thisTile == list_2[i].thisTile)
            {
                foundMatch = true;

                if (list_1[i].fromDirection == list_2[i].fromDirection)
                {
                    foundMatch = true;

                    if (list_1[i].toDirection == list_2[i].toDirection)
                    {
                        foundMatch = true;
                    }
                    else
                    {
                        foundMatch = false;
                        break;
                    }
                }
                else
                {
                    foundMatch = false;
                    break;
                }
            }
            else
            {
                foundMatch = false;
                break;
            }
        }

        return foundMatch;
    }

    /// <summary>
    /// Connect City Base.
    /// </summary>
    public void ConnectCityBase()
    {        
        // The flag is set before recursing, so a cycle of bases stops at a base that is already
        // linked.
        isConnectedToMainBase = true;

        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
            {
                cityBaseConnections[i].connectedChain[j].thisTile.connectedToMain = true;
                cityBaseConnections[i].connectedChain[j].thisTile.grabTileAnimation.UpdateLineAppearance(false);
            }

            if (cityBaseConnections[i].connectedBase != null && !cityBaseConnections[i].connectedBase.isConnectedToMainBase)
            {
                cityBaseConnections[i].connectedBase.ConnectCityBase();
            }
        }

        // The reward and unlock sequence run only outside loading, for a tile that was not linked
        // before and is not the main base, with no invalid break, and with no unlock sequence
        // running.
        if (!MetaMapManager.Instance.inLoading)
        {
            if (!wasConnectedToMainBase && !isMainBase)
            {
                if (!MetaMapManager.Instance.grabTileMan.invalidBreakOccurred)
                {
                    if (cityFirstUnlockCR == null)
                    {
                        MetaMapManager.Instance.mapUIMan.IsCityFirstUnlock = true;

                        // Give Reward.
                        SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.ExperiencePoints, CityData.XPReward, "CityBaseConnected", cityBaseID);
                        MetaMapManager.Instance.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.ExperiencePoints, CityData.XPReward, new Vector2(498, 1024));
                        // The stored coroutine blocks a second reward until OpenAfterDelay clears
                        // it.
                        cityFirstUnlockCR = OpenAfterDelay();
                        StartCoroutine(cityFirstUnlockCR);

                        SpeedwayGameManager.Instance.soundMan.PlaySFX(SoundFX.FireWorks);
                    }
                }
            }
        }
    }

    IEnumerator cityFirstUnlockCR;
    IEnumerator OpenAfterDelay()
    {
        // Stops any chain scale animation before the unlock sequence takes over the tile.
        if (cityAniCR != null)
        {
            StopCoroutine(cityAniCR);
        }

        if (isCity)
        {                     
            AnalyticsManager.Instance.LogEventWithParameters("City_Unlocked", new Dictionary<string, string>
            {
                { "CityID", CityData.ID },
                { "TilesUsed", SpeedwayGameManager.Instance.roadTileMan.GetTotalTilesUsed().ToString() },
                { "TilesEarned", SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Tiles_Earned, VehicleType.None, 0).ToString() }
            });
        }
        else if (isBase)
        {            
            AnalyticsManager.Instance.LogEventWithParameters("Base_Unlocked", new Dictionary<string, string>
            {
                { "BaseID", CityData.ID },
                { "TilesUsed", SpeedwayGameManager.Instance.roadTileMan.GetTotalTilesUsed().ToString() },
                { "TilesEarned", SpeedwayGameManager.Instance.sprintPlayerProfile.GetTrackedStatValue(StatTrackingActionType.Tiles_Earned, VehicleType.None, 0).ToString() }
            });
        }

        // Waits one frame before saving and switching the map back to base-click mode with the
        // tile map hidden.
        yield return null;

        MetaMapManager.Instance.grabTileMan.SaveAllChanges();
        MetaMapManager.Instance.baseClickHandler.ActivateBaseClickHandler();
        MetaMapManager.Instance.playerClicker.DeactivatePlayerTileGrabber();
        MetaMapManager.Instance.metaTileBuilder.HideTileMap();
        for (int i = 0; i < justActivatedObjects.Length; i++)
        {
            justActivatedObjects[i].SetActive(true);
        }

        SoundManager.Instance.PlayBgMusic(BGMusic.MenuLoop);
        MetaMapManager.Instance.mapUIMan.OpenMainMenu(true, true);
        // Moves the camera to this tile's world X and Z over 0.75.
        MetaMapManager.Instance.metaCam.MoveToVectorLocation(transform.position.x, transform.position.z, 0.75f);

        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckEditSaved();
        }

        // Keeps cityFirstUnlockCR set for one more second, so a repeat connect in that window
        // gives no second reward.
        yield return new WaitForSeconds(1f);
        cityFirstUnlockCR = null;
    }

    /// <summary>
    /// Disconnect City Base.
    /// </summary>
    public void DisconnectCityBase()
    {
        // Clears the main-link flag on the chain tiles only; isConnectedToMainBase on this tile is
        // left as it is.
        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
            {
                cityBaseConnections[i].connectedChain[j].thisTile.connectedToMain = false;
            }
        }
    }

    /// <summary>
    /// Activate City Base.
    /// </summary>
    public void ActivateCityBase()
    {
        // Unlinked tiles ignore activation; linked ones hide the just-activated objects and focus
        // the camera.
        if (isMainBase || isConnectedToMainBase)
        {
            for (int i = 0; i < justActivatedObjects.Length; i++)
            {
                justActivatedObjects[i].SetActive(false);
            }

            MetaMapManager.Instance.metaCam.FocusOnCity(this);
        }
    }

    /// <summary>
    /// Activate City Base.
    /// </summary>
    public void ActivateCityBase(bool doReveal)
    {
        if (isMainBase || isConnectedToMainBase)
        {
            for (int i = 0; i < justActivatedObjects.Length; i++)
            {
                justActivatedObjects[i].SetActive(false);
            }

            bool movedToBase = false;
            // For a base, earned amounts and caps are summed. For example, 30 of 100 and 20 of 100
            // gives 0.25, and if that meets collectThreshold, all bases are collected instead of
            // opening this one. With no earners, 0/0 is NaN, the comparison fails and the base
            // opens.
            if (isBase)
            {
                float amount = 0;
                float maxAmount = 0;

                for (int i = 0; i < allIdleEarners.Count; i++)
                {
                    amount += allIdleEarners[i].currentEarnedAmount;
                    maxAmount += allIdleEarners[i].earningCap;
                }

                float normAmount = amount / maxAmount;
                if (normAmount >= MetaMapManager.Instance.idleMan.collectThreshold)
                {
                    MetaMapManager.Instance.metaCam.MoveToVectorLocation(thisMetaTileData.xCoord, thisMetaTileData.yCoord, 0.5f);
                    MetaMapManager.Instance.idleMan.IdleEarnBasesInfo.CollectAllBases();
                }
                else
                {
                    movedToBase = true;
                }
            }
            else
            {
                movedToBase = true;
            }

            // Cities, and bases below the threshold, open through the base click handler with the
            // camera focused here.
            if (movedToBase)
            {
                MetaMapManager.Instance.baseClickHandler.ActivateBase(this, false);
                MetaMapManager.Instance.metaCam.FocusOnCity(this);
            }
        }
    }

    /// <summary>
    /// Update Inactive City Base Appearance.
    /// </summary>
    public void UpdateInactiveCityBaseAppearance()
    {
        // Only cities show a badge. It appears when the event belongs to this city and its format
        // category is Unlocked or Waiting, and one of four objects is chosen by race format.
        bool activatedSpecialEventUI = false;        

        if (isCity)
        {
            if (activeSpecialEvent != null)
            {
                bool specialEventIsReady = false;
                if (activeSpecialEvent.CityID == CityData.ID)
                {
                    SpecialEventCategoryBase seCat = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(activeSpecialEvent.RaceFormat);
                    if (seCat.CurrentStatus == SpecialEventStatus.Unlocked || seCat.CurrentStatus == SpecialEventStatus.Waiting)
                    {
                        specialEventIsReady = true;                        
                    }
                }

                if (specialEventIsReady)
                {
                    activatedSpecialEventUI = true;
                    showingSEUI = true;

                    switch (activeSpecialEvent.RaceFormat)
                    {
                        case RaceFormats.Head_to_Head:

                            activeSpecialEventObj_H2H.SetActive(true);
                            activeSpecialEventObj_SC.SetActive(false);
                            activeSpecialEventObj_RR.SetActive(false);
                            activeSpecialEventObj_CT.SetActive(false);
                            break;
                        case RaceFormats.Elimination_Race:

                            activeSpecialEventObj_H2H.SetActive(false);
                            activeSpecialEventObj_SC.SetActive(true);
                            activeSpecialEventObj_RR.SetActive(false);
                            activeSpecialEventObj_CT.SetActive(false);

                            break;
                        case RaceFormats.Revenge_Race:

                            activeSpecialEventObj_H2H.SetActive(false);
                            activeSpecialEventObj_SC.SetActive(false);
                            activeSpecialEventObj_RR.SetActive(true);
                            activeSpecialEventObj_CT.SetActive(false);

                            break;
                        case RaceFormats.Special_Event_4:

                            activeSpecialEventObj_H2H.SetActive(false);
                            activeSpecialEventObj_SC.SetActive(false);
                            activeSpecialEventObj_RR.SetActive(false);
                            activeSpecialEventObj_CT.SetActive(true);

                            break;
                    }
                }
                else
                {
                    // An event that isn't ready returns the tile to the opponent panel.
                    vsOpponentParentObj.SetActive(true);
                    specialEventParentObj.SetActive(false);
                    showingSEUI = false;
                }
            }           

            // Hides all four badge objects whenever no badge was chosen, including when there is
            // no event at all.
            if (!activatedSpecialEventUI)
            {
                activeSpecialEventObj_H2H.SetActive(false);
                activeSpecialEventObj_SC.SetActive(false);
                activeSpecialEventObj_RR.SetActive(false);
                activeSpecialEventObj_CT.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deactivate City Base.
    /// </summary>
    public void DeactivateCityBase()
    {
        // Restores the label and badge, eases the camera back to this tile over 0.5, and closes
        // the base click handler.
        cityBaseActiveObj.SetActive(true);
        UpdateInactiveCityBaseAppearance();
        MetaMapManager.Instance.metaCam.MoveToVectorLocation(transform.position.x, transform.position.z, 0.5f);
        MetaMapManager.Instance.baseClickHandler.DeactivateBase();
        for (int i = 0; i < justActivatedObjects.Length; i++)
        {
            justActivatedObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Signal to Start Race at this City.
    /// </summary>
    public void PlayThisCity()
    {
        // The last-played time is stored before the race starts, in the format GetEventData reads.
        lastPlayedTime = DateTime.Now;
        string strTimestamp = lastPlayedTime.ToBinary().ToString();
        StickPlayerPrefs.SetString("CityLastPlayedTimestamp_" + cityBaseID, strTimestamp);
        StickPlayerPrefs.Save(false);        

        // The special event is played only when it is a special event and its category was
        // Unlocked; otherwise the tile plays currentSprint.
        if (activeSpecialEvent == null)
        {
            SpeedwayGameManager.Instance.sceneMan.PlaySprint(currentSprint.SprintID);
        }
        else
        {
            if (activeSpecialEvent.IsSpecialEvent && specialEventUnlocked)
            {
                SpeedwayGameManager.Instance.sceneMan.PlaySpecialEvent(activeSpecialEvent.SprintEventID);
            }
            else
            {
                SpeedwayGameManager.Instance.sceneMan.PlaySprint(currentSprint.SprintID);
            }
        }
    }

    /// <summary>
    /// Collect all Local Earners.
    /// </summary>
    public void CollectAllLocalEarners()
    {
        // Only positive amounts count, and each is cut to an int before adding. For example, 12.7
        // and 3.5 give 12 + 3 = 15. The reward call runs even when the total is 0.
        int amount = 0;
        for (int i = 0; i < allIdleEarners.Count; i++)
        {
            if (allIdleEarners[i].currentEarnedAmount > 0)
            {
                amount += (int)allIdleEarners[i].currentEarnedAmount;
                allIdleEarners[i].CollectEarnings();
            }
        }

        // Give Rewards.
        SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Nuts, amount, "BaseCollected", cityBaseID);
        MetaMapManager.Instance.metaRewardsUI.ShowRewardsUIForCurrency(RewardType.Nuts, amount, new Vector2(700f, 500f));
    }

    /// <summary>
    /// Swap to Map Mode.
    /// </summary>
    public void SwapToMapMode()
    {
        mapModeObj.SetActive(true);
        editModeObj.SetActive(false);

        // The world canvas shows only while the tile's sector is open. In a closed sector, the
        // optional indicator appears only when the city lies in the next possible area.
        if (MetaMapManager.Instance.sectorHandler.IsSectorOpen(thisMetaTileData.sector))
        {
            cityBaseWorldCanvas.enabled = true;
            if (spaceModeIndicatorObj != null)
            {
                spaceModeIndicatorObj.SetActive(false);
            }
        }
        else
        {
            cityBaseWorldCanvas.enabled = false;
            if (MetaMapManager.Instance.sectorHandler.IsCityInNextPossibleArea(thisMetaTileData.sector, cityBaseID))
            {
                if (spaceModeIndicatorObj != null)
                {
                    spaceModeIndicatorObj.SetActive(true);
                }
            }
            else
            {
                if (spaceModeIndicatorObj != null)
                {
                    spaceModeIndicatorObj.SetActive(false);
                }
            }
        }

        // Re-enables taps and drops the edit-mode snapshot of linked cities.
        touchCollider.enabled = true;
        lastCityIDCheck.Clear();
    }

    /// <summary>
    /// Swap to Edit Mode.
    /// </summary>
    public void SwapToEditMode()
    {
        // Turns off the collider and the canvas so that input in edit mode goes to the road tiles.
        mapModeObj.SetActive(false);
        editModeObj.SetActive(true);
        cityBaseWorldCanvas.enabled = false;
        for (int i = 0; i < justActivatedObjects.Length; i++)
        {
            justActivatedObjects[i].SetActive(false);
        }
        touchCollider.enabled = false;
        // Hides the broken marker without animating.
        ConnectionValid();

        // Captures the connected city IDs, which ConnectionValid later compares to spot new links.
        if (isBase)
        {
            for (int i = 0; i < allIdleEarners.Count; i++)
            {
                lastCityIDCheck.Add(allIdleEarners[i].connectedCityID);
            }
        }
    }

    /// <summary>
    /// Update Base Fill Amount.
    /// </summary>
    public void UpdateBaseFillAmount()
    {
        // Fills by total earned over total cap. For example, 40 and 20 of caps 100 and 100 gives
        // 0.3. When the total reaches the cap, the bar is swapped for the full indicator.
        if (allIdleEarners.Count > 0)
        {
            float amount = 0;            

            for (int i = 0; i < allIdleEarners.Count; i++)
            {
                amount += allIdleEarners[i].currentEarnedAmount;
            }

            float maxAmount = 0;

            for (int i = 0; i < allIdleEarners.Count; i++)
            {
                maxAmount += allIdleEarners[i].earningCap;
            }

            fillBar.fillAmount = amount / maxAmount;
            areEnoughNutsAvailableToDisplayIndicator = ((amount / maxAmount) >= MetaMapManager.Instance.idleMan.collectThreshold);
            UpdateNutIndicator();

            if (amount >= maxAmount)
            {
                fillBar.gameObject.SetActive(false);                
                baseFullIndicatorObj.SetActive(true);                
            }
            else
            {
                fillBar.gameObject.SetActive(true);                
                baseFullIndicatorObj.SetActive(false);
            }
        }
        else
        {            
            baseFullIndicatorObj.SetActive(false);
            fillBar.fillAmount = 0f;
            // Without earners the flag is cleared here, and Update applies it to the indicator.
            areEnoughNutsAvailableToDisplayIndicator = false;
        }
    }

    private void UpdateNutIndicator()
    {
        if (nutIndicatorObj != null)
        {
            nutIndicatorObj.SetActive(areEnoughNutsAvailableToDisplayIndicator);
        }
    }

    /// <summary>
    /// Re-applies the nut indicator state every frame.
    /// </summary>
    private void Update()
    {
        UpdateNutIndicator();
    }

    /// <summary>
    /// Mark Connection as Invalid.
    /// </summary>
    public void ConnectionInvalid(bool highlightTiles)
    {
        // Shows the broken marker. With highlighting, it flags tiles in chains that reach no base
        // or reach a base that is not linked to the main base.
        if (brokenConnectionObj != null)
        {
            brokenConnectionObj.SetActive(true);
        }

        if (highlightTiles)
        {
            for (int i = 0; i < cityBaseConnections.Count; i++)
            {
                if (cityBaseConnections[i].connectedBase == null)
                {
                    for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
                    {
                        cityBaseConnections[i].connectedChain[j].thisTile.grabTileAnimation.DisplayBrokenTile(true);
                    }
                }
                else if (!cityBaseConnections[i].connectedBase.isConnectedToMainBase)
                {
                    for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
                    {
                        cityBaseConnections[i].connectedChain[j].thisTile.grabTileAnimation.DisplayBrokenTile(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Is there a Connection that is No Longer Connected to a City?
    /// </summary>
    public void CheckShowInvalidTiles()
    {
        // Flags chains that once reached a base and lost it, identified by lastConnectedBase set
        // and connectedBase null.
        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            if (cityBaseConnections[i].connectedBase == null)
            {
                if (cityBaseConnections[i].lastConnectedBase != null)
                {
                    for (int j = 0; j < cityBaseConnections[i].connectedChain.Count; j++)
                    {
                        cityBaseConnections[i].connectedChain[j].thisTile.grabTileAnimation.DisplayBrokenTile(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mark Connection as Valid.
    /// </summary>
    public void ConnectionValid(bool doAnim = false)
    {
        // Animation needs doAnim and a tile added since the last animation, outside loading, on a
        // linked base, plus at least one earner whose city ID was not in the edit-mode snapshot.
        if (brokenConnectionObj != null)
        {
            brokenConnectionObj.SetActive(false);            
        }

        if (doAnim)
        {
            if (animateNextTime)
            {
                if (!MetaMapManager.Instance.inLoading)
                {
                    if (isBase && isConnectedToMainBase)
                    {
                        // Compare connections to what length it was when entering edit mode.                        
                        for (int i = 0; i < allIdleEarners.Count; i++)
                        {
                            if (!lastCityIDCheck.Exists(x => x == allIdleEarners[i].connectedCityID))
                            {
                                animateNextTime = false;
                                AnimateCityConnections();
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    public void AnimateCityConnections()
    {
        // Keeps one chain per target base, the shortest; chains to this tile or to nothing are
        // skipped. For example, two chains of 5 and 3 tiles to the same base keep the 3-tile
        // chain.
        List<CityBaseConnection> verifiedCityBaseConnections = new List<CityBaseConnection>();

        for (int i = 0; i < cityBaseConnections.Count; i++)
        {
            if (cityBaseConnections[i].connectedBase != this)
            {
                if (cityBaseConnections[i].connectedBase != null)
                {
                    CityBaseConnection matchingCityBaseAlreadyExists = null;
                    matchingCityBaseAlreadyExists = verifiedCityBaseConnections.Find(x => x.connectedBase == cityBaseConnections[i].connectedBase);

                    if (matchingCityBaseAlreadyExists == null)
                    {
                        verifiedCityBaseConnections.Add(cityBaseConnections[i]);
                    }
                    else
                    {
                        if (matchingCityBaseAlreadyExists.connectedChain.Count > cityBaseConnections[i].connectedChain.Count)
                        {
                            verifiedCityBaseConnections.Remove(matchingCityBaseAlreadyExists);
                            verifiedCityBaseConnections.Add(cityBaseConnections[i]);
                        }
                    }
                }
            }
        }

        // The longest kept chain sets the shared cycle length, so every chain's wave repeats in
        // step.
        int chainLongestNum = 0;
        for (int i = 0; i < verifiedCityBaseConnections.Count; i++)
        {
            if (verifiedCityBaseConnections[i].connectedChain.Count > chainLongestNum)
            {
                chainLongestNum = verifiedCityBaseConnections[i].connectedChain.Count;
            }
        }

        for (int i = 0; i < verifiedCityBaseConnections.Count; i++)
        {
            for (int j = 0; j < verifiedCityBaseConnections[i].connectedChain.Count; j++)
            {
                // Each tile animates with its index as its step in the wave, from 0 next to this
                // tile.
                verifiedCityBaseConnections[i].connectedChain[j].thisTile.grabTileAnimation.AnimateTileChain(j, chainLongestNum, verifiedCityBaseConnections[i].connectedChain[j].fromDirection, verifiedCityBaseConnections[i].connectedChain[j].toDirection);
            }
            // The base at the far end pops when the wave reaches it, at step equal to the chain
            // length.
            verifiedCityBaseConnections[i].connectedBase.AnimateCityChain(verifiedCityBaseConnections[i].connectedChain.Count, chainLongestNum);
        }
    }

    public void AnimateCityChain(int chainEndNum, int longestChain)
    {
        // Restarting stops the previous run so that two loops never drive the scale at once.
        if (cityAniCR != null)
        {
            StopCoroutine(cityAniCR);
        }
        cityAniCR = AnimateCityInChain(chainEndNum, longestChain);
        StartCoroutine(cityAniCR);
    }

    private IEnumerator AnimateCityInChain(int chainEndNum, int longestChain)
    {
        int count = 0;
        // Each repeat waits chainEndNum steps, scales from (1,0.1,1) along the curve, then waits
        // out the remaining steps. For example, with a step of 0.1, a chain of 3 and a longest
        // chain of 5, it waits 0.3, scales, then waits 0.2.
        while (count < MetaMapManager.Instance.playerClicker.aniRepeatCount)
        {
            float waitTimer = chainEndNum * MetaMapManager.Instance.playerClicker.colourAniTime;
            while (waitTimer > 0)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            // Animate Scale.
            float aniTimer = 0;
            Vector3 startScale = new Vector3(1, 0.1f, 1);
            while (aniTimer <= MetaMapManager.Instance.playerClicker.cityScaleTimer)
            {
                aniTimer += Time.deltaTime;                
                var curveEval = MetaMapManager.Instance.playerClicker.cityScaleCurve.Evaluate(aniTimer / MetaMapManager.Instance.playerClicker.cityScaleTimer);
                transform.localScale = Vector3.Lerp(startScale, MetaMapManager.Instance.playerClicker.scaleToVector, curveEval);
                yield return null;
            }

            float postDelayTimer = (longestChain - chainEndNum) * MetaMapManager.Instance.playerClicker.colourAniTime;
            while (postDelayTimer > 0)
            {
                postDelayTimer -= Time.deltaTime;
                yield return null;
            }

            count++;
            // Resets the scale to the start vector after each repeat, so the tile ends at
            // (1,0.1,1).
            transform.localScale = startScale;
            yield return null;
        }
    }

    public void AnimateVictoryAtCity(RacingLevel raceLevel)
    {
        // Hides the tier's trophy display and turns on that tier's completion effects, which Start
        // had hidden.
        switch (raceLevel)
        {
            case RacingLevel.Rookie:
                rookieDisplayObj.SetActive(false);
                for (int i = 0; i < rookieCompleteAnimations.Length; i++)
                {
                    rookieCompleteAnimations[i].SetActive(true);
                }
                break;
            case RacingLevel.Pro:
                proDisplayObj.SetActive(false);
                for (int i = 0; i < proCompleteAnimations.Length; i++)
                {
                    proCompleteAnimations[i].SetActive(true);
                }
                break;
            case RacingLevel.Elite:
                champDisplayObj.SetActive(false);
                for (int i = 0; i < eliteCompleteAnimations.Length; i++)
                {
                    eliteCompleteAnimations[i].SetActive(true);
                }
                break;                
        }
    }
}
