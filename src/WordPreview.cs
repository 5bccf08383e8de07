/*
 * Holds the word being spelled and colours it by outcome; LineDrawer writes it on each pick and
 * reads it back on release. FadeIn and FadeOut share one tween field and kill the running tween
 * first, so two fades never fight over alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WordPreview : MonoBehaviour
{
    public Text text;
    public Color wrongColor = Color.red;
    public Color validColor = Color.green;
    public Color answerColor = Color.yellow;
    public Color existColor = Color.gray;

    public static WordPreview instance;

    Color normalColor;
    Tween fade;

    void Awake()
    {
        instance = this;
        // The starting colour is kept so that FadeIn can undo any of the Set…Color calls.
        normalColor = text.color;
    }

    public void SetText(string value)
    {
        text.text = value;
    }

    public string GetText()
    {
        return text.text;
    }

    public void SetActive(bool active)
    {
        text.gameObject.SetActive(active);
    }

    // A new word starts in the normal colour, fully shown.
    public void FadeIn()
    {
        if (fade != null) fade.Kill();
        text.color = normalColor;
        fade = text.DOFade(1f, 0.1f);
    }

    public void FadeOut()
    {
        if (fade != null) fade.Kill();
        fade = text.DOFade(0f, 0.6f);
    }

    public void SetWrongColor() { text.color = wrongColor; }

    public void SetValidColor() { text.color = validColor; }

    public void SetAnswerColor() { text.color = answerColor; }

    public void SetExistColor() { text.color = existColor; }
}
