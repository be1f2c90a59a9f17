/*
 * One box card in the store. For the daily box it keeps a three-state display (Free, Ad,
 * UnAvailable), re-checked every frame against rewardsMan.hasCollectedLastDailyBox and the
 * "HasWatchedFreeGachaAd" pref, with a countdown while the free box is not active. Other boxes
 * show a price label and open the purchase popup through StoreUIV2.OpenBoxPopup.
 */
using System;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreBoxUIElement : MonoBehaviour
{
    public StoreUIV2 storeUI;
    public GameObject availableObj;
    public TextMeshProUGUI boxNameText;
    [SerializeField] private GameObject _adAvaliableBox;
    [SerializeField] private TextMeshProUGUI _adTimerText;
    public SkeletonGraphic boxSpine;
    public TextMeshProUGUI boxCostText;
    public Image boxCurrencyTypeImage;
    public GameObject boxUnavailableObj;
    public TextMeshProUGUI boxAvailableCountdownText;
    public TextMeshProUGUI boxDescriptionText;

    enum DailyBoxStates
    {
        Free,
        Ad,
        UnAvailable
    }

    /// <summary>
    /// Last state chosen by setupDailyBox; UpdateDailyBoxDisplay uses it to pick which countdown to
    /// update.
    /// </summary>
    private DailyBoxStates _currentDailyBoxState;
    /// <summary>
    /// True in the Free and Ad states and false in UnAvailable.
    /// </summary>
    public bool BoxAvailable { get; private set; } = false;

    private ResourceBoxesData boxDataRef;
    
    public void SetupBoxElement(ResourceBoxesData boxData)
    {
        boxDataRef = boxData;
        boxNameText.text = boxData.BoxName;
        if (boxDataRef.BoxType == RewardType.Daily_Box)
        {

            setupDailyBox();

        }
        else
        {
            // A price label is written only for boxes that cost something; otherwise the text is
            // left as it was.
            if (boxData.CurrencyPrice > 0)
            {
                boxCostText.text =
                    SpeedwayGameManager.Instance.rewardsMan.GetCurrencyIconString(boxData.PriceCurrencyType) + boxData.CurrencyPrice.ToString();
            }
            if (boxDescriptionText != null)
            {
                boxDescriptionText.text = boxData.StoreDescription;
            }
        }
        
    }

    /// <summary>
    /// The daily box opens the gacha directly; priced boxes open the popup, and a non-daily box
    /// priced 0 does nothing.
    /// </summary>
    public void BoxButtonClicked()
    {
        if (boxDataRef.BoxType == RewardType.Daily_Box)
        {
            SpeedwayGameManager.Instance.rewardsMan.OpenDailyGacha(true);
        }
        else
        {
            if(boxDataRef.CurrencyPrice > 0)
            {
                storeUI.OpenBoxPopup(boxDataRef);
                
            }
        }
    }

    void Update()
    {

        if (boxDataRef != null && boxDataRef.BoxType == RewardType.Daily_Box)
        {
            UpdateDailyBox();
        }
        
    }

    /// <summary>
    /// Reacts to changes in the active flag: it runs setup when the box becomes active and again
    /// when it stops, and while inactive it refreshes the countdown every frame.
    /// </summary>
    void UpdateDailyBox()
    {
        // check if daily box is active
        var oldDailyBoxActive = isDailyBoxActive;
        isDailyBoxActive = IsDailyBoxIsActive();

        if (isDailyBoxActive)
        {
            if (!oldDailyBoxActive)
            {
                SetDailyBoxActive();
            }
        }
        else
        {
            if (oldDailyBoxActive) setupDailyBox();
            UpdateDailyBoxDisplay();
        }


    }

    /// <summary>
    /// An active daily box is Free and clears the watched-ad pref. Otherwise the Ad state is used
    /// only if no ad was watched and a "free_box" rewarded video can play, and UnAvailable is the
    /// fallback. Both available states scroll the store to the box section.
    /// </summary>
    void setupDailyBox()
    {

        isDailyBoxActive = IsDailyBoxIsActive();
        if (isDailyBoxActive)
        {
            _currentDailyBoxState = DailyBoxStates.Free;
            dailyboxStateSetup(_currentDailyBoxState);
            StickPlayerPrefs.SetBool("HasWatchedFreeGachaAd", false);
            storeUI.storePageRef.GoToBoxStore();
        }
        else if (!StickPlayerPrefs.GetBool("HasWatchedFreeGachaAd", false) && SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.CanWatchRewardedVideo("free_box"))
        {
            _currentDailyBoxState = DailyBoxStates.Ad;
            dailyboxStateSetup(_currentDailyBoxState);
            storeUI.storePageRef.GoToBoxStore();
        }
        else
        {
            _currentDailyBoxState = DailyBoxStates.UnAvailable;
            dailyboxStateSetup(_currentDailyBoxState);
            UpdateDailyBoxDisplay();
        }


    }

    private void SetDailyBoxActive()
    {

        setupDailyBox();
        StickPlayerPrefs.SetBool("HasWatchedFreeGachaAd", false);

    }
    /// <summary>
    /// Value seen on the previous check, used by UpdateDailyBox to detect changes.
    /// </summary>
    private bool isDailyBoxActive = false;

    private bool IsDailyBoxIsActive() { return !SpeedwayGameManager.Instance.rewardsMan.hasCollectedLastDailyBox; }

    /// <summary>
    /// Hides all three state objects first, so only the chosen one is visible.
    /// </summary>
    void dailyboxStateSetup(DailyBoxStates state)
    {
        _adAvaliableBox.SetActive(false);
        availableObj.SetActive(false);
        boxUnavailableObj.SetActive(false);

        switch (state)
        {
            case DailyBoxStates.Ad:
                _adAvaliableBox.SetActive(true);
                BoxAvailable = true;
                break;
            case DailyBoxStates.Free:
                availableObj.SetActive(true);
                BoxAvailable = true;
                break;
            case DailyBoxStates.UnAvailable:
                boxUnavailableObj.SetActive(true);
                BoxAvailable = false;
                break;
        }
    }

    private void UpdateDailyBoxDisplay()
    {
        if (_currentDailyBoxState == DailyBoxStates.UnAvailable)
        {   
            // Counts down to the next daily collection in local time, truncated to whole seconds.
            var timeRemaining = SpeedwayGameManager.Instance.rewardsMan.nextDailyCollectionTime - DateTime.Now;
        
            boxAvailableCountdownText.text = SpeedwayTime.SecondsToHMSString((int)timeRemaining.TotalSeconds);
        }
        else if (_currentDailyBoxState == DailyBoxStates.Ad)
        {
    
            var timeRemaining = SpeedwayGameManager.Instance.rewardsMan.nextDailyCollectionTime - DateTime.Now;
            _adTimerText.text = SpeedwayTime.SecondsToHMSString((int)timeRemaining.TotalSeconds);
        }
        
    }

    public void DailyRewardAdWatch()
    {
        SpeedwayGameManager.Instance.apisdkMan.RewardedVideoMan.ShowRewardedVideoButtonClicked("free_box");
    }

    /// <summary>
    /// Marks the ad as watched so the next setup skips the Ad state and falls to UnAvailable unless
    /// the box is already active.
    /// </summary>
    public void DailyVideoWatched()
    {
        StickPlayerPrefs.SetBool("HasWatchedFreeGachaAd", true);
        setupDailyBox();
    }
}
