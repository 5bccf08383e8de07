/*
 * Runs a crossword level. Load fits the tile size to the grid area, spawns one pooled word object
 * per crossword entry, and replays saved progress when it belongs to the same world and level.
 * CheckAnswer reveals matching level words, records found and extra words through ExtraWord, and
 * credits tokens for bonus words. Hints charge a currency, fly an effect from the hint button to
 * random hidden tiles, then reveal them. After each change, a delayed check either saves progress
 * or, once every word is shown, blocks input and plays the end sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Lean.Pool;
using UnityEngine;

public class PuzzleRegion : MonoBehaviour
{
    public const int MAX_TILES_HORIZ = 10;
    public const int MAX_TILES_VERT = 8;

    public GameObject GridArea;
    public List<CrosswordTile> puzzleTiles = new List<CrosswordTile>();
    /// <summary>
    /// One spawned word per CrosswordData entry, in the same order; Load relies on that order to
    /// match saved tile strings back by index.
    /// </summary>
    public List<CrosswordWord> puzzleLines = new List<CrosswordWord>();

    public Animator OpeningAnimationAnimator;
    public Compliment compliment;

    int numCol;
    int numRow;

    float tileSize;
    RectTransform rt;
    public Vector2 StartGridVector;

    public static PuzzleRegion instance;

    /// <summary>
    /// Load reads the cached RectTransform's size, so Load must run after Awake.
    /// </summary>
    void Awake ()
    {
        instance = this;
        rt = GridArea.GetComponent<RectTransform>();
    }

    public void Load(LevelData levelData) {
        var crossWordData = levelData.CrosswordData;

        numCol = levelData.GridSize.x;
        numRow = levelData.GridSize.y;

        // The tile is the largest square that fits both ways. For example, a 600x400 area with 10
        // columns and 8 rows gives 60 and 50, so 50 is used; anything above 70 is capped at 70.
        float sizeX = rt.rect.width / numCol;
        float sizeY = rt.rect.height / numRow;
        tileSize = Math.Min(sizeX, sizeY);

        float maxSize = 70f;
        if (tileSize > maxSize) {
            tileSize = maxSize;
        }

        // Half the grid's size is subtracted from (20, 10). With 10 columns, 8 rows and 50-unit
        // tiles this gives (-230, -190).
        StartGridVector = new Vector2(20f - ((numCol * tileSize) / 2f), 10f - ((numRow * tileSize) / 2f));

        var restore = false;
        // The saved record holds a world id, a level id, the found words, and one 0/1 string per
        // crossword word.
        var progress = Prefs.GetInProgressData();
        if (levelData.WorldId == progress.Item1 && levelData.LevelId == progress.Item2) {
            restore = true;

            var words = new List<WordFound>();
            for (int i = 0; i < progress.Item3.Length; i++) {
                // A saved word that matches a crossword word is a level word, else a listed bonus
                // word, else an extra word. Saved words are upper-case; level words are upper-cased
                // only further down, so they are compared upper-cased here.
                var cWord = levelData.CrosswordData.FirstOrDefault(c => c.Word.ToUpper() == progress.Item3[i]);
                var isLevelWord = cWord != null;
                var isBonusWord = levelData.BonusWords.Contains(progress.Item3[i]);

                words.Add(new WordFound {
                    Word = isLevelWord ? cWord.Word.ToUpper() : progress.Item3[i],
                    IsLevelWord = isLevelWord,
                    IsBonusWord = isBonusWord,
                    IsExtraWord = !isLevelWord && !isBonusWord
                });
            }
            ExtraWord.instance.RestoreLevelWords(words);
        } else {
            // There is only one saved record. If it belongs to another level (or there is none),
            // it is discarded and the level starts fresh.
            Prefs.ClearInProgressData();
        }

        // Spawning in CrosswordData order makes index n line up with progress.Item4[n], the tile
        // string saved for that same word.
        for (int n = 0; n < crossWordData.Count; n++)
        {
            var line = crossWordData[n];
            var word = LeanPool.Spawn(CommonPrefabs.instance.CrosswordWordPrefab);
            word.wordData = line;
            word.name = string.Format("PuzzleWord ({0})", line.Word);
            // CheckAnswer compares typed words exactly against this upper-cased form.
            word.wordData.Word = line.Word.ToUpper();
            word.tileSize = tileSize;

            // Dimensions use tileSize, so tileSize is assigned first. Progress is restored only
            // after Build has made the tiles.
            word.SetPuzzleWordDimensions();
            word.Build();

            if (restore) {
                word.RestoreProgress(progress.Item4[n]);
            }

            // SetParent keeps the world transform here, so scale and position are reset afterwards
            // to sit at the grid origin.
            word.transform.SetParent(GridArea.transform);
            word.transform.localScale = Vector3.one;
            word.transform.localPosition = Vector3.zero;

            puzzleLines.Add(word);
        }

    }

    /// <summary>
    /// Shows definitions for a tapped tile, but only for words through that tile that are already
    /// revealed. A crossing tile can belong to two shown words; the second word, if any, is passed
    /// too, otherwise an empty string.
    /// </summary>
    public void GetWordsDefinition(CrosswordTile tile)
    {
        var words = puzzleLines.Where(c => c.Tiles.Contains(tile))
                               .ToList();
        var wordsAreShown = words.Where(c => c.isShown)
                                 .ToList();
        if (wordsAreShown.Count == 0) {
            return;
        }

        var canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        GameObject modalGO = Instantiate(CommonPrefabs.instance.WordDefinitionPopup);
        modalGO.SetActive(true);
        modalGO.transform.localScale = Vector3.zero;
        modalGO.transform.SetParent(canvas.transform, false);
        modalGO.GetComponent<Popup>().Open();
        WordDefinitionPopup.instance.Build(
            wordsAreShown[0].wordData.Word,
            wordsAreShown.Count > 1 ? wordsAreShown[1].wordData.Word : string.Empty
        );
    }

	/// <summary>
	/// Gate order: length first, then an exact match against level words, then the dictionary. Only
	/// attempts of 3 to 8 letters reach the hint-timer reset at the end.
	/// </summary>
	public void CheckAnswer (string checkWord)
	{
        // For example, "AT" plays the incorrect sound and shows the message. An empty string shows
        // only the message.
        if (checkWord.Length < 3 || checkWord.Length > 8) { // no words less than 3
            if (checkWord.Length >= 1) {
                Sound.instance.Play(Sound.Others.WordFoundIncorrect);
                WordPreview.instance.SetWrongColor();
                WordPreview.instance.FadeOut();
            }

            MessageBubble.instance.ShowMessage("3 Letters Minimum", false);
            return;
        }

		var pw = puzzleLines.Find(x => x.wordData.Word == checkWord);
        if (pw != null) {
            if (!pw.isShown) {
                Sound.instance.Play(Sound.Others.WordFoundCorrect);
                WordPreview.instance.SetAnswerColor();
                pw.ShowAnswer(); 

                ExtraWord.instance.HandleWord(checkWord, true, pw.wordData.IsBonusWord);

                // The compliment is skipped when no hidden word remains, so it doesn't overlap the
                // compliment the end-of-game sequence shows.
                if (checkWord.Length >= 5) {
                    // check if the word is not the last
                    var isNotLastWord = puzzleLines.Find(c => !c.isShown) != null;
                    if (isNotLastWord) ShowCompliment();
                }

                // A bonus word credits one token per letter after a 1 second delay (a 6-letter
                // word gives 6). Nothing is credited while replaying a level.
                if (pw.wordData.IsBonusWord && !Prefs.IsReplayingLevel()) {
                    pw.BonusWordTokenCredit();
                    Timer.Schedule(this, 1f, () => {
                        var awardedTokens = pw.wordData.LetterCount;
                        TokenCurrencyManager.instance.CreditBalance(awardedTokens);
                        UpdateWallet(awardedTokens);
                    });
                }

                // The grid check runs before the completion check, so words completed by crossing
                // letters are counted before deciding whether the level is done.
                Timer.Schedule(this, 0.8f, () => {
                    CheckGridForCompletedWords();
                    CheckIfGameIsComplete();
                });

            } else {
                Sound.instance.Play(Sound.Others.WordFoundAlready);
                WordsFoundGauge.instance.PlayExistingWordAnimation();
                WordPreview.instance.SetExistColor();
                pw.Shake();
                MessageBubble.instance.ShowMessage("You've already found this word.", false);
            }
        } else {
            if (DatabaseManager.instance.IsValidWord(checkWord))
            {
                // Feedback and saving happen only when ExtraWord reports the word as inserted.
                var isInserted = ExtraWord.instance.HandleWord(checkWord, false, false);
                if (isInserted) {
                    WordPreview.instance.SetValidColor();
                    Sound.instance.Play(Sound.Others.WordFoundExtra);
                    if (checkWord.Length >= 5) {
                        ShowCompliment();
                    }
                    UpdateLevelProgress();
                }
            }
            else
            {
                WordPreview.instance.SetWrongColor();
                Sound.instance.Play(Sound.Others.WordFoundIncorrect);
            }
        }

        HintTimerNotice.instance.Reset();
        WordPreview.instance.FadeOut();
    }

    /// <summary>
    /// Marks a word shown once all its tiles are shown, for example when crossing words reveal
    /// every letter. Unlike CheckPuzzleLineCompleteAndHandle, it only sets the flag: no sound and
    /// no ExtraWord record.
    /// </summary>
    public void CheckGridForCompletedWords()
    {
        foreach (var word in puzzleLines)
        {
            var numHidden = word.Tiles.Count(c => !c.isShown);
            if (numHidden == 0 && !word.isShown)
            {
                word.isShown = true;
            }
        }
    }

    /// <summary>
    /// After 0.8 seconds, snapshots the found words and tile strings under GameState's current
    /// world and level. Load compares those ids with LevelData's, so the two must agree for
    /// progress to be restored.
    /// </summary>
    private void UpdateLevelProgress() {
        Timer.Schedule(this, 0.8f, () => {
            var extraWordsFound = ExtraWord.instance.WordsFound
                                          .Select(c => c.Word)
                                          .ToArray();
            var wordTilesProgress = GetPuzzleTileProgress();

            Prefs.SetInProgressData(
                GameState.CurrentWorld, 
                GameState.CurrentLevel,
                extraWordsFound,
                wordTilesProgress
            );
        });
    }

    private void UpdateWallet(int tokens = 0, bool lolly = false, bool popsicle = false, bool magnet = false) {
    }

    /// <summary>
    /// Each word becomes one character per tile in tile order. A 4-tile word with its first and
    /// third tiles revealed saves "1010".
    /// </summary>
    private string[] GetPuzzleTileProgress() {
        var words = new List<string>();
        foreach (var crossWordLine in puzzleLines)
        {
            var sb = new StringBuilder();
            foreach (var pTile in crossWordLine.Tiles)
            {
                sb.Append(pTile.isShown ? "1" : "0");
            }
            words.Add(sb.ToString());
        }
        return words.ToArray();
    }

    private void ShowCompliment() {
        Timer.Schedule(this, 0.5f, () => {
            Sound.instance.Play(Sound.Others.ComplimentShow);
            compliment.ShowRandom();
        });
    }

    /// <summary>
    /// With no hidden word left (including an empty puzzleLines), it disables canvas raycasts and
    /// pauses line drawing so no further input arrives. It then clears both saved records and
    /// starts the end sequence; otherwise it saves progress.
    /// </summary>
    private void CheckIfGameIsComplete() {
        var isDone = puzzleLines.Find(c => !c.isShown) == null;
        if (isDone) {
            GameObject.Find("Canvas").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
            LineDrawer.instance.IsLineDrawerPaused = true;
            Prefs.ClearInProgressData();
            Prefs.DeletePanWordIndexesPlayerPref(GameState.CurrentWorld, GameState.CurrentLevel);
            StartCoroutine(PlayEndOfGameSequence());
        } else {
            UpdateLevelProgress();
        }
    }

    /// <summary>
    /// Hint types other than the three listed are ignored.
    /// </summary>
    public void ActivateHint(HintButton button, HintType hintType)
    {
        switch (hintType)
        {
            case HintType.Lolly:
                ActivateLollyHint(button);
                break;
            case HintType.Magnet:
                ActivateMagnetHint();
                break;
            case HintType.Popsicle:
                ActivatePopsicleHint(button);
                break;
            default:
                break;
        }
    }

    public void ActivatePopsicleHint(HintButton button)
    {
        // The hint needs at least three hidden tiles. One popsicle is charged only after that
        // check passes.
        var numTilesNotShown = puzzleTiles.Count(c => !c.isShown);
        if (numTilesNotShown < 3)
        {
            MessageBubble.instance.ShowMessage("3 tiles needed for this hint", false);
            return;
        }

        PopsicleCurrencyManager.instance.DebitBalance(1);
        UpdateWallet(0, false, true, false);

            // Random picks are retried until three distinct tiles are held. The check above
            // guarantees enough candidates, and no tile changes state during the loop.
            var tiles = new List<CrosswordTile>();
            do {
                var randomTile = GetRandomNotShownTile();
                if (!tiles.Contains(randomTile)) {
                    tiles.Add(randomTile);
                }
            } while (tiles.Count() != 3);

        StartCoroutine(SuccessiveHintCoroutine(button, tiles));
    }

    /// <summary>
    /// Each reveal runs as its own coroutine, started 0.3 seconds after the previous one, so the
    /// three flights overlap.
    /// </summary>
    IEnumerator SuccessiveHintCoroutine(HintButton button, List<CrosswordTile> tiles)
    {
        foreach (var tile in tiles)
        {
            Sound.instance.Play(Sound.Others.Hint1Activated);
            yield return new WaitForSeconds(0.3f);
            StartCoroutine(RunHintTileRevealCoroutine(button, tile));
        }
    }


    public void ActivateLollyHint(HintButton button) {
        var numTilesNotShown = puzzleTiles.Count(c => !c.isShown);
        // With nothing hidden, it returns before charging anything.
        if (numTilesNotShown < 1) {
            return;
        }

        LollyCurrencyManager.instance.DebitBalance(1);
        UpdateWallet(0, true, false, false);

        var tile = GetRandomNotShownTile();
        Sound.instance.Play(Sound.Others.Hint1Activated);
        StartCoroutine(RunHintTileRevealCoroutine(button, tile, false));
    }

    public void ActivateMagnetHint() {
    }

    /// <summary>
    /// Timeline for one reveal: the ball appears at the button, waits 0.9 seconds, flies a curved
    /// path for 1 second, then after 0.5 seconds more the tile is revealed, about 2.4 seconds in
    /// total. The sign of swerveLeft's offset bends the curve to opposite sides.
    /// </summary>
    IEnumerator RunHintTileRevealCoroutine(HintButton button, CrosswordTile tile, bool swerveLeft = true)
    {
        var waypoint = CreatePathAnimationWaypoints(
            button.transform.position, 
            tile.transform.position, 
            swerveLeft ? 1.5f : -1.5f
        );
        GameObject energyThrowPrefabInstance = LeanPool.Spawn(CommonPrefabs.instance.HintEnergyBallThrowPrefab, waypoint[0], Quaternion.identity, CommonPrefabs.instance.TextFlyTransform);
        energyThrowPrefabInstance.transform.position = button.transform.position;

        yield return new WaitForSeconds(0.9f); // allow the scaling to complete first

        energyThrowPrefabInstance.transform.DOPath(waypoint, 1f, PathType.CatmullRom, PathMode.Full3D, 10);

        var explosionPI = LeanPool.Spawn(CommonPrefabs.instance.HintTileHitPrefab,
            tile.transform.position, Quaternion.identity, tile.transform);
        // Waiting just past the 1 second tween lets the ball reach the tile before it is
        // despawned.
        yield return new WaitForSeconds(1.0001f);
        LeanPool.Despawn(energyThrowPrefabInstance);
        Sound.instance.Play(Sound.Others.SingleTileLetterReveal);
        yield return new WaitForSeconds(0.5f);

        LeanPool.Despawn(explosionPI);
        tile.isShown = true;
        tile.ShowText();

        DoPostHintChecks(new CrosswordTile[] { tile });
    }

    IEnumerator PlayEndOfGameSequence()
    {
        yield return new WaitForSeconds(0.6f);
        Sound.instance.Play(Sound.Others.ComplimentShow);
        compliment.ShowRandom();
        yield return new WaitForSeconds(0.75f);
        MainController.instance.OnGameCompleted();
    }

    Vector3[] CreatePathAnimationWaypoints(Vector3 begin, Vector3 end, float delta)
    {
        var middlePoint = CUtils.GetMiddlePoint(begin, end, delta);
        var arr = new[] { begin, middlePoint, end };
        return arr;
    }

    /// <summary>
    /// A crossing tile belongs to two words, so both are checked. The final check also saves
    /// progress when the level isn't done.
    /// </summary>
    void DoPostHintChecks(CrosswordTile[] tiles)
    {
        foreach (var t in tiles)
        {
            t.isShown = true;
            t.ShowText();

            CheckPuzzleLineCompleteAndHandle(t.PuzzleLine1);
            if (t.PuzzleLine2 != null) // overlapping tiles
            {
                CheckPuzzleLineCompleteAndHandle(t.PuzzleLine2);
            }
        }

        CheckIfGameIsComplete();
    }

    /// <summary>
    /// Lets ExtraWord record a word completed by hints as a found level word, with the same sound
    /// as a typed word. A word already shown (typed while the hint flew) is left alone.
    /// </summary>
    static void CheckPuzzleLineCompleteAndHandle(CrosswordWord puzzleLine)
    {
        if (!puzzleLine.isShown && puzzleLine.Tiles.Count(c => !c.isShown) == 0)
        {
            puzzleLine.isShown = true;
            ExtraWord.instance.HandleWord(puzzleLine.wordData.Word, true, puzzleLine.wordData.IsBonusWord);
            Sound.instance.Play(Sound.Others.WordFoundCorrect);
        }
    }

    public bool HasTileAtPosition(int x, int y)
    {
        var count = puzzleTiles.Where(c => c.XPos == x && c.YPos == y).Count();
        return count > 0;
    }

    /// <summary>
    /// Single throws unless exactly one tile has these coordinates; HasTileAtPosition can be
    /// checked first.
    /// </summary>
    public CrosswordTile GetTileAt(int x, int y)
    {
        return puzzleTiles.Single(c => c.XPos == x && c.YPos == y);
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so the index stays within the list.
    /// Callers make sure at least one tile is hidden.
    /// </summary>
    CrosswordTile GetRandomNotShownTile()
    {
        var tiles = puzzleTiles.Where(c => !c.isShown).ToList();
        var randomIndex = UnityEngine.Random.Range(0, tiles.Count);
        return tiles[randomIndex];
    }

    /// <summary>
    /// Returns every pooled object, including the spawned words, when the region goes away.
    /// </summary>
    void OnDestroy()
    {
        LeanPool.DespawnAll();
    }
}
