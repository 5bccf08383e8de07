/*
 * Extension helpers for Unity UI text, selecting the element with the largest or smallest computed
 * key, and converting between Unix seconds and DateTime. The Unix conversions share a UTC
 * 1970-01-01 epoch, so a value survives a round trip at whole-second precision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public static class CExtension
{
    // Change Text's Text Value
    public static void SetText(this GameObject obj, string value)
    {
        Text txt = obj.GetComponent<Text>();

        if (txt != null)
        {
            txt.text = value;
        }
    }

    public static void SetText(this Text objText, string value)
    {
        objText.text = value;
    }

    public static void SetTimeText(this Text text, string preFix, int time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);
        // TimeSpan.Minutes is only the minutes part, so 125 seconds gives "prefix02:05" and 3725
        // seconds also gives "prefix02:05" because the hour is not shown.
        string str = preFix + string.Format("{0:D2}:{1:D2}",
             t.Minutes,
            t.Seconds);

        text.text = str;
    }

    public static T MaxBy<T, R>(this IEnumerable<T> en, Func<T, R> evaluate) where R : IComparable<R>
    {
        // Aggregate has no seed, so an empty sequence throws InvalidOperationException. The strict
        // > keeps the first of tied maxima, and each key is evaluated once.
        return en.Select(t => new Tuple<T, R>(t, evaluate(t)))
            .Aggregate((max, next) => next.Item2.CompareTo(max.Item2) > 0 ? next : max).Item1;
    }

    public static T MinBy<T, R>(this IEnumerable<T> en, Func<T, R> evaluate) where R : IComparable<R>
    {
        // Same as MaxBy, but the strict < keeps the first of tied minima.
        return en.Select(t => new Tuple<T, R>(t, evaluate(t)))
            .Aggregate((max, next) => next.Item2.CompareTo(max.Item2) < 0 ? next : max).Item1;
    }


    public static DateTime FromUnixTime(this long unixTime)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return epoch.AddSeconds(unixTime);
    }

    public static long ToUnixTime(this DateTime date)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // ToUniversalTime treats Local and Unspecified values as local time. Convert.ToInt64
        // rounds fractional seconds to the nearest whole second.
        return Convert.ToInt64((date.ToUniversalTime() - epoch).TotalSeconds);
    }


}
