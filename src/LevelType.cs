/// <summary>
/// Enumerates the two puzzle kinds: a crossword and a wordsearch.
/// </summary>
public enum LevelType
{
    Crossword,
    Wordsearch
}
