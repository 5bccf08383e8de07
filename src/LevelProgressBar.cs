using UnityEngine;
using UnityEngine.UI;

public class LevelProgressBar : MonoBehaviour
{
    public Slider slider;

    public static LevelProgressBar instance;

    int possibleWordsCount;

    // 0 to 3: 1 from a third of the level's possible words, 2 from two thirds, 3 at all of them.
    public int Stars { get; private set; }

    void Awake()
    {
        instance = this;
    }

    // The scene's controller passes the level's PossibleWordsCount before any word is counted.
    public void SetPossibleWords(int count)
    {
        possibleWordsCount = count;
    }

    public void SetWordsFound(int found)
    {
        int all = Mathf.Max(possibleWordsCount, 1);
        Stars = found >= all ? 3 : found * 3 >= all * 2 ? 2 : found * 3 >= all ? 1 : 0;
        slider.value = Mathf.Clamp01((float)found / all);
    }
}
