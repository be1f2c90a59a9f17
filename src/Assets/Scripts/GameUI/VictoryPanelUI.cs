/*
 * Fills and shows the post-race result panel for campaign sprints and special events. On a win it
 * shows the time, the opponent driver, tinted banners and up to three reward icons positioned by
 * how many there are. On a loss it shows the defeat panel and the time gap. Both display methods
 * read the active sprint from the events manager and box state from the rewards manager, so those
 * must be ready first. DisplaySpecialEventVictory stores the race format, which
 * CheckForDoubeRewardsAD later uses to offer a doubled token reward through a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class VictoryPanelUI : MonoBehaviour
{

    public TextMeshProUGUI timeText;

    [Header("Victory panel")]
    [SerializeField]
    private GameObject trackVictoryObj;
    public TextMeshProUGUI trackNameText;
    public TextMeshProUGUI trackStadiumText;

    [Header("Victory vs Opponent")]
    public GameObject victoryBoxObj;
    public TextMeshProUGUI victoryBoxTimeDiffText;
    public TextMeshProUGUI opponentVictoryText;
    /// <summary>
    /// Shows the beaten opponent driver on a win. In campaign sprints it is hidden during early
    /// onboarding.
    /// </summary>
    public DriverUIElement boxDriverUI;
    public GameObject driverDefeatedObj;
    public GameObject tutorialCirclePulse;

    [Space]
    //Victory double!
    public GameObject seVictoryTokensDoublerObj;
    public TextMeshProUGUI seVictoryTokensText_Double;
    /// <summary>
    /// Base special-event token reward; the doubler shows twice this value, e.g. 25 shows as "50".
    /// </summary>
    public float seRewardAmount;

    [Header("Failed panel")]
    [SerializeField]
    private GameObject trackDefeatObject;

    [Space]
    public GameObject failureOppObj;
    public TextMeshProUGUI failureOppTimeDiffText;

    /// <summary>
    /// victorySticky and failedSticky each need at least three images, since ColorSticky tints
    /// indices 0 to 2 with the driver's Color1 to Color3.
    /// </summary>
    [Header("Token rewards")]
    [SerializeField]
    private Image[] victorySticky;
    [SerializeField]
    private Image[] failedSticky;
    public Image boxGachaIcon;

    /// <summary>
    /// Set only by DisplaySpecialEventVictory, so after a campaign sprint it still holds whatever
    /// it held before.
    /// </summary>
    RaceFormats savedFormat;

    /// <summary>
    /// Anchored X positions for the reward icons, chosen by prize count. doublePrizeXValues needs
    /// two entries and triplePrizeXValues three. Each icon keeps its own Y.
    /// </summary>
    [Header("Awards")]
    public float singlePrizeXValue;

    public float[] doublePrizeXValues;

    /// <summary>
    /// The plus sign between icons. Only the two-prize layout shows this one, and only the
    /// three-prize layout shows triplePrizePlusObj.
    /// </summary>
    public GameObject doublePrizePlusObj;

    public float[] triplePrizeXValues;

    public GameObject triplePrizePlusObj;

    //box reward
    public GameObject boxPrizeObj;
    public Image boxPrizeImage;
    /// <summary>
    /// Shown in place of the box icon when the sprint awards a box but no box slot is flagged
    /// newestBox.
    /// </summary>
    public GameObject boxPrizeObj_slotsFull;
    //tokens reward
    public GameObject hardCurrencyPrizeObj;
    public TextMeshProUGUI hardCurrencyText;
    public GameObject softCurrencyPrizeObj;
    public TextMeshProUGUI softCurrencyText;
    public GameObject nutsPrizeObj;
    public TextMeshProUGUI nutsText;
    [SerializeField]
    private Tile tilePrize;
    //skin part reward
    public GameObject skinPartObj;
    public Image skinPartImage;
    public TextMeshProUGUI skinPartsNumText;
    public GameObject xpPrizeObj;
    public TextMeshProUGUI xpText;

    public DoubleRewards DoubleRewards;

    [SerializeField]
    private Button _collectButton;
    [SerializeField]
    private Button _shareButton;

    private void Awake()
    {
        // The share button shows only when the build enables social sharing and the player is not
        // in permanent onboarding.
        bool handleShareButtonWithPlatform = false;
        if (BuildInfo.IsSocialSharingEnabled() && !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            handleShareButtonWithPlatform = true;
        }
         _shareButton.gameObject.SetActive(handleShareButtonWithPlatform);


    }

    /// <summary>
    /// Displays victory panel after successful sprint race
    /// The info is gathered from the events manager as a placeholder version
    /// </summary>
    /// <param name="sprintTime"></param>
    /// <param name="sprintPB"></param>
    public void DisplaySprintVictory(float sprintTime, float sprintPB, float oppTime, int currentPlacing, RacingLevel level)
    {
        this.gameObject.SetActive(true);
        DoubleRewards.Setup();

        timeText.text = SpeedwayTime.FloatToTimeString(sprintTime);

        // Track name and stadium come from the events manager's active sprint, not from the
        // method's parameters.
        ResourceSprintData thisSprintData = SpeedwayGameManager.Instance.eventsMan.activeSprintData;
        trackNameText.text = thisSprintData.FullCityName;
        trackStadiumText.text = thisSprintData.StadiumName;
        // Placing 1 is a win. Any other placing, including 0, takes the defeat branch.
        if (currentPlacing == 1)
        {
            SoundManager.Instance.VictoryTime();
            trackVictoryObj.SetActive(true);
            trackDefeatObject.SetActive(false);
         
            //color to player one
            ColorSticky(true);
            victoryBoxObj.SetActive(true);
            // The tutorial pulse shows up to and including the Third_Map_Appearance onboarding
            // step.
            if (SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm <= OnBoardingProgress.Third_Map_Appearance)//33
            {
                tutorialCirclePulse.SetActive(true);
            }
            else
            {
                tutorialCirclePulse.SetActive(false);
            }

            // Collects the shown reward icons in display order, and its count drives the layout
            // below. Box, hard and soft currency are added without a check. Nuts, tile, skin and
            // XP are added only while fewer than three are listed, so the list never exceeds
            // three.
            List<GameObject> prizeList = new List<GameObject>();

            if (thisSprintData.BoxArrayReward != string.Empty)
            {
                bool AddedPrize = false;
                // The icon comes from the first slot flagged newestBox. If no slot is flagged, the
                // slots-full icon takes the box's place in the list.
                for (int i = 0; i < SpeedwayGameManager.Instance.rewardsMan.boxSlots.Length; i++)
                {
                    if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[i].newestBox)
                    {
                        boxPrizeObj.SetActive(true);

                        boxPrizeImage.sprite = SpeedwayGameManager.Instance.rewardsMan.boxSlots[i].boxDisplay.smallSprite;
                        boxPrizeObj_slotsFull.SetActive(false);
                        prizeList.Add(boxPrizeObj);
                        AddedPrize = true;
                        break;
                    }
                }
                if (!AddedPrize)
                {
                    boxPrizeObj.SetActive(false);
                    boxPrizeObj_slotsFull.SetActive(true);
                    prizeList.Add(boxPrizeObj_slotsFull);
                }
            }
            else
            {
                boxPrizeObj.SetActive(false);
                boxPrizeObj_slotsFull.SetActive(false);
            }

            if (thisSprintData.GetHardRewardAmount() > 0)
            {
                hardCurrencyPrizeObj.SetActive(true);
                hardCurrencyText.text = thisSprintData.GetHardRewardAmount().ToString();
                prizeList.Add(hardCurrencyPrizeObj);
            }
            else
            {
                hardCurrencyPrizeObj.SetActive(false);
            }

            if (!string.IsNullOrEmpty(thisSprintData.SoftRewardArray))
            {
                softCurrencyPrizeObj.SetActive(true);
                // The soft amount is looked up from the player profile by the sprint's array ID.
                softCurrencyText.text = SpeedwayGameManager.Instance.sprintPlayerProfile.GetSoftRewardForArrayID(thisSprintData.SoftRewardArray).ToString();
                prizeList.Add(softCurrencyPrizeObj);
            }
            else
            {
                softCurrencyPrizeObj.SetActive(false);
            }

            // Example: box, hard and soft rewards all present make three entries, so nuts, tile,
            // skin and XP stay hidden even when the sprint defines them.
            if (prizeList.Count < 3 && !string.IsNullOrEmpty(thisSprintData.NutsArray))
            {
                nutsPrizeObj.SetActive(true);
                nutsText.text = SpeedwayGameManager.Instance.sprintPlayerProfile.GetNutsRewardForArrayID(thisSprintData.NutsArray).ToString();
                prizeList.Add(nutsPrizeObj);
            }
            else
            {
                nutsPrizeObj.SetActive(false);
            }

            if (prizeList.Count < 3 && thisSprintData.TileReward != string.Empty)
            {
                tilePrize.SetActive(true);
                tilePrize.Initialise(thisSprintData.TileReward);
                prizeList.Add(tilePrize.gameObject);
            }
            else
            {
                tilePrize.SetActive(false);
            }

            if (prizeList.Count < 3 && thisSprintData.SkinOddsReward != string.Empty)
            {
                // Resolves the odds entry by key, then finds display data with a matching skin ID.
                // Without a match, the skin icon stays hidden and is not counted.
                ResourceSkinOddsData thisData = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(thisSprintData.SkinOddsReward);

                SkinPartDisplayData skinData = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == thisData.SkinID);

                if (skinData != null)
                {
                    skinPartObj.SetActive(true);
                    skinPartImage.sprite = skinData.itemRef.skinPartSprite;
                    skinPartsNumText.text = thisData.Amount.ToString();
                    prizeList.Add(skinPartObj);
                }
                else
                {
                    skinPartObj.SetActive(false);
                }
            }
            else
            {
                skinPartObj.SetActive(false);
            }

            if (prizeList.Count < 3 && thisSprintData.XPReward > 0)
            {
                xpPrizeObj.SetActive(true);
                xpText.text = thisSprintData.XPReward.ToString();
                prizeList.Add(xpPrizeObj);
            }
            else
            {
                xpPrizeObj.SetActive(false);
            }

            //Change objects X positions depending on the amount of prizes
            {
                // Zero prizes match no case, which leaves icon positions and both plus signs as
                // they were.
                if (prizeList.Count == 1)
                {
                    RectTransform thisRT = prizeList[0].GetComponent<RectTransform>();
                    thisRT.anchoredPosition = new Vector2(singlePrizeXValue, thisRT.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (prizeList.Count == 2)
                {
                    RectTransform thisRT1 = prizeList[0].GetComponent<RectTransform>();
                    thisRT1.anchoredPosition = new Vector2(doublePrizeXValues[0], thisRT1.anchoredPosition.y);
                    RectTransform thisRT2 = prizeList[1].GetComponent<RectTransform>();
                    thisRT2.anchoredPosition = new Vector2(doublePrizeXValues[1], thisRT2.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(true);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (prizeList.Count == 3)
                {
                    RectTransform thisRT1 = prizeList[0].GetComponent<RectTransform>();
                    thisRT1.anchoredPosition = new Vector2(triplePrizeXValues[0], thisRT1.anchoredPosition.y);
                    RectTransform thisRT2 = prizeList[1].GetComponent<RectTransform>();
                    thisRT2.anchoredPosition = new Vector2(triplePrizeXValues[1], thisRT2.anchoredPosition.y);
                    RectTransform thisRT3 = prizeList[2].GetComponent<RectTransform>();
                    thisRT3.anchoredPosition = new Vector2(triplePrizeXValues[2], thisRT3.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(true);
                }
            }

            // On a win the gap is opponent time minus player time, e.g. 62.4 - 60.0 passes 2.4 to
            // FloatToTimeString.
            victoryBoxTimeDiffText.text = string.Format("{0} SECONDS", SpeedwayTime.FloatToTimeString(oppTime - sprintTime));

            // While in onboarding before Finished_Level_2_rookie, the opponent card and defeated
            // marker are hidden. Otherwise the active sprint's opponent driver is shown.
            if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm && SpeedwayGameManager.Instance.onBoardingMan.progressOB_perm < OnBoardingProgress.Finished_Level_2_rookie)
            {
                boxDriverUI.gameObject.SetActive(false);
                driverDefeatedObj.gameObject.SetActive(false);
            }
            else
            {
                boxDriverUI.DisplayDriverUI(SpeedwayGameManager.Instance.eventsMan.activeSprintData.OpponentDriver, DriverPositions.PostRace_Win);
            }
        }
        else
        {
            // On a loss the gap is player time minus opponent time, so it stays positive for a
            // slower player.
            SoundManager.Instance.Defeated();
            trackVictoryObj.SetActive(false);
            trackDefeatObject.SetActive(true);
            ColorSticky(false);

            failureOppObj.SetActive(true);
            failureOppTimeDiffText.text = SpeedwayTime.FloatToTimeString(sprintTime - oppTime) + " SECONDS";
        }

        this.gameObject.SetActive(true);

    }

    /// <summary>
    /// new event have a seperated screen from campaign race
    /// </summary>
    /// <param name="sprintTime"></param>
    /// <param name="oppTime"></param>
    /// <param name="currentPlacing"></param>
    /// <param name="thisFormat"></param>
    public void DisplaySpecialEventVictory(float sprintTime, float oppTime, int currentPlacing, RaceFormats thisFormat)
    {
        this.gameObject.SetActive(true);
        timeText.text = SpeedwayTime.FloatToTimeString(sprintTime);

        ResourceSprintData thisSprintData = SpeedwayGameManager.Instance.eventsMan.activeSprintData;
        trackNameText.text = thisSprintData.FullCityName;
        trackStadiumText.text = thisSprintData.StadiumName;

        // Stored for CheckForDoubeRewardsAD, the only reader of this field.
        savedFormat = thisFormat;
        DoubleRewards.Setup();

        // For Head_to_Head and Elimination_Race the passed oppTime is replaced by the ghost's
        // finish time, so both gap texts measure against the ghost.
        if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Head_to_Head || SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Elimination_Race)
        {
            oppTime = SpeedwayGameManager.Instance.eventsMan.m_h2hPBGhost.finishTime;
        }
        if (currentPlacing == 1)
        {
            trackVictoryObj.SetActive(true);
            trackDefeatObject.SetActive(false);
            // The tutorial pulse is always off on the special-event panel.
            tutorialCirclePulse.SetActive(false);
            SoundManager.Instance.VictoryTime();

            victoryBoxObj.SetActive(true);
            ColorSticky(true);

            victoryBoxTimeDiffText.text = string.Format("{0} SECONDS", SpeedwayTime.FloatToTimeString(oppTime - sprintTime));

            // Elimination shows the driver whose VehicleSkinID matches the current skin in the
            // Elimination category's received player profile, with the speech bubble and text
            // hidden. Other formats show the sprint's opponent driver.
            if (SpeedwayGameManager.Instance.eventsMan.activeSprintData.RaceFormat == RaceFormats.Elimination_Race)
            {
                boxDriverUI.DisplayDriverUI(StickJsonData.Drivers.GetData<ResourceDriverData>(x => x.VehicleSkinID == SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).ReceiveData.playerProf.currentSkin),
                                            DriverPositions.PostRace_Win);
                boxDriverUI.speechObj.SetActive(false);
                boxDriverUI.driverSpeechText.gameObject.SetActive(false);
            }
            else
            {
                boxDriverUI.DisplayDriverUI(SpeedwayGameManager.Instance.eventsMan.activeSprintData.OpponentDriver, DriverPositions.PostRace_Win);
            }

            // Same three-icon cap as the sprint panel, with a different order: the skin shard
            // comes before nuts and tile. The shard depends on rewardsMan.HasShard rather than the
            // sprint's SkinOddsReward.
            List<GameObject> prizeList = new List<GameObject>();

            if (thisSprintData.BoxArrayReward != string.Empty)
            {
                bool AddedPrize = false;
                for (int i = 0; i < SpeedwayGameManager.Instance.rewardsMan.boxSlots.Length; i++)
                {
                    if (SpeedwayGameManager.Instance.rewardsMan.boxSlots[i].newestBox)
                    {
                        boxPrizeObj.SetActive(true);

                        boxPrizeImage.sprite = SpeedwayGameManager.Instance.rewardsMan.boxSlots[i].boxDisplay.smallSprite;
                        boxPrizeObj_slotsFull.SetActive(false);
                        prizeList.Add(boxPrizeObj);
                        AddedPrize = true;
                        break;
                    }
                }
                if (!AddedPrize)
                {
                    boxPrizeObj.SetActive(false);
                    boxPrizeObj_slotsFull.SetActive(true);
                    prizeList.Add(boxPrizeObj_slotsFull);
                }
            }
            else
            {
                boxPrizeObj.SetActive(false);
                boxPrizeObj_slotsFull.SetActive(false);
            }

            if (thisSprintData.GetHardRewardAmount() > 0)
            {
                hardCurrencyPrizeObj.SetActive(true);
                hardCurrencyText.text = thisSprintData.GetHardRewardAmount().ToString();
                prizeList.Add(hardCurrencyPrizeObj);
            }
            else
            {
                hardCurrencyPrizeObj.SetActive(false);
            }

            if (!string.IsNullOrEmpty(thisSprintData.SoftRewardArray))
            {
                softCurrencyPrizeObj.SetActive(true);
                softCurrencyText.text = SpeedwayGameManager.Instance.sprintPlayerProfile.GetSoftRewardForArrayID(thisSprintData.SoftRewardArray).ToString();
                prizeList.Add(softCurrencyPrizeObj);
            }
            else
            {
                softCurrencyPrizeObj.SetActive(false);
            }

            if (prizeList.Count < 3 && SpeedwayGameManager.Instance.rewardsMan.HasShard)
            {
                // The odds key is read from player prefs under the format name plus
                // "SkinShardOdds", e.g. Revenge_Race reads "Revenge_RaceSkinShardOdds".
                string textData = StickPlayerPrefs.GetString(thisSprintData.RaceFormat + "SkinShardOdds");

                ResourceSkinOddsData thisData = StickJsonData.SkinOdds.GetData<ResourceSkinOddsData>(textData);

                SkinPartDisplayData skinData = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.itemRef.skinID == thisData.SkinID);

                if (skinData != null)
                {
                    skinPartObj.SetActive(true);
                    skinPartImage.sprite = skinData.itemRef.skinPartSprite;
                    skinPartsNumText.text = thisData.Amount.ToString();
                    prizeList.Add(skinPartObj);
                }
                else
                {
                    skinPartObj.SetActive(false);
                }
            }
            else
            {
                skinPartObj.SetActive(false);
            }

            if (prizeList.Count < 3 && !string.IsNullOrEmpty(thisSprintData.NutsArray))
            {
                nutsPrizeObj.SetActive(true);
                nutsText.text = SpeedwayGameManager.Instance.sprintPlayerProfile.GetNutsRewardForArrayID(thisSprintData.NutsArray).ToString();
                prizeList.Add(nutsPrizeObj);
            }
            else
            {
                nutsPrizeObj.SetActive(false);
            }

            if (prizeList.Count < 3 && thisSprintData.TileReward != string.Empty)
            {
                tilePrize.SetActive(true);
                tilePrize.Initialise(thisSprintData.TileReward);
                prizeList.Add(tilePrize.gameObject);
            }
            else
            {
                tilePrize.SetActive(false);
            }

            if (prizeList.Count < 3 && thisSprintData.XPReward > 0)
            {
                xpPrizeObj.SetActive(true);
                xpText.text = thisSprintData.XPReward.ToString();
                prizeList.Add(xpPrizeObj);
            }
            else
            {
                xpPrizeObj.SetActive(false);
            }

            //Change objects X positions depending on the amount of prizes
            {
                if (prizeList.Count == 1)
                {
                    RectTransform thisRT = prizeList[0].GetComponent<RectTransform>();
                    thisRT.anchoredPosition = new Vector2(singlePrizeXValue, thisRT.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (prizeList.Count == 2)
                {
                    RectTransform thisRT1 = prizeList[0].GetComponent<RectTransform>();
                    thisRT1.anchoredPosition = new Vector2(doublePrizeXValues[0], thisRT1.anchoredPosition.y);
                    RectTransform thisRT2 = prizeList[1].GetComponent<RectTransform>();
                    thisRT2.anchoredPosition = new Vector2(doublePrizeXValues[1], thisRT2.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(true);
                    triplePrizePlusObj.SetActive(false);
                }
                else if (prizeList.Count == 3)
                {
                    RectTransform thisRT1 = prizeList[0].GetComponent<RectTransform>();
                    thisRT1.anchoredPosition = new Vector2(triplePrizeXValues[0], thisRT1.anchoredPosition.y);
                    RectTransform thisRT2 = prizeList[1].GetComponent<RectTransform>();
                    thisRT2.anchoredPosition = new Vector2(triplePrizeXValues[1], thisRT2.anchoredPosition.y);
                    RectTransform thisRT3 = prizeList[2].GetComponent<RectTransform>();
                    thisRT3.anchoredPosition = new Vector2(triplePrizeXValues[2], thisRT3.anchoredPosition.y);
                    doublePrizePlusObj.SetActive(false);
                    triplePrizePlusObj.SetActive(true);
                }
            }

        }
        else
        {
            trackVictoryObj.SetActive(false);
            trackDefeatObject.SetActive(true);
            ColorSticky(false);
            SoundManager.Instance.Defeated();
            failureOppObj.SetActive(true);
            // Same positive loss gap as the sprint panel: player time minus opponent time.
            failureOppTimeDiffText.text = SpeedwayTime.FloatToTimeString(sprintTime - oppTime) + " SECONDS";
        }
    }

    public void ActivateRestartButtons()
    {
        // Re-shows the same object that both defeat branches activate.
        failureOppObj.SetActive(true);
    }

    /// <summary>
    /// Color the sticky background based of chosen driver
    /// </summary>
    /// <param name="isVictory"></param>
    void ColorSticky(bool isVictory)
    {
        //temp of using gameplayMan, but since the garage doesn't have a garageMan this simplifies all.
        VehicleArrangement currentVehicle = SprintGameplayManager.Instance.TrackManager.GarageMan.va;
        VehicleSkins currentSkin = SprintGameplayManager.Instance.TrackManager.GarageMan.GarageVehData.GetVehicleSkin(SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID);
        currentSkin.GetSkin(currentVehicle.currentVehicleType);

        ResourceDriverData theDriverData = null;

        // Linear search for the first driver whose VehicleSkinID equals the player's current
        // vehicle skin. If none matches, the driver at index 0 supplies the colors.
        for (int i = 0; i < StickJsonData.Drivers.DataCount; i++)
        {
            if (StickJsonData.Drivers.GetData<ResourceDriverData>(i).VehicleSkinID == SpeedwayGameManager.Instance.sprintPlayerProfile.currentVehicleSkinID)
            {
                theDriverData = StickJsonData.Drivers.GetData<ResourceDriverData>(i);
                break;
            }
        }

        if (theDriverData == null)
        {
            theDriverData = StickJsonData.Drivers.GetData<ResourceDriverData>(0);
        }

        // Only the panel being shown is tinted, with Color1 to Color3 on its three images in
        // order.
        if (isVictory)
        {
            victorySticky[0].color = theDriverData.Color1;
            victorySticky[1].color = theDriverData.Color2;
            victorySticky[2].color = theDriverData.Color3;
        }
        else
        {
            failedSticky[0].color = theDriverData.Color1;
            failedSticky[1].color = theDriverData.Color2;
            failedSticky[2].color = theDriverData.Color3;
        }
    }

    public void CheckForDoubeRewardsAD()
    {
        // Handles three special-event formats, each with its own rewarded-video placement key.
        // When a video can be watched, the doubler shows twice seRewardAmount. Any other saved
        // format leaves the doubler object as it was.
        switch (savedFormat)
        {
            case RaceFormats.Elimination_Race:
                if (SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("double_rewards_special_event_2"))// eliminator
                {
                    seVictoryTokensDoublerObj.SetActive(true);
                    seVictoryTokensText_Double.text = (seRewardAmount * 2).ToString();

                }
                else
                {
                    seVictoryTokensDoublerObj.SetActive(false);
                }
                break;
            case RaceFormats.Revenge_Race:
                if (SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("double_rewards_special_event_3"))//revenge
                {
                    seVictoryTokensDoublerObj.SetActive(true);
                    seVictoryTokensText_Double.text = (seRewardAmount * 2).ToString();
                }
                else
                {
                    seVictoryTokensDoublerObj.SetActive(false);
                }
                break;
            case RaceFormats.Special_Event_4:
                if (SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("double_rewards_special_event_4"))//gauntlet
                {
                    seVictoryTokensDoublerObj.SetActive(true);
                    seVictoryTokensText_Double.text = (seRewardAmount*2).ToString();
                }
                else
                {
                    seVictoryTokensDoublerObj.SetActive(false);
                }
                break;
        }
    }

	private IEnumerator AddNuts(int startingNuts, int addAmount)
	{
		// Waits 0.6 s of unscaled time, then shows one count every 0.1 s, so it keeps running
		// while Time.timeScale is 0. The postfix increment shows the start value first: start 10
		// with add 3 shows 10, 11, 12.
		yield return new WaitForSecondsRealtime(0.6f);
		while (addAmount > 0)
		{
			nutsText.text = (startingNuts++).ToString();
			addAmount--;
			yield return new WaitForSecondsRealtime(0.1f);
		}
    }

	public void ActivareCollectButton(bool activate)
	{
		// Toggles whether the collect button responds to clicks; it stays visible either way.
		_collectButton.interactable = activate;
    }
}
