/*
 * Drives the crossword hint buttons, the hint shop and token store popups, store purchases and ads
 * by tapping the booted game, then checks hidden tiles, balances, popups and toasts. Every test
 * starts from Boot, whose fresh balances StartTests checks as 100 tokens, 3 lollies, 3 popsicles
 * and 0 magnets. Crossword opens the first level, which has 9 hidden tiles. Tap paths are built
 * from the three prefixes, and the two getters read live singleton state after each step.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class HintsAndStoreTests : GameTest
{
    /// <summary>
    /// Path prefixes for the hint buttons, the product rows of the instantiated hint shop, and the
    /// instantiated token store.
    /// </summary>
    const string H = "Canvas/Hints/", P = "Canvas/HintShop(Clone)/Products/", S = "Canvas/TokenStore(Clone)/";
    /// <summary>
    /// Counts the puzzle's tiles that are still hidden, so a drop in this count shows how many
    /// tiles a hint revealed.
    /// </summary>
    static int Hidden => PuzzleRegion.instance.puzzleTiles.Count(t => !t.isShown);
    static int Tokens => TokenCurrencyManager.instance.GetBalance();

    void Crossword() { Boot(); Tap("Canvas/Play", 3f); }

    [Fact]
    public void HintsRevealAndDebitAndTheLastHintedWordCompletesTheLevel()
    {
        Crossword();
        // One lolly reveals one tile: hidden goes from 9 to 8 and lollies from 3 to 2, and the
        // revealed letter shows in the grid.
        Tap(H + "Lolly", 2.5f);
        var tile = PuzzleRegion.instance.puzzleTiles.Single(t => t.isShown);
        Assert.Contains(Host.Texts(), t => t.path.Contains("/GridArea/") && t.text == tile.letter);
        Assert.Equal((8, 2), (Hidden, LollyCurrencyManager.instance.GetBalance()));

        // Each popsicle reveals three tiles for one popsicle: hidden goes 8 to 5 to 2, and
        // popsicles go 3 to 2 to 1.
        Tap(H + "Popsicle", 3.5f);
        Tap(H + "Popsicle", 3.5f);
        Assert.Equal((2, 1), (Hidden, PopsicleCurrencyManager.instance.GetBalance()));
        // With only 2 tiles hidden, the three-tile popsicle hint is refused with a message, and
        // neither count changes.
        Tap(H + "Popsicle", 0.5f);
        Assert.Equal("3 tiles needed for this hint", TextAt("Canvas/MessageBubble/Text"));
        Assert.Equal((2, 1), (Hidden, PopsicleCurrencyManager.instance.GetBalance()));

        // The last two lollies reveal the final two tiles and empty the lolly balance. The level
        // words are then all found, and the scene moves on within 5 seconds.
        Tap(H + "Lolly", 2.5f);
        Tap(H + "Lolly", 2.5f);
        Assert.Equal((0, 0), (Hidden, LollyCurrencyManager.instance.GetBalance()));
        Assert.Equal(new[] { "ARTS", "RAT", "STAR" }, ExtraWord.instance.WordsFound.Where(w => w.IsLevelWord).Select(w => w.Word).OrderBy(w => w));
        Host.Step(5f);
        Assert.Equal("LevelComplete", Scene);
    }

    [Fact]
    public void HintShopShowsItsProductsAndBuyPackTradesTokensForHints()
    {
        Crossword();
        // With an empty lolly balance, the lolly hint opens the shop instead, so no tile is
        // revealed.
        LollyCurrencyManager.instance.SetBalance(0);
        Tap(H + "Lolly");
        Assert.Equal(9, Hidden);
        Assert.Equal(("3", "30", "10", "90", "3", "50"), (TextAt(P + "Lollies3/Qty/Text"), TextAt(P + "Lollies3/Price/Text"),
            TextAt(P + "Lollies10/Qty/Text"), TextAt(P + "Lollies10/Price/Text"), TextAt(P + "Popsicles3/Qty/Text"), TextAt(P + "Popsicles3/Price/Text")));

        // The two 3-packs cost 30 and 50 tokens: 100 becomes 20, lollies go 0 to 3 and popsicles 3
        // to 6. Because the tokens were enough, the token store never opens.
        Tap(P + "Lollies3");
        Tap(P + "Popsicles3");
        Assert.Equal((20, 3, 6), (Tokens, LollyCurrencyManager.instance.GetBalance(), PopsicleCurrencyManager.instance.GetBalance()));
        Assert.Null(Host.Find("Canvas/TokenStore(Clone)"));
    }

    [Fact]
    public void BuyPackWithoutEnoughTokensDebitsNothingAndOpensTheTokenStore()
    {
        Crossword();
        LollyCurrencyManager.instance.SetBalance(0);
        Tap(H + "Lolly");
        // Set after the shop is open, so the 90-token pack is one token short.
        TokenCurrencyManager.instance.SetBalance(89);
        Tap(P + "Lollies10");
        Assert.Equal((89, 0), (Tokens, LollyCurrencyManager.instance.GetBalance()));
        Assert.NotNull(Host.Find("Canvas/TokenStore(Clone)"));

        // At exactly the price the purchase goes through: tokens go 90 to 0 and lollies 0 to 10.
        TokenCurrencyManager.instance.SetBalance(90);
        Tap(P + "Lollies10");
        Assert.Equal((0, 10), (Tokens, LollyCurrencyManager.instance.GetBalance()));
    }

    [Fact]
    public void EachHintOnAZeroBalanceOpensTheShopInsteadOfAHint()
    {
        Crossword();
        PopsicleCurrencyManager.instance.SetBalance(0);
        Tap(H + "Popsicle", 1f);
        Assert.NotNull(Host.Find("Canvas/HintShop(Clone)"));
        // The shop is closed and given half a second, so the next tap reaches the hint button
        // rather than the popup.
        Host.Find("Canvas/HintShop(Clone)").GetComponent<Popup>().Close();
        Host.Step(0.5f);

        Assert.Equal(0, MagnetCurrencyManager.instance.GetBalance());
        Tap(H + "Magnet", 1f);
        Assert.NotNull(Host.Find("Canvas/HintShop(Clone)"));
        // Neither zero-balance hint touched the puzzle or the lolly balance.
        Assert.Equal((9, 3), (Hidden, LollyCurrencyManager.instance.GetBalance()));
    }

    [Fact]
    public void StoreInitializesAtEachBootDeclinesPurchasesAndCreditsOnlyAnApprovedOne()
    {
        // Boot runs inside Log so the store's initialization message is captured.
        Assert.Contains("Purchaser: OnInitialized PASS", Log(() => Boot()));
        Tap("Canvas/Shop");
        // Without an approval the purchase is declined and the balance stays at 100.
        Tap(S + "Buy0");
        Assert.Equal("Your purchase has been declined.", TextAt("Overlay/Toast"));
        Assert.Equal(100, Tokens);

        // The approval covers only the next purchase. Buy1 then adds 600 tokens (100 to 700) and
        // leaves the ads flag unset.
        StandInStore.ApproveNextPurchase();
        Tap(S + "Buy1");
        Assert.Equal(700, Tokens);
        Assert.False(CUtils.IsAdsRemoved());

        // Restore is refused on the default platform and proceeds only once the platform is set to
        // iPhone.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", Log(() => Tap(S + "Restore")));
        Application.platform = RuntimePlatform.IPhonePlayer;
        var log = Log(() => Tap(S + "Restore"));
        Assert.Contains("RestorePurchases started", log);
        Assert.Contains("RestorePurchases continuing: True", log);
    }

    [Fact]
    public void RewardedAdCreditsTokensAndPlainAdsWaitForTheStartLevel()
    {
        Boot();
        Tap("Canvas/Shop");
        // The rewarded ad credits 10 tokens, taking 100 to 110.
        Tap(S + "WatchAd", 0.5f);
        Assert.Equal(110, Tokens);
        Assert.Equal("10 Tokens Collected!", TextAt("Overlay/Toast"));

        int finished = 0;
        UnityAdManager.instance.OnAdFinished += () => finished++;
        // At unlocked level 3 a plain ad is skipped and OnAdFinished fires at once. At level 4 the
        // ad shows and the event waits.
        Prefs.UnlockedLevel = 3;
        UnityAdManager.instance.ShowAd();
        Assert.Equal((1, false), (finished, UnityEngine.Advertisements.Advertisement.isShowing));
        Prefs.UnlockedLevel = 4;
        UnityAdManager.instance.ShowAd();
        Assert.Equal((1, true), (finished, UnityEngine.Advertisements.Advertisement.isShowing));
        // A ShowAd call while an ad is showing fires OnAdFinished at once (count 2). The showing
        // ad's own finish arrives within the next 0.2 seconds (count 3). Plain ads add no tokens.
        UnityAdManager.instance.ShowAd();
        Assert.Equal(2, finished);
        Host.Step(0.2f);
        Assert.Equal((3, 110), (finished, Tokens));
    }

    [Fact]
    public void ApprovedRemoveAdsSetsTheFlagAndSkipsOnlyPlainAds()
    {
        Boot();
        Tap("Canvas/Shop");
        StandInStore.ApproveNextPurchase();
        // Remove-ads sets the flag but changes no balance.
        Tap(S + "Buy2");
        Assert.Equal((true, 100), (CUtils.IsAdsRemoved(), Tokens));

        int finished = 0;
        UnityAdManager.instance.OnAdFinished += () => finished++;
        // With ads removed, a plain ad is skipped even above the start level. The rewarded ad
        // still runs, fires the event and pays 10.
        Prefs.UnlockedLevel = 6;
        UnityAdManager.instance.ShowAd();
        Assert.Equal((1, false), (finished, UnityEngine.Advertisements.Advertisement.isShowing));
        Tap(S + "WatchAd", 0.5f);
        Assert.Equal((2, 110), (finished, Tokens));
    }
}
