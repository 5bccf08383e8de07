/*
 * Boots from an empty save, checks the stored first-launch state, then plays into the first
 * crossword and compares what is on screen with the level data LevelManager loads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FreshSaveStoresFirstLaunchBalancesThenPlayOpensTheFirstCrossword()
    {
        Boot();

        Assert.Equal("Home", Scene);
        // A fresh save starts with 100 tokens, 3 lollies, 3 popsicles and 0 magnets, at world 1
        // level 1.
        Assert.Equal((100, 3, 3, 0), (TokenCurrencyManager.instance.GetBalance(), LollyCurrencyManager.instance.GetBalance(),
            PopsicleCurrencyManager.instance.GetBalance(), MagnetCurrencyManager.instance.GetBalance()));
        Assert.Equal((1, 1), (Prefs.UnlockedWorld, Prefs.UnlockedLevel));
        Assert.True(CUtils.IsGameInitialized());

        Tap("Canvas/Play", 3f);

        Assert.Equal("Crossword", Scene);
        Assert.Equal("Puzzle 1", Host.Texts().First(t => t.text.StartsWith("Puzzle")).text);
        var level = LevelManager.instance.LoadLevel(1, 1);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, LevelManager.instance.GetLevels(1).Select(l => l.LevelId));
        Assert.Equal(level.CrosswordData.Count, PuzzleRegion.instance.puzzleLines.Count);
        // Counts distinct grid cells: horizontal words step x up, vertical words step y down, and
        // a crossing cell counts once, so the tile count must equal the cell count.
        var cells = level.CrosswordData.SelectMany(l => Enumerable.Range(0, l.Word.Length).Select(i => l.Orientation == CrosswordLineOrientation.HORIZONTAL
            ? (l.Position.x + i, l.Position.y) : (l.Position.x, l.Position.y - i))).Distinct().Count();
        Assert.Equal(cells, PuzzleRegion.instance.puzzleTiles.Count);
        // The screen shows one letter object per letter of the level.
        Assert.Equal(level.Letters.Length, Host.Texts().Count(t => t.path.Contains("/Letter(Clone)")));
    }
}
