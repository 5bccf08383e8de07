/*
 * Shows the hint packs placed under a container and sells them for tokens. At start, each child's
 * HintProduct quantity and price are written into its Qty/Text and Price/Text labels. BuyPack then
 * spends tokens and grants the pack's currency, or opens the token store.
 */
using UnityEngine;

public class HintShop : MonoBehaviour
{
    public PopupOpener tokenStorePopupOpener;

    [SerializeField]
    private Transform productsContainer;

    void Start()
    {
        // Every child of the container is expected to carry a HintProduct and both label paths.
        for(int i = 0; i < productsContainer.childCount; i++)
        {
            var child = productsContainer.GetChild(i);
            var product = child.GetComponent<HintProduct>();

            child.Find("Qty/Text").GetComponent<UnityEngine.UI.Text>().text = product.HintPackQty.ToString();
            child.Find("Price/Text").GetComponent<UnityEngine.UI.Text>().text = product.HintPackPrice.ToString();
        }
    }

    /// <summary>
    /// Hint currency is credited only after the token debit succeeds. When the debit fails, nothing
    /// is granted and the token store popup opens instead.
    /// </summary>
    public void BuyPack(HintProduct pack)
    {
        var isDebited = TokenCurrencyManager.instance.DebitBalance(pack.HintPackPrice);
        if(isDebited)
        {
            Sound.instance.Play(Sound.Others.TokenIncrease);

            switch (pack.HintPackType)
            {
                case HintProduct.HintType.Lollies:
                    LollyCurrencyManager.instance.CreditBalance(pack.HintPackQty);
                break;

                case HintProduct.HintType.Popsicles:
                    PopsicleCurrencyManager.instance.CreditBalance(pack.HintPackQty);
                break;
            }
        }
        else
        {
            tokenStorePopupOpener.OpenPopup();
        }
    }
}
