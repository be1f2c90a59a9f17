/*
 * Drives the main menu screen: each time it opens it refreshes the notification badges for new
 * tiles, collectable achievements, skin parts and the daily box from the shared game managers,
 * then opens the box slots. Several badges are forced off while the player is in permanent
 * onboarding. OpenMainMenuStandard adds a staged ratings prompt and an upsell check on top of that
 * refresh. The tab handlers ask the map UI manager to open a panel and switch the matching
 * "selected" highlight. The skin loop records a skin ID that OpenGarageMenu later uses to scroll
 * the garage to that skin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenuPanelUI : SprintUIScreen
{
    [Header("References")]
    public MetaMapUIManager mapUIMan;

    [Header("Main Menu UI")]
    public Button editModeButton;
    public Button settingsButton;
    public GameObject settingsButtonSelected;
    public Button garageButton;
    public GameObject garageButtonSelected;
    public Button achievementsButton;
    public GameObject achievementButtonSelected;
    public Button storeButton;
    public GameObject storeButtonSelected;

    [Space]
    public OffScreenMapIndicators offScreenIndicators;

    [Space]
    public GameObject newTileEarnedNotiObj;

    [Space]
    public GameObject newAchievementNotiObj;
    public TextMeshProUGUI achieveCountText;

    [Space]
    public GameObject firstSkinNotiObj;

    [Space]
    public GameObject newSkinEarnedNotiObj;

    [Space]
    public RatingsPromptUI ratingsUI;

    private string skinIDToScrollTo;

    public IAPUpsells upsellsScript;

    [Space]
    public NotificationsUI notificationUI;

    [Header("Box Slot")]
    public GameObject dailyBoxNotif;

    [Space]
    public BoxSlotsUI boxSlotUI;

    /// <summary>
    /// Opens the screen before the ratings check, so any prompt is raised over a screen that is
    /// already shown.
    /// </summary>
    public void OpenMainMenuStandard()
    {
        EnableUIScreen();

        CheckShowRatingsPrompt();

        //IAP upsells - 12/16/19
        upsellsScript.CheckForUpsell();
    }

    public override void EnableUIScreen()
    {
        base.EnableUIScreen();

        // Cleared first, so the badge shows only if the loop finds a tile item with new tiles; the
        // loop stops at the first match.
        newTileEarnedNotiObj.SetActive(false);
        for (int i = 0; i < SpeedwayGameManager.Instance.roadTileMan.allTileItems.Count; i++)
        {
            if (SpeedwayGameManager.Instance.roadTileMan.allTileItems[i].hasNewTiles && 
                !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
            {
                newTileEarnedNotiObj.SetActive(true);
                break;
            }
        }

        // Unlike UpdateAcheivementNotif, this check does not look at onboarding, so the badge can
        // show during onboarding.
        int achieveToCollect = SpeedwayGameManager.Instance.achievementsManager.AchievementsReadyToCollect();
        if (achieveToCollect > 0)
        {
            newAchievementNotiObj.SetActive(true);

            achieveCountText.text = achieveToCollect.ToString();
        }
        else
        {
            newAchievementNotiObj.SetActive(false);
        }


        SpeedwayGameManager.Instance.skinQuestsManager.UpdateQuests();


        // These flags and skinIDToScrollTo are rebuilt from scratch on every open, so a skin found
        // on an earlier open is forgotten unless it is still flagged.
        bool showedSkinComplete = false;
        bool showedFirstSkin = false;
        skinIDToScrollTo = string.Empty;


        for (int i = 0; i < SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Count; i++)
        {
            SkinPartDisplayData item = SpeedwayGameManager.Instance.rewardsMan.skinDisplayData[i];

            //no point on checking if these skins are already earned
            if (SpeedwayGameManager.Instance.sprintPlayerProfile.ownedVehicleSkinIDs.Exists(x => x == item.itemRef.skinID))
            {
                //do nothing
            }
            else
            {
                // Once any unowned skin has all its parts, showedSkinComplete stays true. It also
                // forces showedFirstSkin to false for every later item. For example, skin A just
                // received its first part and is followed by a complete skin B: showedFirstSkin
                // goes true, then false. skinIDToScrollTo stays A.
                if (item.currentNumber >= item.skinData.PartTotals)
                {
                    showedSkinComplete = true;
                    showedFirstSkin = false;
                }
                else
                {
                    if(item.justReceivedFirstPart)
                    {
                        // If several skins qualify, the last one in list order wins. The ID is
                        // kept even when showedFirstSkin ends up false.
                        skinIDToScrollTo = item.itemRef.skinID;
                        showedFirstSkin = !showedSkinComplete;
                    }
                }
            }
        }

        if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            newSkinEarnedNotiObj.SetActive(showedSkinComplete);
            firstSkinNotiObj.SetActive(showedFirstSkin);
        }
        else
        {
            newSkinEarnedNotiObj.SetActive(false);
            firstSkinNotiObj.SetActive(false);
        }


        offScreenIndicators.gameObject.SetActive(true);
        offScreenIndicators.SetupOffScreenIndicators();


        // During onboarding this falls to the else branch, so the ad-based condition alone can
        // still light the badge.
        if (!SpeedwayGameManager.Instance.rewardsMan.hasCollectedLastDailyBox && !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            dailyBoxNotif.SetActive(true);
        }
        else
        {
            if (!StickPlayerPrefs.GetBool("HasWatchedFreeGachaAd", false) &&
                SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("free_box"))
            {
                dailyBoxNotif.SetActive(true);
            }
            else
            {
                dailyBoxNotif.SetActive(false);
            }
        }

        boxSlotUI.OpenBoxSlots();

        // All tab highlights are reset, because returning to the main menu means no tab is
        // selected.
        settingsButtonSelected.SetActive(false);
        storeButtonSelected.SetActive(false);
        achievementButtonSelected.SetActive(false);
        garageButtonSelected.SetActive(false);

        if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            notificationUI.CheckNotifications();
        }
    }

    /// <summary>
    /// The indicators are hidden before the base disable, and the box slots are closed after it.
    /// </summary>
    public override void DisableUIScreen()
    {
        offScreenIndicators.gameObject.SetActive(false);
        base.DisableUIScreen();

        boxSlotUI.CloseBoxSlots();
    }

    /// <summary>
    /// Listeners are added on every enable, so OnDisable must remove them. Otherwise each re-enable
    /// would stack another handler on the same click. The settings button is not wired here.
    /// </summary>
    void OnEnable()
    {
        achievementsButton.onClick.AddListener(OpenAchievementsMenu);
        garageButton.onClick.AddListener(OpenGarageMenu);
        editModeButton.onClick.AddListener(OpenEditUI);
        storeButton.onClick.AddListener(OpenStore);
    }
    void OnDisable()
    {
        achievementsButton.onClick.RemoveAllListeners();
        garageButton.onClick.RemoveAllListeners();
        editModeButton.onClick.RemoveAllListeners();
        storeButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Only one stage is checked per call. A later stage is looked at only once the earlier stage's
    /// flag is set, so at most one prompt opens per call and each stage opens at most once. Each
    /// threshold is parsed as an integer from a constants entry. If a stage's level is not yet
    /// reached, nothing is shown and that stage is checked again on the next open.
    /// </summary>
    void CheckShowRatingsPrompt()
    {
        // Closed first so that, when no stage qualifies, the prompt does not stay open from an
        // earlier call.
        ratingsUI.ClosePrompt();

        if (!StickPlayerPrefs.GetBool("RatingsPromptShown_1", false))
        {
            float playerLvl = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
            if (playerLvl >= int.Parse(StickJsonData.Constants.Get("ratings_prompt_1").Value))
            {
                //open the ratings prompt
                ratingsUI.OpenPrompt();

                //mark this level we've shown this prompt
                StickPlayerPrefs.SetBool("RatingsPromptShown_1", true);
            }
        }
        else if (!StickPlayerPrefs.GetBool("RatingsPromptShown_2", false))
        {
            float playerLvl = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
            if (playerLvl >= int.Parse(StickJsonData.Constants.Get("ratings_prompt_2").Value))
            {
                //open the ratings prompt
                ratingsUI.OpenPrompt();

                //mark this level we've shown this prompt
                StickPlayerPrefs.SetBool("RatingsPromptShown_2", true);
            }
        }
        else if (!StickPlayerPrefs.GetBool("RatingsPromptShown_3", false))
        {
            float playerLvl = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
            if (playerLvl >= int.Parse(StickJsonData.Constants.Get("ratings_prompt_3").Value))
            {
                //open the ratings prompt
                ratingsUI.OpenPrompt();

                //mark this level we've shown this prompt
                StickPlayerPrefs.SetBool("RatingsPromptShown_3", true);
            }
        }
    }

    public void OpenEditUI()
    {
        mapUIMan.OpenEditUI();
    }
    public void OpenAchievementsMenu()
    {
        mapUIMan.OpenAchievementsPanel();

        settingsButtonSelected.SetActive(false);
        storeButtonSelected.SetActive(false);
        achievementButtonSelected.SetActive(true);
        garageButtonSelected.SetActive(false);
    }

    /// <summary>
    /// When a first-part skin was recorded, the garage is scrolled to it before the panel opens.
    /// Its justReceivedFirstPart flag is then cleared, so the next EnableUIScreen pass no longer
    /// picks it. The lookup matches on skinData.SkinID.
    /// </summary>
    public void OpenGarageMenu()
    {
        if (skinIDToScrollTo != string.Empty)
        {
            mapUIMan.garagePanel.menuGarageMan.MoveToSpecificSkin(skinIDToScrollTo);

            SpeedwayGameManager.Instance.rewardsMan.skinDisplayData.Find(x => x.skinData.SkinID == skinIDToScrollTo).justReceivedFirstPart = false;
            firstSkinNotiObj.SetActive(false);
        }

        mapUIMan.OpenGaragePanel();

        settingsButtonSelected.SetActive(false);
        storeButtonSelected.SetActive(false);
        achievementButtonSelected.SetActive(false);
        garageButtonSelected.SetActive(true);
    }

    public void OpenStore()
    {
        mapUIMan.OpenStorePage();

        settingsButtonSelected.SetActive(false);
        storeButtonSelected.SetActive(true);
        achievementButtonSelected.SetActive(false);
        garageButtonSelected.SetActive(false);
    }

    /// <summary>
    /// Only moves the highlight; it opens no panel.
    /// </summary>
    public void OpenSettings()
    {
        settingsButtonSelected.SetActive(true);
        storeButtonSelected.SetActive(false);
        achievementButtonSelected.SetActive(false);
        garageButtonSelected.SetActive(false);
    }

    public void DisableAllButtons()
    {
        editModeButton.interactable = false;
        settingsButton.interactable = false;
        garageButton.interactable = false;
        achievementsButton.interactable = false;
        storeButton.interactable = false;
        settingsButton.interactable = false;
    }
    public void EnableAllButtons()
    {
        editModeButton.interactable = true;
        settingsButton.interactable = true;
        garageButton.interactable = true;
        achievementsButton.interactable = true;
        storeButton.interactable = true;
        settingsButton.interactable = true;
    }


    /// <summary>
    /// Refreshes just the achievement badge without rerunning the whole EnableUIScreen pass, and
    /// here the badge stays hidden during onboarding.
    /// </summary>
    public void UpdateAcheivementNotif()
    {
        int achieveToCollect = SpeedwayGameManager.Instance.achievementsManager.AchievementsReadyToCollect();
        if (achieveToCollect > 0 && !SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            newAchievementNotiObj.SetActive(true);

            achieveCountText.text = achieveToCollect.ToString();
        }
        else
        {
            newAchievementNotiObj.SetActive(false);
        }
    }
}
