/*
 * After the base controller's Start, gives the progress bar gameLevel's word count, PuzzleRegion
 * the level and LineDrawer its letters.
 */
using UnityEngine;

// The Crossword scene's controller.
public class MainController : GameBaseController
{
    public static MainController instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        LevelProgressBar.instance.SetPossibleWords(gameLevel.PossibleWordsCount);
        PuzzleRegion.instance.Load(gameLevel);
        LineDrawer.instance.Load(gameLevel.Letters);
    }
}
