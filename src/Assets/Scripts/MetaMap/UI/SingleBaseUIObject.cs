/*
 * Runs one base's station panel. SetupBaseUI reads the level cap, can spawn six connection rows,
 * numbers them from 1, and closes both panels. SetupUpgrade and SetupUnlock fill a panel from the
 * idle-earn data or the given cost, register this object as the city panel's current base UI, and
 * store the cost and currency. PurchaseUpgrade and UpdateUnlockText later re-check that stored
 * cost against the player's balance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SingleBaseUIObject : MonoBehaviour
{
    [NonSerialized]
    public CityBaseTileHandler baseRef;
    public TextMeshProUGUI baseNameText, totalTimeText;
    public BaseConnectionUIElement baseElementPrefab;
    public Transform baseObjectsParent;
    public bool doSpawn;
    public float startY, yPerItem;
    /// <summary>
    /// Number of upgrade levels per station, from the max_base_levels constant; it also sets the
    /// row stride of each station's block in the idle-earn data.
    /// </summary>
    public int _maxUpgrades;

    public GameObject unlockPanel, upgradePanel;
    public TextMeshProUGUI unlockCostText, upgradeCurrentLevelText, upgradeCurrentCapText, upgradeNextLevelText, upgradeNextCapText, upgradeCostText, upgradeBaseNameText, upgradeCityNameText, upgradeCurrentSpeedText, upgradeUpgradeSpeedText;
    public Button upgradeButton;
    public TextMeshProUGUI upgradeButtonText;
    private Color32 redColor = new Color32(241, 3, 10, 255);
    
    /// <summary>
    /// Connection whose UpgradeDock runs on a successful purchase; it must be assigned before
    /// PurchaseUpgrade is called.
    /// </summary>
    public BaseConnectionUIElement activeConnection;
    public Image currentCapImage, gotoCurrentCapImage, currentSpeedImage, gotoSpeedImage;

    /// <summary>
    /// Cost and currency saved by the last SetupUpgrade or SetupUnlock, and re-checked at purchase
    /// time and on text refresh.
    /// </summary>
    public int currentCost;
    private RewardType _rewardType;
    public Image dock5CurrencyImage, dock6CurrencyImage;

    // -- NEW UNLOCK STATION UI -- //
    [SerializeField] private RectTransform _unlockPanel;
    [SerializeField] private TextMeshProUGUI _unlockCostText;


    public List<BaseConnectionUIElement> baseConUIElements = new List<BaseConnectionUIElement>();

    public void SetupBaseUI()
    {
        // int.Parse throws if the constant is not an integer string.
        _maxUpgrades = int.Parse(StickJsonData.Constants.Get("max_base_levels").Value);
        
        if (doSpawn)
        {
            // Rows stack downward from startY. For example, startY 300 and yPerItem 120 give 300,
            // 180, 60, -60, -180 and -300. Each call with doSpawn set adds six more rows.
            for (int i = 0; i < 6; i++)
            {
                var newObj = Instantiate(baseElementPrefab, baseObjectsParent);
                baseConUIElements.Add(newObj);
                newObj.objRT.anchoredPosition = new Vector2(0, startY - (yPerItem * i));
                newObj.gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < baseConUIElements.Count; i++)
        {
            // Indices are 1-based and cover every row in the list, including any assigned in the
            // inspector.
            baseConUIElements[i].baseIndex = i + 1;
        }

        ClosePanels();
    }

    public void ClosePanels()
    {
        _unlockPanel.gameObject.SetActive(false);
        upgradePanel.SetActive(false);
    }


    public void SetupUpgrade(int cost, string cityName, int cityIndex)
    {
        upgradePanel.SetActive(true);
        // The level is stored per base and station under the base ID, the "_dock_unlocks_" text
        // and the station index.
        var levelReached = StickPlayerPrefs.GetInt(baseRef.cityBaseID + "_dock_unlocks_" + cityIndex);

        upgradeCurrentLevelText.text = levelReached.ToString();
        upgradeNextLevelText.text = (levelReached + 1).ToString();

        // Each station owns a block of _maxUpgrades rows. For example, with 10 levels, station 2
        // at level 3 reads row 12 for the current level and row 13 for the next.
        var col = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(_maxUpgrades * (cityIndex - 1) + (levelReached-1));
        var colNext = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(_maxUpgrades * (cityIndex-1) + (levelReached));
        
        // Both cap and speed texts show the next level's gains; the current row supplies only the
        // fills and the currency.
        upgradeCurrentCapText.text = "+" + colNext.CapGain + "%";

        MetaMapManager.Instance.mapUIMan.cityUIPanel.currentBaseUI = this;

        upgradeCostText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(col.CurrencyType) + cost.ToString();
        currentCost = cost;
        
        upgradeBaseNameText.text = baseRef.CityData.CityName;
        upgradeCityNameText.text = cityName;
        upgradeCurrentSpeedText.text = "+" + colNext.SpeedGain + "%";
        
        currentCapImage.fillAmount = col.CapFill;
        gotoCurrentCapImage.fillAmount = colNext.CapFill;
        currentSpeedImage.fillAmount = col.SpeedFill;
        gotoSpeedImage.fillAmount = colNext.SpeedFill;
        
        _rewardType = col.CurrencyType;

        // White when the balance covers the cost, red otherwise.
        if (cost <= SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(col.CurrencyType))
        {
            upgradeButtonText.color = Color.white;
        }
        else
        {
            upgradeButtonText.color = redColor;
        }
    }

    /// <summary>
    /// Re-checks the balance at press time. If the player can afford it and a current base UI is
    /// registered, it closes the panel and upgrades the connection; otherwise it opens the store
    /// panel for that currency.
    /// </summary>
    public void PurchaseUpgrade()
    {
        if (currentCost <= SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(_rewardType))
        {
            if (MetaMapManager.Instance.mapUIMan.cityUIPanel.currentBaseUI != null)
            {
                upgradePanel.SetActive(false);
                activeConnection.UpgradeDock();
            }
        }
        else
        {
            MetaMapManager.Instance.metaRewardsUI.OpenGotoStorePanel(_rewardType);
        }
    }

    public void SetupUnlock(int cost, RewardType rewardType)
    {
        _unlockPanel.gameObject.SetActive(true);
        MetaMapManager.Instance.mapUIMan.cityUIPanel.currentBaseUI = this;

        _unlockCostText.text = SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(rewardType) + cost.ToString();
        currentCost = cost;
        _rewardType = rewardType;

        if (cost <= SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(rewardType))
        {
            _unlockCostText.color = Color.white;
        }
        else
        {
            _unlockCostText.color = redColor;
        }
    }

    /// <summary>
    /// Recolours the unlock cost from the stored cost and currency, so it can be called after the
    /// balance changes without calling SetupUnlock again.
    /// </summary>
    public void UpdateUnlockText()
    {
        if (currentCost <= SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(_rewardType))
        {
            _unlockCostText.color = Color.white;
        }
        else
        {
            _unlockCostText.color = redColor;
        }
    }


}
