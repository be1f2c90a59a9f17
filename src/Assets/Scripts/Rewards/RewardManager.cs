/*
 * Keeps the player's reward balances in memory and writes every change through to StickPlayerPrefs
 * keys. The balances are nuts, hard and soft currency, XP boxes, preset tiles, skin parts, a queue
 * of store boxes and a fixed row of timed box slots. LoadRewards rebuilds all of this from saved
 * keys and JSON tables and creates boxSlots, which Update polls each frame. It ends by rolling the
 * daily store deals and converting banked nuts into XP boxes. AddReward and SpendReward are the
 * general entry points, while the slot methods move a box from locked to unlocking, then ready,
 * then empty. Local notifications are rescheduled whenever the app pauses or quits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardManager : MonoBehaviour
{
	/// <summary>
	/// Holds the Nuts balance; RewardType.Nuts rewards and spends change it, and it is saved under
	/// StickSprintTokenVal.
	/// </summary>
	public int currentXPVal;

	/// <summary>
	/// Index into StickJsonData.Rewards of the next nut threshold; saved under
	/// StickSprintGachaTokenProgressIndex and advanced only by CheckTokensForGacha.
	/// </summary>
	public int currentTokenProgressionIndex;

	public int xpBoxCount;

	/// <summary>
	/// Rewards entry at currentTokenProgressionIndex; its Gacha value is the nut cost of the next
	/// XP box.
	/// </summary>
	public ResourceGachaRewardsData currentGachaReward;

	/// <summary>
	/// When set, box contents are handed to this handler; when null, they go straight to the gacha
	/// algorithm.
	/// </summary>
	public MetaRewardsUIHandler metaRewardsUIHandler;

	public int hardCurrencyVal;

	public int softCurrencyVal;

	public int stickTokensPerGachaAmount;

	/// <summary>
	/// Store tile that started the pending token purchase; TokensPurchased and TokenPurchaseFailed
	/// both clear it.
	/// </summary>
	private SingleTokenStoreUI tokenStoreItemRef;

	/// <summary>
	/// Upsell panel that started the latest upsell purchase; it is never cleared here, so later
	/// results reach the last one set.
	/// </summary>
	private IAPUpsells upsellUIRef;

	[Header("Boxes")]
	public List<BoxDisplayData> boxDisplayData = new List<BoxDisplayData>();

	/// <summary>
	/// Hard currency charged per minute of unlock time, read from the box_open_cost constant on
	/// load.
	/// </summary>
	public float boxOpenCostPerMin;

	/// <summary>
	/// LoadRewards sizes boxSlots from this value, so changing it after loading does not resize the
	/// slots.
	/// </summary>
	public int maxBoxCount = 4;

	public BoxSlot[] boxSlots;

	[Space]
	public bool hasCollectedLastDailyBox;

	/// <summary>
	/// Moment the next daily box becomes available; DateTime.MinValue when nothing was saved, which
	/// leaves the box available at once.
	/// </summary>
	public DateTime nextDailyCollectionTime;

	[Space]
	public List<string> toBeAwardedBoxes = new List<string>();

	[Space]
	[SerializeField]
	private int _softCurrencySpriteIndex;

	public Sprite softCurrencySprite;

	public Sprite softCurrencyBorder;

	public Color softCurrencyColor;

	[SerializeField]
	private int _hardCurrencySpriteIndex;

	public Sprite hardCurrencySprite;

	public Sprite hardCurrencyBorder;

	public Color hardCurrencyColor;

	[SerializeField]
	private int _nutsCurrencySpriteIndex;

	[Header("Skin parts")]
	public SkinPartData skinPartsData;

	public List<SkinPartDisplayData> skinDisplayData = new List<SkinPartDisplayData>();

	/// <summary>
	/// Preset tile IDs in award order, duplicates allowed; the count is saved under
	/// StickSprintPresetTileVal and each ID under StickSprintPresetTileID_i.
	/// </summary>
	public List<string> presetTileIDs = new List<string>();

	/// <summary>
	/// One entry per store placement; SetupActiveDailyDeals refills it with nine entries whatever
	/// capacity it starts with.
	/// </summary>
	public List<ResourceDailyDealData> activeDailyDeals = new List<ResourceDailyDealData>(3);

	/// <summary>
	/// Stays false until the first SetupActiveDailyDeals call, so ResetStoreTiles ignores any tick
	/// that arrives before the store exists.
	/// </summary>
	private bool storeSetupComplete;

	private bool _hasShard;

	public bool HasShard
	{
		get
		{
			return this._hasShard;
		}
		set
		{
			this._hasShard = value;
		}
	}

	private void Start()
	{
		// Reminders are registered when the app pauses or quits, so they reflect the slot state at
		// that moment.
		SpeedwayGameManager.Instance.LocalNotificationManager.ApplicationPausing += scheduleAppropriateNotifications;
		SpeedwayGameManager.Instance.LocalNotificationManager.ApplicationQuitting += scheduleAppropriateNotifications;
	}

	private void OnEnable()
	{
		// Each tick event rerolls the daily deals through ResetStoreTiles.
		SpeedwayGameManager.timeTickedOver += ResetStoreTiles;
	}

	private void UpdateDailyCollection()
	{
		// Once the cooldown time passes this turns false, and Update stops calling it until the
		// next daily box is taken.
		hasCollectedLastDailyBox = DateTime.Now <= nextDailyCollectionTime;
	}

	/// <summary>
	/// Missing currency keys are seeded from constants and written back, so the starting amount is
	/// applied only once.
	/// </summary>
	public void LoadRewards()
	{
		if (StickPlayerPrefs.HasKey("StickSprintTokenVal"))
		{
			currentXPVal = StickPlayerPrefs.GetInt("StickSprintTokenVal");
		}
		else
		{
			currentXPVal = 0;
		}
		if (StickPlayerPrefs.HasKey("StickSprintPresetTileVal"))
		{
			int presetTileCount = StickPlayerPrefs.GetInt("StickSprintPresetTileVal");
			presetTileIDs.Clear();
			for (int i = 0; i < presetTileCount; i++)
			{
				presetTileIDs.Add(StickPlayerPrefs.GetString("StickSprintPresetTileID_" + i));
			}
		}
		else
		{
			presetTileIDs.Clear();
		}
		if (StickPlayerPrefs.HasKey("StickSprintGachaTokenProgressIndex"))
		{
			currentTokenProgressionIndex = StickPlayerPrefs.GetInt("StickSprintGachaTokenProgressIndex");
			// Clamps a saved index that runs past the table; for example, with DataCount 10 and a
			// saved 12, the index becomes 9.
			if (currentTokenProgressionIndex > StickJsonData.Rewards.DataCount)
			{
				currentTokenProgressionIndex = StickJsonData.Rewards.DataCount - 1;
			}
		}
		else
		{
			currentTokenProgressionIndex = 0;
		}
		if (currentTokenProgressionIndex >= 0)
		{
			currentGachaReward = StickJsonData.Rewards.GetData<ResourceGachaRewardsData>(currentTokenProgressionIndex);
		}
		if (StickPlayerPrefs.HasKey("HardCurrencyVal"))
		{
			hardCurrencyVal = StickPlayerPrefs.GetInt("HardCurrencyVal");
		}
		else
		{
			hardCurrencyVal = int.Parse(StickJsonData.Constants.Get("starting_seed_hard_currency").Value);
			StickPlayerPrefs.SetInt("HardCurrencyVal", hardCurrencyVal);
		}
		if (StickPlayerPrefs.HasKey("SoftCurrencyVal"))
		{
			softCurrencyVal = StickPlayerPrefs.GetInt("SoftCurrencyVal");
		}
		else
		{
			softCurrencyVal = int.Parse(StickJsonData.Constants.Get("starting_seed_soft_currency").Value);
			StickPlayerPrefs.SetInt("SoftCurrencyVal", softCurrencyVal);
		}
		stickTokensPerGachaAmount = int.Parse(StickJsonData.Constants.Get("gacha_sticktokens_value").Value);
		xpBoxCount = StickPlayerPrefs.GetInt("StickSprintXPBoxVal");
		toBeAwardedBoxes.Clear();
		// Reads queued store boxes from index 0 upward until the first missing key, so a gap cuts
		// off every later entry.
		for (int j = 0; StickPlayerPrefs.HasKey(string.Format("StickSprintBoxAwards_{0}", j)); j++)
		{
			toBeAwardedBoxes.Add(StickPlayerPrefs.GetString(string.Format("StickSprintBoxAwards_{0}", j)));
		}
		// Slots are recreated on every load, so any in-memory slot state is replaced by what the
		// saved keys say.
		boxSlots = new BoxSlot[maxBoxCount];
		for (int k = 0; k < maxBoxCount; k++)
		{
			boxSlots[k] = new BoxSlot();
			// A slot saved under BoxSlot_BoxType_ is rewritten as box_champ_01 under
			// BoxSlot_BoxID_ and its type key removed, so the check below loads it as a normal
			// box.
			if (StickPlayerPrefs.HasKey("BoxSlot_BoxType_" + k))
			{
				StickPlayerPrefs.SetString("BoxSlot_BoxID_" + k, "box_champ_01");
				StickPlayerPrefs.DeleteKey("BoxSlot_BoxType_" + k);
			}
			if (StickPlayerPrefs.HasKey("BoxSlot_BoxID_" + k))
			{
				boxSlots[k].hasBox = true;
				boxSlots[k].boxDisplay = GetBoxDisplayData(StickPlayerPrefs.GetString("BoxSlot_BoxID_" + k));
				boxSlots[k].boxData = StickJsonData.Boxes.GetData<ResourceBoxesData>(StickPlayerPrefs.GetString("BoxSlot_BoxID_" + k));
				// DateTime.MaxValue marks a box whose unlock has not started, and it is also the
				// fallback when no open time was saved.
				boxSlots[k].timeToUnlock = StickPlayerPrefs.GetDate("BoxSlot_OpenTime_" + k, DateTime.MaxValue);
				if (boxSlots[k].timeToUnlock != DateTime.MaxValue)
				{
					// The timer ran out while the game was closed, so the box is marked ready now
					// instead of waiting for Update.
					if (boxSlots[k].timeToUnlock <= DateTime.Now)
					{
						boxSlots[k].isUnlocking = false;
						boxSlots[k].readyToOpen = true;
					}
					else
					{
						boxSlots[k].isUnlocking = true;
						boxSlots[k].readyToOpen = false;
					}
				}
				else
				{
					boxSlots[k].isUnlocking = false;
				}
			}
		}
		// Seeds the champBoxArray sequence at position 2 when no position has been saved.
		if (!StickPlayerPrefs.HasKey("BoxArrayIndex_champBoxArray"))
		{
			StickPlayerPrefs.SetInt("BoxArrayIndex_champBoxArray", 2);
		}
		boxOpenCostPerMin = float.Parse(StickJsonData.Constants.Get("box_open_cost").Value);
		// Despite the key name, this value is the next collection time written by AddDailyGacha.
		nextDailyCollectionTime = StickPlayerPrefs.GetDate("LastDailyBoxCollectionTime", DateTime.MinValue);
		UpdateDailyCollection();
		skinDisplayData.Clear();
		// Builds one display entry per configured part item, with its owned count read from
		// VehicleParts_<skinID>.
		for (int l = 0; l < skinPartsData.allPartItems.Length; l++)
		{
			SkinPartDisplayData skinPartDisplayData = new SkinPartDisplayData();
			skinPartDisplayData.itemRef = skinPartsData.allPartItems[l];
			skinPartDisplayData.currentNumber = StickPlayerPrefs.GetInt("VehicleParts_" + skinPartDisplayData.itemRef.skinID);
			skinPartDisplayData.skinData = StickJsonData.Skins.GetData<ResourceSkinsData>(skinPartDisplayData.itemRef.skinID);
			skinDisplayData.Add(skinPartDisplayData);
		}
		// These calls run last because they depend on the nut balance and progression index loaded
		// above.
		SetupActiveDailyDeals();
		CheckTokensForGacha();
	}

	/// <summary>
	/// Changes one balance, logs an Earn event for currencies and saves at once. Daily_Box does
	/// nothing here, and ExperiencePoints is passed to the profile. Adding nuts does not itself
	/// turn them into XP boxes; within this class, only CheckTokensForGacha does that.
	/// </summary>
	public void AddReward(RewardType rType, int addAmount, string earnType = "", string earnID = "")
	{
		switch (rType)
		{
		case RewardType.Daily_Box:
			break;
		case RewardType.XP_Box:
			xpBoxCount += addAmount;
			StickPlayerPrefs.SetInt("StickSprintXPBoxVal", xpBoxCount);
			StickPlayerPrefs.Save();
			break;
		case RewardType.ExperiencePoints:
			SpeedwayGameManager.Instance.sprintPlayerProfile.CalculateExperience(addAmount);
			break;
		case RewardType.Nuts:
			currentXPVal += addAmount;
			AnalyticsManager.Instance.LogEventWithParameters("Earn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Nuts" },
				{
					"VirtualCurrencyAmount",
					addAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					currentXPVal.ToString()
				},
				{ "EarnType", earnType },
				{ "EarnID", earnID }
			});
			StickPlayerPrefs.SetInt("StickSprintTokenVal", currentXPVal);
			StickPlayerPrefs.Save();
			break;
		case RewardType.Hard_Currency:
			hardCurrencyVal += addAmount;
			AnalyticsManager.Instance.LogEventWithParameters("Earn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Hard" },
				{
					"VirtualCurrencyAmount",
					addAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					hardCurrencyVal.ToString()
				},
				{ "EarnType", earnType }
			});
			StickPlayerPrefs.SetInt("HardCurrencyVal", hardCurrencyVal);
			StickPlayerPrefs.Save();
			break;
		case RewardType.Soft_Currency:
			softCurrencyVal += addAmount;
			AnalyticsManager.Instance.LogEventWithParameters("Earn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Soft" },
				{
					"VirtualCurrencyAmount",
					addAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					softCurrencyVal.ToString()
				},
				{ "EarnType", earnType }
			});
			StickPlayerPrefs.SetInt("SoftCurrencyVal", softCurrencyVal);
			StickPlayerPrefs.Save();
			break;
		}
	}

	public void AddReward_StoreBox(string boxID)
	{
		toBeAwardedBoxes.Add(boxID);
		// Saves only the new entry, at index Count - 1, which keeps the saved keys contiguous.
		StickPlayerPrefs.SetString(string.Format("StickSprintBoxAwards_{0}", toBeAwardedBoxes.Count - 1), boxID);
		StickPlayerPrefs.Save();
	}

	/// <summary>
	/// Returns before touching the sequence when every slot is full, so no box in the array is
	/// skipped. Otherwise it reads the current box and advances the saved position with
	/// wrap-around. For example, with a BoxArray of length 3 and saved position 2, the box at [2]
	/// is awarded and the position becomes 0.
	/// </summary>
	public void AddReward_BoxSlot(string arrayID)
	{
		if (!CheckIfBoxSlotIsAvailable_New())
		{
			return;
		}
		string boxID = GetNextBoxForArray(arrayID);
		ResourceBoxArrayData data = StickJsonData.BoxArrays.GetData<ResourceBoxArrayData>(arrayID);
		int arrayIndex = StickPlayerPrefs.GetInt("BoxArrayIndex_" + data.ArrayID);
		arrayIndex++;
		if (arrayIndex >= data.BoxArray.Length)
		{
			arrayIndex = 0;
		}
		StickPlayerPrefs.SetInt("BoxArrayIndex_" + data.ArrayID, arrayIndex);
		// The position has already advanced even when no box ID was found.
		if (string.IsNullOrEmpty(boxID))
		{
			return;
		}
		// The first empty slot receives the box and is flagged newest, and every other slot has
		// newestBox cleared, so at most one slot is newest afterwards.
		bool boxPlaced = false;
		for (int i = 0; i < maxBoxCount; i++)
		{
			if (boxPlaced)
			{
				boxSlots[i].newestBox = false;
			}
			else if (!boxSlots[i].hasBox)
			{
				boxPlaced = true;
				boxSlots[i].hasBox = true;
				boxSlots[i].boxDisplay = SpeedwayGameManager.Instance.rewardsMan.GetBoxDisplayData(boxID);
				// MaxValue keeps the box locked until BeginUnlockingBox starts its timer.
				boxSlots[i].timeToUnlock = DateTime.MaxValue;
				boxSlots[i].readyToOpen = false;
				boxSlots[i].newestBox = true;
				boxSlots[i].boxData = StickJsonData.Boxes.GetData<ResourceBoxesData>(boxID);
				StickPlayerPrefs.SetString("BoxSlot_BoxID_" + i, boxID);
				StickPlayerPrefs.SetDate("BoxSlot_OpenTime_" + i, DateTime.MaxValue);
			}
			else
			{
				boxSlots[i].newestBox = false;
			}
		}
		StickPlayerPrefs.Save();
	}

	/// <summary>
	/// Only advances the saved position with wrap-around and grants nothing; read the current box
	/// with GetNextBoxForArray before calling it.
	/// </summary>
	public void AddReward_BoxFromArray(string arrayID)
	{
		ResourceBoxArrayData data = StickJsonData.BoxArrays.GetData<ResourceBoxArrayData>(arrayID);
		int arrayIndex = StickPlayerPrefs.GetInt("BoxArrayIndex_" + data.ArrayID);
		arrayIndex++;
		if (arrayIndex >= data.BoxArray.Length)
		{
			arrayIndex = 0;
		}
		StickPlayerPrefs.SetInt("BoxArrayIndex_" + data.ArrayID, arrayIndex);
	}

	/// <summary>
	/// Updates the first entry whose itemRef.skinID matches and does nothing for an unknown ID. If
	/// the skin is already owned, parts above PartTotals become soft currency. For example, with
	/// PartTotals 10, 9 + 3 = 12 parts and ConversionRate 5, the player gets 2 × 5 = 10 soft
	/// currency and the count is reset to 10.
	/// </summary>
	public void AddSkinPart(string skinID, int amountToAdd)
	{
		for (int i = 0; i < skinDisplayData.Count; i++)
		{
			if (skinDisplayData[i].itemRef.skinID == skinID)
			{
				// Flags the first part of a skin before the count changes, since afterwards a zero
				// count can no longer be detected.
				if (skinDisplayData[i].currentNumber == 0)
				{
					skinDisplayData[i].justReceivedFirstPart = true;
				}
				skinDisplayData[i].currentNumber += amountToAdd;
				if (SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Contains(skinDisplayData[i].skinData.SkinID))
				{
					ConvertSkinToSoft(skinDisplayData[i]);
				}
				StickPlayerPrefs.SetInt("VehicleParts_" + skinDisplayData[i].itemRef.skinID, skinDisplayData[i].currentNumber);
				StickPlayerPrefs.Save();
				break;
			}
		}
	}

	private void ConvertSkinToSoft(SkinPartDisplayData skinPart)
	{
		int extraParts = skinPart.currentNumber - skinPart.skinData.PartTotals;
		int addAmount = extraParts * skinPart.skinData.ConversionRate;
		AddReward(RewardType.Soft_Currency, addAmount);
		skinPart.currentNumber = skinPart.skinData.PartTotals;
	}

	/// <summary>
	/// Spends the current threshold's Gacha cost, awards one XP box and moves to the next
	/// threshold, for as long as the balance covers the cost. For example, with costs 100, 150 and
	/// 200 and a balance of 270, it spends 100 and then 150, awards two boxes, stops at 20 and
	/// returns true. On the last table entry the index stays put, and that cost keeps being
	/// charged.
	/// </summary>
	public bool CheckTokensForGacha()
	{
		currentGachaReward = StickJsonData.Rewards.GetData<ResourceGachaRewardsData>(currentTokenProgressionIndex);
		if (currentGachaReward.Gacha <= currentXPVal)
		{
			while (currentGachaReward.Gacha <= currentXPVal)
			{
				SpendReward(RewardType.Nuts, currentGachaReward.Gacha, "NutsGacha", currentTokenProgressionIndex.ToString());
				if (currentTokenProgressionIndex < StickJsonData.Rewards.DataCount - 1)
				{
					currentTokenProgressionIndex++;
					currentGachaReward = StickJsonData.Rewards.GetData<ResourceGachaRewardsData>(currentTokenProgressionIndex);
					StickPlayerPrefs.SetInt("StickSprintGachaTokenProgressIndex", currentTokenProgressionIndex);
					StickPlayerPrefs.Save();
					SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress(StatTrackingActionType.XP_Level, 1f);
				}
				AddReward(RewardType.XP_Box, 1);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Appends amountToAdd copies of the ID and then rewrites every saved index along with the
	/// count.
	/// </summary>
	public void AddReward_PresetTile(string id, int amountToAdd)
	{
		for (int i = 0; i < amountToAdd; i++)
		{
			presetTileIDs.Add(id);
		}
		StickPlayerPrefs.SetInt("StickSprintPresetTileVal", presetTileIDs.Count);
		for (int j = 0; j < presetTileIDs.Count; j++)
		{
			StickPlayerPrefs.SetString("StickSprintPresetTileID_" + j, presetTileIDs[j]);
		}
		StickPlayerPrefs.Save();
	}

	/// <summary>
	/// Only the three store box IDs do anything, and any of them consumes the front of the queue
	/// regardless of which one was passed; spendAmount is ignored. All keys are deleted before the
	/// shifted list is rewritten, so the keys stay contiguous. An empty queue makes RemoveAt throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void SpendReward(string rType, int spendAmount, string burnType = "", string burnID = "")
	{
		switch (rType)
		{
		case "box_store_01":
		case "box_store_02":
		case "box_store_03":
			for (int j = 0; j < toBeAwardedBoxes.Count; j++)
			{
				StickPlayerPrefs.DeleteKey(string.Format("StickSprintBoxAwards_{0}", j));
			}
			toBeAwardedBoxes.RemoveAt(0);
			for (int k = 0; k < toBeAwardedBoxes.Count; k++)
			{
				StickPlayerPrefs.SetString(string.Format("StickSprintBoxAwards_{0}", k), toBeAwardedBoxes[k]);
			}
			StickPlayerPrefs.Save();
			break;
		}
	}

	/// <summary>
	/// XP_Box and Nuts may go negative, while hard and soft currency are clamped at zero. For
	/// example, spending 50 from 30 hard leaves 0, and the Burn event reports amount 50 with total
	/// 0. The Preset_Tiles, Hard_Currency and Soft_Currency branches set keys without calling Save.
	/// </summary>
	public void SpendReward(RewardType rType, int spendAmount, string burnType = "", string burnID = "")
	{
		switch (rType)
		{
		case RewardType.Daily_Box:
			break;
		case RewardType.XP_Box:
			xpBoxCount -= spendAmount;
			StickPlayerPrefs.SetInt("StickSprintXPBoxVal", xpBoxCount);
			StickPlayerPrefs.Save();
			break;
		case RewardType.Nuts:
			currentXPVal -= spendAmount;
			StickPlayerPrefs.SetInt("StickSprintTokenVal", currentXPVal);
			StickPlayerPrefs.Save();
			AnalyticsManager.Instance.LogEventWithParameters("Burn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Nuts" },
				{
					"VirtualCurrencyAmount",
					spendAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					currentXPVal.ToString()
				},
				{ "BurnType", burnType },
				{ "BurnID", burnID }
			});
			break;
		case RewardType.Preset_Tiles:
			// Removes the oldest tile regardless of spendAmount. The former last ID key stays
			// saved, but the lowered count keeps LoadRewards from reading it.
			presetTileIDs.RemoveAt(0);
			for (int k = 0; k < presetTileIDs.Count; k++)
			{
				StickPlayerPrefs.SetString("StickSprintPresetTileID_" + k, presetTileIDs[k]);
			}
			StickPlayerPrefs.SetInt("StickSprintPresetTileVal", presetTileIDs.Count);
			break;
		case RewardType.Hard_Currency:
			hardCurrencyVal -= spendAmount;
			if (hardCurrencyVal < 0)
			{
				hardCurrencyVal = 0;
			}
			AnalyticsManager.Instance.LogEventWithParameters("Burn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Hard" },
				{
					"VirtualCurrencyAmount",
					spendAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					hardCurrencyVal.ToString()
				},
				{ "BurnType", burnType },
				{ "BurnID", burnID }
			});
			StickPlayerPrefs.SetInt("HardCurrencyVal", hardCurrencyVal);
			// MetaMapManager exists only in some scenes, so the UI refresh is skipped when it is
			// absent.
			if (MetaMapManager.Instance != null)
			{
				MetaMapManager.Instance.metaRewardsUI.SetMetaRewardsUI();
			}
			break;
		case RewardType.Soft_Currency:
			softCurrencyVal -= spendAmount;
			if (softCurrencyVal < 0)
			{
				softCurrencyVal = 0;
			}
			AnalyticsManager.Instance.LogEventWithParameters("Burn", new Dictionary<string, string>
			{
				{ "VirtualCurrencyName", "Soft" },
				{
					"VirtualCurrencyAmount",
					spendAmount.ToString()
				},
				{
					"VirtualCurrencyTotal",
					softCurrencyVal.ToString()
				},
				{ "BurnType", burnType },
				{ "BurnID", burnID }
			});
			StickPlayerPrefs.SetInt("SoftCurrencyVal", softCurrencyVal);
			if (MetaMapManager.Instance != null)
			{
				MetaMapManager.Instance.metaRewardsUI.softCurrencyText.text = ValueToAbbreviatedValue(softCurrencyVal);
			}
			break;
		}
	}

	public void OpenDailyGacha(bool resetTimer)
	{
		AddDailyGacha(resetTimer);
	}

	/// <summary>
	/// Starts a cooldown of box_Daily's UnlockTimer minutes when resetTimer is true, then picks the
	/// current box from the onboarding or daily sequence. It does not advance that sequence's saved
	/// position.
	/// </summary>
	public void AddDailyGacha(bool resetTimer = true)
	{
		hasCollectedLastDailyBox = true;
		if (resetTimer)
		{
			nextDailyCollectionTime = DateTime.Now.AddMinutes(StickJsonData.Boxes.GetData<ResourceBoxesData>("box_Daily").UnlockTimer);
			StickPlayerPrefs.SetDate("LastDailyBoxCollectionTime", nextDailyCollectionTime);
		}
		SetupDailyNotification();
		AddReward(RewardType.Daily_Box, 1);
		string boxID = !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm ? GetNextBoxForArray("dailyBoxArray") : GetNextBoxForArray("obBoxArray");
		if (!string.IsNullOrEmpty(boxID))
		{
			if (metaRewardsUIHandler != null)
			{
				metaRewardsUIHandler.HandleGachaRewarding(boxID);
			}
			else
			{
				SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.RewardBoxContents(boxID, false);
			}
		}
	}

	public void SetupDailyNotification()
	{
		// Registers a reminder only while the box is on cooldown, and skips it when the
		// local_notif_daily constant is missing.
		if (hasCollectedLastDailyBox)
		{
			ConstantsData constantsData = StickJsonData.Constants.Get("local_notif_daily");
			if (constantsData != null)
			{
				SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
				{
					ID = "DailyRewards",
					TriggerDate = nextDailyCollectionTime,
					Title = "Stick Sprint",
					Message = constantsData.Value
				});
			}
		}
	}

	/// <summary>
	/// Reads the box at the saved position without saving anything. A position past the end reads
	/// entry 0, and an unknown array ID returns an empty string.
	/// </summary>
	public string GetNextBoxForArray(string arrayID)
	{
		ResourceBoxArrayData data = StickJsonData.BoxArrays.GetData<ResourceBoxArrayData>(arrayID);
		if (data != null)
		{
			int arrayIndex = StickPlayerPrefs.GetInt("BoxArrayIndex_" + data.ArrayID);
			if (arrayIndex >= data.BoxArray.Length)
			{
				arrayIndex = 0;
			}
			return data.BoxArray[arrayIndex];
		}
		return string.Empty;
	}

	public int GetBoxUnlockCost(int minutesToUnlock)
	{
		// Truncates the product and adds 1, so zero minutes still costs 1; for example, 30 minutes
		// at 0.5 per minute costs 15 + 1 = 16.
		return (int)(minutesToUnlock * boxOpenCostPerMin) + 1;
	}

	public void AttemptToPurchaseTokens(SingleTokenStoreUI storeItemRef)
	{
		// A second call before the result arrives replaces the stored tile, so only the latest
		// tile is told of success.
		tokenStoreItemRef = storeItemRef;
		SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.BuyProductID(storeItemRef.hardRef.CurrencyID);
	}

	public void TokenPurchaseFailed()
	{
		tokenStoreItemRef = null;
	}

	public void TokensPurchased(ResourceHardCurrencyData cData)
	{
		// Currency is granted even if no tile reference is held.
		AddReward(RewardType.Hard_Currency, cData.Currency, "Store", cData.CurrencyID);
		if (tokenStoreItemRef != null)
		{
			tokenStoreItemRef.SuccessfulTokenPurchaseMade();
		}
		tokenStoreItemRef = null;
	}

	public void AttemptToPurchaseTokens_Upsell(IAPUpsells upsellRef)
	{
		upsellUIRef = upsellRef;
		SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.BuyProductID(upsellRef.activeUpsellData.CurrencyID);
	}

	public void UpsellTokenPurchaseFailed()
	{
		if (upsellUIRef != null)
		{
			upsellUIRef.PurchaseFailed();
		}
	}

	public void UpsellTokensPurchased(ResourceUpsellData uData)
	{
		SpeedwayGameManager.Instance.rewardsMan.AddReward(RewardType.Hard_Currency, uData.Currency, "Upsell", uData.CurrencyID);
		if (upsellUIRef != null)
		{
			upsellUIRef.PurchaseProcessed();
		}
	}

	private void scheduleAppropriateNotifications()
	{
		scheduleBoxUnlockNotificationIfAppropriate();
		UpdateBoxUnlockNotification();
	}

	/// <summary>
	/// An unlocking slot with a box sets the flag false and stops the scan, so a reminder is
	/// registered only when at least one slot holds a box and none is unlocking. Ready boxes count
	/// as waiting because their isUnlocking is false. The reminder fires local_notif_forgot_time
	/// minutes from now.
	/// </summary>
	private void scheduleBoxUnlockNotificationIfAppropriate()
	{
		bool boxesWaiting = false;
		foreach (BoxSlot boxSlot in boxSlots)
		{
			if (boxSlot.hasBox)
			{
				if (!boxSlot.isUnlocking)
				{
					boxesWaiting = true;
					continue;
				}
				boxesWaiting = false;
				break;
			}
		}
		if (boxesWaiting)
		{
			ConstantsData forgotTimeData = StickJsonData.Constants.Get("local_notif_forgot_time");
			DateTime triggerDate = DateTime.Now.AddMinutes(int.Parse(forgotTimeData.Value));
			ConstantsData forgotMessageData = StickJsonData.Constants.Get("local_notif_forgot");
			SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
			{
				ID = "BoxesAvailable",
				TriggerDate = triggerDate,
				Title = "Stick Sprint",
				Message = forgotMessageData.Value,
				DestroyOnAppRefocus = true
			});
		}
	}

	private void Update()
	{
		// The cooldown flag is refreshed only while it is set, because it can only change from
		// true to false over time.
		if (hasCollectedLastDailyBox)
		{
			UpdateDailyCollection();
		}
		for (int i = 0; i < boxSlots.Length; i++)
		{
			if (boxSlots[i].hasBox && boxSlots[i].isUnlocking)
			{
				UpdateCheckSlotState_New(i);
			}
		}
	}

	private void UpdateBoxUnlockNotification()
	{
		// Cancels the previous reminder and registers one for the first unlocking slot in slot
		// order, which is not necessarily the one that finishes soonest.
		SpeedwayGameManager.Instance.LocalNotificationManager.CancelNotification("Box Opening");
		ConstantsData constantsData = StickJsonData.Constants.Get("local_notif_boxes");
		for (int i = 0; i < boxSlots.Length; i++)
		{
			if (boxSlots[i].hasBox && boxSlots[i].isUnlocking)
			{
				DateTime triggerDate = boxSlots[i].timeToUnlock;
				string message = constantsData.Value;
				message = message.Replace("{boxName}", boxSlots[i].boxData.NotifName);
				SpeedwayGameManager.Instance.LocalNotificationManager.RegisterNotification(new LocalNotificationData
				{
					ID = "Box Opening",
					TriggerDate = triggerDate,
					Title = "Stick Sprint",
					Message = message,
					DestroyOnAppRefocus = true
				});
				break;
			}
		}
	}

	public int GetCurrencyValue(RewardType p_reward)
	{
		switch (p_reward)
		{
		case RewardType.Hard_Currency:
			return hardCurrencyVal;
		case RewardType.Soft_Currency:
			return softCurrencyVal;
		default:
			// Nuts and every other type report 0 here.
			return 0;
		}
	}

	public Sprite GetCurrencySprite(RewardType p_reward)
	{
		if (p_reward == RewardType.Hard_Currency)
		{
			return hardCurrencySprite;
		}
		// Every type other than hard currency gets the soft sprite.
		return softCurrencySprite;
	}

	public bool CheckIfBoxSlotIsAvailable_New()
	{
		for (int i = 0; i < boxSlots.Length; i++)
		{
			if (!boxSlots[i].hasBox)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckIfBoxSlotIsUnlocking()
	{
		for (int i = 0; i < boxSlots.Length; i++)
		{
			if (boxSlots[i].isUnlocking)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the upper bound is checked. The unlock end time is saved so LoadRewards can resume or
	/// complete the timer after a restart.
	/// </summary>
	public void BeginUnlockingBox(int boxSlotNum)
	{
		if (boxSlotNum < boxSlots.Length)
		{
			boxSlots[boxSlotNum].isUnlocking = true;
			boxSlots[boxSlotNum].timeToUnlock = DateTime.Now.AddMinutes(boxSlots[boxSlotNum].boxData.UnlockTimer);
			StickPlayerPrefs.SetDate("BoxSlot_OpenTime_" + boxSlotNum, boxSlots[boxSlotNum].timeToUnlock);
			StickPlayerPrefs.Save();
			if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obMapMan != null)
			{
				SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckBoxUnlocking();
			}
		}
	}

	/// <summary>
	/// The cost is computed while the slot still holds its old timer, so it reflects the remaining
	/// time. This method does not compare the cost with the balance, and SpendReward clamps at
	/// zero. The slot is then marked ready and opened at once.
	/// </summary>
	public void FastTrackAvailableBoxInSlot_New(int slotNum)
	{
		if (slotNum < boxSlots.Length)
		{
			TimeSpan timeSpan = boxSlots[slotNum].timeToUnlock - DateTime.Now;
			int fullSlotCount = 0;
			for (int i = 0; i < boxSlots.Length; i++)
			{
				if (boxSlots[i].hasBox)
				{
					fullSlotCount++;
				}
			}
			AnalyticsManager.Instance.LogEventWithParameters("Toolbox_Instant_Unlock", new Dictionary<string, string>
			{
				{ "BoxType", boxSlots[slotNum].boxData.BoxName },
				{
					"SlotTimeRemaining",
					timeSpan.TotalMinutes.ToString()
				},
				{
					"CurrencySpent",
					GetBoxUnlockCost_New(slotNum).ToString()
				},
				{
					"NumSlotsFull",
					fullSlotCount.ToString()
				}
			});
			SpendReward(RewardType.Hard_Currency, GetBoxUnlockCost_New(slotNum), "FastTrackBoxOpen", boxSlots[slotNum].boxData.BoxID);
			boxSlots[slotNum].timeToUnlock = DateTime.Now;
			boxSlots[slotNum].isUnlocking = false;
			boxSlots[slotNum].readyToOpen = true;
			OpenAvailableBoxInSlot_New(slotNum, fastTracked: true);
		}
	}

	/// <summary>
	/// Hands the box ID to the UI handler if there is one, otherwise to the gacha algorithm, which
	/// is the only path that receives fastTracked. It then empties the slot and deletes its keys,
	/// leaving boxData unchanged.
	/// </summary>
	public void OpenAvailableBoxInSlot_New(int slotNum, bool fastTracked)
	{
		if (metaRewardsUIHandler != null)
		{
			metaRewardsUIHandler.HandleGachaRewarding(boxSlots[slotNum].boxData.BoxID);
		}
		else if (fastTracked)
		{
			SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.RewardBoxContents(boxSlots[slotNum].boxData.BoxID, true);
		}
		else
		{
			SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.RewardBoxContents(boxSlots[slotNum].boxData.BoxID, false);
		}
		boxSlots[slotNum].hasBox = false;
		boxSlots[slotNum].boxDisplay = null;
		boxSlots[slotNum].isUnlocking = false;
		boxSlots[slotNum].readyToOpen = false;
		boxSlots[slotNum].timeToUnlock = DateTime.MaxValue;
		StickPlayerPrefs.DeleteKey("BoxSlot_BoxID_" + slotNum);
		StickPlayerPrefs.DeleteKey("BoxSlot_OpenTime_" + slotNum);
		StickPlayerPrefs.Save();
	}

	public void UpdateCheckSlotState_New(int slotNum)
	{
		if (boxSlots[slotNum].timeToUnlock <= DateTime.Now)
		{
			SetBoxReadyToOpen(slotNum);
		}
	}

	public void SetBoxReadyToOpen(int slotNum)
	{
		boxSlots[slotNum].isUnlocking = false;
		boxSlots[slotNum].readyToOpen = true;
		// Refreshes the reminder so it moves on to the next slot that is still unlocking.
		UpdateBoxUnlockNotification();
		if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.obMapMan != null)
		{
			SpeedwayGameManager.Instance.onBoardingMan.obMapMan.CheckBoxReadyToOpen();
		}
	}

	/// <summary>
	/// During onboarding's fast-track step an unlocking box is free. Otherwise an unlocking box
	/// costs its remaining minutes times the rate, truncated, plus 1; for example, 12.5 minutes at
	/// 2 per minute costs 25 + 1 = 26. A locked box costs its full UnlockTimer times the rate with
	/// no +1, and an empty slot costs 0.
	/// </summary>
	public int GetBoxUnlockCost_New(int slotNum)
	{
		if (boxSlots[slotNum].isUnlocking)
		{
			if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm == OnBoardingProgress.Map_Box_Fast_Track || SpeedwayGameManager.Instance.onBoardingMan.currentActiveStep == ExtraOnBoardingSteps.Fast_Track_Box)
			{
				return 0;
			}
			TimeSpan timeSpan = boxSlots[slotNum].timeToUnlock - DateTime.Now;
			return (int)((float)timeSpan.TotalMinutes * boxOpenCostPerMin) + 1;
		}
		if (boxSlots[slotNum].hasBox)
		{
			return (int)(boxSlots[slotNum].boxData.UnlockTimer * boxOpenCostPerMin);
		}
		return 0;
	}

	public TimeSpan GetTimeToBoxUnlock_New(int slotNum)
	{
		return boxSlots[slotNum].timeToUnlock - DateTime.Now;
	}

	/// <summary>
	/// Values below 10000, including negatives, print in full. For example, 12000 gives "12k",
	/// 12345 gives "12.3k", 250000 gives "250k" and 1500000 gives "1.5m". The decimal separator
	/// follows the current culture.
	/// </summary>
	public static string ValueToAbbreviatedValue(int value)
	{
		string text = string.Empty;
		if (value >= 10000 && value < 100000)
		{
			text = ((value % 1000 == 0) ? (value / 1000f).ToString("F0") + "k" : (value / 1000f).ToString("F1") + "k");
		}
		else if (value >= 100000 && value < 1000000)
		{
			text = (value / 1000f).ToString("F0") + "k";
		}
		else if (value >= 1000000)
		{
			text = (value / 1000000f).ToString("F1") + "m";
		}
		else
		{
			text = value.ToString();
		}
		return text;
	}

	/// <summary>
	/// Fills nine placements. On a new calendar day, or on the first run, the saved picks are
	/// cleared. Each placement reuses its saved DealID or makes a weighted pick, and the pick's
	/// DealID and Available count are saved. Placement k is filled from deals whose Placement is k
	/// + 1, so k = 0 draws from Placement 1.
	/// </summary>
	public void SetupActiveDailyDeals()
	{
		activeDailyDeals.Clear();
		for (int i = 0; i < 9; i++)
		{
			activeDailyDeals.Add(null);
		}
		List<string> chosenItemIDs = new List<string>();
		if (StickPlayerPrefs.GetDate("StoreLastShownDate", DateTime.MinValue).Date < DateTime.Now.Date)
		{
			for (int j = 0; j < activeDailyDeals.Count; j++)
			{
				StickPlayerPrefs.DeleteKey("ActiveStoreTile_" + j);
				StickPlayerPrefs.DeleteKey("AvailableStore" + (j + 1));
				activeDailyDeals[j] = null;
			}
		}
		int currentLevel = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
		for (int k = 0; k < activeDailyDeals.Count; k++)
		{
			int l = 0;
			while (l < StickJsonData.DailyDeals.DataCount)
			{
				ResourceDailyDealData data = StickJsonData.DailyDeals.GetData<ResourceDailyDealData>(l);
				// Linear search for the deal whose DealID matches the string saved for this
				// placement.
				if (data.DealID.ToString() != StickPlayerPrefs.GetString("ActiveStoreTile_" + k))
				{
					l++;
					continue;
				}
				activeDailyDeals[k] = StickJsonData.DailyDeals.GetData<ResourceDailyDealData>(l);
				chosenItemIDs.Add(activeDailyDeals[k].ItemID);
				break;
			}
			if (activeDailyDeals[k] == null)
			{
				List<ResourceDailyDealData> candidateDeals = new List<ResourceDailyDealData>();
				for (int m = 0; m < StickJsonData.DailyDeals.DataCount; m++)
				{
					ResourceDailyDealData tile = StickJsonData.DailyDeals.GetData<ResourceDailyDealData>(m);
					if (tile.Placement != k + 1)
					{
						continue;
					}
					bool eligible = true;
					// Skips items already chosen for an earlier placement, so the store avoids
					// showing the same item twice.
					if (chosenItemIDs.Exists((string y) => y == tile.ItemID))
					{
						eligible = false;
					}
					// A bound of 0 means no limit; for example, XPLevelMin 5 excludes a level-3
					// player.
					if (tile.XPLevelMin > currentLevel && tile.XPLevelMin != 0)
					{
						eligible = false;
					}
					if (tile.XPLevelMax < currentLevel && tile.XPLevelMax != 0)
					{
						eligible = false;
					}
					if (eligible)
					{
						candidateDeals.Add(tile);
					}
				}
				if (candidateDeals.Count > 0)
				{
					activeDailyDeals[k] = ChooseDeal(candidateDeals);
				}
				else
				{
					// Fallback when every candidate was a duplicate: it keeps the level rules but
					// drops the duplicate-item rule.
					for (int n = 0; n < StickJsonData.DailyDeals.DataCount; n++)
					{
						ResourceDailyDealData resourceDailyDealData = StickJsonData.DailyDeals.GetData<ResourceDailyDealData>(n);
						if (resourceDailyDealData.Placement == k + 1 && (resourceDailyDealData.XPLevelMin <= currentLevel || resourceDailyDealData.XPLevelMin == 0) && (resourceDailyDealData.XPLevelMax >= currentLevel || resourceDailyDealData.XPLevelMax == 0))
						{
							candidateDeals.Add(resourceDailyDealData);
						}
					}
					activeDailyDeals[k] = ChooseDeal(candidateDeals);
				}
				chosenItemIDs.Add(activeDailyDeals[k].ItemID);
				if (activeDailyDeals != null)
				{
					StickPlayerPrefs.SetString("ActiveStoreTile_" + k, activeDailyDeals[k].DealID.ToString());
					StickPlayerPrefs.SetInt("AvailableStore" + activeDailyDeals[k].Placement, activeDailyDeals[k].Available);
				}
			}
		}
		storeSetupComplete = true;
		StickPlayerPrefs.SetDate("StoreLastShownDate", DateTime.Now);
		StickPlayerPrefs.Save();
	}

	/// <summary>
	/// Weighted pick over cumulative Odds bands; for example, with odds 1, 3 and 6 the total is 10,
	/// so roll 0 picks the first, 1–3 the second and 4–9 the third. When every Odds is zero, no
	/// band holds the roll and a uniform pick is used instead.
	/// </summary>
	private ResourceDailyDealData ChooseDeal(List<ResourceDailyDealData> p_tileList)
	{
		int totalOdds = 0;
		for (int i = 0; i < p_tileList.Count; i++)
		{
			totalOdds += p_tileList[i].Odds;
		}
		int roll = UnityEngine.Random.Range(0, totalOdds);
		int oddsFrom = 0;
		int oddsTo = 0;
		for (int j = 0; j < p_tileList.Count; j++)
		{
			oddsTo += p_tileList[j].Odds;
			if (roll >= oddsFrom && roll < oddsTo)
			{
				return p_tileList[j];
			}
			oddsFrom += p_tileList[j].Odds;
		}
		return p_tileList[UnityEngine.Random.Range(0, p_tileList.Count)];
	}

	/// <summary>
	/// StoreLastShownDate is already today, so the new-day clear in SetupActiveDailyDeals does not
	/// run; deleting the keys here is what forces new picks. The store page is then refreshed if it
	/// is open.
	/// </summary>
	private void ResetStoreTiles()
	{
		if (!storeSetupComplete)
		{
			return;
		}
		for (int i = 0; i < activeDailyDeals.Count; i++)
		{
			StickPlayerPrefs.DeleteKey("ActiveStoreTile_" + i);
			if (activeDailyDeals[i] != null)
			{
				StickPlayerPrefs.DeleteKey("AvailableStore" + activeDailyDeals[i].Placement);
			}
			else
			{
				StickPlayerPrefs.DeleteKey("AvailableStore" + (i + 1));
			}
			activeDailyDeals[i] = null;
		}
		SetupActiveDailyDeals();
		MetaMapUIManager mapUIMan = MetaMapManager.Instance != null ? MetaMapManager.Instance.mapUIMan : null;
		if (mapUIMan != null && mapUIMan.storePageV2Panel != null && mapUIMan.storePageV2Panel.m_tileStoreRef != null)
		{
			mapUIMan.storePageV2Panel.m_tileStoreRef.SetupDailyDealsStore();
		}
	}

	/// <summary>
	/// Returns the first entry whose boxIds contains the ID, or null; LoadRewards stores that null
	/// for unmatched boxes.
	/// </summary>
	public BoxDisplayData GetBoxDisplayData(string p_boxID)
	{
		for (int i = 0; i < boxDisplayData.Count; i++)
		{
			for (int j = 0; j < boxDisplayData[i].boxIds.Length; j++)
			{
				if (p_boxID == boxDisplayData[i].boxIds[j])
				{
					return boxDisplayData[i];
				}
			}
		}
		return null;
	}

	public SkinPartDisplayData GetSkinDisplayData(string p_skinID)
	{
		for (int i = 0; i < skinDisplayData.Count; i++)
		{
			// Matches on the JSON skinData.SkinID, whereas AddSkinPart matches on itemRef.skinID.
			if (p_skinID == skinDisplayData[i].skinData.SkinID)
			{
				return skinDisplayData[i];
			}
		}
		return null;
	}

	public string GetCurrencyIconString(RewardType rewardType)
	{
		if (rewardType == RewardType.Hard_Currency)
		{
			return "<sprite=" + _hardCurrencySpriteIndex + ">";
		}
		if (rewardType == RewardType.Soft_Currency)
		{
			return "<sprite=" + _softCurrencySpriteIndex + ">";
		}
		if (rewardType == RewardType.Nuts)
		{
			return "<sprite=" + _nutsCurrencySpriteIndex + ">";
		}
		// Only the three currency types have icons; every other type throws.
		throw new ArgumentException("No icon for reward");
	}
}
