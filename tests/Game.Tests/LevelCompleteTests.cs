/*
 * Checks the LevelComplete scene: summary texts, tokens won and their flight into the balance,
 * stars, achievements, sharing, the rating and no-more-levels popups, notification gifts and the
 * route to the next level. Complete rebuilds the objects a finished game leaves behind, records
 * extra and bonus words, sets the completed ids in GameState and loads the scene. Each call
 * therefore starts a fresh result screen without playing a level. InputOn reports whether the
 * canvas accepts taps, which the scene turns off while tokens fly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelCompleteTests : GameTest
{
    static int Tokens => TokenCurrencyManager.instance.GetBalance();
    static bool InputOn => Host.Find("Canvas").GetComponent<GraphicRaycaster>().enabled;

    // Leaves ExtraWord, ScoreCounter and LevelProgressBar as a finished game scene does, then loads LevelComplete.
    static void Complete(int world, int level, int extra, int bonus = 0, bool replay = false)
    {
        var g = new GameObject("Game");
        // The object stays inactive while its components are wired, so their Awake runs only after
        // the text and slider are assigned.
        g.SetActive(false);
        g.AddComponent<ScoreCounter>().text = g.AddComponent<Text>();
        var bar = g.AddComponent<LevelProgressBar>();
        bar.slider = g.AddComponent<Slider>();
        g.AddComponent<ExtraWord>();
        g.SetActive(true);
        bar.SetPossibleWords(30);
        // The first extra words are plain extra words and the rest are flagged as bonus. With
        // extra 2 and bonus 2, W0 and W1 are extra and W2 and W3 are bonus.
        for (int i = 0; i < extra + bonus; i++) ExtraWord.instance.HandleWord("W" + i, false, i >= extra);
        (GameState.CompletedWorldId, GameState.CompletedLevelId, GameState.IsLevelReplay) = (world, level, replay);
        SceneManager.LoadScene("LevelComplete");
        Host.Frame(); Host.Frame();
    }

    static void AwayFor(double minutes)
    {
        Host.Pause();
        // Sets the stored leave time to minutes*60 seconds before the value GetActionTime returns.
        // This happens inside a pause so the resume reads it, and "R" with the invariant culture
        // keeps the double exact.
        PlayerPrefs.SetString("out_game_time", (CUtils.GetActionTime("out_game") - minutes * 60).ToString("R", CultureInfo.InvariantCulture));
        Host.Resume();
    }

    [Fact]
    public void CrosswordCompleteShowsSummaryFliesTokensSharesAndGoesOn()
    {
        Boot();
        Tap("Canvas/Play", 3f);
        foreach (var w in new[] { "SAT", "ART", "TAR", "ARTS", "RAT", "STAR" })
        {
            DragWord(w);
            Host.Step(1.5f);
        }
        // Frames run until the scene changes, up to 300 of them.
        for (int i = 0; i < 300 && Scene != "LevelComplete"; i++) Host.Frame();
        Host.Frame();

        Assert.Equal(new[] { "Candy Hills", "Puzzle 1", "6", "1", "3", "3", "All Tip words found!", "20" },
            new[] { "WorldName", "LevelNumber", "FoundWords", "BonusWords", "ExtraWords", "TokensWon/Count", "TipWords", "Score" }.Select(p => TextAt("Canvas/" + p)));
        // Right after load the balance is 104 and input is off. Once the 3 won tokens have flown
        // in, 3 seconds later, the balance is 107 and input is back.
        Assert.Equal(104, Tokens);
        Assert.False(InputOn);
        Host.Step(3f);
        Assert.Equal(107, Tokens);
        Assert.True(InputOn);
        // Two of the three stars are lit.
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.white }, new[] { 1, 2, 3 }.Select(i => Host.Find("Canvas/Star" + i).GetComponent<Image>().color));
        Assert.Equal(1, Prefs.GetAchievement("bonus1"));

        // Sharing writes a screenshot under the cache folder, passes it to the share call and
        // counts the social achievement.
        var log = Log(() => Tap("Canvas/Share", 1f));
        var png = Path.Combine(Dir, "cache", "lullo_screenshot.png");
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4).ToArray());
        Assert.Contains("NativeShare: 'Lullo - Can you do better?' 'Check out my score!' " + png, log);
        Assert.Equal(1, Prefs.GetAchievement("social1"));

        Tap("Canvas/Next", 1f);
        Assert.Equal("Crossword", Scene);
        Assert.Equal("Puzzle 2", TextAt("Canvas/Content/GameHeader/PuzzleNumber"));
    }

    [Fact]
    public void TokensWonByExtraWordsOrFifthLevelRuleSpeedUpPastTwentyAndNoneOnReplay()
    {
        Boot();
        // Level 4 with 2 extra and 2 bonus words wins 2 tokens, and the tip words not found are
        // listed.
        Complete(1, 4, 2, 2);
        Assert.Equal("2", TextAt("Canvas/TokensWon/Count"));
        Assert.Equal("STONE, NOTES", TextAt("Canvas/TipWords"));

        // At the fifth level of a world the count differs: 10 extra with 1 bonus wins 6, and 38
        // extra with 2 bonus wins 26.
        Complete(1, 5, 10, 1);
        Assert.Equal("6", TextAt("Canvas/TokensWon/Count"));
        Complete(2, 5, 38, 2);
        Assert.Equal("26", TextAt("Canvas/TokensWon/Count"));
        int before = Tokens;
        // Above 20 tokens the flight runs at time scale 3 with input off. Afterwards the scale is
        // back to 1, all 26 tokens are credited and all three stars are lit.
        Host.Step(2.1f);
        Assert.Equal(3f, Time.timeScale);
        Assert.False(InputOn);
        Host.Step(2f);
        Assert.Equal((1f, before + 26), (Time.timeScale, Tokens));
        Assert.True(InputOn);
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.yellow }, new[] { 1, 2, 3 }.Select(i => Host.Find("Canvas/Star" + i).GetComponent<Image>().color));

        // With nothing won the counter reads 0, its panel is hidden and input stays on.
        Complete(1, 5, 0);
        Assert.Equal("0", Host.Find("Canvas/TokensWon/Count").GetComponent<Text>().text);
        Assert.False(Host.Find("Canvas/TokensWon").activeSelf);
        Assert.True(InputOn);

        // A replay shows no token counter and adds no tokens.
        Complete(1, 2, 5, 0, replay: true);
        Assert.Null(TextAt("Canvas/TokensWon/Count"));
        Assert.True(InputOn);
        before = Tokens;
        Host.Step(4f);
        Assert.Equal(before, Tokens);
    }

    [Fact]
    public void LeavingSchedulesOnceAndReturningPicksHighestIdGiftPassedHandedOverOnce()
    {
        Boot();
        // Pausing and quitting schedules two notifications and stores the leave time.
        Host.Pause();
        Host.Quit();
        Assert.Equal(2, Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Count);
        Assert.True(PlayerPrefs.HasKey("out_game_time"));
        Host.Resume();

        // After 90 minutes away, the next result shows the 3 won plus a 5-token gift, adding 8 in
        // all, and the gift is used up.
        AwayFor(90);
        Complete(1, 1, 3);
        Assert.Equal("3 + 5 FREE", TextAt("Canvas/TokensWon/Count"));
        int before = Tokens;
        Host.Step(4f);
        Assert.Equal(before + 8, Tokens);
        Assert.Null(NotificationController.instance.GetNotificationGift());

        // 30 minutes away earns nothing. 25 hours away earns the 20-token gift once, and a second
        // call returns null.
        AwayFor(30);
        Assert.Null(NotificationController.instance.GetNotificationGift());
        AwayFor(25 * 60);
        Assert.Equal(20, NotificationController.instance.GetNotificationGift().GiftQty);
        Assert.Null(NotificationController.instance.GetNotificationGift());
    }

    [Fact]
    public void RatingOnlyAfterFifthLevelOfLaterWorldUnratedNoMoreLevelsWhenFinished()
    {
        Boot();
        bool Popup(string name) => Host.Find("Canvas/" + name + "(Clone)") != null;
        // The rating popup appears at level 5 of world 2, not at world 1 or at level 4, and only
        // after 2 to 4 seconds. Once the game is rated, neither popup shows.
        Complete(1, 5, 3);
        Host.Step(4f);
        Assert.False(Popup("Rating"));
        Complete(2, 4, 3);
        Host.Step(4f);
        Assert.False(Popup("Rating"));
        Complete(2, 5, 3);
        Host.Step(2f);
        Assert.False(Popup("Rating"));
        Host.Step(2f);
        Assert.True(Popup("Rating"));
        ObscuredPrefs.SetBool("game_rated", true);
        Complete(2, 5, 3);
        Host.Step(4f);
        Assert.False(Popup("Rating") || Popup("NoMoreLevels"));

        // A finished game shows NoMoreLevels at once at world 2 level 6.
        ObscuredPrefs.SetBool("finished_game", true);
        Complete(2, 6, 3);
        Assert.True(Popup("NoMoreLevels"));
    }

    [Fact]
    public void NextLevelSceneByNextLevelNumberOrHomeAfterLast()
    {
        Boot();
        // The next scene follows CurrentLevel: 5 opens a word search, 6 a crossword, and with
        // finished_game set it goes Home.
        foreach (var (done, next, finished, scene) in new[] { (4, 5, false, "Wordsearch"), (5, 6, false, "Crossword"), (6, 6, true, "Home") })
        {
            ObscuredPrefs.SetBool("finished_game", finished);
            Complete(1, done, 0);
            GameState.CurrentLevel = next;
            Tap("Canvas/Next", 1f);
            Assert.Equal(scene, Scene);
        }
    }

    [Fact]
    public void ExtraWordAchievementsAccumulateAndUnlockAtTheirGoal()
    {
        Boot();
        // Extra words accumulate across results. 4 unlock bonus1, and 4+5+1=10 unlock bonus2;
        // bonus3 has accumulated 10 but is not unlocked.
        Complete(1, 1, 0);
        Assert.Equal(0, Prefs.GetAchievement("bonus1"));
        Complete(1, 1, 4);
        Assert.Equal((1, 0), (Prefs.GetAchievement("bonus1"), Prefs.GetAchievement("bonus2")));
        Complete(1, 2, 5);
        Assert.Equal(0, Prefs.GetAchievement("bonus2"));
        Complete(1, 3, 1);
        Assert.Equal((1, 0, 10), (Prefs.GetAchievement("bonus2"), Prefs.GetAchievement("bonus3"), ObscuredPrefs.GetInt("ach_bonus3_acc")));
    }
}
