using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class LevelData : LevelDataBase
{

    /// <summary>
    /// The letters offered to the player for building the crossword words.
    /// </summary>
    [FoldoutGroup("Crossword", expanded: true)] public string Letters;
    [FoldoutGroup("Crossword", expanded: true)] [TableList] public List<CrosswordLine> CrosswordData; // Crossword Data
    [FoldoutGroup("Crossword", expanded: true)] public List<string> TipWords;                         // Correct Words that are assigned with Tip Button
    [FoldoutGroup("Wordsearch", expanded: true)] public List<string> WordsearchData;                  // All Words in WordSearch including Bonuses and Normals
    [FoldoutGroup("Wordsearch", expanded: true)] public List<string> BonusWords;                      // Bonus Words in WordSearch

}

[Serializable]
public class CrosswordLine
{
    public string Word;
    /// <summary>
    /// Grid cell of the first letter, expected to fall within the level's GridSize.
    /// </summary>
    public Vector2Int Position;
    public CrosswordLineOrientation Orientation;
    public bool IsBonusWord;

    /// <summary>
    /// Throws if Word is null, so every line needs a word set.
    /// </summary>
    public int LetterCount
    {
        get { return Word.Length; }
    }

}
