using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    [Serializable]
    public class Achievement
    {
        public string id;
        public int goal;
    }

    public static AchievementManager instance;
    public List<Achievement> achievements = new List<Achievement>();

    void Awake()
    {
        instance = this;
    }

    public void IncreaseAchievementAccumulator(string[] ids, int amount)
    {
        foreach (var id in ids)
            IncreaseAchievementAccumulator(id, amount);
    }

    public void IncreaseAchievementAccumulator(string id, int amount)
    {
        // Prefs.SetAchievement keeps the accumulated count under "ach_{id}_acc".
        int accumulated = ObscuredPrefs.GetInt(string.Format("ach_{0}_acc", id), 0) + amount;
        int unlocked = Prefs.GetAchievement(id);
        var achievement = achievements.Find(a => a.id == id);
        if (unlocked == 0 && achievement != null && accumulated >= achievement.goal)
        {
            unlocked = 1;
            Toast.instance.ShowMessage("Achievement unlocked: " + id, 2f);
        }
        Prefs.SetAchievement(id, unlocked, accumulated);
    }
}
