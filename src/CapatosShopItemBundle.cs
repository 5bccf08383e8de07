/*
 * Holds the inspector-assigned UI pieces of one shop bundle: amount and cost texts, coin sprites
 * and colors for affordable or unaffordable states, and containers for token, ad or free costs.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class CapatosShopItemBundle : MonoBehaviour
{
    public Text TokensAmount;

    public Text AffordedCostText;

    public Text CashAmount;

    public Image BlockerImage;

    public Image CostCoinImage;

    public Sprite CoinAffordedSprite;

    public Sprite CoinNotAffordedSprite;

    public Color AffordedColor;

    public Color NotAffordedColor;

    public GameObject TokensCostContainer;

    public GameObject AdsCostContainer;

    public GameObject FreeCostContainer;

    public GameObject WatchAdsInfoContainer;

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }
}
