/*
 * Decides when to show a one-off upsell panel on the meta map, then runs that panel through to
 * purchase or dismissal. CheckForUpsell is public and also runs when the O key is pressed. It
 * first applies a cooldown measured from level load, then tries a token offer, then the most
 * expensive affordable currency box, and shows at most one. Each TriggerUpsell overload fills its
 * own panel, hides the other two, records the offer as active and restarts the cooldown. The buy
 * and cancel handlers log an analytics event, mark the offer as used in StickPlayerPrefs under
 * "Upsell_<id>_Used" and hand the helper panel back to the main menu screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class IAPUpsells : SprintUIScreen
{
	public MetaMapUIManager metaMapUIMan;

	[NonSerialized]
	public string currentCurrencyID;

	/// <summary>
	/// Bypasses the purchase-history, token-balance and level checks, so the first unused token
	/// offer in data order is shown.
	/// </summary>
	public bool ignoreIAPChecks;
	/// <summary>
	/// Lets boxes already marked as used be offered again.
	/// </summary>
	public bool ignoreBoxChecks;
	public bool ignoreTileChecks;

	/// <summary>
	/// Time.timeSinceLevelLoad when the last upsell was shown. It is zero until then, so the first
	/// wait counts from level load.
	/// </summary>
	private float sessionUpsellCooldown = 0f;
	/// <summary>
	/// False until the first upsell is shown; while false, firstCooldownTime is used instead of
	/// cooldownTime.
	/// </summary>
	private bool doneFirstCooldown = false;
	private float firstCooldownTime = 0f;
	private float cooldownTime = 0f;

	#region Upsell UI Vars
	[Header("Token Upsell UI References")]
	public GameObject tokenUpsellObj;
	public Image tokenDisplayImage;
	public TextMeshProUGUI tokenText;
	public GameObject savingsPercentageObj;
	public TextMeshProUGUI savingPercentageText;
	public TextMeshProUGUI priceText;
	/// <summary>
	/// Start point passed to the rewards UI when granting purchased tokens.
	/// </summary>
	public Vector2 currencyFromPos;

	[NonSerialized]
	public ResourceUpsellData activeUpsellData;
	public GameObject purchasePendingObj;
	#endregion
	[Header("Box Upsell UI References")]
	public GameObject boxUpsellObj;
	public TextMeshProUGUI boxNameText;
	public Image boxImage;
	public TextMeshProUGUI boxDescriptionText;
	public TextMeshProUGUI boxCostText;
	public Image boxCurrencyIcon;
	private ResourceBoxesData activeBoxData;

	[Header("Tile Upsell UI References")]
	public StorePageV2 storePageRef;
	public GameObject tileUpsellObj;
	public TextMeshProUGUI tileNameText;
	[SerializeField] private Tile tile;
	public TextMeshProUGUI tileDescText;
	public TextMeshProUGUI tileCostText;
	public Image tileCurrencyIcon;
	private ResourceDailyDealData activeTileData;
	/// <summary>
	/// The tile piece shown by the tile upsell, kept so BuyTileUpsell can add that same piece to
	/// the player.
	/// </summary>
	private GrabTilePieceItem grabTileRef;

	private void Start()
	{
		// Config values are multiplied by 60, so they are read as minutes and stored as seconds to
		// match Time.timeSinceLevelLoad; float.Parse throws if a value is not a number. Example:
		// "2" gives 120 seconds.
		firstCooldownTime = float.Parse(StickJsonData.Constants.Get("first_upsell_cooldown").Value) * 60f;
		cooldownTime = float.Parse(StickJsonData.Constants.Get("upsell_cooldown").Value) * 60f;
	}

	private void Update()
	{
		// Keyboard shortcut that runs the upsell check directly; the check still applies the
		// onboarding and cooldown rules.
		if (Input.GetKeyDown(KeyCode.O))
		{
			CheckForUpsell();
		}
	}

	public void CheckForUpsell()
	{
		// No upsell is considered while the permanent onboarding flag is set.
		if (!SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
		{
			var cooldownCheck = cooldownTime;
			if (!doneFirstCooldown)
			{
				cooldownCheck = firstCooldownTime;
			}
			// Example: with a 120 second first cooldown nothing shows before 120 s. After an
			// upsell at 300 s with a 300 second cooldown, the next can show only after 600 s.
			if (Time.timeSinceLevelLoad > sessionUpsellCooldown + cooldownCheck)
			{
				bool canShowTokenUpsell = false;
				bool canShowBoxUpsell = false;
				// Token offers are tried in data order, and the first one passing every check
				// wins; the break stops the scan.
				for (int i = 0; i < StickJsonData.Upsells.DataCount; i++)
				{
					ResourceUpsellData upsellData = StickJsonData.Upsells.GetData<ResourceUpsellData>(i);
					if (!StickPlayerPrefs.GetBool("Upsell_" + upsellData.CurrencyID + "_Used", false))
					{
						bool triggerIAP = false;
						if (upsellData.TriggerIAP == "TRUE")
						{
							triggerIAP = true;
						}

						// triggerIAP mirrors TriggerIAP == "TRUE". So rows marked TRUE always pass
						// here, and other rows pass only when HasMadePurchase is false, unless
						// ignoreIAPChecks is set.
						if (upsellData.TriggerIAP == "TRUE" || StickPlayerPrefs.GetBool("HasMadePurchase") == triggerIAP || ignoreIAPChecks)
						{
							// The player must hold no more hard currency than TriggerTokens and
							// have a token progression index of at least TriggerLevel.
							if (ignoreIAPChecks || (SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal <= upsellData.TriggerTokens && SpeedwayGameManager.Instance.rewardsMan.currentTokenProgressionIndex >= upsellData.TriggerLevel))
							{
								TriggerUpsell(upsellData);
								canShowTokenUpsell = true;
								break;
							}
						}
					}
				}

				if (!canShowTokenUpsell)
				{
					ResourceBoxesData chosenBoxData = null;
					// Only boxes with a positive currency price and an empty TilePrice are
					// candidates.
					for (int j = 0; j < StickJsonData.Boxes.DataCount; j++)
					{
						ResourceBoxesData boxData = StickJsonData.Boxes.GetData<ResourceBoxesData>(j);
						if (boxData.CurrencyPrice > 0 && boxData.TilePrice.Length == 0)
						{
							if (!StickPlayerPrefs.GetBool("Upsell_" + boxData.BoxID + "_Used", false) || ignoreBoxChecks)
							{
								if (SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(boxData.PriceCurrencyType) >= boxData.CurrencyPrice)
								{
									// Keeps the most expensive affordable box, and with equal
									// prices the earlier one stays. Example: prices 100, 250 and
									// 400 with 300 held picks 250.
									if (chosenBoxData != null)
									{
										if (chosenBoxData.CurrencyPrice < boxData.CurrencyPrice)
										{
											chosenBoxData = boxData;
										}
									}
									else
									{
										chosenBoxData = boxData;
									}
								}
							}
							else
							{
								// A used box the player can no longer afford has its used flag
								// deleted, so it can be offered again once they can afford it.
								if (boxData.CurrencyPrice > SpeedwayGameManager.Instance.rewardsMan.GetCurrencyValue(boxData.PriceCurrencyType))
								{
									StickPlayerPrefs.DeleteKey("Upsell_" + boxData.BoxID + "_Used");
								}
							}
						}
					}

					if (chosenBoxData != null)
					{
						canShowBoxUpsell = true;
						TriggerUpsell(chosenBoxData);
					}
				}

				if (!canShowTokenUpsell && !canShowBoxUpsell)
				{
					ResourceDailyDealData chosenDealData = null;
					if (chosenDealData != null)
					{
						TriggerUpsell(chosenDealData);
						return;
					}
				}
			}
		}
	}

	private void TriggerUpsell(ResourceUpsellData upsellData)
	{
		// Every overload hides the pending-purchase overlay and tells the helper panel this screen
		// is active before switching panels.
		purchasePendingObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(screenID);
		activeUpsellData = upsellData;
		tokenUpsellObj.SetActive(true);
		boxUpsellObj.SetActive(false);
		tileUpsellObj.SetActive(false);

		tokenText.text = activeUpsellData.Currency.ToString();
		// The shown price string comes from the purchase handler, keyed by the offer's CurrencyID.
		priceText.text = SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetPriceForProductID(activeUpsellData.CurrencyID, string.Empty);

		var siblingData = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(activeUpsellData.SiblingID);

		if (siblingData != null)
		{
			savingsPercentageObj.SetActive(true);
			var saleOfferPrice = SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetRawPrice(activeUpsellData.CurrencyID);
			var originalPrice = SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetRawPrice(siblingData.CurrencyID);
			// Savings compare the raw price of this offer with its sibling hard-currency product.
			// Example: 4.99 against 9.99 gives 0.4995, a rounded percentage of 50, so 50% is
			// shown. A dearer offer gives a negative value, which the clamp raises to 0.
			var percentageSavings = 100 - Mathf.RoundToInt((saleOfferPrice / originalPrice) * 100f);
			percentageSavings = Mathf.Clamp(percentageSavings, 0, 99);
			savingPercentageText.text = percentageSavings + "%";
		}
		else
		{
			savingsPercentageObj.SetActive(false);
		}

		// Starts the regular cooldown from now; the box and tile overloads do the same.
		sessionUpsellCooldown = Time.timeSinceLevelLoad;
		doneFirstCooldown = true;
	}

	public void AttemptUpsellPurchase()
	{
		// Hands this screen to the rewards manager, which runs the token purchase.
		SpeedwayGameManager.Instance.rewardsMan.AttemptToPurchaseTokens_Upsell(this);
	}

	/// <summary>
	/// Logs an accepted upsell, plays the token reward animation, closes the panel and marks the
	/// offer used so CheckForUpsell skips it.
	/// </summary>
	public void PurchaseProcessed()
	{
		AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
			{
				{"UpsellID", activeUpsellData.CurrencyID},
				{"UpsellPrice", SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetRawPrice(activeUpsellData.CurrencyID).ToString()},
				{"UpsellAccepted", "True"},
				{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
			}, true);
		SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.ShowRewardsUIForCurrency(RewardType.Hard_Currency, activeUpsellData.Currency, currencyFromPos, false);
		tokenUpsellObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
		StickPlayerPrefs.SetBool("Upsell_" + activeUpsellData.CurrencyID + "_Used", true);
		StickPlayerPrefs.Save(false, false);
	}

	public void PurchaseFailed()
	{

	}

	/// <summary>
	/// Handles only the first active offer it finds, checking token, then box, then tile. It logs a
	/// declined event, marks that offer used and clears it. A cancelled token offer is therefore
	/// not shown again, while a cancelled box can return after becoming unaffordable and then
	/// affordable again.
	/// </summary>
	public void CancelUpsell()
	{
		if (activeUpsellData != null)
		{
			AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
			{
				{"UpsellID", activeUpsellData.CurrencyID},
				{"UpsellPrice", SpeedwayGameManager.Instance.apisdkMan.purchaseHandler.GetRawPrice(activeUpsellData.CurrencyID).ToString()},
				{"UpsellAccepted", "False"},
				{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
			}, true);
			StickPlayerPrefs.SetBool("Upsell_" + activeUpsellData.CurrencyID + "_Used", true);
			StickPlayerPrefs.Save(false, false);
			tokenUpsellObj.SetActive(false);
			metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
			activeUpsellData = null;
		}
		else if (activeBoxData != null)
		{
			AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
			{
				{"UpsellID", activeBoxData.BoxID},
				{"UpsellPrice", activeBoxData.CurrencyPrice.ToString()},
				{"UpsellAccepted", "False"},
				{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
			}, true);
			StickPlayerPrefs.SetBool("Upsell_" + activeBoxData.BoxID + "_Used", true);
			StickPlayerPrefs.Save(false, false);
			boxUpsellObj.SetActive(false);
			metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
			activeBoxData = null;
		}
		else if (activeTileData != null)
		{
			AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
			{
				{"UpsellID", activeTileData.ItemID},
				{"UpsellPrice", activeTileData.CurrencyPrice.ToString()},
				{"UpsellAccepted", "False"},
				{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
			}, true);
			StickPlayerPrefs.SetBool("Upsell_" + activeTileData.ItemID + "_Used", true);
			StickPlayerPrefs.Save(false, false);
			tileUpsellObj.SetActive(false);
			metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
			activeTileData = null;
		}
	}

	private void TriggerUpsell(ResourceBoxesData boxData)
	{
		purchasePendingObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(screenID);
		activeBoxData = boxData;
		tokenUpsellObj.SetActive(false);
		boxUpsellObj.SetActive(true);
		tileUpsellObj.SetActive(false);

		boxNameText.text = boxData.BoxName;

		boxImage.sprite = SpeedwayGameManager.Instance.rewardsMan.GetBoxDisplayData(boxData.BoxID).largeSprite;
		boxDescriptionText.text = boxData.StoreDescription;
		boxCostText.text = boxData.CurrencyPrice.ToString();
		boxCurrencyIcon.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(boxData.PriceCurrencyType);

		sessionUpsellCooldown = Time.timeSinceLevelLoad;
		doneFirstCooldown = true;
	}

	/// <summary>
	/// Expects activeBoxData to have been set by the box TriggerUpsell; affordability was checked
	/// when the offer was chosen, not here. Spends the box price, then opens the box through the
	/// gacha rewarding flow.
	/// </summary>
	public void BuyBoxUpsell()
	{
		AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
		{
			{"UpsellID", activeBoxData.BoxID},
			{"UpsellPrice", activeBoxData.CurrencyPrice.ToString()},
			{"UpsellAccepted", "True"},
			{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
		}, true);
		SpeedwayGameManager.Instance.rewardsMan.SpendReward(activeBoxData.PriceCurrencyType, activeBoxData.CurrencyPrice, "UpsellStoreBox", activeBoxData.BoxID);
		SpeedwayGameManager.Instance.rewardsMan.metaRewardsUIHandler.HandleGachaRewarding(activeBoxData.BoxID);
		StickPlayerPrefs.SetBool("Upsell_" + activeBoxData.BoxID + "_Used", true);
		StickPlayerPrefs.Save(false, false);
		boxUpsellObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
		activeBoxData = null;
	}

	private void TriggerUpsell(ResourceDailyDealData storeTileData)
	{
		purchasePendingObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(screenID);
		activeTileData = storeTileData;
		tokenUpsellObj.SetActive(false);
		boxUpsellObj.SetActive(false);
		tileUpsellObj.SetActive(true);

		// Name, tip and preview all come from the road tile manager's piece for the deal's ItemID.
		grabTileRef = SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(storeTileData.ItemID);
		tileNameText.text = grabTileRef.RoadData.Name;
		tileDescText.text = grabTileRef.RoadData.Tip;
		tileCostText.text = storeTileData.CurrencyPrice.ToString();
		tileCurrencyIcon.sprite = SpeedwayGameManager.Instance.rewardsMan.GetCurrencySprite(storeTileData.CurrencyType);

		tile.Initialise(grabTileRef);

		sessionUpsellCooldown = Time.timeSinceLevelLoad;
		doneFirstCooldown = true;
	}

	/// <summary>
	/// Spends the deal price, adds the stored tile piece and marks the deal used, then clears both
	/// references.
	/// </summary>
	public void BuyTileUpsell()
	{
		AnalyticsManager.Instance.LogEventWithParameters("Upsells", new Dictionary<string, string>
		{
			{"UpsellID", activeTileData.ItemID},
			{"UpsellPrice", activeTileData.CurrencyPrice.ToString()},
			{"UpsellAccepted", "True"},
			{"StickTokens", SpeedwayGameManager.Instance.rewardsMan.hardCurrencyVal.ToString()}
		}, true);
		SpeedwayGameManager.Instance.rewardsMan.SpendReward(activeTileData.CurrencyType, activeTileData.CurrencyPrice, "UpsellTile", activeTileData.ItemID);
		SpeedwayGameManager.Instance.roadTileMan.AddNewTile(grabTileRef);
		StickPlayerPrefs.SetBool("Upsell_" + activeTileData.ItemID + "_Used", true);
		StickPlayerPrefs.Save(false, false);
		tileUpsellObj.SetActive(false);
		metaMapUIMan.helperPanel.CheckHelperForActivatedScreen(metaMapUIMan.mainMenuPanel.screenID);
		grabTileRef = null;
		activeTileData = null;
	}
}
