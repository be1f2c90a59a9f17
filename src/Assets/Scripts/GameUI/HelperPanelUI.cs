/*
 * Picks at most one helper entry for the screen that was just opened and shows it in a small (min)
 * or large (max) panel. The first call to CheckHelperForActivatedScreen fills allHelpers from
 * StickJsonData. It then scans for entries on that screen whose topic-specific game-state test
 * passes, picks the panel pair, and decides whether to open maximised. The chosen entry and panels
 * stay in currentHelperData, currentMinUI and currentMaxUI, which the maximise, minimise, click
 * and per-frame timer methods read. Those methods do nothing while currentHelperData is null.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class AllHelperData
{
	public List<HelperData> helper;

	/// <summary>
	/// Starts with an empty list, so a new instance never holds a null helper list.
	/// </summary>
	public AllHelperData()
	{
		helper = new List<HelperData>();
	}
}

[System.Serializable]
public class HelperData
{
	public string screen;
	public string topic;
	public string character;
	public string pType;
	public string shortText;
	public string longText;
	public string nav;
	public string overlay;
	public string first_run;
	public string always;
	public string per_session;
	public string showOnce;
}

/// <summary>
/// One panel's objects; helperUIID is matched against a helper's PanelType, and sizeType decides
/// whether the panel replaces the min or the max default. overlayObj and extraText may be left
/// null; the code checks them before use.
/// </summary>
[System.Serializable]
public class HelperUIReferences
{
	public string helperUIID;
	public HelperSizeType sizeType;

	public GameObject displayObj;
	public TextMeshProUGUI helperText;
	public GameObject overlayObj;
	public TextMeshProUGUI extraText;
}

public class HelperPanelUI : MonoBehaviour
{
	[Header("References")]
	public MetaMapUIManager metaMapUI;

	[Header("Default Min Panel")]
	public HelperUIReferences minPanel;
	[Header("Default Max Panel")]
	public HelperUIReferences maxPanel;
	[Header("Other Panels")]
	public HelperUIReferences[] altHelperPanels;


	/// <summary>
	/// Null whenever no helper is shown, which turns MaximiseHelper, MinimiseHelper,
	/// LongHelperClicked and the timer update into no-ops.
	/// </summary>
	ResourceHelperData currentHelperData;

	/// <summary>
	/// Screens (not topics) whose helper has opened maximised during this component's life, so two
	/// helpers on one screen share an entry; LongPerSession reads it.
	/// </summary>
	List<string> openedHelperPanels = new List<string>();

	/// <summary>
	/// Filled lazily on the first check; if the loader yields no entries, loading is retried on
	/// every call.
	/// </summary>
	public List<ResourceHelperData> allHelpers = new List<ResourceHelperData>();

	HelperUIReferences currentMinUI;
	HelperUIReferences currentMaxUI;

	/// <summary>
	/// At most one of these four is switched on, by the go_to_special branch, to match the current
	/// base's event format.
	/// </summary>
	[Header("Specific elements")]
	public GameObject h2hSpeedUpObj;
	public GameObject meSpeedUpObj;
	public GameObject rrSpeedUpObj;
	public GameObject se4SpeedUpObj;

	public void CheckHelperForActivatedScreen(string screenID)
	{
		if (allHelpers.Count == 0)
		{
			ResourcesDataListString _listOfHelpers = StickJsonData.GetHelpers();
			for (int i = 0; i < _listOfHelpers.DataCount; i++)
			{
				allHelpers.Add(_listOfHelpers.GetData<ResourceHelperData>(i));
			}
		}

		ResourceHelperData _helperFound = null;

		string _textOverride = string.Empty;

		for (int i = 0; i < allHelpers.Count; i++)
		{
			// The key uses the same format as the one written after display, so a ShowOnce entry
			// is skipped once shown; for screen "city" and topic "se1" the key is
			// "HelperFirstRun_city_se1".
			if (allHelpers[i].ShowOnce)
			{
				string _GUID = $"HelperFirstRun_{allHelpers[i].Screen}_{allHelpers[i].Topic}";
				if (StickPlayerPrefs.HasKey(_GUID))
				{
					continue;
				}
			}

			if (allHelpers[i].Screen == screenID)
			{
				// Topics that break end the scan at once. Topics that only assign keep scanning,
				// so a later match on the same screen replaces them.
				if (allHelpers[i].Topic == "onBoarding")
				{
					_helperFound = allHelpers[i];
					break;
				}
				else if (allHelpers[i].Topic == "bases_full")
				{
					if (MetaMapManager.Instance.idleMan.IdleEarnBasesInfo.CheckBasesAreAllFull())
					{
						_helperFound = allHelpers[i];
						break;
					}
				}
				else if (allHelpers[i].Topic == "random")
				{
					// The random, boxSlotReady and se3 topics never match; daily_gacha and an
					// empty topic also select nothing but fall through to the next entry.
					continue;
				}
				else if (allHelpers[i].Topic == "daily_gacha")
				{

				}
				else if (allHelpers[i].Topic == "boxSlotReady")
				{
					continue;
				}
				else if (allHelpers[i].Topic == "go_to_special")
				{
					// Matches only when the current city base has an active special event and that
					// format's category allows an ad fast-track. The chosen speed-up object stays
					// switched on even if a later entry replaces the result.
					if (MetaMapManager.Instance.baseClickHandler.currentCityBase != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent != null)
					{
						switch (MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent.RaceFormat)
						{
							case RaceFormats.Head_to_Head:
								if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head).CanFastTrackWithAd())
								{
									_helperFound = allHelpers[i];
									h2hSpeedUpObj.SetActive(true);
									meSpeedUpObj.SetActive(false);
									rrSpeedUpObj.SetActive(false);
									se4SpeedUpObj.SetActive(false);
								}

								break;

							case RaceFormats.Elimination_Race:
								if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).CanFastTrackWithAd())
								{
									_helperFound = allHelpers[i];
									h2hSpeedUpObj.SetActive(false);
									meSpeedUpObj.SetActive(true);
									rrSpeedUpObj.SetActive(false);
									se4SpeedUpObj.SetActive(false);
								}

								break;

							case RaceFormats.Revenge_Race:
								if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race).CanFastTrackWithAd())
								{
									_helperFound = allHelpers[i];
									h2hSpeedUpObj.SetActive(false);
									meSpeedUpObj.SetActive(false);
									rrSpeedUpObj.SetActive(true);
									se4SpeedUpObj.SetActive(false);
								}

								break;

							case RaceFormats.Special_Event_4:
								if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4).CanFastTrackWithAd())
								{
									_helperFound = allHelpers[i];
									h2hSpeedUpObj.SetActive(false);
									meSpeedUpObj.SetActive(false);
									rrSpeedUpObj.SetActive(false);
									se4SpeedUpObj.SetActive(true);
								}

								break;
						}
					}
				}
				else if (allHelpers[i].Topic == "se1")
				{
					// On "city" the current base's event must be Head_to_Head; on "map" that
					// category must be Unlocked; on any other screen se1 never matches.
					if (screenID == "city")
					{
						if (MetaMapManager.Instance.baseClickHandler.currentCityBase != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent.RaceFormat == RaceFormats.Head_to_Head)
						{
							_helperFound = allHelpers[i];
							break;
						}
					}
                    else if (screenID == "map")
                    {
						if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head).CurrentStatus == SpecialEventStatus.Unlocked)
                        {
							_helperFound = allHelpers[i];
							break;
                        }
                    }
				}
				else if (allHelpers[i].Topic == "se2")
				{
					if (screenID == "city")
					{
						if (MetaMapManager.Instance.baseClickHandler.currentCityBase != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent.RaceFormat == RaceFormats.Elimination_Race)
						{
							_helperFound = allHelpers[i];
							break;
						}
					}
					else if (screenID == "map")
					{
						if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).CurrentStatus == SpecialEventStatus.Unlocked)
						{
							_helperFound = allHelpers[i];
							break;
						}
					}
				}
				else if (allHelpers[i].Topic == "se3")
				{
					continue;
				}
				else if (allHelpers[i].Topic == "se4")
				{
					if (screenID == "city")
					{
						if (MetaMapManager.Instance.baseClickHandler.currentCityBase != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent.RaceFormat == RaceFormats.Special_Event_4)
						{
							_helperFound = allHelpers[i];
							break;
						}
					}
					else if (screenID == "map")
					{
						if (SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4).CurrentStatus == SpecialEventStatus.Unlocked)
						{
							_helperFound = allHelpers[i];
							break;
						}
					}
				}
				else if (allHelpers[i].Topic == "skins")
				{
					// Does not break, so a later matching entry can still replace it.
					if (SpeedwayGameManager.Instance.skinQuestsManager.IsAQuestReadyToCollect())
					{
						_helperFound = allHelpers[i];
					}
				}
				else if (allHelpers[i].Topic == "Force Show")
				{
					_helperFound = allHelpers[i];
				}
				else if (allHelpers[i].Topic == "trader")
				{
					// The unlock level is parsed from a string constant each time; for example, a
					// constant of "5" matches from player level 5 upward.
					if(SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel >= int.Parse(StickJsonData.Constants.Get("tile_trader_1_unlock").Value))
					{
						_helperFound = allHelpers[i];
					}
				}
				else if (allHelpers[i].Topic == string.Empty)
				{

				}
			}
		}

		if (_helperFound != null)
		{
			string _resourceKey = $"HelperFirstRun_{_helperFound.Screen}_{_helperFound.Topic}";

			bool _opening = false;
			// Precedence is Always, then LongPerSession, then FirstRun; if none is set, the helper
			// shows minimised.
			if (_helperFound.Always)
			{
				_opening = true;
			}
			else if (_helperFound.LongPerSession)
			{
				if (!openedHelperPanels.Exists(x => x == _helperFound.Screen))
					_opening = true;
			}
			else if (_helperFound.FirstRun)
			{
				// The key is written below for every shown helper, so a FirstRun helper opens
				// maximised only the first time.
				if (StickPlayerPrefs.HasKey(_resourceKey))
				{
					_opening = false;
				}
				else
				{
					_opening = true;
				}
			}

			currentMinUI = minPanel;
			currentMaxUI = maxPanel;

			// For each size, the last alt panel whose ID equals PanelType wins; with no match, the
			// default panels stay.
			if (_helperFound.PanelType != string.Empty)
			{
				for (int i = 0; i < altHelperPanels.Length; i++)
				{
					if (altHelperPanels[i].helperUIID == _helperFound.PanelType)
					{
						if (altHelperPanels[i].sizeType == HelperSizeType.Min)
						{
							currentMinUI = altHelperPanels[i];
						}
						else if (altHelperPanels[i].sizeType == HelperSizeType.Max)
						{
							currentMaxUI = altHelperPanels[i];
						}
					}
				}
			}

			// Defaults are hidden only when replaced, because a default kept in use is shown or
			// hidden just below.
			if (currentMinUI != minPanel)
			{
				minPanel.displayObj.SetActive(false);
			}

			if (currentMaxUI != maxPanel)
			{
				maxPanel.displayObj.SetActive(false);
			}

			// This also hides the alt panels chosen above. It must run before the show/hide step,
			// which switches the chosen pair back on.
			for (int i = 0; i < altHelperPanels.Length; i++)
			{
				if (altHelperPanels[i] != minPanel && altHelperPanels[i] != maxPanel)
				{
					altHelperPanels[i].displayObj.SetActive(false);
				}
			}

			currentMinUI.helperText.text = _helperFound.ShortText;
			currentMaxUI.helperText.text = _helperFound.LongText;

			if (_textOverride != string.Empty)
			{
				if (currentMinUI.extraText != null)
				{
					currentMinUI.extraText.text = _textOverride;
				}

				if (currentMaxUI.extraText != null)
				{
					currentMaxUI.extraText.text = _textOverride;
				}
			}

			// Recording the screen keeps a LongPerSession helper for it from opening maximised
			// again this session.
			if (_opening)
			{
				if (!openedHelperPanels.Exists(x => x == _helperFound.Screen))
					openedHelperPanels.Add(_helperFound.Screen);

				currentMinUI.displayObj.SetActive(false);
				currentMaxUI.displayObj.SetActive(true);
			}
			else
			{
				currentMinUI.displayObj.SetActive(true);
				currentMaxUI.displayObj.SetActive(false);
			}

			// Overlays follow the entry's flag on both chosen panels and are skipped where none is
			// assigned.
			if (!_helperFound.Overlay)
			{
				if (currentMinUI.overlayObj != null)
				{
					currentMinUI.overlayObj.SetActive(false);
				}

				if (currentMaxUI.overlayObj != null)
				{
					currentMaxUI.overlayObj.SetActive(false);
				}
			}
			else if (_helperFound.Overlay)
			{
				if (currentMinUI.overlayObj != null)
				{
					currentMinUI.overlayObj.SetActive(true);
				}

				if (currentMaxUI.overlayObj != null)
				{
					currentMaxUI.overlayObj.SetActive(true);
				}
			}

			currentHelperData = _helperFound;

			// Activating the GameObject also starts Update, which drives the timer text.
			this.gameObject.SetActive(true);

			// The stored value is never read; only the key's presence is tested above.
			StickPlayerPrefs.SetInt(_resourceKey, 0);
			StickPlayerPrefs.Save(false, false);
		}
		else
		{
			// With no match the panel is hidden and the state cleared, so the other methods become
			// no-ops.
			this.gameObject.SetActive(false);
			currentHelperData = null;
		}
	}

	/// <summary>
	/// Opens the large panel only if there is long text to show.
	/// </summary>
	public void MaximiseHelper()
	{
		if (currentHelperData != null && !string.IsNullOrEmpty(currentHelperData.LongText))
		{
			currentMinUI.displayObj.SetActive(false);
			currentMaxUI.displayObj.SetActive(true);
		}
	}

	/// <summary>
	/// With no short text the large panel closes without showing the small one, so nothing is
	/// visible while the GameObject stays active.
	/// </summary>
	public void MinimiseHelper()
	{
		if (currentHelperData != null)
		{
			if (!string.IsNullOrEmpty(currentHelperData.ShortText))
			{
				currentMinUI.displayObj.SetActive(true);
				currentMaxUI.displayObj.SetActive(false);
			}
			else
			{
				currentMaxUI.displayObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ignored during permanent onboarding. Otherwise it opens the navigation screen if one is set,
	/// then minimises.
	/// </summary>
	public void LongHelperClicked()
	{
		if (currentHelperData != null)
		{
			if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
			{
				if (currentHelperData.NavigationScreen != string.Empty)
				{
					metaMapUI.OpenMenuByID(currentHelperData.NavigationScreen);

					MinimiseHelper();
				}
				else
				{
					MinimiseHelper();
				}
			}
		}
	}



	/// <summary>
	/// Runs every frame while the panel is active.
	/// </summary>
	private void Update()
	{
		UpdateHelperTimers();
	}

	/// <summary>
	/// Only for a go_to_special helper with an active event on the current base. It rebuilds the
	/// small panel's text each frame from ShortText, so the {TIMER} placeholder survives between
	/// frames. For example, an availability time 90.7 s after the local DateTime.Now passes 90 to
	/// SecondsToHMSString; once that time has passed, the value is negative.
	/// </summary>
	void UpdateHelperTimers()
	{
		if (currentHelperData != null && currentHelperData.Topic == "go_to_special" && MetaMapManager.Instance.baseClickHandler.currentCityBase != null && MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent != null)
		{
			DateTime _seAvailableTime = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(MetaMapManager.Instance.baseClickHandler.currentCityBase.activeSpecialEvent.RaceFormat).SeAvailableTime;
			TimeSpan _timeLeft = _seAvailableTime - System.DateTime.Now;

			string _textTimer = currentHelperData.ShortText;
			_textTimer = _textTimer.Replace("{TIMER}", SpeedwayTime.SecondsToHMSString((int)_timeLeft.TotalSeconds));

			currentMinUI.helperText.text = _textTimer;
		}
	}

	/// <summary>
	/// Hiding clears the entry, which stops the timer and blocks the maximise, minimise and click
	/// handlers until the next check finds a helper.
	/// </summary>
	public void HideHelper()
	{
		this.gameObject.SetActive(false);
		currentHelperData = null;
	}
}
