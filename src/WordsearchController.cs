/*
 * Sets up the wordsearch scene after the base controller's Start: the progress bar gets
 * gameLevel's word count, and SearchRegion gets the level.
 */
using UnityEngine;

// The Wordsearch scene's controller.
public class WordsearchController : GameBaseController
{
    public static WordsearchController instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        LevelProgressBar.instance.SetPossibleWords(gameLevel.PossibleWordsCount);
        SearchRegion.instance.Load(gameLevel);
    }
}
