/*
 * A serializable record of a word and three flags for its kind.
 */
using System;

[Serializable]
public class WordFound
{
    public string Word;
    public bool IsLevelWord;
    public bool IsBonusWord;
    public bool IsExtraWord;
}
