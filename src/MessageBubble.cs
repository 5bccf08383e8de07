using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageBubble : MonoBehaviour
{
    // The text sits on a child object; it is shown and hidden with its GameObject.
    public Text text;
    public Color positiveColor = Color.green;
    public Color warningColor = Color.red;

    public static MessageBubble instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowMessage(string message, bool isPositive)
    {
        StopAllCoroutines();
        text.text = message;
        text.color = isPositive ? positiveColor : warningColor;
        text.gameObject.SetActive(true);
        StartCoroutine(Hide());
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(1.5f);
        text.gameObject.SetActive(false);
    }
}
