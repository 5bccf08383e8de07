/*
 * Locates level assets and decides which world and level come next. Worlds holds per-world
 * metadata for counting available worlds, numbering levels and spotting the end of a world, while
 * LevelData assets load from Resources under a folder picked by Prefs.Language and the world id.
 * Awake publishes the static instance, so callers must run after that.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : SerializedMonoBehaviour
{
    [TableList]
    public List<WorldData> Worlds = new List<WorldData>();

    public int LastExistingWorldId;
    public int LastExistingLevelId;
    public int LastExistingLevelNumber;

    public static LevelManager instance;

   
    

    void Awake() {
        instance = this;
    }

    // Use this for initialization
    void Start () {

      
    }

    public int GetTotalWorldCount() {

        return Worlds.Count(c => c.IsAvailable);

    }

    public List<LevelData> GetLevels(int world) {

        // Same language folder as LoadLevel.
        LevelData[] levels = Resources.LoadAll<LevelData>(string.Format("LevelData/{0}/World_{1}/", Prefs.Language, world));
        return levels.ToList();

    }

    public LevelData LoadLevel(int world, int level) {
        
        // The world id fills both the folder and the file name: world 2, level 5 loads
        // LevelData/<language>/World_2/Level_2_5, and the result is null if no such asset exists.
        string path = string.Format("LevelData/{0}/World_{1}/Level_{2}_{3}", Prefs.Language, world, world, level);
        LevelData data = Resources.Load<LevelData>(path);
        return data;

    }

    
    public WorldData GetWorldData(int worldId) {

        // Returns null for an unknown id and throws if two worlds share the id.
        return Worlds.SingleOrDefault(c => c.WorldId == worldId);

    }

    public int GetLevelNumber(int worldId, int levelId) {

        var wi = GetWorldData(worldId);
        // Example: if the previous world ended at number 40, level 3 here is number 43.
        return wi.PreviousWorldEndingLevelNumber + levelId;

    }


    public System.Tuple<int,int,bool> GetNextWorldAndLevel()
    {
        int worldId = GameState.CurrentWorld;
        int levelId = GameState.CurrentLevel;

        bool isReplaying = Prefs.IsReplayingLevel();
        WorldData worldInfo = GetWorldData(worldId);
        bool isLast = false;

        if (isReplaying)
        {
            worldId = Prefs.UnlockedWorld;
            levelId = Prefs.UnlockedLevel;
        }
        else if (worldInfo.WorldId == LastExistingWorldId
            && (GameState.CurrentLevel == LastExistingLevelId || GameState.CurrentLevel == worldInfo.LevelCount))
        {
            // On the last level the ids stay unchanged and only the flag is set.
            isLast = true;
        }
        else
        {
            // Finishing a world's last level rolls over to level 1 of the next world id.
            if (GameState.CurrentLevel == worldInfo.LevelCount)
            {
                worldId++;
                levelId = 1;
            }
            else
            {
                levelId++;
            }
        }

        return new System.Tuple<int, int,bool>(worldId, levelId,isLast);

    }
}
