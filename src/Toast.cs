/*
 * Shows a message for the given seconds; a new message stops the pending hide, so only the latest
 * timer hides the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public Text text;

    public static Toast instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowMessage(string message, float seconds)
    {
        StopAllCoroutines();
        text.text = message;
        text.gameObject.SetActive(true);
        StartCoroutine(Hide(seconds));
    }

    IEnumerator Hide(float seconds)
    {
        // A realtime wait, so the toast still hides while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(seconds);
        text.gameObject.SetActive(false);
    }
}
