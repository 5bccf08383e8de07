/*
 * Lays out one crossword answer as a row or column of tiles inside the puzzle grid, and handles
 * its reveal, shake and bonus-credit effects. Build walks the word's letters from its grid
 * position, reusing a tile that PuzzleRegion already holds at a crossing cell and spawning a
 * pooled tile otherwise. The resulting Tiles list, in letter order, drives RestoreProgress,
 * ShowAnswer, Shake and the bonus animation, so Build must run before them.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class CrosswordWord : MonoBehaviour
{
    public float tileSize = 0f;

    public CrosswordLine wordData = new CrosswordLine();
    public System.Collections.Generic.List<CrosswordTile> Tiles = new System.Collections.Generic.List<CrosswordTile>();

    public float Width, Height;
    
    public bool isShown = false;

    public void Build()
    {
        // Gap between tiles is 5% of tileSize, so each letter steps 1.05 tiles; with tileSize 80
        // the step is 84.
        float tileOffset = tileSize*0.05f;
        
        // Grid coordinates start at the word's position; the first letter keeps them and each
        // later letter moves one cell right or one cell down (y decreases).
        int x = wordData.Position.x;
        int y = wordData.Position.y;

        bool firstLetter = true;

        for (int i = 0; i < wordData.LetterCount; i++)
        {
            float posX = 0.0f;
            float posY = 0.0f;
            
            Vector2 startVector = PuzzleRegion.instance.StartGridVector;
            Vector2 newPos = new Vector2(
                startVector.x + wordData.Position.x*(tileSize + tileOffset), startVector.y + wordData.Position.y*(tileSize + tileOffset));

            switch(wordData.Orientation) {
                case CrosswordLineOrientation.HORIZONTAL:
                    posX = newPos.x+i*(tileSize+tileOffset);
                    posY = newPos.y;

                    if (!firstLetter) {
                        x++;
                    }
                    break;

                case CrosswordLineOrientation.VERTICAL:
                    posX = newPos.x;
                    posY = newPos.y-i*(tileSize+tileOffset);

                    if (!firstLetter) {
                        y--;
                    }
                    break;
            }

            // Check if there already exists a tile!
            if (PuzzleRegion.instance.HasTileAtPosition(x, y))
            {
                var existingTile = PuzzleRegion.instance.GetTileAt(x, y);
                existingTile.PuzzleLine2 = this;

                if (wordData.IsBonusWord) {
                    existingTile.IsBonusTile = true;
                }

                Tiles.Add(existingTile);
                firstLetter = false;
                continue;
            }

            CrosswordTile Tile = Lean.Pool.LeanPool.Spawn(CommonPrefabs.instance.CrosswordTilePrefab);
            Tile.PuzzleLine1 = this;
            Tile.letter = wordData.Word[i].ToString();
            Tile.IsBonusTile = wordData.IsBonusWord;
            // Scale is relative to an 80-unit tile, e.g. tileSize 40 gives 0.5.
            Tile.localScaleVal = Vector3.one*(tileSize/80f);
            Tile.name = string.Format("Tile ({0})", Tile.letter);

            RectTransform rt = Tile.GetComponent<RectTransform>();
            rt.SetParent(gameObject.transform);
            rt.sizeDelta = new Vector2(tileSize, tileSize);
            rt.localScale = Vector3.one;
            
            Tile.XPos = x;
            Tile.YPos = y;
            rt.localPosition = new Vector3(posX, posY);

            Tiles.Add(Tile);
            PuzzleRegion.instance.puzzleTiles.Add(Tile);

            firstLetter = false;
        }
    }

    public void SetPuzzleWordDimensions()
    {
        int count = wordData.LetterCount;
		RectTransform rt = GetComponent<RectTransform>();
		
		// Example: a horizontal word of 5 letters with tileSize 80 is 5*80 + 4*4 = 416 wide and 80
		// high.
		Width = (wordData.Orientation == CrosswordLineOrientation.HORIZONTAL) ? count*tileSize + ((count-1)*tileSize*0.05f) : tileSize;
		Height = (wordData.Orientation == CrosswordLineOrientation.HORIZONTAL) ? tileSize : count*tileSize + ((count-1)*tileSize*0.05f);

		rt.sizeDelta = new Vector2(Width, Height);
    }
    
    /// <summary>
    /// Reads one character per tile in Tiles order, '1' meaning revealed, so progress needs at
    /// least Tiles.Count characters.
    /// </summary>
    public void RestoreProgress(string progress)
    {
        for (int i=0; i<Tiles.Count; i++)
        {
            var tile = Tiles[i];
            if (progress[i] == '1')
            {
                tile.isShown = true;
            }
            else
            {
                isShown = false;
            }
        }

        // The word counts as shown once none of its tiles are hidden, including tiles revealed
        // through a crossing word.
        int hiddenTiles = Tiles.Count(c => !c.isShown);
		if (hiddenTiles == 0)
			isShown = true;
    }

    public void ShowAnswer()
    {
        isShown = true;
        StartCoroutine(ShowAnswerCoroutine());
    }

    public void Shake()
    {
        foreach (var t in Tiles)
        {
            t.ShakeTile();
        }
    }

    /// <summary>
    /// Reveals tiles one after another, 0.1 seconds apart, in letter order.
    /// </summary>
    IEnumerator ShowAnswerCoroutine()
    {
        foreach(var tile in Tiles) {
            tile.isShown = true;
            tile.RevealLetterAnimation();
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void BonusWordTokenCredit() {
        Sound.instance.Play(Sound.Others.TokenIncrease);

        StartCoroutine(BonusWordTokenCreditCoroutine());
    }

    /// <summary>
    /// The sound plays again 0.5 seconds after the last tile's animation starts.
    /// </summary>
    public IEnumerator BonusWordTokenCreditCoroutine() {
        foreach (var tile in Tiles) {
            tile.BonusWordLetterAnimation();
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);
        Sound.instance.Play(Sound.Others.TokenIncrease);
    }

    void OnDestroy()
    {   
        wordData = null;
        Lean.Pool.LeanPool.DespawnAll();
        Tiles.Clear();
    }
}
