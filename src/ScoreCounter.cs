/*
 * Holds the score and shows it in a Text; every CurrentScore assignment rewrites the label, and
 * Awake starts it at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreCounter : MonoBehaviour
{
    public Text text;

    public static ScoreCounter instance;

    int score;

    // The letters of every word ExtraWord accepted.
    public int CurrentScore
    {
        get { return score; }
        set { score = value; text.text = value.ToString(); }
    }

    void Awake()
    {
        instance = this;
        CurrentScore = 0;
    }
}
