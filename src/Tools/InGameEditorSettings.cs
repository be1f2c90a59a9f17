/*
 * Drives an in-game debug panel with searchable dropdowns for tracks, sprints and special events,
 * plus a vehicle dropdown. Each list is rebuilt from StickJsonData whenever its search field
 * changes: an entry is kept when the search is empty, when its name contains the search text
 * ignoring case, or when it is the one currently loaded. A parallel ID array maps each dropdown
 * index to the ID passed to the scene manager when an option is picked. The sprint and
 * special-event dropdowns are optional and skipped when unassigned; the level and vehicle
 * dropdowns are required.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace UI
{
    class InGameEditorSettings : MonoBehaviour
    {
        [SerializeField] private Dropdown levelDropDown;
        [SerializeField] private Dropdown vehicleOptionDropDown;
        [SerializeField] private InputField levelSearchText;

        [SerializeField] private Dropdown sprintDropDown;
        [SerializeField] private InputField sprintSearchText;

        [SerializeField] private Dropdown specialEventDropDown;
        [SerializeField] private InputField specialEventSearchText;
        
        
        /// <summary>
        /// Index i holds the track ID for option i of the level dropdown; replaced on every rebuild
        /// that finds a match.
        /// </summary>
        private int[] trackID;
        /// <summary>
        /// Index i holds the sprint ID for option i of the sprint dropdown.
        /// </summary>
        private int[] sprintID;
        /// <summary>
        /// Index i holds the event ID for option i of the special-event dropdown.
        /// </summary>
        private string[] specialEventID;
        
        
        /// <summary>
        /// Clearing first makes the lists start empty before the runtime options are added.
        /// </summary>
        private void Start()
        {
            levelDropDown.ClearOptions();
            vehicleOptionDropDown.ClearOptions();
            UpdateLevelList();

            if (sprintDropDown != null)
            {
                sprintDropDown.ClearOptions();
                UpdateSprintList();
            }

            if (specialEventDropDown != null)
            {
                specialEventDropDown.ClearOptions();
                UpdateSpecialEventList();
            }
        }

        /// <summary>
        /// Destroys the "Dropdown List" child each dropdown creates while expanded, so no open list
        /// is left behind when a selection starts loading something else.
        /// </summary>
        private void CloseList()
        {
            Transform item = sprintDropDown != null ? sprintDropDown.transform.Find("Dropdown List") : null;
            if (item != null)
            {
                Destroy(item.gameObject);
            }
            
            item = specialEventDropDown != null ? specialEventDropDown.transform.Find("Dropdown List") : null;
            if (item != null)
            {
                Destroy(item.gameObject);
            }
            
            item = levelDropDown.transform.Find("Dropdown List");
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }

        private void UpdateLevelList()
        {
            // Options follow the enum's declaration order and the index is read as the enum's
            // integer value, so this mapping holds only while VehicleType's values run 0, 1, 2 and
            // so on in that order.
            vehicleOptionDropDown.AddOptions(System.Enum.GetNames(typeof(VehicleType)).ToList());
            vehicleOptionDropDown.value = (int)GarageManager.EditorOverrideVehicleType;
            
            vehicleOptionDropDown.onValueChanged.AddListener(OnVehicleSelected);
            
            // Builds the list once with an empty search, then rebuilds it on every change of the
            // search field.
            OnUpdateList(string.Empty);
            
            levelSearchText.onValueChanged.AddListener(OnUpdateList);
        }

        private void OnUpdateList(string value)
        {
            // Removed before rebuilding because the value assignment below raises onValueChanged
            // when the index changes, which would otherwise load a track while the list is only
            // being refreshed.
            levelDropDown.onValueChanged.RemoveAllListeners();
            
            List<ResourceTrackData> options = new List<ResourceTrackData>();
            for (int i = 0; i < StickJsonData.Tracks.DataCount; i++)
            {
                ResourceTrackData track = StickJsonData.Tracks.GetData<ResourceTrackData>(i);

                // With the search "loop", a track named "Harbor Loop" is kept; the current track
                // is kept whatever its name, and an empty search keeps every track.
                if (track.TrackID == SpeedwayGameManager.Instance.eventsMan.currentTrackID
                    || string.IsNullOrEmpty(value)
                    || track.TrackName.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    options.Add(track);
                }
            }
            
            
            
            levelDropDown.ClearOptions();

            // With no match the dropdown stays empty and without a listener, and trackID keeps its
            // previous array.
            if (options.Count == 0)
            {
                return;
            }


            List<string> stringOptions = new List<string>();
            trackID = new int[options.Count];
            
            // Stays -1 only when the current track is missing from the data, since the filter
            // always keeps it otherwise.
            int selectedValue = -1;
            
            for (int i = 0; i < options.Count; i++)
            {
                ResourceTrackData track = options[i];
                stringOptions.Add(track.TrackName);

                trackID[i] = track.TrackID;
                
                if (SpeedwayGameManager.Instance.eventsMan.currentTrackID == track.TrackID)
                    selectedValue = i;
            }
            
            levelDropDown.AddOptions(stringOptions);
            levelDropDown.RefreshShownValue();
        
            // Set while no listener is attached, so showing the current track doesn't reload it.
            levelDropDown.value = selectedValue;
            levelDropDown.onValueChanged.AddListener(OnTrackSelected);
        }

        /// <summary>
        /// Loads the track for the picked index and stores its ID under the EditorLevelSelected
        /// key, which sprint and special-event selection also write.
        /// </summary>
        private void OnTrackSelected(int id)
        {
            CloseList();
            SpeedwayGameManager.Instance.sceneMan.LoadLevelByUniqueID(trackID[id]);
            PlayerPrefs.SetInt("EditorLevelSelected", trackID[id]);
        }

        private void OnVehicleSelected(int vehicleID)
        {
            // Cast back from the dropdown index; respawns the vehicle and resets the follow camera
            // so the change shows at once.
            GarageManager.EditorOverrideVehicleType = (VehicleType) vehicleID;
            SprintGameplayManager.Instance.TrackManager.GarageMan.SpawnVehicle();
            SprintGameplayManager.Instance.TrackManager.VehicleMovement.followCamera.ResetCamera();
        }

        /// <summary>
        /// Maps the three known id strings to vehicle types; any other string, including one with
        /// different casing, gives VehicleType.None.
        /// </summary>
        private VehicleType GetVehicleType(string id)
        {
            switch (id)
            {
                case "sprintCar":
                    return VehicleType.Sprint_Car;
                case "sprintRacer":
                    return VehicleType.Sprint_Racer;
                case "sprintTruck":
                    return VehicleType.Sprint_Truck;
                default:
                    return VehicleType.None;
            }
        }

        
        
        /// Sprints
        
        private void UpdateSprintList()
        {
            OnUpdateList_Sprints(string.Empty);
            
            sprintSearchText.onValueChanged.AddListener(OnUpdateList_Sprints);
        }

        /// <summary>
        /// Same rebuild as OnUpdateList, but matches by lowercasing both strings instead of an
        /// ordinal ignore-case comparison, and labels each option "city - level".
        /// </summary>
        private void OnUpdateList_Sprints(string value)
        {
            sprintDropDown.onValueChanged.RemoveAllListeners();
            
            List<ResourceSprintData> options = new List<ResourceSprintData>();

            ResourceDataListInt sprints = StickJsonData.Sprints;

            for (int i = 0; i < sprints.DataCount; i++)
            {
                ResourceSprintData track = sprints.GetData<ResourceSprintData>(i);

                if (track.SprintID == SpeedwayGameManager.Instance.eventsMan.currentSprintID
                    || string.IsNullOrEmpty(value)
                    || track.FullCityName.ToLower().Contains(value.ToLower()))
                {
                    options.Add(track);
                }
            }
            
            
            
            sprintDropDown.ClearOptions();

            if (options.Count == 0)
            {
                return;
            }


            List<string> stringOptions = new List<string>();

            sprintID = new int[options.Count];
            
            int selectedValue = -1;
            
            for (int i = 0; i < options.Count; i++)
            {
                ResourceSprintData track = options[i];
                stringOptions.Add(track.FullCityName + " - " + track.Level);

                sprintID[i] = track.SprintID;
                
                if (SpeedwayGameManager.Instance.eventsMan.currentSprintID == track.SprintID)
                    selectedValue = i;
            }
            
            sprintDropDown.AddOptions(stringOptions);
            sprintDropDown.RefreshShownValue();
        
            sprintDropDown.value = selectedValue;
            sprintDropDown.onValueChanged.AddListener(OnSprintSelected);
        }

        /// <summary>
        /// Starts the sprint for the picked index; its int ID goes under the same key a track ID
        /// uses.
        /// </summary>
        private void OnSprintSelected(int id)
        {
            CloseList();
            SpeedwayGameManager.Instance.sceneMan.PlaySprint(sprintID[id]);
            PlayerPrefs.SetInt("EditorLevelSelected", sprintID[id]);
        }
        
        
        /// Special Events
        
        private void UpdateSpecialEventList()
        {
            OnUpdateList_SpecialEvents(string.Empty);
            
            specialEventSearchText.onValueChanged.AddListener(OnUpdateList_SpecialEvents);
        }

        /// <summary>
        /// Collects candidates from four groups of special-event set 0 in a fixed order
        /// (head-to-head, social challenge, revenge race, then challenge track), so dropdown
        /// indices follow that order.
        /// </summary>
        private void OnUpdateList_SpecialEvents(string value)
        {
            specialEventDropDown.onValueChanged.RemoveAllListeners();
            
            List<ResourceSprintData> options = new List<ResourceSprintData>();

            for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetHead2HeadCount; i++)
            {
                ResourceSprintData track = StickJsonData.GetSpecialEvents(0).GetHead2Head(i);
                
                if (track.SprintEventID == SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID
                    || string.IsNullOrEmpty(value)
                    || track.FullCityName.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    options.Add(track);
                }
            }
            
            for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetSocialChallengeCount; i++)
            {
                ResourceSprintData track = StickJsonData.GetSpecialEvents(0).GetSocialChallenge(i);
                
                if (track.SprintEventID == SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID
                    || string.IsNullOrEmpty(value)
                    || track.FullCityName.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    options.Add(track);
                }
            }
            
            for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetRevengeRaceCount; i++)
            {
                ResourceSprintData track = StickJsonData.GetSpecialEvents(0).GetRevengeRace(i);
                
                if (track.SprintEventID == SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID
                    || string.IsNullOrEmpty(value)
                    || track.FullCityName.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    options.Add(track);
                }
            }
            
            for (int i = 0; i < StickJsonData.GetSpecialEvents(0).GetChallengeTrackCount; i++)
            {
                ResourceSprintData track = StickJsonData.GetSpecialEvents(0).GetChallengeTrack(i);
                
                if (track.SprintEventID == SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID
                    || string.IsNullOrEmpty(value)
                    || track.FullCityName.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    options.Add(track);
                }
            }
            
            specialEventDropDown.ClearOptions();

            if (options.Count == 0)
                return;


            List<string> stringOptions = new List<string>();

            // String IDs, unlike the int arrays used for tracks and sprints.
            specialEventID = new string[options.Count];
            
            int selectedValue = -1;
            
            for (int i = 0; i < options.Count; i++)
            {
                ResourceSprintData track = options[i];

                // Suffix shown after the city: Elimination_Race shows SC and Special_Event_4 shows
                // CT; any unlisted format leaves it empty, giving "city - ".
                string eventFormat = string.Empty;

                if (track.RaceFormat == RaceFormats.Head_to_Head)
                    eventFormat = "H2H";
                
                else if (track.RaceFormat == RaceFormats.Elimination_Race)
                    eventFormat = "SC";
                
                else if (track.RaceFormat == RaceFormats.Revenge_Race)
                    eventFormat = "RR";
                
                else if (track.RaceFormat == RaceFormats.Special_Event_4)
                    eventFormat = "CT";
                
                stringOptions.Add(track.FullCityName + " - " + eventFormat);

                specialEventID[i] = track.SprintEventID;
                
                if (SpeedwayGameManager.Instance.eventsMan.currentSpecialEventID == track.SprintEventID)
                    selectedValue = i;
            }
            
            specialEventDropDown.AddOptions(stringOptions);
            specialEventDropDown.RefreshShownValue();
        
            specialEventDropDown.value = selectedValue;
            specialEventDropDown.onValueChanged.AddListener(OnSpecialEventSelected);
        }

        private void OnSpecialEventSelected(int id)
        {
            CloseList();
            SpeedwayGameManager.Instance.sceneMan.PlaySpecialEvent(specialEventID[id]);
            // Stored with SetString, while tracks and sprints store an int under this same key.
            PlayerPrefs.SetString("EditorLevelSelected", specialEventID[id]);
        }
    }
}
