using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Every word found in the level; the static instance outlives the scene for LevelCompleteController.
public class ExtraWord : MonoBehaviour
{
    public List<WordFound> WordsFound = new List<WordFound>();

    public static ExtraWord instance;

    void Awake()
    {
        instance = this;
    }

    public bool HandleWord(string word, bool isLevelWord, bool isBonusWord)
    {
        if (WordsFound.Any(c => c.Word == word)) return false;

        WordsFound.Add(new WordFound {
            Word = word,
            IsLevelWord = isLevelWord,
            IsBonusWord = isBonusWord,
            IsExtraWord = !isLevelWord && !isBonusWord
        });
        UpdateCounters();
        return true;
    }

    public void RestoreLevelWords(List<WordFound> words)
    {
        WordsFound = words;
        UpdateCounters();
    }

    void UpdateCounters()
    {
        ScoreCounter.instance.CurrentScore = WordsFound.Sum(c => c.Word.Length);
        LevelProgressBar.instance.SetWordsFound(WordsFound.Count);
    }
}
