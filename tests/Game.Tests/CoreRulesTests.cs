/*
 * Checks the game's core rules without playing a level: the token balance, the cached and
 * round-tripped prefs, the choice of the next level, the daily limit counter and letter
 * permutations. Most tests start from Host.Reset(Dir) and call the game's classes directly.
 * NextWorldAndLevel boots the game instead, because it needs LevelManager.instance. The asserts
 * read back through ObscuredPrefs to check what each call actually stored, not only what it
 * returned.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class CoreRulesTests : GameTest
{
    [Fact]
    public void CurrencyFirstReadStoresDefaultAndDebitIsAllOrNothing()
    {
        // Starts with no stored balance, so the first GetBalance below must fall back to the
        // default.
        Host.Reset(Dir);
        var tokens = new GameObject("m").AddComponent<TokenCurrencyManager>();
        int changed = 0, increased = 0;
        tokens.onBalanceChanged += () => changed++;
        tokens.onBalanceIncreased += v => increased += v;

        Assert.False(ObscuredPrefs.HasKey("tokens"));
        // The first read returns the default 50 and also writes it, as the next assert confirms
        // through the store.
        Assert.Equal(50, tokens.GetBalance());
        Assert.Equal(50, ObscuredPrefs.GetInt("tokens"));

        tokens.CreditBalance(7);
        // One credit of 7 gives 50 + 7 = 57, fires onBalanceChanged once and reports the amount 7
        // to onBalanceIncreased.
        Assert.Equal((57, 1, 7), (tokens.GetBalance(), changed, increased));
        // A debit above the balance (58 > 57) is refused whole: the balance stays 57 and no change
        // event fires.
        Assert.False(tokens.DebitBalance(58));
        Assert.Equal((57, 1), (tokens.GetBalance(), changed));
        // A debit equal to the balance succeeds, leaves exactly zero and fires the second change
        // event.
        Assert.True(tokens.DebitBalance(57));
        Assert.True(tokens.IsBalanceZero());
        Assert.Equal(2, changed);
    }

    [Fact]
    public void PrefsCacheUnlockAndRoundTripProgressAndLevelData()
    {
        Host.Reset(Dir);
        ObscuredPrefs.SetInt("unlocked_world", 2);
        // The first read returns the stored 2.
        Assert.Equal(2, Prefs.UnlockedWorld);
        ObscuredPrefs.SetInt("unlocked_world", 5);
        // Still 2 after the store is changed to 5, so UnlockedWorld is read once and cached rather
        // than reread.
        Assert.Equal(2, Prefs.UnlockedWorld);

        var empty = Prefs.GetInProgressData();
        // With nothing saved, in-progress data is zeros and empty arrays, not null.
        Assert.Equal((0, 0, 0, 0), (empty.Item1, empty.Item2, empty.Item3.Length, empty.Item4.Length));
        // World 1, level 3, two found words and one 0/1 string per entry, read back unchanged
        // below.
        Prefs.SetInProgressData(1, 3, new[] { "PLANE", "NAP" }, new[] { "10100", "0000" });
        var saved = Prefs.GetInProgressData();
        Assert.Equal((1, 3), (saved.Item1, saved.Item2));
        Assert.Equal(new[] { "PLANE", "NAP" }, saved.Item3);
        Assert.Equal(new[] { "10100", "0000" }, saved.Item4);

        Assert.Equal(Tuple.Create(0, 0), Prefs.GetLevelData(2, 5));
        Prefs.SetLevelData(2, 5, 3, 120);
        // Level data is stored under the key w{world}_l{level} as the two numbers joined by a
        // comma.
        Assert.Equal("3,120", ObscuredPrefs.GetString("w2_l5"));
        Assert.Equal(Tuple.Create(3, 120), Prefs.GetLevelData(2, 5));
    }

    /// <summary>
    /// Columns are: current world and level, unlocked world and level, expected next world and
    /// level, and whether it is the last. Row 2 shows that world 1 ends at level 6, and row 3 shows
    /// that the last level returns itself with true.
    /// </summary>
    [Theory]
    [InlineData(1, 3, 1, 3, 1, 4, false)]   // next level
    [InlineData(1, 6, 1, 6, 2, 1, false)]   // a world's last level leads to the next world
    [InlineData(2, 6, 2, 6, 2, 6, true)]    // the last existing level
    [InlineData(1, 2, 2, 3, 2, 3, false)]   // a replay goes back to the unlocked level
    public void NextWorldAndLevel(int world, int level, int unlockedWorld, int unlockedLevel, int nextWorld, int nextLevel, bool isLast)
    {
        // Only LevelManager.instance is used, so a 0.1 s step replaces the default wait for Home.
        Boot(0.1f);
        (GameState.CurrentWorld, GameState.CurrentLevel) = (world, level);
        (Prefs.UnlockedWorld, Prefs.UnlockedLevel) = (unlockedWorld, unlockedLevel);
        Assert.Equal(Tuple.Create(nextWorld, nextLevel, isLast), LevelManager.instance.GetNextWorldAndLevel());
    }

    [Fact]
    public void DailyLimitStopsAtTheLimitAndRestartsOnANewDay()
    {
        Host.Reset(Dir);
        // With a limit of 3, the first three increments succeed and the fourth is refused.
        for (int i = 0; i < 3; i++) Assert.True(DailyLimitTracker.Increment("spins", 3));
        Assert.False(DailyLimitTracker.Increment("spins", 3));
        Assert.False(DailyLimitTracker.IsAvailable("spins", 3));

        // The tracker value is stored as "date, limit, count"; dating a full count to yesterday
        // makes it available again.
        ObscuredPrefs.SetString("spins", string.Format("{0}, {1}, {2}", DateTime.Today.AddDays(-1), 3, 3));
        Assert.True(DailyLimitTracker.IsAvailable("spins", 3));
        Assert.True(DailyLimitTracker.Increment("spins", 5));
        // On the new day the count restarts at 1, and the limit passed to Increment (5) is stored
        // in place of 3.
        Assert.Equal(Tuple.Create(DateTime.Today, 5, 1), DailyLimitTracker.GetTrackerValue("spins"));
    }

    [Fact]
    public void PermutationsUseEachLetterPositionOnceFromThreeLetters()
    {
        Host.Reset(Dir);
        var db = new GameObject("db").AddComponent<DatabaseManager>();
        // "ABCD" gives 4·3·2 = 24 three-letter orderings, then 4! = 24 four-letter ones, 48 in
        // all, with the first four-letter one at index 24.
        var all = db.GetAllPermutations("ABCD");
        Assert.Equal(48, all.Count);
        Assert.Equal("ABC", all[0]);
        Assert.Equal(24, all.FindIndex(p => p.Length == 4));
        // "AAB" has 3! = 6 positional orderings but only 3 distinct strings, so duplicates are
        // dropped; fewer than three letters give none.
        Assert.Equal(new[] { "AAB", "ABA", "BAA" }, db.GetAllPermutations("AAB"));
        Assert.Empty(db.GetAllPermutations("AB"));
    }
}
