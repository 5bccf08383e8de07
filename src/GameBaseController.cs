/*
 * Runs the shared flow of a puzzle scene. Awake reads the current world and level from GameState
 * and loads that level, and Start fills the header texts and adjusts layout for the device.
 * OnGameCompleted records the finished level's stars and score, moves GameState and the unlocked
 * position on to the next level, and starts CloseScene, which leaves for the LevelComplete scene.
 * isGameComplete makes repeated completion calls do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class GameBaseController : BaseController
{
    public Animator animator;
    public Animator heartAnimTest;
    public Text Title;
    public Text PuzzleNumberText;

    protected int world;
    protected int level;
    protected LevelData gameLevel;

    protected bool isGameComplete;

    protected override void Awake()
    {
        base.Awake();
        this.world = GameState.CurrentWorld;
        this.level = GameState.CurrentLevel;
        // Computed here, before OnGameCompleted moves the unlocked level forward, so
        // UpdatePlayerStats can later tell whether this level was a replay.
        GameState.IsLevelReplay = !Prefs.IsFurthestPlayableLevel();

        gameLevel = LevelManager.instance.LoadLevel(this.world, this.level);
    }

    protected override void Start()
    {
        base.Start();
        
        Title.text = $"{GameState.CurrentWorldName}";
        PuzzleNumberText.text = $"Puzzle {gameLevel.LevelNumber}";

        FixIssuesPerDevice();
        Sound.instance.Play(Sound.Others.CrosswordSceneOpen,0.32f);
    }

    /// <summary>
    /// On iPhone X the header moves 25 units down; on tablets, only in the Crossword scene, the
    /// puzzle region's x and y scale drop by 0.1.
    /// </summary>
    private void FixIssuesPerDevice()
    {
        Debug.Log("Check for Device Type...");
        if (CUtils.IsIPhoneX())
        {
            Debug.Log("IPhoneX Detected");

            var gameHeader =  GameObject.Find("Canvas").transform.Find("Content/GameHeader").GetComponent<RectTransform>();
            gameHeader.localPosition += new Vector3(0f, -25, 0f);
        }
        
        if (CUtils.IsIPad() || CUtils.IsAndroidTablet())
        {
            Debug.Log("Tablet Detected");
            if (sceneName == "Crossword")
            {
                var puzzleRegion = GameObject.Find("Canvas").transform.Find("Content/Grid/PuzzleRegion");
                puzzleRegion.localScale -= new Vector3(0.1f, 0.1f, 0f);
            }  
        }
    }

    public void OnGameCompleted()
    {
        // avoid multiple calls
        if (isGameComplete) return;
        isGameComplete = true;
        
        // The completed ids are stored before GameState advances, because UpdatePlayerStats saves
        // stars and score under them after CurrentWorld and CurrentLevel already point at the next
        // level.
        GameState.CompletedWorldId = GameState.CurrentWorld;
        GameState.CompletedLevelId = GameState.CurrentLevel;
        var info = LevelManager.instance.GetNextWorldAndLevel();
        GameState.CurrentWorld = info.Item1;
        GameState.CurrentLevel = info.Item2;
        
        Prefs.UnlockedWorld = info.Item1;
        Prefs.UnlockedLevel = info.Item2;
        
        UpdatePlayerStats();

        // change to finished game flag when the level is the next to complete the game
        if (info.Item3)
        {
            ObscuredPrefs.SetBool("finished_game", true);
        }

        GameState.CurrentWorldName = LevelManager.instance.GetWorldData(GameState.CurrentWorld).WorldName;

        // An ad is shown after each level not divisible by 5, and the completion sound waits for
        // OnAdFinished; for example, level 7 shows an ad, while level 10 plays the sound at once.
        if (GameState.CompletedLevelId % 5 != 0)
        {
            UnityAdManager.instance.OnAdFinished += OnAdFinished;
            UnityAdManager.instance.ShowAd(false);
        }
        else
        {
            Sound.instance.Play(Sound.Others.LevelCompleteOpen);
        }

        StartCoroutine(CloseScene());
    }

    /// <summary>
    /// Unsubscribes itself so a later ad does not play the completion sound again.
    /// </summary>
    private void OnAdFinished()
    {
        Sound.instance.Play(Sound.Others.LevelCompleteOpen);
        UnityAdManager.instance.OnAdFinished -= OnAdFinished;
    }

    void UpdatePlayerStats()
    {
        if (GameState.IsLevelReplay)
        {
            AchievementManager.instance.IncreaseAchievementAccumulator("perfectionist", 1);
        }

        // Stars and score come from this scene's LevelProgressBar and ScoreCounter singletons, so
        // this runs while they still hold the finished level's values.
        Prefs.SetLevelData(GameState.CompletedWorldId, GameState.CompletedLevelId, LevelProgressBar.instance.Stars, ScoreCounter.instance.CurrentScore);
    }

    /// <summary>
    /// Waits 0.2 s, triggers the closing animation, gives it 1.7 s, then starts a 0.5 s transition
    /// to LevelComplete.
    /// </summary>
    public IEnumerator CloseScene()
    {
        yield return new WaitForSeconds(0.2f);
        animator.SetTrigger("CloseScene");

        yield return new WaitForSeconds(1.7f);

        Transition.LoadLevel("LevelComplete", 0.5f, CommonPrefabs.instance.SceneTransitionColor);
    }
    
    void OnApplicationQuit()
    {
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
