/*
 * Connects the inspector-configured StoreProduct list to Unity IAP. Start registers each product
 * id and type unless the static controller already exists. OnInitialized stores the controller and
 * extensions, and BuyProduct starts a purchase by its index in the list. ProcessPurchase maps the
 * purchased product back to its StoreProduct and passes it to onItemPurchased with its index,
 * transaction id and receipt. Failures show a toast and are forwarded to onPurchaseFailed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Serializable so iapItems can be edited as an array in the inspector.
/// </summary>
[Serializable]
public class StoreProduct
{
    public string productID;
    public ProductType productType;
    public float price;
    public int value; //may be coins amoung, energy/hearts, etc.
}

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so a later Purchaser, for example after a scene reload, sees the existing controller
    /// and skips initialization.
    /// </summary>
    private static IStoreController          m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider        m_StoreExtensionProvider;   // The store-specific Purchasing subsystems.

    public StoreProduct[] iapItems;
    public static Purchaser instance;
    /// <summary>
    /// Receives the matched StoreProduct, its index in iapItems, the transaction id and the
    /// receipt.
    /// </summary>
    public Action<StoreProduct, int, string, string> onItemPurchased;
    public Action<Product, PurchaseFailureReason> onPurchaseFailed;

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initialization is asynchronous: until OnInitialized runs, IsInitialized is false and
    /// purchase attempts only show a toast.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Only productID and productType reach the store; price and value stay local.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (StoreProduct item in iapItems)
        {
            builder.AddProduct(item.productID, item.productType);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// index must be within iapItems, otherwise the array access throws.
    /// </summary>
    public void BuyProduct(int index)
    {
        BuyProductID(iapItems[index].productID);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchaser: Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("Purchaser: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("Purchaser: BuyProductID FAIL. Not initialized.");
            Toast.instance.ShowMessage("Purchaser: Check your internet connection and try again", 1.5f);
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("Purchaser: RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore is attempted only on iOS and macOS players; other platforms only log.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("Purchaser: RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("Purchaser:  RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("Purchaser:  RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("Purchaser: OnInitialized PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Purchaser: OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        StoreProduct item = null;
        // There is no break, so if two entries share an id the last one wins.
        foreach (StoreProduct itm in iapItems)
        {
            if (String.Equals(args.purchasedProduct.definition.id, itm.productID, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("Purchaser:  ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                item = itm;
            }
        }

        // Sets the remove-ads flag only for that product id and only when ads are not already
        // removed.
        if (!CUtils.IsAdsRemoved() && item.productID == "com.belrarex.lullo.removeads")
        {
            CUtils.SetRemoveAds(true);
        }

        // With no subscriber the purchase is still reported Complete, so game code never sees it.
        if (onItemPurchased == null) //this should never happen
        {
            return PurchaseProcessingResult.Complete;
        }

        // IndexOf finds this exact StoreProduct reference, giving its position in iapItems.
        onItemPurchased(item, Array.IndexOf(iapItems, item), args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("Purchaser:  OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // Each listed reason shows a 1.5 second toast, and any other value shows none;
        // onPurchaseFailed below runs for every reason.
        switch (failureReason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                Toast.instance.ShowMessage("Purchasing unavailable.", 1.5f);
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                Toast.instance.ShowMessage("Another product purchase is still pending.", 1.5f);
                break;
            case PurchaseFailureReason.ProductUnavailable:
                Toast.instance.ShowMessage("Product unavailable.", 1.5f);
                break;
            case PurchaseFailureReason.SignatureInvalid:
                Toast.instance.ShowMessage("Signature invalid.", 1.5f);
                break;
            case PurchaseFailureReason.UserCancelled:
                Toast.instance.ShowMessage("Purchase canceled by user.", 1.5f);
                break;
            case PurchaseFailureReason.PaymentDeclined:
                Toast.instance.ShowMessage("Your purchase has been declined.", 1.5f);
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                Toast.instance.ShowMessage("Duplicate transaction.", 1.5f);
                break;
            case PurchaseFailureReason.Unknown:
                Toast.instance.ShowMessage("Purchase failed. Try again in a few minutes.", 1.5f);
                break;
            default:
                break;
        }

        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        if (onPurchaseFailed != null) { onPurchaseFailed(product, failureReason); }
    }

    /// <summary>
    /// Call this only after OnInitialized has set the controller and only with a registered product
    /// id.
    /// </summary>
    public string GetLocalisedPrice(string productId)
    {
        var productMetadata = m_StoreController.products.WithID(productId).metadata;
        return productMetadata.localizedPriceString;
    }
}
