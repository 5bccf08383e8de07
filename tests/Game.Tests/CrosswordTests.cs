/*
 * Plays World 1 Level 1 through the UI with GameTest's taps and drags, and checks the grid, the
 * feedback, the score, tokens, saving, restoring and completion. Each instance redirects
 * Console.Out into log, so audio clips and advertisement lines written to the console can be
 * counted. Dispose restores the console before the base class deletes the test directory. The
 * lookup helpers read the live PuzzleRegion, ExtraWord, ScoreCounter and TokenCurrencyManager
 * instances, so they only work after a crossword scene is up.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// World 1 Level 1: letters STAR; STAR (0,0) H, ARTS (0,3) V bonus, RAT (0,2) H.
public class CrosswordTests : GameTest
{
    const string Grid = "Canvas/Content/Grid/PuzzleRegion/GridArea/";
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    public CrosswordTests() => Console.SetOut(log);
    public override void Dispose() { Console.SetOut(stdout); base.Dispose(); }

    /// <summary>
    /// Counts whole lines equal to "[Audio] " plus the clip name, so a clip played twice counts 2.
    /// </summary>
    int Heard(string clip) => log.ToString().Split('\n').Count(l => l.Trim() == "[Audio] " + clip);
    /// <summary>
    /// Single throws if the level has no line with this word or has more than one.
    /// </summary>
    static CrosswordWord Line(string w) => PuzzleRegion.instance.puzzleLines.Single(l => l.wordData.Word == w);
    /// <summary>
    /// Unshown tiles read as "_", so ARTS with only its R shown reads "_R__".
    /// </summary>
    static string Letters(string w) => string.Concat(Line(w).Tiles.Select(t => string.IsNullOrEmpty(t.LetterText.text) ? "_" : t.LetterText.text));
    static int Tokens => TokenCurrencyManager.instance.GetBalance();
    static string Found => string.Join(",", ExtraWord.instance.WordsFound.Select(f => f.Word));

    void OpenLevel1(int unlockedLevel = 1)
    {
        Boot();
        OpenCrossword(1, 1, unlockedLevel);
    }

    [Fact]
    public void LevelPlaysFromFirstWordToLevelComplete()
    {
        Boot();
        Tap("Canvas/Play", 3f);
        // 4 + 4 + 3 = 11 tile positions, minus the 2 crossings shared below, gives 9 tiles.
        Assert.Equal(9, PuzzleRegion.instance.puzzleTiles.Count);
        // STAR's S is also ARTS's last tile, and ARTS's R is also RAT's first tile.
        Assert.Same(Line("STAR").Tiles[0], Line("ARTS").Tiles[3]);
        Assert.Same(Line("ARTS").Tiles[1], Line("RAT").Tiles[0]);
        Assert.Equal("STAR", string.Concat(Host.Texts().Where(t => t.path.StartsWith("Canvas/Wheel/Letter(Clone)")).Select(t => t.text)));

        DragWord("ST");
        Assert.Equal("3 Letters Minimum", TextAt("Canvas/MessageBubble/Text"));
        DragWord("RAT");
        Host.Step(1f);
        Assert.Equal(1, Heard("WordFoundCorrect"));
        Assert.Equal("RAT", Letters("RAT"));
        var a = Line("RAT").Tiles[1];
        // A revealed letter is reparented under the tile's NormalTile and scaled to 0.875.
        Assert.Equal((a.NormalTile.transform, Vector3.one * 0.875f), (a.LetterText.transform.parent, a.LetterText.transform.localScale));
        // A three-letter word scores 3.
        Assert.Equal(("RAT", 3), (Found, ScoreCounter.instance.CurrentScore));

        var at = a.transform.localPosition;
        DragWord("RAT");
        Assert.Equal("You've already found this word.", TextAt("Canvas/MessageBubble/Text"));
        // Dragging a found word again moves RAT's tile, so right after the drag it is away from
        // the position it had at rest.
        Assert.NotEqual(at, a.transform.localPosition);
        DragWord("SAT");
        DragWord("STA");
        // STA is not a word, and the preview turns red; alpha is forced to 1 before comparing, so
        // any fade is ignored.
        Assert.Equal(Color.red, WordPreview.instance.text.color with { a = 1 });
        Host.Step(1f);
        // SAT is an extra word worth 3 more (3 + 3 = 6), STA adds nothing, and the repeat of RAT
        // played WordFoundAlready once.
        Assert.Equal(("RAT,SAT", 6, 1), (Found, ScoreCounter.instance.CurrentScore, Heard("WordFoundAlready")));
        var saved = Prefs.GetInProgressData();
        // Saved as world 1, level 1, the found words, and one mask per line in puzzleLines order:
        // STAR 0000, ARTS 0100 (only the shared R), RAT 111.
        Assert.Equal("1,1,RAT|SAT,0000|0100|111", $"{saved.Item1},{saved.Item2},{string.Join("|", saved.Item3)},{string.Join("|", saved.Item4)}");

        SceneManager.LoadScene("Home");
        Host.Step(1f);
        Tap("Canvas/Play", 3f);
        // Going Home and pressing Play again restores the found words, the score and the shown
        // tiles from that save.
        Assert.Equal(("RAT,SAT", 6, "RAT", "_R__"), (Found, ScoreCounter.instance.CurrentScore, Letters("RAT"), Letters("ARTS")));

        // Tapping a tile of a solved word opens the definition popup with that word as its title.
        Tap(Grid + "PuzzleWord (RAT)/Tile (T)", 0.5f);
        Assert.Equal("RAT", TextAt("Canvas/WordDefinitionPopup(Clone)/Word"));
        Tap("Canvas/WordDefinitionPopup(Clone)/Close", 0.5f);

        DragWord("ARTS");
        Host.Step(0.9f);
        // ARTS is the bonus word: its tokens are not yet credited 0.9 s after the drag, but are by
        // 1.1 s, taking the balance from 100 to 104.
        Assert.Equal(100, Tokens);
        Host.Step(0.2f);
        Assert.Equal(104, Tokens);
        DragWord("STAR");
        Host.Step(6f);
        Assert.Equal("LevelComplete", Scene);
        // Completion clears the in-progress save (world 0) and unlocks level 2.
        Assert.Equal((0, 1, 2), (Prefs.GetInProgressData().Item1, Prefs.UnlockedWorld, Prefs.UnlockedLevel));
        // The second number is the score: RAT 3 + SAT 3 + ARTS 4 + STAR 4 = 14.
        Assert.Equal(Tuple.Create(1, 14), Prefs.GetLevelData(1, 1));
        Assert.DoesNotContain("Advertisement: showing", log.ToString());
    }

    [Fact]
    public void RestoreTakesOnlyThisLevelsProgressAndShowsWordsWhoseTilesAreAllShown()
    {
        Boot();
        // A save for level 2, opened as level 1, is discarded on load: world reads 0 and nothing
        // is found.
        Prefs.SetInProgressData(1, 2, new[] { "HEART" }, new[] { "11111", "00000", "0000", "0000" });
        OpenLevel1();
        Assert.Equal((0, ""), (Prefs.GetInProgressData().Item1, Found));

        // Masks STAR 1000, ARTS 1111 and RAT 100 give the letters checked below; found ARTS 4 +
        // SAT 3 gives the score 7.
        Prefs.SetInProgressData(1, 1, new[] { "ARTS", "SAT" }, new[] { "1000", "1111", "100" });
        SceneManager.LoadScene("Crossword");
        Host.Step(0.5f);
        Assert.Equal(("S___", "ARTS", "R__", 7), (Letters("STAR"), Letters("ARTS"), Letters("RAT"), ScoreCounter.instance.CurrentScore));
        // ARTS is both a level word and the bonus word, while SAT counts only as an extra word.
        Assert.Equal("ARTS:True:True:False,SAT:False:False:True", string.Join(",", ExtraWord.instance.WordsFound.Select(f => $"{f.Word}:{f.IsLevelWord}:{f.IsBonusWord}:{f.IsExtraWord}")));
        DragWord("ARTS");
        Assert.Equal("You've already found this word.", TextAt("Canvas/MessageBubble/Text"));

        var lowerCase = LevelManager.instance.LoadLevel(1, 1);
        lowerCase.CrosswordData.ForEach(l => l.Word = l.Word.ToLower());
        PuzzleRegion.instance.Load(lowerCase);
        // After the level's words are lowercased, the found ARTS still counts as a level word, so
        // the match ignores letter case.
        Assert.Equal("ARTS:True,SAT:False", string.Join(",", ExtraWord.instance.WordsFound.Select(f => $"{f.Word}:{f.IsLevelWord}")));
    }

    [Fact]
    public void AnExtraWordFoundAgainGivesNoFeedbackAndCountsOnce()
    {
        OpenLevel1();
        DragWord("SAT");
        DragWord("SAT");
        Host.Step(1f);
        // The second SAT plays no sound, shows no message and adds no score, leaving one
        // WordFoundExtra and a score of 3.
        Assert.Equal((1, "SAT", 3), (Heard("WordFoundExtra"), Found, ScoreCounter.instance.CurrentScore));
        Assert.Null(TextAt("Canvas/MessageBubble/Text"));
    }

    [Fact]
    public void AReplayEarnsNoBonusTokensKeepsTheUnlockedLevelAndRemovedAdsShowNone()
    {
        // Level 1 is replayed with level 2 already unlocked, with ads set to start at level 0 but
        // removed.
        OpenLevel1(unlockedLevel: 2);
        ConfigController.Config.adsStartAtLevelNumber = 0;
        CUtils.SetRemoveAds(true);
        // On a replay the bonus word's tile shows no token image.
        Assert.False(Line("ARTS").Tiles[0].TokenImage.gameObject.activeSelf);
        foreach (var w in new[] { "ARTS", "RAT", "STAR" }) { DragWord(w); Host.Step(1.5f); }
        // No bonus tokens are credited, so the balance stays 100.
        Assert.Equal(100, Tokens);
        Host.Step(5f);
        Assert.Equal(("LevelComplete", 1, 2), (Scene, Prefs.UnlockedWorld, Prefs.UnlockedLevel));
        // Score ARTS 4 + RAT 3 + STAR 4 = 11, and the unlocked level stays at 2.
        Assert.Equal(Tuple.Create(1, 11), Prefs.GetLevelData(1, 1));
        Assert.DoesNotContain("Advertisement: showing", log.ToString());
    }

    [Fact]
    public void CompletingPastTheAdThresholdShowsThePlainAdThenTheCompleteSound()
    {
        OpenLevel1();
        // With ads starting at level 1 and not removed, completing level 1 is past the threshold.
        ConfigController.Config.adsStartAtLevelNumber = 1;
        foreach (var w in new[] { "ARTS", "RAT", "STAR" }) { DragWord(w); Host.Step(1.5f); }
        Host.Step(5f);
        Assert.Contains("Advertisement: showing 'video'", log.ToString());
        // The level-complete sound plays once, after the video ad is logged.
        Assert.Equal(("LevelComplete", 1, 2, 1), (Scene, Prefs.UnlockedWorld, Prefs.UnlockedLevel, Heard("LevelCompleteOpen")));
    }
}
