/*
 * Drives one garage pedestal: it paints the pedestal's three vehicles and its drivers with a given
 * skin, and it runs swipe input and a carousel spin while the pedestal is active. OnEnable builds
 * a GarageCarousel on this transform and a GaragePedastalSwitcher over the garage panel's event
 * system and raycaster. SetupCurrentActivePedastal must follow OnEnable, because it initialises
 * that carousel. Each frame on the active pedestal, the switcher reads input first, and the
 * carousel only advances while no swipe is in progress. ThisGarageEquipped spins the carousel and
 * plays the equip particle effects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

///<summary>
///This class handles swiping vehicles to preview them and equip.
///</summary>
public class GaragePedastalSetup : MonoBehaviour {
    public VehicleSkins thisSkinRef;
    public string thisSkinID;
    [Space]
    public VehiclePaintHandler sprintCarVehicle;
    public VehiclePaintHandler sprintRacerVehicle;
    public VehiclePaintHandler sprintTruckVehicle;
    public CharacterDriver[] allDrivers;
    [Space]
    public ParticleSystem[] allPFXToPause;
    public Transform[] vehilcleFlames;
    public AnimationCurve camRotateDecelCurve;
    public ParticleSystem[] equipPFX;

    public float minSwipeDist;
    public SoundFX swipeSound;

    private bool isActivePedastal;

    private GraphicRaycaster m_Raycaster;
    private PointerEventData m_PointerEventData;
    private EventSystem m_EventSystem;
    private Vector3 startClickPos;

    private bool startSwipe;
    private GarageCarousel _carousel;
    private GaragePedastalSwitcher _pedastalSwitcher;

    /// <summary>
    /// Runs on every enable, so the carousel and switcher are rebuilt each time and any earlier
    /// swipe or spin state is discarded.
    /// </summary>
    private void OnEnable()
    {
        // Pausing keeps these effects frozen on the pedestal until something else plays them.
        for (int i = 0; i < allPFXToPause.Length; i++)
        {
            allPFXToPause[i].Pause();
        }

        m_Raycaster = MetaMapManager.Instance.mapUIMan.GetComponent<GraphicRaycaster>();
        m_EventSystem = MetaMapManager.Instance.mapUIMan.garagePanel.m_EventSystem;
        
        _carousel = new GarageCarousel(transform, camRotateDecelCurve);
        _pedastalSwitcher = new GaragePedastalSwitcher(m_EventSystem, m_Raycaster);
    }

    /// <summary>
    /// The same player number and name go to all three vehicles; only the skin entry chosen by
    /// vehicle type differs.
    /// </summary>
    public void PaintAllObjects(VehicleSkins skin) {
        thisSkinRef = skin;
        thisSkinID = skin.skinID;
        
        StickJsonData.Drivers.GetDataID<ResourceDriverData>(999);

        sprintCarVehicle.PaintVehicle(SpeedwayGameManager.Instance.sprintPlayerProfile.playerNum.ToString(),
            SpeedwayGameManager.Instance.sprintPlayerProfile.playerName,
            skin.GetSkin(VehicleType.Sprint_Car), CompoundTextureQuality.Low);
        sprintRacerVehicle.PaintVehicle(SpeedwayGameManager.Instance.sprintPlayerProfile.playerNum.ToString(),
            SpeedwayGameManager.Instance.sprintPlayerProfile.playerName,
            skin.GetSkin(VehicleType.Sprint_Racer), CompoundTextureQuality.Low);
        sprintTruckVehicle.PaintVehicle(SpeedwayGameManager.Instance.sprintPlayerProfile.playerNum.ToString(),
            SpeedwayGameManager.Instance.sprintPlayerProfile.playerName,
            skin.GetSkin(VehicleType.Sprint_Truck), CompoundTextureQuality.Low);


        // Every flame mount gets the Sprint_Car skin's particle system, even on the racer and
        // truck. Passing false keeps the prefab's local placement relative to the mount, and each
        // call adds another instance.
        for (int i = 0; i < vehilcleFlames.Length; i++)
        {
            Instantiate(skin.GetSkin(VehicleType.Sprint_Car).ParticleSyst, vehilcleFlames[i], false);
        }
        for (int i = 0; i < allDrivers.Length; i++)
        {
            allDrivers[i].Paint(skin.GetDriverSkin());
        }
    }

    private void Update()
    {
        // Inactive pedestals read no input and do not spin.
        if(isActivePedastal)
        {
            _pedastalSwitcher.Update();
            
            // The switcher sets IsSwiping when a swipe starts and clears it once the swipe
            // resolves, so the carousel is held still for the whole gesture.
            if (!_pedastalSwitcher.IsSwiping)
            {
                _carousel.Update();
            }   
        }
    }

    public void SetupCurrentActivePedastal() {
        isActivePedastal = true;

        _carousel.Initialise();
    }

    public void ExitCurrentActivePedastal() {
        isActivePedastal = false;
    }

    public void ThisGarageEquipped() {
        _carousel.SpinPedastalAround();
        for (int i = 0; i < equipPFX.Length; i++) {
            equipPFX[i].Play();
        }
    }
}
