/*
 * Runs in-app purchasing through Unity IAP. SetupPurchasing reads product IDs from the
 * hard-currency, upsell and bundle tables, registers them all as consumables and starts store
 * initialisation; OnInitialized then stores the controller and builds the receipt validator.
 * BuyProductID starts a purchase, and the store answers through ProcessPurchase or
 * OnPurchaseFailed. These validate the receipt, match the product ID back against the same three
 * tables to grant tokens or finish a bundle, and report revenue and analytics. The controller and
 * extension provider are static, so every instance shares one initialised store, and m_isRestore
 * decides whether a successful purchase is logged as a new one.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;
using com.adjust.sdk;

public class PurchaseHandler : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so a second instance sees the store already initialised; SetupPurchasing only starts
    /// initialisation while this is null.
    /// </summary>
    private static IStoreController m_StoreController;   
    private static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Created only in OnInitialized; IsValidPurchase uses it outside the editor, and any exception
    /// it raises there counts the purchase as invalid.
    /// </summary>
    private CrossPlatformValidator m_validator;

    /// <summary>
    /// Save key for the running total of localizedPrice, added once per validated purchase in
    /// ProcessPurchase.
    /// </summary>
    private const string MoneySpentSaveString = "TotalMoneySpent";

    /// <summary>
    /// Filled by PopulateProductIDs and read only by InitializePurchasing; ProcessPurchase and
    /// OnPurchaseFailed scan the data tables directly instead.
    /// </summary>
    private List<string> currencyProductIDs = new List<string>();
    private List<string> upsellProductIDs = new List<string>();
    private List<string> bundleProductIDs = new List<string>();

    private const string AnalyticsProductIdKey = "Id";
    private const string AnalyticsStatusKey = "Status";
    
    private const string AnalyticsIAPStartKey = "IAP_Clicked";
    private const string AnalyticsIAPValidationKey = "IAP_Validation";
    private const string AnalyticsIAPPurchaseKey = "IAP_Purchase";

    /// <summary>
    /// While true, validated purchases are not logged as IAP_Purchase events. It is set on Android
    /// at initialisation and by RestorePurchases, and cleared by BuyProductID.
    /// </summary>
    private bool m_isRestore;
    /// <summary>
    /// Persisted under StickSprintPurchaseMade and set by the first ProcessPurchase call, before
    /// the receipt is validated.
    /// </summary>
    public bool firstPurchaseMade = false;

    public void SetupPurchasing()
    {
        if (StickPlayerPrefs.HasKey("StickSprintPurchaseMade"))
        {
            firstPurchaseMade = true;
        }

        // Each call appends to the lists, so calling SetupPurchasing twice lists every ID twice.
        PopulateProductIDs();
        
        // Skipped when an earlier instance or call already holds the static controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    private void PopulateProductIDs()
    {
        for (int i = 0; i < StickJsonData.HardCurrency.DataCount; i++)
        {
            ResourceHardCurrencyData data = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(i);
            // Rows with an empty CurrencyID are left out of the store; bundle IDs below are added
            // with no such check.
            if (data.CurrencyID != String.Empty)
            {
                currencyProductIDs.Add(data.CurrencyID);
            }
        }
        
        for (int i = 0; i < StickJsonData.Upsells.DataCount; i++)
        {
            ResourceUpsellData upsell = StickJsonData.Upsells.GetData<ResourceUpsellData>(i);
            if (upsell.CurrencyID != String.Empty)
            {
                upsellProductIDs.Add(upsell.CurrencyID);
            }
        }
        
        for (int i = 0; i < StickJsonData.Bundles.DataCount; i++)
        {
            ResourceBundleData bundle = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
            bundleProductIDs.Add(bundle.GetBundleID);
        }
    }

    public void InitializePurchasing() 
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // All three lists are registered the same way, bundles included, as Consumable.
        for (int i = 0; i < currencyProductIDs.Count; i++)
        {
            builder.AddProduct(currencyProductIDs[i], ProductType.Consumable);
        }

        for (int i = 0; i < upsellProductIDs.Count; i++)
        {
            builder.AddProduct(upsellProductIDs[i], ProductType.Consumable);
        }

        for (int i = 0; i < bundleProductIDs.Count; i++)
        {
            builder.AddProduct(bundleProductIDs[i], ProductType.Consumable);
        }

        // On Android the flag starts true, so any ProcessPurchase callback that arrives before the
        // first BuyProductID is not logged as a new purchase; other platforms start with it false.
        m_isRestore = Application.platform == RuntimePlatform.Android;

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both are assigned together in OnInitialized, so this tracks whether that callback has
        // run.
        return m_StoreController != null && (m_StoreExtensionProvider != null);
    }

    public float GetRawPrice(string productid)
    {
        // Returns 0 when the store is not ready or the ID is unknown; localizedPrice is a decimal
        // narrowed to float.
        if(m_StoreController != null && m_StoreController.products != null)
        {
            var product = m_StoreController.products.WithID(productid);
            if(product != null)
            {
                return (float)product.metadata.localizedPrice;
            }
        }

        return 0.00f;
    }

    public string GetPriceForProductID(string productid, string defaultText = "")
    {
        // defaultText is returned until the store has initialised and knows the product, so
        // callers can show placeholder text before prices load.
        string retValue = defaultText;
        if(m_StoreController != null && m_StoreController.products != null)
        {
            var product = m_StoreController.products.WithID(productid);
            if(product != null)
            {
                retValue = product.metadata.localizedPriceString;
            }
        }

        return retValue;
    }

    public void BuyProductID(string productId)
    {
        // Cleared first, so this purchase's ProcessPurchase call is logged as a new purchase even
        // on Android.
        m_isRestore = false;
        if (IsInitialized())
        {
            // The purchase object is shown before the product lookup; ProcessPurchase and
            // OnPurchaseFailed deactivate it again.
            SpeedwayGameManager.Instance.sceneMan.loadSceneScript.ActivatePurchaseObj();
            Product product = m_StoreController.products.WithID(productId);

            // A product that exists but has availableToPurchase false is logged the same way as an
            // unknown ID.
            if (product != null && product.availableToPurchase)
            {
                LogStart(product.definition.id, "Ok");
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                LogStart(productId, "ProductNotFound");
            }
        }
        else
        {
            LogStart(productId, "FailedToInitialise");
        }
    }

    /// <summary>
    /// LogStart, LogValidation and LogPurchase send the same shape of event: the product ID plus a
    /// status string, under their own event keys.
    /// </summary>
    private void LogStart(string productId, string status)
    {
        AnalyticsManager.Instance.LogEventWithParameters(AnalyticsIAPStartKey,
        new Dictionary<string, string>(){{AnalyticsProductIdKey, productId}, {AnalyticsStatusKey, status}}, false);
    }

    public void RestorePurchases()
    {
        // Set before the initialisation check, so even an early return leaves later
        // ProcessPurchase calls unlogged until the next BuyProductID.
        m_isRestore = true;

        if (!IsInitialized())
        {
            return;
        }

        // Only Apple platforms get an explicit restore; elsewhere this method only sets the flag.
        // Restored transactions come back through ProcessPurchase, and the empty callback ignores
        // the result.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
            });
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        
        // Built here, after the store is ready, from the tangle data and the app's bundle
        // identifier.
        m_validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    private void LogValidation(string productId, string status)
    {
        AnalyticsManager.Instance.LogEventWithParameters(AnalyticsIAPValidationKey,
        new Dictionary<string, string>(){{AnalyticsProductIdKey, productId}, {AnalyticsStatusKey, status}}, false);
    }

    private bool IsValidPurchase(PurchaseEventArgs args)
    {
        // In the editor every purchase passes and no IAP_Validation event is sent.
        if (Application.isEditor) { return true; }

        bool validPurchase = true;
        
        try 
        {
            var result = m_validator.Validate(args.purchasedProduct.receipt);
            // Reset to false once Validate returns, so the purchase passes only if a receipt in
            // the result carries the purchased product's ID. The comparison is exact and
            // case-sensitive, unlike the table lookups in ProcessPurchase.
            validPurchase = false;
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.LogFormat("{0} - {1} - {2}", productReceipt.productID, productReceipt.purchaseDate, productReceipt.transactionID);

                if (productReceipt.productID == args.purchasedProduct.definition.id)
                {
                    validPurchase = true;
                    break;
                }
            }

            LogValidation(args.purchasedProduct.definition.id, validPurchase ? "Valid" : "InvalidProduct");
        } 
        catch (IAPSecurityException) 
        {
            // A receipt the validator rejects is logged as InvalidReceipt, apart from other
            // exceptions.
            validPurchase = false;

            LogValidation(args.purchasedProduct.definition.id, "InvalidReceipt");
        }
        catch (Exception ex)
        {
            // Any other exception also counts as invalid and is logged as ExceptionThrown.
            Debug.LogErrorFormat("IAP Exception while trying to validate receipt for IAP: {0}", ex.Message);
            
            validPurchase = false;

            LogValidation(args.purchasedProduct.definition.id, "ExceptionThrown");
        }

        return validPurchase;
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Recorded before validation, so a purchase whose receipt fails still sets the flag.
        if (!firstPurchaseMade)
        {
            firstPurchaseMade = true;
            StickPlayerPrefs.SetBool("StickSprintPurchaseMade", firstPurchaseMade);
        }
        // Deactivates the object shown by BuyProductID on every callback, valid or not.
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.DeactivatePurchaseObj();
        Debug.LogFormat("IAP ProcessPurchase.id: {0}", args.purchasedProduct.definition.id);

        if (IsValidPurchase(args))
        {
            // Set by a match in any of the three tables; it only decides whether the status logged
            // below is Completed or ItemNotFound.
            bool itemFound = false;

            // No break: every hard-currency row whose CurrencyID matches, ignoring case, is
            // handled. The upsell loop below runs even after a match here.
            for (int i = 0; i < StickJsonData.HardCurrency.DataCount; i++)
            {
                ResourceHardCurrencyData data = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(i);
                if (string.Equals(args.purchasedProduct.definition.id, data.CurrencyID, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Rows not shown in the store grant nothing here, but they still count as
                    // found and still report revenue to Adjust.
                    if (data.ShowInStore)
                    {
                        SpeedwayGameManager.Instance.rewardsMan.TokensPurchased(data);
                        
                        // Running total, e.g. a saved 100 plus a row Currency of 500 stores 600.
                        StickPlayerPrefs.SetInt("TotalTokensPurchased", StickPlayerPrefs.GetInt("TotalTokensPurchased") + data.Currency);
                    }
                    itemFound = true;
                    var adjustIAPEvent = new AdjustEvent(data.AdjustID);
                    // Revenue uses the store's localised price with its ISO currency code.
                    adjustIAPEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
                    Adjust.trackEvent(adjustIAPEvent);
                }
            }

            for (int i = 0; i < StickJsonData.Upsells.DataCount; i++)
            {
                ResourceUpsellData data = StickJsonData.Upsells.GetData<ResourceUpsellData>(i);
                if (string.Equals(args.purchasedProduct.definition.id, data.CurrencyID, StringComparison.CurrentCultureIgnoreCase))
                {
                    SpeedwayGameManager.Instance.rewardsMan.UpsellTokensPurchased(data);
                    StickPlayerPrefs.SetInt("TotalTokensPurchased", StickPlayerPrefs.GetInt("TotalTokensPurchased") + data.Currency);
                    itemFound = true;
                    var adjustEvent = new AdjustEvent(data.AdjustID);
                    adjustEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
                    Adjust.trackEvent(adjustEvent);
                }
            }

            // Unlike the loops above, only the first matching bundle row is finalised and tracked,
            // even if several rows share the ID.
            bool bundlePurchased = false;
            for (int i = 0; i < StickJsonData.Bundles.DataCount; i++)
            {
                ResourceBundleData data = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
                if(string.Equals(args.purchasedProduct.definition.id, data.GetBundleID, StringComparison.CurrentCultureIgnoreCase) && !bundlePurchased)
                {
                    bundlePurchased = true;

                    // The bundle UI is finalised only when the map manager exists; itemFound and
                    // revenue tracking do not depend on it.
                    if (MetaMapManager.Instance != null)
                    {
                        MetaMapManager.Instance.mapUIMan.storePageV2Panel.m_tileStoreRef.singleBundleUI.FinalisePurchaseOfBundle();
                    }
                    itemFound = true;
                    AdjustEvent adjustBundleEvent = new AdjustEvent(data.GetAdjustId);
                    adjustBundleEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
                    Adjust.trackEvent(adjustBundleEvent);
                }
            }

            //track total money spent
            StickPlayerPrefs.SetFloat(MoneySpentSaveString, StickPlayerPrefs.GetFloat(MoneySpentSaveString) + (float)args.purchasedProduct.metadata.localizedPrice);

            // Restored purchases, and those arriving early on Android, still grant rewards and add
            // to the spend total above; only this log is skipped.
            if (!m_isRestore)
            {
                LogPurchase(args.purchasedProduct.definition.id, itemFound ? "Completed" : "ItemNotFound");
            }
        }
        else
        {
            // A failed validation is logged even during a restore, and no reward is granted.
            LogPurchase(args.purchasedProduct.definition.id, "ReceiptValidationFailed");
        }

        // Complete is returned on every path, including failed validation, so the store treats the
        // transaction as finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        SpeedwayGameManager.Instance.sceneMan.loadSceneScript.DeactivatePurchaseObj();
        // Logged with the store-specific ID, while the other purchase and validation events use
        // definition.id.
        LogPurchase(product.definition.storeSpecificId, failureReason.ToString());
        
        // Each table stops at its first match; a hard-currency row only triggers the failure
        // callback when it is shown in the store.
        for (int i = 0; i < StickJsonData.HardCurrency.DataCount; i++)
        {
            ResourceHardCurrencyData data = StickJsonData.HardCurrency.GetData<ResourceHardCurrencyData>(i);
            if (string.Equals(product.definition.id, data.CurrencyID, StringComparison.CurrentCultureIgnoreCase) && data.ShowInStore)
            {
                SpeedwayGameManager.Instance.rewardsMan.TokenPurchaseFailed();

                break;
            }
        }
        
        for (int i = 0; i < StickJsonData.Upsells.DataCount; i++)
        {
            ResourceUpsellData data = StickJsonData.Upsells.GetData<ResourceUpsellData>(i);
            if (string.Equals(product.definition.id, data.CurrencyID, StringComparison.CurrentCultureIgnoreCase))
            {
                SpeedwayGameManager.Instance.rewardsMan.UpsellTokenPurchaseFailed();

                break;
            }
        }
        
        for (int i = 0; i < StickJsonData.Bundles.DataCount; i++)
        {
            ResourceBundleData data = StickJsonData.Bundles.GetData<ResourceBundleData>(i);
            if(string.Equals(product.definition.id, data.GetBundleID, StringComparison.CurrentCultureIgnoreCase))
            {
                if (MetaMapManager.Instance != null)
                {
                    MetaMapManager.Instance.mapUIMan.storePageV2Panel.m_tileStoreRef.singleBundleUI.BundlePurchaseFailed();
                }
                
                break;
            }
        }
    }

    private void LogPurchase(string productId, string status)
    {
        AnalyticsManager.Instance.LogEventWithParameters(AnalyticsIAPPurchaseKey,
        new Dictionary<string, string>(){{AnalyticsProductIdKey, productId}, {AnalyticsStatusKey, status}}, false);
    }
}
