/*
 * Listens to Purchaser only while enabled and credits each purchased item's value to the token
 * balance; its buttons start purchases and ads.
 */
using UnityEngine;

// The token store popup: receives Purchaser's purchases while it is open.
public class TokenStore : MonoBehaviour
{
    void OnEnable()
    {
        Purchaser.instance.onItemPurchased += OnItemPurchased;
    }

    void OnDisable()
    {
        Purchaser.instance.onItemPurchased -= OnItemPurchased;
    }

    void OnItemPurchased(StoreProduct item, int index, string transactionId, string receipt)
    {
        // Items whose value is zero or negative credit nothing.
        if (item.value > 0)
            TokenCurrencyManager.instance.CreditBalance(item.value);
    }

    public void BuyProduct(int i)
    {
        Purchaser.instance.BuyProduct(i);
    }

    public void WatchAd()
    {
        UnityAdManager.instance.ShowAd(true);
    }
}
