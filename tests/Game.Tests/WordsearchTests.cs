/*
 * Tests the word search level by driving the game through a simulated host that boots, taps, drags
 * across tiles and steps time. Each test then checks the preview text, score, found-word list,
 * message bubble and scene changes. OpenLevel5 sets the unlock prefs before tapping Play, and by
 * default it waits out the start countdown. One test sends console output into a StringWriter so
 * it can watch for an audio log line, and Dispose puts the original writer back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WordsearchTests : GameTest
{
    /// <summary>
    /// Tiles under this region are named Tile followed by row then column, for example Tile12 for
    /// row 1, column 2.
    /// </summary>
    const string Region = "Canvas/Content/Grid/SearchRegion";
    const string Bubble = "Canvas/MessageBubble/Text";
    /// <summary>
    /// Kept so Dispose can restore console output after a test redirects it into log.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Converts a grid cell to a screen point, 100 units per cell, with the top-left tile centred
    /// at (-200, 300); for example, P(2, 2) gives (0, 100).
    /// </summary>
    static Vector3 P(int row, int col) => new Vector3(-200 + 100 * col, 300 - 100 * row);
    static string Preview => WordPreview.instance.GetText();
    static int Score => ScoreCounter.instance.CurrentScore;

    // World 1 level 5 from Home (grid CATZQ / XOWJK / DOGVZ / QJXBS); waits out the countdown unless told not to.
    void OpenLevel5(bool countdown = true)
    {
        Boot();
        Prefs.UnlockedWorld = 1;
        Prefs.UnlockedLevel = 5;
        Tap("Canvas/Play", 1f);
        Assert.Equal("Wordsearch", Scene);
        if (countdown) Host.Step(5f);
    }

    void StepUntil(Func<bool> done)
    {
        // The 3000-frame cap makes a condition that is never met fail the assertion instead of
        // looping forever.
        for (int i = 0; i < 3000 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    [Fact]
    public void Level5CountsDownTakesWordsAndTimesOutToLevelComplete()
    {
        Console.SetOut(log);
        OpenLevel5(false);
        // Index i maps to tile row i / 5 and column i % 5, so i = 7 reads Tile12, which is W.
        Assert.Equal("CATZQXOWJKDOGVZQJXBS", string.Concat(Enumerable.Range(0, 20).Select(i => TextAt($"{Region}/Tile{i / 5}{i % 5}/Text"))));

        // This drag happens before the countdown ends, so it leaves the preview empty and the
        // score at 0.
        Drag(P(2, 0), P(1, 1), P(2, 2));
        Assert.Equal(("", 0), (Preview, Score));
        var counts = new List<string>();
        StepUntil(() =>
        {
            var c = TextAt(Region + "/StartCounter");
            // Records each new non-empty counter value and stops once the counter text is null.
            if (!string.IsNullOrEmpty(c) && c != counts.LastOrDefault()) counts.Add(c);
            return c == null;
        });
        Assert.Equal(new[] { "3", "2", "1", "0" }, counts);

        Drag(P(2, 0), P(1, 1), P(2, 2));
        // DOG is dragged twice but is listed once and scores once.
        Drag(P(2, 0), P(1, 1), P(2, 2));
        Assert.Equal(("DOG", 3, 1), (Preview, Score, ExtraWord.instance.WordsFound.Count));
        Drag(P(0, 0), P(0, 1), P(1, 1));
        // CAO is not accepted, so the preview stays red and the score stays 3.
        var color = WordPreview.instance.text.color;
        Assert.Equal(("CAO", 1f, 0f, 3), (Preview, color.r, color.g, Score));

        // Waits for the ticking sound, which is first logged when the timer reads 00:05.
        StepUntil(() => log.ToString().Contains("[Audio] TickingTimer"));
        Assert.Equal("00:05", TextAt(Region + "/Timer"));
        StepUntil(() => TextAt(Region + "/Timer") == "00:00");
        // After the timer reaches zero, the raycaster is disabled, so this drag adds nothing.
        Drag(P(0, 0), P(0, 1), P(0, 2));
        Assert.Equal(3, Score);
        Assert.False(Host.Find("Canvas").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled);

        Host.Step(4f);
        Assert.Equal("LevelComplete", Scene);
        Assert.Equal((1, 6), (Prefs.UnlockedWorld, Prefs.UnlockedLevel));
    }

    [Fact]
    public void DragTakesOnlyAdjacentUnusedLettersAndStepsBackToUndo()
    {
        OpenLevel5();
        Host.Press(P(0, 0).x, P(0, 0).y); Host.Frame();
        // Moves the held pointer to a cell, runs one frame and returns the preview.
        string At(int row, int col) { Host.Move(P(row, col).x, P(row, col).y); Host.Frame(); return Preview; }

        Assert.Equal("C", At(0, 2));    // T is two columns away
        Assert.Equal("CA", At(0, 1));
        Assert.Equal("CAO", At(1, 1));  // diagonal
        Assert.Equal("CAO", At(0, 0));  // C is taken and not the letter before
        Assert.Equal("CA", At(0, 1));   // back onto the letter before undoes O
        Assert.Equal("CAT", At(0, 2));
        Host.Release(); Host.Frame();

        Assert.Equal(new[] { "CAT" }, ExtraWord.instance.WordsFound.Select(w => w.Word));
    }

    [Fact]
    public void OnlyTheLevelsBonusWordsAreMarkedBonus()
    {
        OpenLevel5();
        Drag(P(2, 0), P(1, 1), P(2, 2));
        Drag(P(0, 0), P(0, 1), P(0, 2));

        Assert.Equal(new[] { ("DOG", true, false), ("CAT", false, true) },
            ExtraWord.instance.WordsFound.Select(w => (w.Word, w.IsBonusWord, w.IsExtraWord)));
        // DOG and CAT add 3 each.
        Assert.Equal(6, Score);
    }

    [Fact]
    public void WordsUnder3OrOver8LettersAreRefusedWithAMessage()
    {
        OpenLevel5();
        Drag(P(0, 0), P(0, 1));
        Assert.Equal("Only 3-8 Letters Allowed", TextAt(Bubble));
        Host.Step(2f);
        Assert.Null(TextAt(Bubble));

        // The path covers nine tiles, so the preview shows all nine letters but the word is
        // refused.
        Drag(P(0, 0), P(0, 1), P(0, 2), P(1, 2), P(1, 1), P(1, 0), P(2, 0), P(2, 1), P(2, 2));
        Assert.Equal("CATWOXDOG", Preview);
        Assert.Equal("Only 3-8 Letters Allowed", TextAt(Bubble));
        Assert.Empty(ExtraWord.instance.WordsFound);
    }

    public override void Dispose()
    {
        Console.SetOut(console);
        base.Dispose();
    }
}
