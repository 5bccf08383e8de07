using System;
using System.Collections.Generic;
using System.Linq;
using SimpleSQL;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The persistent "Managers" object, its "Overlay" canvas, and the prefab templates (under Host.PrefabRoot).
public static partial class Scenes
{
    static void Managers()
    {
        if (GameObject.Find("Managers") != null) return;
        var overlay = Go("Overlay", null, typeof(Canvas));
        overlay.GetComponent<Canvas>().sortingOrder = 50;
        Object.DontDestroyOnLoad(overlay);
        var toastText = Label(overlay.transform, "Toast", 0, -700);
        toastText.gameObject.SetActive(false);
        var fly = Go("FlyLayer", overlay.transform).transform;

        var m = new GameObject("Managers");
        Object.DontDestroyOnLoad(m);
        // Wake order: each Awake finds what it reads.
        m.AddComponent<DevelopmentBuild>().IsDevelopmentBuild = true;
        m.AddComponent<ConfigController>().config = new GameConfig { unityAdsAndroidGameId = "1234567", unityAdsIOSGameId = "1234568", adsStartAtLevelNumber = 3, rewardedVideoAmount = 10 };
        var sound = m.AddComponent<Sound>();
        sound.audioSource = m.AddComponent<AudioSource>();
        sound.othersClips = Clips<Sound.Others>();
        sound.buttonClips = Clips<Sound.Button>();
        m.AddComponent<Toast>().text = toastText;
        var cp = m.AddComponent<CommonPrefabs>();
        var lm = m.AddComponent<LevelManager>();
        lm.Worlds = new List<WorldData>
        {
            new WorldData { WorldId = 1, WorldName = "Candy Hills", LevelCount = 6, PreviousWorldEndingLevelNumber = 0, IsAvailable = true, WorldImage = new Sprite("Candy Hills") },
            new WorldData { WorldId = 2, WorldName = "Sugar Bay", LevelCount = 6, PreviousWorldEndingLevelNumber = 6, IsAvailable = true, WorldImage = new Sprite("Sugar Bay") },
        };
        lm.LastExistingWorldId = 2;
        lm.LastExistingLevelId = 6;
        lm.LastExistingLevelNumber = 12;
        m.AddComponent<SimpleSQLManager>().databaseFile = "Resources/Words.db";
        m.AddComponent<DatabaseManager>();
        m.AddComponent<TokenCurrencyManager>();
        m.AddComponent<LollyCurrencyManager>();
        m.AddComponent<PopsicleCurrencyManager>();
        m.AddComponent<MagnetCurrencyManager>();
        Set(m.AddComponent<NotificationController>(), "localNotifications", new List<LocalNotificationInfo>
        {
            new LocalNotificationInfo { NotificationId = 1, DelayInMinutes = 60, Title = "Come back!", Message = "Your puzzles miss you.", GiftType = GiftType.Tokens, GiftQty = 5 },
            new LocalNotificationInfo { NotificationId = 2, DelayInMinutes = 1440, Title = "A gift is waiting", Message = "Play today for free tokens.", GiftType = GiftType.Tokens, GiftQty = 20 },
        });
        m.AddComponent<UnityAdManager>();
        var purchaser = m.AddComponent<Purchaser>();
        purchaser.iapItems = new[]
        {
            new StoreProduct { productID = "tokens_small", productType = ProductType.Consumable, price = 0.99f, value = 100 },
            new StoreProduct { productID = "tokens_large", productType = ProductType.Consumable, price = 4.99f, value = 600 },
            new StoreProduct { productID = "com.belrarex.lullo.removeads", productType = ProductType.NonConsumable, price = 2.99f, value = 0 },
        };
        m.AddComponent<AchievementManager>().achievements = new[] { ("perfectionist", 1), ("bonus1", 1), ("bonus2", 10), ("bonus3", 50), ("bonus4", 100), ("social1", 1), ("social2", 5), ("social3", 10) }
            .Select(a => new AchievementManager.Achievement { id = a.Item1, goal = a.Item2 }).ToList();
        m.AddComponent<InternetReachabilityVerifier>().customMethodURL = "http://127.0.0.1:7350/healthcheck";
        m.AddComponent<ConnectionChecker>();
        m.AddComponent<NakamaController>();

        Prefabs(cp, fly, purchaser);
    }

    static AudioClip[] Clips<E>() where E : Enum => Enum.GetNames(typeof(E)).Select(n => new AudioClip(n)).ToArray();

    static GameObject Template(string name, params Type[] comps) => Go(name, Host.PrefabRoot.transform, comps);

    static GameObject PopupTemplate(string name, params Type[] comps)
    {
        var g = Template(name, new[] { typeof(Popup) }.Concat(comps).ToArray());
        Btn(g.transform, "Close", null, 300, 300).onClick.AddPersistentListener(g.GetComponent<Popup>(), "Close");
        return g;
    }

    static void Prefabs(CommonPrefabs cp, Transform fly, Purchaser purchaser)
    {
        cp.TextFlyTransform = fly;
        cp.SceneTransitionColor = Color.black;
        cp.CrosswordWordPrefab = Template("CrosswordWord", typeof(CrosswordWord)).GetComponent<CrosswordWord>();
        var tile = Template("CrosswordTile", typeof(Image), typeof(Button), typeof(CrosswordTile)).GetComponent<CrosswordTile>();
        tile.TileButton = tile.GetComponent<Button>();
        tile.NormalTile = Go("NormalTile", tile.transform);
        Label(tile.NormalTile.transform, "LetterText");
        tile.BonusTile = Go("BonusTile", tile.transform);
        Label(tile.BonusTile.transform, "LetterText");
        tile.TokenImage = Comp<Image>("TokenImage", tile.BonusTile.transform);
        tile.BonusTile.SetActive(false);
        cp.CrosswordTilePrefab = tile;
        cp.TokenPrefab = Template("Token", typeof(Image));
        cp.HintEnergyBallThrowPrefab = Template("HintEnergyBall", typeof(Image));
        cp.HintTileHitPrefab = Template("HintTileHit", typeof(Image));

        var wd = PopupTemplate("WordDefinitionPopup", typeof(WordDefinitionPopup)).GetComponent<WordDefinitionPopup>();
        wd.wordText = Label(wd.transform, "Word", 0, 200);
        wd.definitionText = Label(wd.transform, "Definition", 0, 0);
        wd.apiBaseUrl = "http://127.0.0.1:7351/v4/";
        wd.apiKey = "standin";
        cp.WordDefinitionPopup = wd.gameObject;

        // Token store: one buy button per in-app item, a rewarded ad, restore.
        var store = PopupTemplate("TokenStore", typeof(TokenStore));
        var ts = store.GetComponent<TokenStore>();
        for (int i = 0; i < purchaser.iapItems.Length; i++)
            Btn(store.transform, "Buy" + i, null, 0, 200 - 100 * i).onClick.AddPersistentListener(ts, "BuyProduct", i);
        Btn(store.transform, "WatchAd", null, 0, -150).onClick.AddPersistentListener(ts, "WatchAd");
        Btn(store.transform, "Restore", null, 0, -250).onClick.AddPersistentListener(purchaser, "RestorePurchases");

        var shop = PopupTemplate("HintShop", typeof(HintShop), typeof(PopupOpener));
        var hs = shop.GetComponent<HintShop>();
        hs.tokenStorePopupOpener = shop.GetComponent<PopupOpener>();
        hs.tokenStorePopupOpener.popupPrefab = store;
        var products = Go("Products", shop.transform).transform;
        Set(hs, "productsContainer", products);
        foreach (var (name, type, qty, price, y) in new[] { ("Lollies3", HintProduct.HintType.Lollies, 3, 30, 200f), ("Lollies10", HintProduct.HintType.Lollies, 10, 90, 50f), ("Popsicles3", HintProduct.HintType.Popsicles, 3, 50, -100f) })
        {
            var p = Comp<HintProduct>(name, products, 0, y);
            p.HintPackType = type;
            p.HintPackQty = qty;
            p.HintPackPrice = price;
            Label(Go("Qty", p.transform).transform, "Text", -100);
            Label(Go("Price", p.transform).transform, "Text", 100);
            p.gameObject.AddComponent<Button>().onClick.AddPersistentListener(hs, "BuyPack", p);
        }

        foreach (var name in new[] { "DailyReward", "Rating", "NoMoreLevels" })
            Label(PopupTemplate(name).transform, "Text", 0, 0, name == "DailyReward" ? "Daily reward!" : name == "Rating" ? "Enjoying the game? Rate us!" : "No more levels for now.");

        var world = Template("WorldItem", typeof(Image), typeof(Button), typeof(WorldItem), typeof(SceneTransition));
        var wi = world.GetComponent<WorldItem>();
        wi.WorldButton = world.GetComponent<Button>();
        wi.WorldImage = world.GetComponent<Image>();
        wi.WorldLogoImage = Comp<Image>("Logo", world.transform);
        wi.WorldNameText = Label(world.transform, "Name", 0, 50);
        wi.ProgressTextBg = Comp<Image>("ProgressBg", world.transform, 0, -50);
        wi.ProgressText = Label(wi.ProgressTextBg.transform, "Text");
        wi.LockImage = Comp<Image>("Lock", world.transform, 200);
        wi.RightArrowImage = Comp<Image>("Arrow", world.transform, 200);
        wi.RightArrowImage.gameObject.SetActive(false);
        wi.CompletedImage = Comp<Image>("Completed", world.transform, 200);
        wi.CompletedImage.gameObject.SetActive(false);
        var st = world.GetComponent<SceneTransition>();
        st.scene = "Crossword";
        st.duration = 0.5f;
    }
}
