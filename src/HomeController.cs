/*
 * Runs the home screen. On Start it points GameState at the unlocked level, announces added levels
 * or the end of content, and may open the daily reward popup. Play then chooses which scene to
 * enter. Progress lives in Prefs and in ObscuredPrefs keys such as "levelCount", "finished_game"
 * and "last_reward_date"; GameBaseController also writes "finished_game".
 */
using System;
using DG.Tweening;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using Object = System.Object;

public class HomeController : BaseController
{
    public SceneTransition SceneTransition;
    
    [SerializeField] private PopupOpener popupOpener;
    [SerializeField] private GameObject newLevelsMessage;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        
        CheckForNewLevels();

        HandleDailyRewards();
    }

    private void HandleDailyRewards()
    {
        var lastRewardDate = ObscuredPrefs.GetLong("last_reward_date", 0L);

        if (lastRewardDate == 0)
        {
            // last reward date was never saved
            ObscuredPrefs.SetLong("last_reward_date", CUtils.GetTodayEpochTime());
        }

        var currentDate = CUtils.GetTodayEpochTime();
        // On the first run the date has only just been stored, so no popup opens. After that, the
        // popup opens once the stored and current values differ by at least 24*60*60. This method
        // writes the date only when none was stored.
        var isNewContent = lastRewardDate == 0 ? false : currentDate - lastRewardDate >= 24 * 60 * 60;
        
        if (isNewContent)
        {
            Timer.Schedule(this, 0.5f, () => popupOpener.OpenPopup());
        }
    }

    private void CheckForNewLevels()
    {
        var levelCount = ObscuredPrefs.GetInt("levelCount", 0);
        var lastExistingLevelNumber = LevelManager.instance.LastExistingLevelNumber;
        var hasFinishedGame = ObscuredPrefs.GetBool("finished_game", false);
        
        GameState.CurrentWorld = Prefs.UnlockedWorld;
        GameState.CurrentLevel = Prefs.UnlockedLevel;

        // The first stored count is the current last level number. A larger last level number
        // later means levels were added: for example, stored 100 and now 120 shows "20 New
        // Levels!", unlocks the next level through GetNextWorldAndLevel, and clears finished_game
        // so Play no longer goes to SelectWorld.
        if (levelCount == 0)
        {
            ObscuredPrefs.SetInt("levelCount", lastExistingLevelNumber);
        }
        else if (levelCount < lastExistingLevelNumber)
        {
            var info = LevelManager.instance.GetNextWorldAndLevel();
            Prefs.UnlockedWorld = info.Item1;
            Prefs.UnlockedLevel = info.Item2;
            
            var newLevels = lastExistingLevelNumber - levelCount;
            newLevelsMessage.transform.GetComponentInChildren<Text>().text = $"{newLevels} New Levels!";
            newLevelsMessage.SetActive(true);
            ObscuredPrefs.SetInt("levelCount", lastExistingLevelNumber);
            ObscuredPrefs.SetBool("finished_game", false);
        }

        // hasFinishedGame and levelCount still hold the values read before the branch above, so
        // this message cannot replace the new-levels message in the same call.
        if (hasFinishedGame && levelCount == lastExistingLevelNumber)
        {
            newLevelsMessage.transform.GetComponentInChildren<Text>().text = $"New Levels Coming Soon!";
            newLevelsMessage.SetActive(true);
        }


    }

    public void Play()
    {
        if (ObscuredPrefs.GetBool("finished_game"))
        {
            SceneTransition.scene = "SelectWorld";
            SceneTransition.PerformTransition();
        }
        else
        {
            // check if there's data saved on an uncompleted game. if stored world and level is 0, probably there is no save.  
            var savedData = Prefs.GetInProgressData();
            bool hasLevelInProgress = !(savedData.Item1 == 0 && savedData.Item2 == 0);
            if (hasLevelInProgress)
            {
                GameState.CurrentWorld = savedData.Item1;
                GameState.CurrentLevel = savedData.Item2;
            }
            else
            {
                GameState.CurrentWorld = Prefs.UnlockedWorld;
                GameState.CurrentLevel = Prefs.UnlockedLevel;
            }
            
            GameState.CurrentWorldName = LevelManager.instance.GetWorldData(GameState.CurrentWorld).WorldName;
            // Every fifth level is a word search; for example, level 10 opens Wordsearch and level
            // 11 opens Crossword. GameBaseController skips the ad after these same levels.
            SceneTransition.scene = GameState.CurrentLevel % 5 == 0 ? "Wordsearch" : "Crossword";
            SceneTransition.PerformTransition();
        }
    }
}
