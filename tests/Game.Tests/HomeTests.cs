/*
 * Exercises Home start-up and the helpers the scenes use: new-level and daily-reward checks, the
 * Play and world-list routes, remote config, the words database, and small UI and extension
 * helpers. Launch boots the scenes but runs a callback while Loading is still up, so prefs written
 * there are what Home reads when it starts. Relaunch closes the SQL manager and quits the host
 * before launching again, so prefs, config and database rows carry over. Most tests set prefs,
 * launch, then check texts, prefs, the scene or the GameState that a tap sets.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HomeTests : GameTest
{
    // Boots; `before` runs while Loading is up, i.e. before Home starts.
    void Launch(Action before = null)
    {
        Scenes.Boot(Dir);
        before?.Invoke();
        Host.Step(4f);
    }

    void Relaunch(Action before = null)
    {
        // Closing the SQL manager first lets the next launch reopen the database. The words
        // database test shows that rows inserted before a relaunch are still there afterwards.
        Object.FindObjectOfType<SimpleSQLManager>().Close();
        Host.Quit();
        Launch(before);
    }

    /// <summary>
    /// Sets the last reward time that many seconds before today's epoch time. 86400 is a full day
    /// back; 86399 is one second short.
    /// </summary>
    static void DayAgo(long seconds) => ObscuredPrefs.SetLong("last_reward_date", CUtils.GetTodayEpochTime() - seconds);

    /// <summary>
    /// Returns the i-th child of the world list content as a WorldItem.
    /// </summary>
    static WorldItem Item(int i) => Host.Find("Canvas/Worlds/Content").transform.GetChild(i).GetComponent<WorldItem>();

    [Fact]
    public void NewLevelsMessageDailyRewardAndPlayTheUnlockedLevel()
    {
        // The stored level count is 6 and finished_game is set. Home raises the count to 12,
        // reports the 6 added, clears finished_game and moves the player from world 1 level 6 to
        // world 2 level 1. A full day since the last reward brings up the daily reward.
        Launch(() => { ObscuredPrefs.SetInt("levelCount", 6); Prefs.UnlockedLevel = 6; ObscuredPrefs.SetBool("finished_game", true); DayAgo(86400); });

        Assert.Equal("6 New Levels!", TextAt("Canvas/NewLevels/Text"));
        Assert.Equal((2, 1, 12, false), (Prefs.UnlockedWorld, Prefs.UnlockedLevel, ObscuredPrefs.GetInt("levelCount"), ObscuredPrefs.GetBool("finished_game")));
        Assert.True(ShowsText("Daily reward!"));
        Tap("Canvas/Play", 2f);
        // Level 1 of world 2 is shown as Puzzle 7, numbered on from the 6 levels of world 1.
        Assert.Equal(("Crossword", "Puzzle 7"), (Scene, TextAt("Canvas/Content/GameHeader/PuzzleNumber")));
    }

    [Fact]
    public void FinishedGameSaysComingSoonAndPlayOpensTheWorldList()
    {
        // When the count already matches and the game is finished there is nothing new. Progress
        // stays put, and Play goes to the world list instead of a level.
        Launch(() => { Prefs.UnlockedWorld = 2; Prefs.UnlockedLevel = 6; ObscuredPrefs.SetInt("levelCount", 12); ObscuredPrefs.SetBool("finished_game", true); });

        Assert.Equal("New Levels Coming Soon!", TextAt("Canvas/NewLevels/Text"));
        Assert.Equal((2, 6), (Prefs.UnlockedWorld, Prefs.UnlockedLevel));
        Tap("Canvas/Play", 1f);
        Assert.Equal("SelectWorld", Scene);
    }

    [Fact]
    public void PlayResumesTheLevelInProgressByItsId()
    {
        // Stored in-progress data for world 1 level 5 sends Play straight to that level, which is
        // a word search.
        Launch(() => Prefs.SetInProgressData(1, 5, new string[0], new string[0]));
        Tap("Canvas/Play", 1f);
        Assert.Equal(("Wordsearch", 1, 5), (Scene, GameState.CurrentWorld, GameState.CurrentLevel));
    }

    [Fact]
    public void DailyRewardOnlyAfterAFullDayAndFirstLaunchOnlyRecords()
    {
        // A first launch only records today as the last reward date and 12 as the level count. It
        // shows no new-levels text and no reward.
        Launch();
        Assert.Equal((CUtils.GetTodayEpochTime(), 12, ""), (ObscuredPrefs.GetLong("last_reward_date"), ObscuredPrefs.GetInt("levelCount"), TextAt("Canvas/NewLevels/Text")));
        Assert.False(ShowsText("Daily reward!"));

        // One second short of a day, no reward is shown.
        Relaunch(() => DayAgo(86399));
        Assert.False(ShowsText("Daily reward!"));
    }

    [Fact]
    public void WorldListShowsEachWorldAndAClickOpensIt()
    {
        Launch();
        Tap("Canvas/Worlds", 1f);

        // There are two worlds. The unlocked first one shows 1/6 with an arrow; the locked second
        // one is faded to alpha 0.75 and is not clickable.
        Assert.Equal(2, Host.Find("Canvas/Worlds/Content").transform.childCount);
        var (w1, w2) = (Item(0), Item(1));
        Assert.Equal(("Candy Hills", "1/6", true), (w1.WorldNameText.text, w1.ProgressText.text, w1.RightArrowImage.gameObject.activeSelf));
        Assert.Equal(("Sugar Bay", "0/6", 0.75f, false), (w2.WorldNameText.text, w2.ProgressText.text, w2.WorldImage.color.a, w2.WorldButton.interactable));

        // Host.Tap returns whether something was tapped, and the first matching clone is world 1.
        Assert.True(Host.Tap("Canvas/Worlds/Content/WorldItem(Clone)"));
        Host.Step(1f);
        Assert.Equal(("Crossword", 1, "Candy Hills"), (Scene, GameState.CurrentWorld, GameState.CurrentWorldName));
    }

    [Fact]
    public void WorldsBeforeTheUnlockedOneAreCompleted()
    {
        // At world 2 level 3, all of world 1 counts as done (6/6, completed mark, not locked,
        // still clickable) and world 2 shows 3/6.
        Launch(() => { Prefs.UnlockedWorld = 2; Prefs.UnlockedLevel = 3; });
        Tap("Canvas/Worlds", 1f);

        var (w1, w2) = (Item(0), Item(1));
        Assert.Equal(("6/6", true, false, true), (w1.ProgressText.text, w1.CompletedImage.gameObject.activeSelf, w1.LockImage.gameObject.activeSelf, w1.WorldButton.interactable));
        Assert.Equal(("3/6", true, false), (w2.ProgressText.text, w2.RightArrowImage.gameObject.activeSelf, w2.LockImage.gameObject.activeSelf));
        // The [2] suffix picks the second child with that name.
        Assert.Equal("Sugar Bay", TextAt("Canvas/Worlds/Content/WorldItem(Clone)[2]/Name"));
        Tap("Canvas/Worlds/Content/WorldItem(Clone)[2]", 1f);
        Assert.Equal(("Crossword", 2, "Sugar Bay"), (Scene, GameState.CurrentWorld, GameState.CurrentWorldName));
    }

    [Fact]
    public void RemoteConfigIsStoredAndUsedOnTheNextStart()
    {
        Launch();
        // ApplyConfig stores config given as JSON, and it takes effect from the next start.
        ConfigController.instance.ApplyConfig("{\"unityAdsAndroidGameId\":\"4242\",\"adsStartAtLevelNumber\":0,\"rewardedVideoAmount\":25}");
        Relaunch();

        Assert.Equal(25, ConfigController.Config.rewardedVideoAmount);
        // The platform is switched to Android so that a new UnityAdManager logs the stored game
        // id.
        Application.platform = RuntimePlatform.Android;
        Assert.Contains("gameId '4242'", Log(() => new GameObject("Ads").AddComponent<UnityAdManager>()));
        Tap("Canvas/Shop", 0.5f);
        // The rewarded ad now pays 25, so 100 becomes 125. A start level of 0 lets a plain ad show
        // at level 1.
        Tap("Canvas/TokenStore(Clone)/WatchAd", 1f);
        Assert.Equal(125, TokenCurrencyManager.instance.GetBalance());
        UnityAdManager.instance.ShowAd();
        Assert.True(UnityEngine.Advertisements.Advertisement.isShowing);
    }

    [Fact]
    public void BadConfigKeepsTheCurrentOne()
    {
        Launch();
        var before = ConfigController.Config;
        // Truncated JSON is rejected and the same config object stays. After a relaunch the values
        // are still 10 and 3.
        ConfigController.instance.ApplyConfig("{\"rewardedVideoAmount\":");
        Assert.Same(before, ConfigController.Config);
        Relaunch();
        Assert.Equal((10, 3), (ConfigController.Config.rewardedVideoAmount, ConfigController.Config.adsStartAtLevelNumber));
    }

    [Fact]
    public void WordsDatabaseFindsWordsAndIsReplacedOnANewVersion()
    {
        Launch();
        var db = DatabaseManager.instance;
        // Lowercase star is accepted and USA is not a valid word. STAR yields 9 words from its
        // letters, and the SQL list equals the in-memory list.
        Assert.Equal((true, false), (db.IsValidWord("star"), db.IsValidWord("USA")));
        var words = db.GetAllPossibleWords("STAR");
        Assert.Equal(9, words.Count);
        Assert.Equal(words, db.GetAllPossibleWordsFromInMemoryList("STAR"));
        Assert.Contains("ARTS", words);

        // A row inserted into the words table survives a relaunch. An older bundle_version makes
        // the next start replace the database, which drops the row and stores the current app
        // version.
        Object.FindObjectOfType<SimpleSQLManager>().Insert(new Words_EN { word = "QQQ", wordlength = 3 });
        Relaunch();
        Assert.True(DatabaseManager.instance.IsValidWord("QQQ"));
        ObscuredPrefs.SetString("bundle_version", "0.9");
        Relaunch();
        Assert.False(DatabaseManager.instance.IsValidWord("QQQ"));
        Assert.Equal(Application.version, ObscuredPrefs.GetString("bundle_version"));
    }

    [Fact]
    public void IsValidWordFollowsTheLanguageAndTheStoredLength()
    {
        Launch();
        var db = DatabaseManager.instance;
        // ABCD is stored with word length 3, so the SQL check rejects it while the in-memory check
        // accepts it.
        Object.FindObjectOfType<SimpleSQLManager>().Insert(new Words_EN { word = "ABCD", wordlength = 3 });
        Assert.Equal((false, false, true), (db.IsValidWord("maison"), db.IsValidWord("ABCD"), db.IsValidWordInMemory("ABCD")));
        // The language picks the word list: maison is valid only under FR, HEART is not valid
        // under FR, and CHAT is not valid under ES.
        Prefs.Language = "FR";
        Assert.Equal((true, false), (db.IsValidWord("maison"), db.IsValidWord("HEART")));
        Prefs.Language = "ES";
        Assert.False(db.IsValidWord("CHAT"));
    }

    [Fact]
    public void UiHelpersAsTheScenesUseThem()
    {
        Launch();
        var canvas = GameObject.Find("Canvas");
        var g = new GameObject("T");
        g.transform.SetParent(canvas.transform, false);
        var (img, text) = (g.AddComponent<Image>(), g.AddComponent<Text>());
        g.AddComponent<Button>();
        var (on, off) = (new Sprite("on"), new Sprite("off"));
        var t = g.AddComponent<TButton>(); t.on = on; t.off = off;
        var sw = g.AddComponent<SpriteSwapper>(); sw.enabledSprite = on; sw.disabledSprite = off;
        // At 90 degrees a second, one second of stepping turns the object 90 degrees around z.
        g.AddComponent<CRotate>().speed = 90;
        Host.Step(1f);
        Assert.Equal(90, g.transform.localEulerAngles.z, 2);

        // The tap plays the default sound and switches the TButton on, showing its on sprite.
        // SwapSprite then shows the disabled sprite.
        Assert.Contains("[Audio] Default", Log(() => Tap("Canvas/T")));
        Assert.Equal((true, on), (t.IsOn, img.sprite));
        sw.SwapSprite();
        Assert.Same(off, img.sprite);

        var tb = g.AddComponent<ToggleButton>();
        (tb.on, tb.off) = (new GameObject("On").AddComponent<Button>(), new GameObject("Off").AddComponent<Button>());
        // Toggling from on hides the on button and shows the off one.
        tb.IsOn = true;
        tb.Toggle();
        Assert.Equal((false, true), (tb.on.gameObject.activeSelf, tb.off.gameObject.activeSelf));

        // Both openers parent the popup under the canvas, and after half a second the opening
        // scale has reached 1.
        var popup = canvas.GetComponent<PopupOpener>().OpenAndGetPopup();
        PopupOpener.OpenPopup(canvas, Host.Find("PrefabRoot/NoMoreLevels"));
        Host.Step(0.5f);
        Assert.Equal((canvas.transform, 1f), (popup.transform.parent, popup.transform.localScale.x));
        Assert.True(ShowsText("No more levels for now."));

        g.SetText("set");
        Assert.Equal("set", text.text);
        // Round-trips a UTC midnight through Unix seconds in both directions.
        Assert.Equal(1577836800L, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToUnixTime());
        Assert.Equal(new DateTime(2020, 1, 1), 1577836800L.FromUnixTime());

        Tap("Canvas/Worlds", 1f);
        Assert.Equal("SelectWorld", Scene);
    }

    [Fact]
    public void TimeTextDropsHoursAndMaxMinByKeepTheFirstOfTies()
    {
        Host.Reset(Dir);
        var text = new GameObject("t").AddComponent<Text>();
        // 3725 seconds is 1 h 2 min 5 s. The hour is dropped, giving 02:05.
        text.SetTimeText("Time ", 3725);
        Assert.Equal("Time 02:05", text.text);
        // b and c tie on 5, and a and d tie on 2; the first item of each tie wins.
        var items = new[] { ("a", 2), ("b", 5), ("c", 5), ("d", 2) };
        Assert.Equal(("b", "a"), (CExtension.MaxBy(items, i => i.Item2).Item1, CExtension.MinBy(items, i => i.Item2).Item1));
    }
}
