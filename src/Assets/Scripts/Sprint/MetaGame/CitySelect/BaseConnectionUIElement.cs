/*
 * Drives one dock slot card on a city base's UI. The dock level is stored in StickPlayerPrefs
 * under cityBaseID + "_dock_unlocks_" + baseIndex, with startingLevel as the fallback. From that
 * level, whether an idle earner is attached and the state of sibling slots, ChooseActivePanel
 * picks one of five front panels and sets currentState. UpdateConnectionElement and UpdateUiStuff
 * fill those panels from the BaseIdleEarners values. UpgradeDock charges currency, grants XP and
 * logs analytics. DelayUIUpdate then waits for the dock animation before it saves the new level,
 * attaches or retunes the earner and refreshes every slot on every base panel. The flip region
 * swaps the front panels for back-side detail panels of the two connected states.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class BaseConnectionUIElement : MonoBehaviour
{
    /// <summary>
    /// Owning base panel: supplies baseRef.cityBaseID for the preference key, _maxUpgrades for data
    /// row indexing, and baseConUIElements, the sibling slots whose activated flags gate unlocking
    /// here.
    /// </summary>
    public SingleBaseUIObject baseUiRef;

    [Space]
    public RectTransform objRT;
    [Space]
    public GameObject connectWUpgrades;
    public GameObject unlockedNoCity;
    public GameObject notUnlockedCantUnlock;
    public GameObject connectedNoUpgrades;
    public GameObject lockedCanUnlock;
    [Space]
    public float startXForLeadObj;
    public float endXForLeadObj;
    
    [Space]
    public TextMeshProUGUI connectedCityNameText;
    public Image currentEarnFillBar;
    public RectTransform fillBarLeadRectTransform;
    public TextMeshProUGUI currentEarnText_Left;
    public TextMeshProUGUI currentEarnText_Right;
    public TextMeshProUGUI currentMaxText;
    public TextMeshProUGUI dockLevelText;
    public TextMeshProUGUI dockLevelNextText;
    [Space]
    public TextMeshProUGUI maxconnectedCityNameText;
    public Image maxcurrentEarnFillBar;
    public RectTransform maxfillBarLeadRectTransform;
    public TextMeshProUGUI maxcurrentEarnText_Left;
    public TextMeshProUGUI maxcurrentEarnText_Right;
    public TextMeshProUGUI maxdockLevelText;
    public TextMeshProUGUI maxMaxText;
    [Space]
    public TextMeshProUGUI unlockButtonText;

    /// <summary>
    /// Read by sibling slots in ChooseActivePanel: the slot at list position 3 being activated
    /// makes dock 5 unlockable, and position 4 does the same for dock 6.
    /// </summary>
    public bool activated = false;
    public BaseIdleEarners earnRef;

    public float currentDisplayVal;
    public float earningCapVal;

    /// <summary>
    /// Slot number used both in the preference key and in the idle-earn data row _maxUpgrades *
    /// (baseIndex - 1) + level; for example, _maxUpgrades 10 and baseIndex 5 start at row 40.
    /// </summary>
    public int baseIndex;

    /// <summary>
    /// Set only by ChooseActivePanel; while it is None, ChooseActivePanel returns at once and never
    /// moves it to another state.
    /// </summary>
    [SerializeField] private BaseStates currentState;

    public int startingLevel;
    public BaseStates CurrentState => currentState;
    public Button m_upgradeButton;
    public Button m_unlockButton;
    public Button m_openUpgradeCanvas; // ui open window button
    public GameObject m_urgentPanel;
    public SprintUIAnimationScript m_dockAni;

    /// <summary>
    /// flipped is set to true first because the back side is about to be shown; doInitialFlip makes
    /// the next OnEnable run InitialFlip, which plays the show-back-then-front sequence.
    /// </summary>
    public void ActivateConnectionElement(BaseIdleEarners idleEarnerRef) {
        earnRef = idleEarnerRef;
        activated = true;
        flipped = true;

        ChooseActivePanel();
        doInitialFlip = true;
    }

    /// <summary>
    /// Lets the initial flip coroutine start only once the object is active, since StartCoroutine
    /// needs an enabled MonoBehaviour.
    /// </summary>
    void OnEnable()
    {
        if (doInitialFlip)
        {
            InitialFlip();
        }
    }

    /// <summary>
    /// Lighter per-refresh update: it touches only the panel matching currentState and always uses
    /// the left earn label, while UpdateUiStuff chooses left or right by fill level. With no earner
    /// it does nothing.
    /// </summary>
    public void UpdateConnectionElement() {
        if(earnRef != null) {
            if (currentState == BaseStates.ConnectedCanUpgrade) {
                currentEarnText_Left.text = ((int)earnRef.currentEarnedAmount).ToString();
                currentEarnText_Right.text = ((int)earnRef.currentEarnedAmount).ToString();
                currentEarnText_Left.gameObject.SetActive(true);
                currentEarnText_Right.gameObject.SetActive(false);
                // Fill fraction is earned over cap; for example, 30 of 120 gives 0.25. The labels
                // cast to int, so 45.9 shows as 45.
                currentEarnFillBar.fillAmount = earnRef.currentEarnedAmount / earnRef.earningCap;
                currentMaxText.text = earnRef.earningCap.ToString();

                // Zero or negative time left means the earner has reached its cap, so the timer
                // text reads Full.
                if(earnRef.secondsRemaining > 0) {
                    flipTimeText_WUpgrades.text = SpeedwayTime.SecondsToHMSString(earnRef.secondsRemaining);
                } else {
                    flipTimeText_WUpgrades.text = "Full";
                }
            } else if (currentState == BaseStates.ConnectedMaxUpgrades) {
                maxcurrentEarnText_Left.text = ((int)earnRef.currentEarnedAmount).ToString();
                maxcurrentEarnText_Left.gameObject.SetActive(true);
                maxcurrentEarnText_Right.gameObject.SetActive(false);
                maxcurrentEarnFillBar.fillAmount = earnRef.currentEarnedAmount / earnRef.earningCap;
                maxMaxText.text = earnRef.earningCap.ToString();

                if (earnRef.secondsRemaining > 0)
                {
                    flipTimeText_NoUpgrades.text = SpeedwayTime.SecondsToHMSString(earnRef.secondsRemaining);
                }
                else
                {
                    flipTimeText_NoUpgrades.text = "Full";
                }
            }

            // Cached copy of the earned amount, read by other code rather than recomputed.
            currentDisplayVal = earnRef.currentEarnedAmount;
        }
    }

    /// <summary>
    /// Clearing earnRef before ChooseActivePanel rules out both connected branches, which need an
    /// earner, so the slot falls back to a locked or NotConnected panel.
    /// </summary>
    public void DeactivateConnectionElement() {
        activated = false;
        earnRef = null;

        // The urgent panel is switched off only if the slot was in the can-unlock state before the
        // new panel is chosen.
        if (currentState == BaseStates.LockedCanUpgrade) {
            // turn off the animation
            m_urgentPanel.SetActive(false);
        }

        ChooseActivePanel();
    }

    /// <summary>
    /// Hides all five front panels and both back sides, then enables exactly one front panel.
    /// Branch order: level at max with an earner, level between 1 and max with an earner, dock 6
    /// while dock 5 is still 0, docks 5 or 6 unlockable through a sibling, any other level 0, and
    /// anything else, which means a level above 0 with no earner or a level past max.
    /// </summary>
    public void ChooseActivePanel() {
        if (currentState == BaseStates.None) {
            return;
        }

        connectWUpgrades.SetActive(false);
        unlockedNoCity.SetActive(false);
        notUnlockedCantUnlock.SetActive(false);
        connectedNoUpgrades.SetActive(false);
        lockedCanUnlock.SetActive(false);

        backSideObj_WUpgrades.SetActive(false);
        backSideObj_NoUpgrades.SetActive(false);

        // Key example: cityBaseID A and baseIndex 2 read A_dock_unlocks_2, returning startingLevel
        // if nothing is stored.
        int currentLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, startingLevel);

        // connected, no upgrades
        if (currentLevel == baseUiRef._maxUpgrades && earnRef != null) {
            connectedNoUpgrades.SetActive(true);
            currentState = BaseStates.ConnectedMaxUpgrades;
            maxdockLevelText.text = currentLevel.ToString();
        } else if (currentLevel < baseUiRef._maxUpgrades && currentLevel > 0  && earnRef != null) {
            connectWUpgrades.SetActive(true);
            currentState = BaseStates.ConnectedCanUpgrade;
            dockLevelText.text = currentLevel.ToString();
            dockLevelNextText.text = (currentLevel + 1).ToString();
        } else if (currentLevel == 0 && StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + 5) == 0 && baseIndex == 6) {
            notUnlockedCantUnlock.SetActive(true);
            currentState = BaseStates.LockedCantUpgrade;
        } else if ((currentLevel == 0 && baseUiRef.baseConUIElements[3].activated && baseIndex == 5) || (currentLevel == 0 && baseUiRef.baseConUIElements[4].activated && baseIndex == 6)) {
            lockedCanUnlock.SetActive(true);
            currentState = BaseStates.LockedCanUpgrade;
        } else if (currentLevel == 0) {
            notUnlockedCantUnlock.SetActive(true);
            currentState = BaseStates.LockedCantUpgrade;
        } else {
            unlockedNoCity.SetActive(true);
            currentState = BaseStates.NotConnected;
        }
    }

    /// <summary>
    /// Level 0 is a purchase unlock priced from the slot's first data row. Any other level is
    /// priced from row base + currentLevel, so level 3 with _maxUpgrades 10 and baseIndex 2 reads
    /// row 13. The stored level is not changed here; DelayUIUpdate increments it after the
    /// animation.
    /// </summary>
    public void UpgradeDock() {
        int currentLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + this.baseIndex, startingLevel);
        
        if (currentLevel == 0) {
            ResourceIdleEarnData unlockResourceData;
            // Both branches read the same row and make the same calls; the unlock row is the
            // slot's first row, for example row 40 for dock 5 with _maxUpgrades 10.
            if (this.baseIndex == 5) {
                unlockResourceData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
                
                // cost of unlocked
                SpeedwayGameManager.Instance.rewardsMan.SpendReward(
                    unlockResourceData.CurrencyType, 
                    unlockResourceData.UpgradeCost, 
                    "DockPurchase",
                    baseUiRef.baseRef.cityBaseID);
                
                // add XP (fake)
                SpeedwayGameManager.Instance.rewardsMan.AddReward(
                    RewardType.ExperiencePoints, 
                    unlockResourceData.XPReward,
                    "DockPurchase",
                    baseUiRef.baseRef.cityBaseID);

                // XP ui
                SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(
                    RewardType.ExperiencePoints,
                    unlockResourceData.XPReward,
                    new Vector2(498f, 1024f),
                    false);
            } else {
                unlockResourceData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
            
                // spend the number of box keys to unlock
                SpeedwayGameManager.Instance.rewardsMan.SpendReward(
                    unlockResourceData.CurrencyType, 
                    unlockResourceData.UpgradeCost,
                    "DockPurchase",
                    baseUiRef.baseRef.cityBaseID);
                
                // add XP (fake)
                SpeedwayGameManager.Instance.rewardsMan.AddReward(
                    RewardType.ExperiencePoints, 
                    unlockResourceData.XPReward,
                    "DockPurchase",
                    baseUiRef.baseRef.cityBaseID);

                // XP ui
                SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(
                    RewardType.ExperiencePoints,
                    unlockResourceData.XPReward, 
                    new Vector2(498f, 1024f),
                    false);
            }
            
            // log events
            AnalyticsManager.Instance.LogEventWithParameters("Base_Dock_Added", new Dictionary<string,string>{
                {"BaseID", baseUiRef.baseRef.cityBaseID }
            }, true);
        } else {
            // The row keyed by the current level holds the cost and XP for moving to the next
            // level. The analytics below read earnRef.connectionRef, so this path needs an
            // attached earner.
            ResourceIdleEarnData upgradeResourceData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1) + currentLevel);
            
            // spend the number of box keys to unlock
            SpeedwayGameManager.Instance.rewardsMan.SpendReward(
                upgradeResourceData.CurrencyType, 
                upgradeResourceData.UpgradeCost,
                "DockUpgrade",
                baseUiRef.baseRef.cityBaseID);
                
            // add XP (fake)
            SpeedwayGameManager.Instance.rewardsMan.AddReward(
                RewardType.ExperiencePoints, 
                upgradeResourceData.XPReward,
                "DockUpgrade",
                baseUiRef.baseRef.cityBaseID);

            // XP ui
            SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(
                RewardType.ExperiencePoints,
                upgradeResourceData.XPReward,
                new Vector2(498f, 1024f),
                false);
            
            // log events
            AnalyticsManager.Instance.LogEventWithParameters("Base_Dock_Upgraded", new Dictionary<string,string>{
                {"BaseID", baseUiRef.baseRef.cityBaseID },
                {"CityID", earnRef.connectionRef.connectedBase.CityData.ID},
                { "UpgradeToLevel", upgradeResourceData.Level.ToString()}
            }, true);
        }

        // close bottom UI down
        baseUiRef.ClosePanels();
        
        // The level from before the purchase is passed on so that DelayUIUpdate applies the cap
        // and speed from the same row that set the price.
        StartCoroutine(DelayUIUpdate(currentLevel));
    }

    /// <summary>
    /// Full refresh of the current panel. It first updates the city panel's top bar, then fills
    /// front and back labels for the connected states, or the unlock cost and currency icon for the
    /// can-unlock state.
    /// </summary>
    public void UpdateUiStuff()
    {
        int currentLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, startingLevel);
        
        // call this in order to update the top bar that shows collected coins
        MetaMapManager.Instance.mapUIMan.cityUIPanel.UpdateIdleEarnUI();

        // if connected, we need to put stuff into the ui, like the earned value
        if (currentState == BaseStates.ConnectedCanUpgrade && earnRef != null) {
            // Also copies cap and earned amount into earningCapVal and currentDisplayVal so they
            // match what is shown.
            connectedCityNameText.text = earnRef.connectionRef.connectedBase.CityData.CityName;
            currentEarnFillBar.fillAmount = earnRef.currentEarnedAmount / earnRef.earningCap;
            // At a quarter full or less the number goes in the right-hand label, otherwise in the
            // left; for example, 20 of 100 is 0.2 and uses the right label.
            if ((earnRef.currentEarnedAmount / earnRef.earningCap) <= 0.25f)
            {
                currentEarnText_Right.text = ((int)earnRef.currentEarnedAmount).ToString();
                currentEarnText_Right.gameObject.SetActive(true);
                currentEarnText_Left.gameObject.SetActive(false);
            }
            else
            {
                currentEarnText_Left.text = ((int)earnRef.currentEarnedAmount).ToString();
                currentEarnText_Left.gameObject.SetActive(true);
                currentEarnText_Right.gameObject.SetActive(false);
            }
            currentMaxText.text = earnRef.earningCap.ToString();
            
            earningCapVal = earnRef.earningCap;
            currentDisplayVal = earnRef.currentEarnedAmount;

            flipLevelText_WUpgrades.text = currentLevel.ToString();
            // Distance shown is the number of tiles in the connection chain to the connected city.
            flipDistText_WUpgrades.text = earnRef.connectionRef.connectedChain.Count.ToString();
            flipCityNameText_WUpgrades.text = earnRef.connectionRef.connectedBase.CityData.CityName;
            flipSpeedText_WUpgrades.text = earnRef.earnTimePerTile_Seconds.ToString();
        } else if (currentState == BaseStates.ConnectedMaxUpgrades && earnRef != null) {
            maxconnectedCityNameText.text = earnRef.connectionRef.connectedBase.CityData.CityName;
            maxcurrentEarnFillBar.fillAmount = earnRef.currentEarnedAmount / earnRef.earningCap;
            if ((earnRef.currentEarnedAmount / earnRef.earningCap) <= 0.25f)
            {
                maxcurrentEarnText_Right.text = ((int)earnRef.currentEarnedAmount).ToString();
                maxcurrentEarnText_Right.gameObject.SetActive(true);
                maxcurrentEarnText_Left.gameObject.SetActive(false);
            }
            else
            {
                maxcurrentEarnText_Left.text = ((int)earnRef.currentEarnedAmount).ToString();
                maxcurrentEarnText_Left.gameObject.SetActive(true);
                maxcurrentEarnText_Right.gameObject.SetActive(false);
            }

            maxMaxText.text = earnRef.earningCap.ToString();

            earningCapVal = earnRef.earningCap;
            currentDisplayVal = earnRef.currentEarnedAmount;

            flipLevelText_NoUpgrades.text = currentLevel.ToString();
            flipDistText_NoUpgrades.text = earnRef.connectionRef.connectedChain.Count.ToString();
            flipCityNameText_NoUpgrades.text = earnRef.connectionRef.connectedBase.CityData.CityName;
            flipSpeedText_NoUpgrades.text = earnRef.earnTimePerTile_Seconds.ToString();
        // locked can unlock, so we need to setup the ui for how many keys we have
        } else if (currentState == BaseStates.LockedCanUpgrade) {
            // Both branches read the unlock row; baseIndex 5 sets the dock 5 currency icon on the
            // base panel, and any other index sets the dock 6 icon.
            int unlockCost;
            ResourceIdleEarnData unlockData;
            if (this.baseIndex == 5) {
                unlockData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
                unlockCost = unlockData.UpgradeCost;
                baseUiRef.dock5CurrencyImage.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(unlockData.CurrencyType);
            } else {
                unlockData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
                unlockCost = unlockData.UpgradeCost;
                baseUiRef.dock6CurrencyImage.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(unlockData.CurrencyType);
            }

            // The cost text is drawn white when the player holds at least the cost in that
            // currency, and red otherwise.
            if(SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(unlockData.CurrencyType) >= unlockData.UpgradeCost) {
                unlockButtonText.color = Color.white;
                unlockButtonText.text = unlockCost.ToString();
            } else {
                unlockButtonText.color = new Color32(241, 3, 10, 255);
                unlockButtonText.text = unlockCost.ToString();
            }
        }
    }

    /// <summary>
    /// Does nothing unless both the base panel and an earner are present. It registers this slot as
    /// the panel's activeConnection before handing over the next-level cost and city name.
    /// </summary>
    public void OpenUpgradePanel() {
        if (baseUiRef != null && earnRef != null) {
            int currentLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, startingLevel);
            // Same row that UpgradeDock charges for a non-zero level, so the cost shown matches
            // the cost spent.
            ResourceIdleEarnData nextLevelData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1) + currentLevel);
            baseUiRef.activeConnection = this;

            int upgradeCost = nextLevelData.UpgradeCost;

            baseUiRef.SetupUpgrade(upgradeCost, earnRef.connectedCityName, this.baseIndex);
        }
    }

    /// <summary>
    /// Registers this slot on the base panel and shows the cost and currency of the row for the
    /// stored level; at level 0 that is the unlock row UpgradeDock charges.
    /// </summary>
    public void OpenUnlockPanel() {
        int nextLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, startingLevel);
        ResourceIdleEarnData nextLevelData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1) + nextLevel);
        baseUiRef.activeConnection = this;
        baseUiRef.SetupUnlock(nextLevelData.UpgradeCost, nextLevelData.CurrencyType);
    }
    
    /// <summary>
    /// Gate for the unlock button: it opens the unlock panel if the player can afford the unlock
    /// row's cost, and otherwise opens the store panel for that currency.
    /// </summary>
    public void CheckUnlockPurchase() {
        int unlockCost;
        ResourceIdleEarnData unlockData;
        if (this.baseIndex == 5) {
            unlockData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
            unlockCost = unlockData.UpgradeCost;
        } else {
            unlockData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1));
            unlockCost = unlockData.UpgradeCost;
        }

        if (SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(unlockData.CurrencyType) >= unlockCost) {
            OpenUnlockPanel();
        } else {
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(unlockData.CurrencyType);
        }
    }

    /// <summary>
    /// Finishes a purchase after the dock animation. It saves level + 1, attaches the first
    /// possible earner on a first unlock, applies the new cap and speed on later upgrades, and
    /// redraws every slot on every base panel.
    /// </summary>
    IEnumerator DelayUIUpdate(int p_level)
    {
        // start animation
        m_dockAni.BeginAnimation();
        
        // wait for animation to end before next UI callback
        float timeDelay = 0f;
        // Waits for the animation's start delay plus its running time; the upgrade button stays
        // non-interactable for that whole period.
        timeDelay += m_dockAni.delayTimer;
        timeDelay += m_dockAni.animationTimer;
        
        m_upgradeButton.interactable = false;
        yield return new WaitForSeconds(timeDelay);

        // The stored level is read again here rather than reused from p_level before being
        // incremented and saved.
        int currentLevel = StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, startingLevel);
        currentLevel++;
        StickPlayerPrefs.SetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex, currentLevel);

        // check if unlocked
        if (StickPlayerPrefs.GetInt(baseUiRef.baseRef.cityBaseID + "_dock_unlocks_" + baseIndex) == 1 && baseUiRef.baseRef.possibleEarners.Count > 0) {
            // Reached only when the saved level is now exactly 1 and the base has possible
            // earners; the first of them is attached, set up, registered through idleMan, has its
            // chain lines redrawn, and starts with 0 earned.
            earnRef = baseUiRef.baseRef.possibleEarners[0];
            earnRef.SetupEarner(true, 0);
            activated = true;

            MetaMapManager.Instance.idleMan.SetupEarnersForConnections();
            for (var i = 0; i < earnRef.connectionRef.connectedChain.Count; i++)
            {
                earnRef.connectionRef.connectedChain[i].thisTile.grabTileAnimation.UpdateLineAppearance(false);
            }
            earnRef.currentEarnedAmount = 0;
            
        }
        
        // Later upgrades use p_level, the pre-increment level, so going from level 2 to 3 reads
        // row base + 2, the same row that priced the upgrade.
        if (currentLevel > 1 && earnRef != null)
        {
            ResourceIdleEarnData resourceData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(baseUiRef._maxUpgrades * (baseIndex - 1) + p_level);
            earnRef.earningCap = resourceData.Cap;
            earnRef.earnTimePerTile_Seconds = resourceData.Speed;
            earnRef.SetupEarner(false, 0);
        }

        // upadte ui
        for (int i = 0; i < MetaMapManager.Instance.mapUIMan.cityUIPanel.BaseUIOBJ.Count; i++) {
            // Every slot on every base is recomputed because a change here can flip a sibling's
            // activated-based unlock state.
            for (int j = 0; j < MetaMapManager.Instance.mapUIMan.cityUIPanel.BaseUIOBJ[i].baseConUIElements.Count; j++) {
                
                MetaMapManager.Instance.mapUIMan.cityUIPanel.BaseUIOBJ[i].baseConUIElements[j].ChooseActivePanel();
                MetaMapManager.Instance.mapUIMan.cityUIPanel.BaseUIOBJ[i].baseConUIElements[j].UpdateUiStuff();
            }
        }

        m_upgradeButton.interactable = true;
    }

    #region Flip Animation Code

    // when a city connects and has units, animates the panel flip
    // these 2 	classes store what the ui prefab looks like on each side of the flip
    [Header("Back side info")]
    public GameObject backSideObj_WUpgrades;
    /// <summary>
    /// Back-side labels for the ConnectedCanUpgrade state, filled by UpdateUiStuff and
    /// UpdateConnectionElement.
    /// </summary>
    public TextMeshProUGUI flipLevelText_WUpgrades;
    public TextMeshProUGUI flipTimeText_WUpgrades;
    public TextMeshProUGUI flipDistText_WUpgrades;
    public TextMeshProUGUI flipCityNameText_WUpgrades;
    public TextMeshProUGUI flipSpeedText_WUpgrades;

    [Space]
    public GameObject backSideObj_NoUpgrades;
    /// <summary>
    /// Back-side labels for the ConnectedMaxUpgrades state.
    /// </summary>
    public TextMeshProUGUI flipLevelText_NoUpgrades;
    public TextMeshProUGUI flipTimeText_NoUpgrades;
    public TextMeshProUGUI flipDistText_NoUpgrades;
    public TextMeshProUGUI flipCityNameText_NoUpgrades;
    public TextMeshProUGUI flipSpeedText_NoUpgrades;

    /// <summary>
    /// True while the back side is showing; FlipPanel reads it to pick which way to flip.
    /// </summary>
    bool flipped = false;

    [Header("Flip animations")]
    public SprintUIAnimationScript flipToBackAni;
    public SprintUIAnimationScript flipToFrontAni;
    public SprintUIAnimationScript initialFlipAni;

    /// <summary>
    /// Set by ActivateConnectionElement and read by OnEnable.
    /// </summary>
    bool doInitialFlip = false;


    // used for the inital city load after connections are made, just flips to the backside, then flips back
    void InitialFlip() {
        // Slots without an earner have no back side, so no flip is started.
        if (earnRef != null)
        {
            StartCoroutine(InitialFlipAnimation());
        }
    }

    // called by the city ui scrolling or by the animation below
    public void FlipPanel() {
        // Plays the flip animation for the current side at once; FlipPanelAnimation swaps the
        // panel contents once that animation's time has passed.
        if (earnRef != null) {
            if (flipped) {
                flipToFrontAni.BeginAnimation();
            } else {
                flipToBackAni.BeginAnimation();
            }

            StartCoroutine(FlipPanelAnimation());
        }
    }

    /// <summary>
    /// The flag is toggled only after the wait, so a second FlipPanel during the animation reads
    /// the same value and plays the same direction.
    /// </summary>
    IEnumerator FlipPanelAnimation() {
        // flip panel
        if (flipped) {
            // wait until flip animation has finished
            yield return new WaitForSeconds(flipToFrontAni.animationTimer);
            // Going to the front, ChooseActivePanel hides the back sides and restores the right
            // front panel, and UpdateUiStuff refills its values.
            ChooseActivePanel();
            UpdateUiStuff();
        } else {
            // wait until flip animation has finished
            yield return new WaitForSeconds(flipToBackAni.animationTimer);

            // Going to the back, all front panels are hidden; only the two connected states have a
            // back side, so any other state shows no panel.
            connectWUpgrades.SetActive(false);
            unlockedNoCity.SetActive(false);
            notUnlockedCantUnlock.SetActive(false);
            connectedNoUpgrades.SetActive(false);
            lockedCanUnlock.SetActive(false);

            if (currentState == BaseStates.ConnectedCanUpgrade) {
                backSideObj_WUpgrades.SetActive(true);
            } else if (currentState == BaseStates.ConnectedMaxUpgrades) {
                backSideObj_NoUpgrades.SetActive(true);
            }
        }
        flipped = !flipped;
    }


    /// <summary>
    /// Shows the back side at once, then waits for the initial flip's delay and length plus the
    /// flip-to-back length before returning to the front panel chosen by ChooseActivePanel.
    /// </summary>
    IEnumerator InitialFlipAnimation() {
        // show back
        connectWUpgrades.SetActive(false);
        unlockedNoCity.SetActive(false);
        notUnlockedCantUnlock.SetActive(false);
        connectedNoUpgrades.SetActive(false);
        lockedCanUnlock.SetActive(false);

        if (currentState == BaseStates.ConnectedCanUpgrade) {
            backSideObj_WUpgrades.SetActive(true);
        } else if (currentState == BaseStates.ConnectedMaxUpgrades) {
            backSideObj_NoUpgrades.SetActive(true);
        }

        initialFlipAni.BeginAnimation();

        // wait until flip animation has finished
        float waitTime = initialFlipAni.currentDelayTimer + initialFlipAni.animationTimer + flipToBackAni.animationTimer;
        yield return new WaitForSeconds(waitTime);

        // The front is now showing, so the next FlipPanel flips to the back.
        flipped = false;

        // once flipped back, make sure we're setting the states
        ChooseActivePanel();
    }

    #endregion
}
