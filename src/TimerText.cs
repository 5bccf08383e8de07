/*
 * Once Run is called, counts down from seconds, updating the label and raising onCountDownTick
 * every second, then raises onCountDownComplete.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimerText : MonoBehaviour
{
    public int seconds = 60;
    public Text text;

    public Action<int> onCountDownTick;
    public Action onCountDownComplete;

    void Start()
    {
        text.SetTimeText("", seconds);
    }

    public void Run()
    {
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        // Ticks include both ends: seconds = 3 reports 3, 2, 1, 0, and completion follows the 0
        // tick without a further wait.
        for (int rest = seconds; ; rest--)
        {
            text.SetTimeText("", rest);
            if (onCountDownTick != null) onCountDownTick(rest);
            if (rest <= 0) break;
            yield return new WaitForSeconds(1f);
        }
        if (onCountDownComplete != null) onCountDownComplete();
    }
}
