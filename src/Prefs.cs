/*
 * Wraps saved player data, mostly in ObscuredPrefs: unlock progress, language, a saved in-progress
 * level, per-level stars and points, and achievement counts. Pan word indexes are kept in
 * PlayerPrefs. The unlock and language getters read storage only once and cache the value in
 * GameState. The setters write both storage and the cache, so later reads skip storage.
 * Collections are saved as pipe-joined strings through CUtils and split back into lists on load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public static class Prefs
{

    /// <summary>
    /// A value of -1 in GameState.UnlockedWorld marks the cache as not yet loaded. The first read
    /// replaces it with the stored value, and later reads return the cache.
    /// </summary>
    public static int UnlockedWorld
    {
        get
        {
            // unlocked world
            if (GameState.UnlockedWorld == -1)
            {
                int world = ObscuredPrefs.GetInt("unlocked_world");
                GameState.UnlockedWorld = world;
            }

            return GameState.UnlockedWorld;
        }
        set
        {
            ObscuredPrefs.SetInt("unlocked_world", value);
            GameState.UnlockedWorld = value;
        }
    }

    /// <summary>
    /// Works the same way as UnlockedWorld, with -1 in GameState.UnlockedLevel meaning not yet
    /// loaded.
    /// </summary>
    public static int UnlockedLevel
    {
        get
        {
            // unlocked level
            if (GameState.UnlockedLevel == -1)
            {
                int level = ObscuredPrefs.GetInt("unlocked_level");
                GameState.UnlockedLevel = level;
            }

            return GameState.UnlockedLevel;
        }
        set
        {
            ObscuredPrefs.SetInt("unlocked_level", value);
            GameState.UnlockedLevel = value;
        }
    }

    public static string Language
    {
        get
        {
            if(string.IsNullOrEmpty(GameState.CurrentLanguage))
            {
                // A null or empty cached language triggers the load. If nothing is stored, the
                // default is EN, and that value is then cached.
                string language = ObscuredPrefs.GetString("language", "EN");
                GameState.CurrentLanguage = language;
            }

            return GameState.CurrentLanguage;
        }
        set
        {
            ObscuredPrefs.SetString("language", value);
            GameState.CurrentLanguage = value;
        }
    }

    public static bool IsFurthestPlayableLevel()
    {
        // True only when the current world and level both equal the unlocked ones, which is the
        // furthest point the player has reached.
        bool isFurthestPlayableLevel = GameState.CurrentWorld == Prefs.UnlockedWorld && GameState.CurrentLevel == Prefs.UnlockedLevel;

        return isFurthestPlayableLevel;
    }

    public static bool IsReplayingLevel()
    {
        // Example: with world 2, level 5 unlocked, world 1 at any level and world 2 level 3 count
        // as replays, but world 2 level 5 does not.
        bool isReplayingLevel = GameState.CurrentWorld < Prefs.UnlockedWorld || (GameState.CurrentWorld == Prefs.UnlockedWorld && GameState.CurrentLevel < Prefs.UnlockedLevel);

        return isReplayingLevel;
    }

    /// <summary>
    /// Stores the four values under separate inprogress_ keys, joins each word array with '|', and
    /// saves at once. GetInProgressData reads these keys back and ClearInProgressData deletes them.
    /// </summary>
    public static void SetInProgressData(int inprogress_world, int inprogress_level, string[] words_found, string[] words_state)
    {
        ObscuredPrefs.SetInt("inprogress_world", inprogress_world);
        ObscuredPrefs.SetInt("inprogress_level", inprogress_level);
        ObscuredPrefs.SetString("inprogress_words_found", CUtils.BuildStringFromCollection<string>(words_found, '|'));
        ObscuredPrefs.SetString("inprogress_words_state", CUtils.BuildStringFromCollection<string>(words_state, '|'));
        ObscuredPrefs.Save();
    }

    public static Tuple<int, int, string[], string[]> GetInProgressData()
	{
		int inprogress_world = ObscuredPrefs.GetInt("inprogress_world", 0);
		int inprogress_level = ObscuredPrefs.GetInt("inprogress_level", 0);
		// Missing keys fall back to world 0, level 0 and empty strings before the strings are
		// split on '|'.
		string[] words_found = CUtils.BuildListFromString<string>(ObscuredPrefs.GetString("inprogress_words_found", string.Empty), '|').ToArray();
		string[] words_state = CUtils.BuildListFromString<string>(ObscuredPrefs.GetString("inprogress_words_state", string.Empty), '|').ToArray();

		Tuple<int, int, string[], string[]> progressData = new Tuple<int, int, string[], string[]>(inprogress_world, inprogress_level, words_found, words_state);

		return progressData;
	}

    public static void SetLevelData(int world, int level, int stars, int points)
    {
        // Example: world 3, level 7 with 2 stars and 150 points stores "2,150" under key w3_l7,
        // the format GetLevelData splits on the comma.
        ObscuredPrefs.SetString(string.Format("w{0}_l{1}", world, level), string.Format("{0},{1}", stars, points));
		ObscuredPrefs.Save();
    }

	public static void ClearInProgressData()
	{
		ObscuredPrefs.DeleteKey("inprogress_world");
		ObscuredPrefs.DeleteKey("inprogress_level");
		ObscuredPrefs.DeleteKey("inprogress_words_found");
		ObscuredPrefs.DeleteKey("inprogress_words_state");
		ObscuredPrefs.Save();
	}

	public static Tuple<int, int> GetLevelData(int world, int level)
    {
        // A level that was never saved reads the default "0,0", so it returns 0 stars and 0
        // points.
        string progressStr = ObscuredPrefs.GetString(string.Format("w{0}_l{1}", world, level), "0,0");

        if (!string.IsNullOrEmpty(progressStr))
        {
            string[] stars_points_strs = progressStr.Split(',');
            Tuple<int, int> progressData = new Tuple<int, int>(int.Parse(stars_points_strs[0]), int.Parse(stars_points_strs[1]));

            return progressData;
        }

        return null;
    }

    public static void SetAchievement(string achievementId, int unlockCount, int accuCount)
    {
        // Each achievement keeps two ints: the unlock count under ach_{id} and the accumulated
        // count under ach_{id}_acc. GetAchievement reads only the first and defaults to 0.
        ObscuredPrefs.SetInt(string.Format("ach_{0}", achievementId), unlockCount);
        ObscuredPrefs.SetInt(string.Format("ach_{0}_acc", achievementId), accuCount);
        ObscuredPrefs.Save();
    }

    public static int GetAchievement(string achievementId)
    {
        return ObscuredPrefs.GetInt(string.Format("ach_{0}", achievementId), 0);
    }

    public static List<int> GetPanWordIndexes(int world, int level)
    {
        // Pan word indexes use plain PlayerPrefs, not ObscuredPrefs. Each world and level has its
        // own key holding a '|'-separated list of ints.
        var panIndexesStr = PlayerPrefs.GetString(string.Format("pan_word_indexes_{0}_{1}", world, level));
        var panIndexes = CUtils.BuildListFromString<int>(panIndexesStr, '|');

        return panIndexes;
    }

    public static void SetPanWordIndexes(int world, int level, int[] indexes)
    {
        var indexesStrPipeSeparated = CUtils.BuildStringFromCollection(indexes, '|');
        PlayerPrefs.SetString(string.Format("pan_word_indexes_{0}_{1}", world, level), indexesStrPipeSeparated);
        ObscuredPrefs.Save();
    }

    public static void DeletePanWordIndexesPlayerPref(int world, int level)
    {
        PlayerPrefs.DeleteKey(string.Format("pan_word_indexes_{0}_{1}", world, level));
        ObscuredPrefs.Save();
    }
}
