using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's currency counters and reward fly-ins. A reward is added to the player first (RewardManager); its
/// fly-in then counts the shown value up to it, token by token. Also the level-up popup, the box (gacha) opening
/// of earned and bought boxes, and the "not enough currency, go to the store" panel.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MetaRewardsUIHandler : MonoBehaviour
{
    [Header("Counters")]
    public TextMeshProUGUI softCurrencyText;
    public TextMeshProUGUI hardCurrencyText;
    public TextMeshProUGUI nutsText;
    public Image nutsFillBar;
    public TextMeshProUGUI levelText;
    public Button softCurrencyButton;
    public Button hardCurrencyButton;
    public GameObject m_nutsPanel;

    [Header("Fly-ins")]
    public NewCurrencySpawnerEffect softCurrencySpawner;
    public NewCurrencySpawnerEffect hardCurrencySpawner;
    public NewCurrencySpawnerEffect nutsSpawner;
    public NewCurrencySpawnerEffect nutsSpawner_FromBases;
    public NewCurrencySpawnerEffect xpSpawner;
    public Button buttonBlocker;

    [Header("Tile and part rewards")]
    public Tile rewardTile;
    public GameObject skinPartRewardObj;
    public Image skinPartRewardImage;
    public TextMeshProUGUI skinPartRewardText;

    [Header("Level up")]
    public GameObject levelUpPopupObj;
    public TextMeshProUGUI levelUpText;
    public Button levelUpCloseButton;

    [Header("Go to store")]
    public GameObject gotoStorePanel;
    public Image gotoStoreCurrencyImage;
    public Button gotoStoreButton;
    public Button gotoStoreCloseButton;

    [Header("Gacha")]
    public GachaUIPanel gachaUI;
    public string xpBoxArrayID = "rookieBoxArray";

    [System.NonSerialized] public int PreAddSkinShards;

    int currentSoftCurrencyValue;
    int hardCurrencyVal;
    int nutsVal;
    int shownLevel;
    Dictionary<RewardType, int> pendingTokens = new Dictionary<RewardType, int>();
    NewCurrencySpawnerEffect nutsTargetSpawner;
    bool holdGachaUntilBasesRewarded;
    bool gachaWaiting;

    public int CurrentSoftCurrencyValue { get { return currentSoftCurrencyValue; } }
    public int HardCurrencyVal { get { return hardCurrencyVal; } }

    RewardManager rewardsMan
    {
        get { return SpeedwayGameManager.Instance.rewardsMan; }
    }

    void Awake()
    {
        nutsTargetSpawner = nutsSpawner;

        NewCurrencySpawnerEffect[] spawners = { softCurrencySpawner, hardCurrencySpawner, nutsSpawner, nutsSpawner_FromBases, xpSpawner };
        for (int i = 0; i < spawners.Length; i++)
        {
            // Every fly-in has at least the standard token arrangement.
            if (spawners[i].spawnArrangement.Length == 0)
            {
                spawners[i].spawnArrangement = new TokenSpawnArrangement[] { TokenSpawnArrangement.Standard };
            }
        }

        softCurrencyButton.onClick.AddListener(OpenStore);
        hardCurrencyButton.onClick.AddListener(OpenStore);
        gotoStoreButton.onClick.AddListener(GoToStore);
        gotoStoreCloseButton.onClick.AddListener(CloseGotoStorePanel);
        levelUpCloseButton.onClick.AddListener(CloseLevelupPopup);

        levelUpPopupObj.SetActive(false);
        gotoStorePanel.SetActive(false);
        skinPartRewardObj.SetActive(false);
        buttonBlocker.gameObject.SetActive(false);
    }

    // ------------------------------------ { COUNTERS }--------------------------------------------

    /// <summary>Shows the player's currencies as they are, less what fly-ins still have to bring in.</summary>
    public void SetMetaRewardsUI()
    {
        rewardsMan.metaRewardsUIHandler = this;

        currentSoftCurrencyValue = rewardsMan.softCurrencyVal - Pending(RewardType.Soft_Currency);
        hardCurrencyVal = rewardsMan.hardCurrencyVal - Pending(RewardType.Hard_Currency);
        nutsVal = rewardsMan.currentXPVal - Pending(RewardType.Nuts);
        if (shownLevel == 0)
        {
            shownLevel = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
        }

        UpdateCounterTexts();
    }

    void UpdateCounterTexts()
    {
        softCurrencyText.text = RewardManager.ValueToAbbreviatedValue(currentSoftCurrencyValue);
        hardCurrencyText.text = RewardManager.ValueToAbbreviatedValue(hardCurrencyVal);

        int gachaTarget = rewardsMan.currentGachaReward != null ? rewardsMan.currentGachaReward.Gacha : 0;
        nutsText.text = nutsVal + "/" + gachaTarget;
        nutsFillBar.fillAmount = gachaTarget > 0 ? Mathf.Clamp01((float)nutsVal / gachaTarget) : 0f;

        levelText.text = shownLevel.ToString();
    }

    int Pending(RewardType rType)
    {
        int amount;
        pendingTokens.TryGetValue(rType, out amount);
        return amount;
    }

    /// <summary>Shows the map's reward UI on entering the map: counters, a level reached meanwhile, boxes earned.</summary>
    public void ShowRewardsUI()
    {
        gameObject.SetActive(true);
        SetMetaRewardsUI();
        CheckForLevelUp();

        if (!holdGachaUntilBasesRewarded)
        {
            OpenEarnedXPBoxes();
        }
    }

    /// <summary>Ends the rewards shown on the map after a race.</summary>
    public void EndMainMenuRewards()
    {
        buttonBlocker.gameObject.SetActive(false);
        skinPartRewardObj.SetActive(false);
        rewardTile.SetActive(false);

        SetMetaRewardsUI();
        CheckForLevelUp();
    }

    // ------------------------------------ { FLY-INS }--------------------------------------------

    /// <summary>Makes the counter of this currency visible for the fly-in that follows.</summary>
    public void PreWarmUIForTokens(RewardType rType)
    {
        if (rType == RewardType.Nuts)
        {
            m_nutsPanel.SetActive(true);
        }
        else if (rType == RewardType.Soft_Currency || rType == RewardType.Hard_Currency)
        {
            MetaMapManager.Instance.mapUIMan.constantPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>The nuts to come fly in from this place; openGachaNow false keeps a box earned meanwhile
    /// closed until OpenGachaOnlyAfterBasesCompleteRewarding.</summary>
    public void PrewarmRewardsUIForXP(TokenReceiveLocations fromLocation, bool openGachaNow)
    {
        m_nutsPanel.SetActive(true);

        switch (fromLocation)
        {
            case TokenReceiveLocations.From_Bases:
                nutsTargetSpawner = nutsSpawner_FromBases;
                break;
        }

        holdGachaUntilBasesRewarded = !openGachaNow;
    }

    public void OpenGachaOnlyAfterBasesCompleteRewarding()
    {
        holdGachaUntilBasesRewarded = false;
        nutsTargetSpawner = nutsSpawner;

        if (gachaWaiting)
        {
            gachaWaiting = false;
            OpenEarnedXPBoxes();
        }
    }

    public void ShowRewardsUIForCurrency(RewardType rType, int amount, Vector2 fromPos, bool showTokens = false)
    {
        if (amount <= 0)
        {
            return;
        }

        NewCurrencySpawnerEffect spawner = null;
        switch (rType)
        {
            case RewardType.Soft_Currency:
                spawner = softCurrencySpawner;
                break;
            case RewardType.Hard_Currency:
                spawner = hardCurrencySpawner;
                break;
            case RewardType.Nuts:
                spawner = nutsTargetSpawner;
                m_nutsPanel.SetActive(true);
                break;
            case RewardType.ExperiencePoints:
                spawner = xpSpawner;
                break;
        }

        if (spawner == null)
        {
            return;
        }

        pendingTokens[rType] = Pending(rType) + amount;
        spawner.rewardType = rType;
        spawner.metaUIHandler = this;
        spawner.SpawnItem(amount, fromPos, showTokens);
    }

    /// <summary>A fly-in token arrived: the counter goes up by its value.</summary>
    public void IncrementTokensVal(RewardType rType, int amount)
    {
        switch (rType)
        {
            case RewardType.Soft_Currency:
                currentSoftCurrencyValue += amount;
                break;
            case RewardType.Hard_Currency:
                hardCurrencyVal += amount;
                break;
            case RewardType.Nuts:
                nutsVal += amount;
                break;
        }

        pendingTokens[rType] = Mathf.Max(0, Pending(rType) - amount);
        UpdateCounterTexts();
    }

    /// <summary>All tokens of a fly-in arrived: the counter shows the player's value. Enough nuts open a box.</summary>
    public void TokensComplete(RewardType rType)
    {
        pendingTokens[rType] = 0;
        SetMetaRewardsUI();

        if (rType == RewardType.Nuts)
        {
            if (rewardsMan.CheckTokensForGacha())
            {
                SetMetaRewardsUI();

                if (holdGachaUntilBasesRewarded)
                {
                    gachaWaiting = true;
                }
                else
                {
                    OpenEarnedXPBoxes();
                }
            }
        }
        else if (rType == RewardType.ExperiencePoints)
        {
            CheckForLevelUp();
        }
    }

    public void RewardTile(GrabTilePieceItem tileItem)
    {
        if (tileItem == null)
        {
            return;
        }

        rewardTile.Initialise(tileItem);
        rewardTile.SetActive(true);
        rewardTile.PlayAnimation();
    }

    /// <summary>Shows the skin part won; parts beyond a complete skin come as soft currency.</summary>
    public void RewardSkinPart(SkinPartDisplayData skinData, int amount)
    {
        PreAddSkinShards = skinData.currentNumber;

        skinPartRewardObj.SetActive(true);
        skinPartRewardImage.sprite = skinData.itemRef.skinPartSprite;
        skinPartRewardText.text = skinData.currentNumber + " / " + skinData.skinData.PartTotals;

        ShowRewardsUIForCurrency(RewardType.Soft_Currency, amount, new Vector2(498f, 1024f), true);
    }

    // ------------------------------------ { LEVEL UP }--------------------------------------------

    void CheckForLevelUp()
    {
        int level = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
        if (level > shownLevel)
        {
            shownLevel = level;
            levelUpText.text = level.ToString();
            levelUpPopupObj.SetActive(true);
            UpdateCounterTexts();

            if (MetaMapManager.Instance.sectorHandler != null)
            {
                MetaMapManager.Instance.sectorHandler.UpdateSectors(false);
            }
        }
    }

    public void CloseLevelupPopup()
    {
        levelUpPopupObj.SetActive(false);
    }

    // ------------------------------------ { BOXES }--------------------------------------------

    /// <summary>Opens a box: its contents are given and the gacha screen shows.</summary>
    public void HandleGachaRewarding(string boxID)
    {
        gachaUI.ShowGacha(SpeedwayGameManager.Instance.roadTileMan.gachaAlgorithm.RewardBoxContents(boxID, false));

        MetaMapManager.Instance.mapUIMan.OpenGacha();
        MetaMapManager.Instance.mapUIMan.gachaPanel.EnableUIScreen();
    }

    /// <summary>Opens the boxes that collected nuts have earned.</summary>
    void OpenEarnedXPBoxes()
    {
        while (rewardsMan.xpBoxCount > 0)
        {
            rewardsMan.SpendReward(RewardType.XP_Box, 1);

            string arrayID = SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm ? "obBoxArray" : xpBoxArrayID;
            string boxID = rewardsMan.GetNextBoxForArray(arrayID);
            rewardsMan.AddReward_BoxFromArray(arrayID);

            if (!string.IsNullOrEmpty(boxID))
            {
                HandleGachaRewarding(boxID);
            }
        }
    }

    // ------------------------------------ { STORE }--------------------------------------------

    /// <summary>Not enough of this currency: offers the store.</summary>
    public void OpenGotoStorePanel(RewardType rType)
    {
        gotoStoreCurrencyImage.sprite = rewardsMan.GetCurrencySprite(rType);
        gotoStorePanel.SetActive(true);
    }

    public void CloseGotoStorePanel()
    {
        gotoStorePanel.SetActive(false);
    }

    public void GoToStore()
    {
        CloseGotoStorePanel();
        OpenStore();
    }

    void OpenStore()
    {
        MetaMapManager.Instance.mapUIMan.OpenStorePage();
    }
}
