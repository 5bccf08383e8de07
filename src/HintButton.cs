using UnityEngine;
using UnityEngine.UI;

public class HintButton : MonoBehaviour
{
    public HintType hintType;
    public PopupOpener hintShopOpener;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    // The hint methods debit without checking; an empty balance opens the hint shop instead.
    public void OnClick()
    {
        CurrencyManagerBase manager = hintType == HintType.Lolly ? LollyCurrencyManager.instance
            : hintType == HintType.Popsicle ? (CurrencyManagerBase)PopsicleCurrencyManager.instance
            : MagnetCurrencyManager.instance;

        if (manager.IsBalanceZero())
        {
            hintShopOpener.OpenPopup();
        }
        else
        {
            PuzzleRegion.instance.ActivateHint(this, hintType);
        }
    }
}
