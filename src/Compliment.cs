using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Compliment : MonoBehaviour
{
    // The text sits on a child object; it is shown and hidden with its GameObject.
    public Text text;
    public string[] compliments = { "Great!", "Awesome!", "Amazing!" };

    public void ShowRandom()
    {
        StopAllCoroutines();
        text.text = compliments[Random.Range(0, compliments.Length)];
        text.gameObject.SetActive(true);
        StartCoroutine(Hide());
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(1.2f);
        text.gameObject.SetActive(false);
    }
}
