using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public static class CUtils
{
    public static bool IsAdsRemoved()
    {
        return ObscuredPrefs.GetBool("remove_ads", false);
    }

    public static void SetRemoveAds(bool value)
    {
        ObscuredPrefs.SetBool("remove_ads", value);
    }

    public static bool IsGameRated()
    {
        return ObscuredPrefs.GetBool("game_rated", false);
    }

    public static void SetLoggedInFb(bool value)
    {
        ObscuredPrefs.SetBool("logged_in_fb", value);
    }

    public static bool IsGameInitialized()
    {
        return ObscuredPrefs.GetBool("game_initialized", false);
    }

    public static void SetGameIsInitialized()
    {
        ObscuredPrefs.SetBool("game_initialized", true);
    }

    public static void SetLastSessionEpoch()
    {
        ObscuredPrefs.SetLong("last_session_epoch", DateTime.Now.ToUnixTime());
    }

    public static long GetTodayEpochTime()
    {
        return DateTime.Today.ToUnixTime();
    }

    public static double GetCurrentTime()
    {
        return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    // Plain PlayerPrefs: NotificationController tests the key with PlayerPrefs.HasKey.
    public static void SetActionTime(string action)
    {
        PlayerPrefs.SetString(action + "_time", GetCurrentTime().ToString("R", CultureInfo.InvariantCulture));
    }

    public static double GetActionTime(string action)
    {
        double time;
        return double.TryParse(PlayerPrefs.GetString(action + "_time", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out time) ? time : 0;
    }

    // Midpoint of a and b pushed sideways (in x/y) by delta times their distance.
    public static Vector3 GetMiddlePoint(Vector3 a, Vector3 b, float delta)
    {
        Vector3 mid = (a + b) / 2f;
        float dx = b.x - a.x, dy = b.y - a.y;
        return new Vector3(mid.x - dy * delta, mid.y + dx * delta, mid.z);
    }

    static float Aspect()
    {
        return (float)Math.Max(Screen.width, Screen.height) / Math.Max(1, Math.Min(Screen.width, Screen.height));
    }

    public static bool IsIPhoneX()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer && !IsIPad() && Aspect() > 2f;
    }

    public static bool IsIPad()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.deviceModel.Contains("iPad");
    }

    public static bool IsAndroidTablet()
    {
        return Application.platform == RuntimePlatform.Android && Aspect() < 1.6f;
    }

    public static string BuildStringFromCollection<T>(IEnumerable<T> items, char separator)
    {
        return string.Join(separator.ToString(), items.Select(i => Convert.ToString(i, CultureInfo.InvariantCulture)));
    }

    public static List<T> BuildListFromString<T>(string text, char separator)
    {
        if (string.IsNullOrEmpty(text)) return new List<T>();
        return text.Split(separator).Select(s => (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture)).ToList();
    }
}
