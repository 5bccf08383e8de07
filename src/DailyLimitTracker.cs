 /*
  * Limits an action to a daily count per prefs key by storing "date, max, count" as one string in
  * ObscuredPrefs. IsAvailable only reads the record (creating it with count 0 if absent), while
  * Increment uses up one count and starts again on a new day.
  */
 using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class DailyLimitTracker
{
    private static Tuple<DateTime, int, int> Setup(string prefname, int maxVal, int value)
    {
        ObscuredPrefs.SetString(prefname, string.Format("{0}, {1}, {2}", DateTime.Today, maxVal, value));
        return GetTrackerValue(prefname);
    }

    public static Tuple<DateTime, int, int> GetTrackerValue(string prefname)
    {
        string input = ObscuredPrefs.GetString(prefname, string.Empty);

        if (string.IsNullOrEmpty(input))
            return null;

        // Splitting on ',' leaves a leading space before each number, which int.Parse accepts.
        string[] data = input.Split(',');
        DateTime dateSaved = DateTime.Parse(data[0]);
        int maxValue = int.Parse(data[1]);
        int savedValue = int.Parse(data[2]);

        return new Tuple<DateTime, int, int>(dateSaved, maxValue, savedValue);
    }

    public static bool IsAvailable(string prefname, int maxVal)
    {
        var value = GetTrackerValue(prefname);

        if (value == null)
            value = Setup(prefname, maxVal, 0);

        if (value.Item1 == DateTime.Today)
        {
            // Compared against the max stored in the record, not the maxVal argument, which only
            // takes effect when the record is written.
            if (value.Item3 >= value.Item2)
                return false;

            return true;
        }
        else // from earlier days
        {
            return true;
        }
    }

    public static bool Increment(string prefname, int maxVal)
    {
        var value = GetTrackerValue(prefname);

        if (value == null)
            value = Setup(prefname, maxVal, 0);

        if (value.Item1 == DateTime.Today)
        {
            // With max 3, three calls on the same day write counts 1, 2 and 3, and the fourth call
            // returns false.
            if (value.Item3 >= value.Item2)
                return false;

            Setup(prefname, maxVal, value.Item3 + 1);
            return true; // maximum value has not been reached
        }
        else // from earlier days
        {
            // A record from an earlier day counts as reset, so the first use today writes count 1.
            Setup(prefname, maxVal, 1);
            return true;
        }
    }
}
