/*
 * Runs a timed word-search level. Start dims the screen with a click-blocking background and
 * pauses line drawing, then counts down before starting the timer. Load writes each grid letter
 * into its tile in row-major order and gives the letters, with world and grid positions, to
 * WS_LineDrawer. CheckAnswer checks words only against the dictionary and records them through
 * ExtraWord, flagging listed bonus words. When the timer runs out, input is blocked and the end
 * sequence hands off to WordsearchController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One grid cell. GridPosition holds the column in x and the row in y.
/// </summary>
public class WordsearchTile {
    public char              Letter          { get; set; }
    public Vector3           WorldPosition   { get; set; }
    public Vector3           GridPosition    { get; set; }
}

public class SearchRegion : MonoBehaviour
{

    [SerializeField] private Slider     timerSlider;
    [SerializeField] private TimerText  timerText;
    [SerializeField] GameObject         startCounter;

    GameObject m_background;
    /// <summary>
    /// Very dark grey at 0.1 alpha, used as the dimming overlay during the start countdown.
    /// </summary>
    Color backgroundColor = new Color(0.039215688f, 0.039215688f, 0.039215688f, 0.1f);

    public static SearchRegion instance;
    public Compliment compliment;
    public LevelData levelData;

    /// <summary>
    /// Tiles must be listed in row-major order, one per letter of WordsearchData, since Load walks
    /// them with a single running index.
    /// </summary>
    public List<Transform>              TileTransforms = new List<Transform>();
    List<WordsearchTile>                letterPositions = new List<WordsearchTile>();

    private void Awake ()
    {
        instance = this;

        // The slider follows each tick. The ticking sound plays once, when the tick value equals
        // 5.
        timerText.onCountDownTick = (int value) => {
            timerSlider.value = value;
            if (value == 5) {
                Sound.instance.Play(Sound.Others.TickingTimer);
            }
        };

        // When time runs out, canvas raycasts are disabled and line drawing is paused before the
        // end sequence, so no further words can be entered.
        timerText.onCountDownComplete = () => {
            GameObject.Find("Canvas").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
            WS_LineDrawer.instance.IsLineDrawerPaused = true;
            StartCoroutine(PlayEndOfGameSequence());
        };
    }

    void Start()
    {
        AddBackground();
        StartCoroutine(InitCoroutine());    
    }

    /// <summary>
    /// For example, rows "CAT" and "DOG" fill tiles 0 to 5; 'D' is tile 3 with GridPosition (0, 1).
    /// WorldPosition is read at load time, so later layout changes aren't reflected.
    /// </summary>
    public void Load(LevelData levelData)
    {
        this.levelData = levelData;

        var wordsearch = levelData.WordsearchData;
        var tileIndex = 0;
        for (int row = 0; row < wordsearch.Count; row++) {
            for (int col = 0; col < wordsearch[row].Length; col++) {
                var tile = TileTransforms[tileIndex].GetComponentInChildren<Text>();
                tile.text = wordsearch[row][col].ToString();
                letterPositions.Add(new WordsearchTile {
                    Letter = wordsearch[row][col],
                    WorldPosition = tile.transform.position,
                    GridPosition = new Vector3(col, row)
                });
                tileIndex++;
            }
        }

        WS_LineDrawer.instance.tiles = letterPositions;
    }

	/// <summary>
	/// Unlike the crossword version, there are no level words here. Any dictionary word goes to
	/// ExtraWord as a non-level word, and no progress is saved or hint timer reset.
	/// </summary>
	public void CheckAnswer (string checkWord)
	{
        if (checkWord.Length < 3 || checkWord.Length > 8) { // no words less than 3
            if (checkWord.Length >= 1) {
                Sound.instance.Play(Sound.Others.WordFoundIncorrect);
                WordPreview.instance.SetWrongColor();
                WordPreview.instance.FadeOut();
            }

            MessageBubble.instance.ShowMessage("Only 3-8 Letters Allowed", false);
            return;
        }

        if (DatabaseManager.instance.IsValidWord(checkWord))
        {
            var isBonus = levelData.BonusWords.Contains(checkWord);
            var isInserted = ExtraWord.instance.HandleWord(checkWord, false, isBonus);
            if (isInserted) {
                WordPreview.instance.SetValidColor();
                Sound.instance.Play(Sound.Others.WordFoundExtra);
                if (checkWord.Length >= 5) {
                    ShowCompliment();
                }
            }
        }
        else
        {
            WordPreview.instance.SetWrongColor();
            Sound.instance.Play(Sound.Others.WordFoundIncorrect);
        }

        WordPreview.instance.FadeOut();
    }

    /// <summary>
    /// Realtime waits keep the countdown running regardless of time scale. It shows 3, 2, 1, 0 one
    /// second apart; only then are drawing, the background and the timer released.
    /// </summary>
    IEnumerator InitCoroutine()
    {
        WS_LineDrawer.instance.IsLineDrawerPaused = true;
        yield return new WaitForSecondsRealtime(1f);

        var counter = startCounter.GetComponent<Text>();
        // The 5 second shake covers the four one-second counts.
        startCounter.transform.DOShakeScale(5f, 0.3f, 1, 90f);
        for (int i = 3; i >= 0; i--)
        {
            counter.text = i.ToString();
            Sound.instance.PlayButton(Sound.Button.Default);
            yield return new WaitForSecondsRealtime(1f);
        }

        Sound.instance.Play(Sound.Others.PopupOpen);
        yield return new WaitForSecondsRealtime(0.1f);

        WS_LineDrawer.instance.IsLineDrawerPaused = false;
        RemoveBackground();
        counter.DOFade(0f, 0.7f).OnComplete(() => { startCounter.SetActive(false); });
        timerText.Run();
    }

    /// <summary>
    /// A 1x1 texture tinted with backgroundColor is used as a sprite and faded from 0 to full alpha
    /// over 0.4 seconds.
    /// </summary>
    private void AddBackground()
    {
        var backgroundTexture = new Texture2D(1, 1);
        backgroundTexture.SetPixel(0, 0, backgroundColor);
        backgroundTexture.Apply();

        m_background = new GameObject("PopupBackground");

        var image = m_background.AddComponent<Image>();
        var rect = new Rect(0, 0, backgroundTexture.width, backgroundTexture.height);
        var sprite = Sprite.Create(backgroundTexture, rect, new Vector2(0.5f, 0.5f), 1);
        image.material.mainTexture = backgroundTexture;
        image.sprite = sprite;

        image.canvasRenderer.SetAlpha(0.0f);
        image.CrossFadeAlpha(1.0f, 0.4f, false);

        var canvas = GameObject.Find("Canvas");
        // Parent the background to the canvas and stretch it
        m_background.transform.localScale = Vector3.one;
        // The canvas's size is copied before parenting with worldPositionStays false, so the
        // overlay covers the canvas.
        m_background.GetComponent<RectTransform>().sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;
        m_background.transform.SetParent(canvas.transform, false);

        // The background needs to be on top of everything - not just canvas, but all the UI
        var backgroundCanvas = m_background.AddComponent<Canvas>();
        backgroundCanvas.overrideSorting = true;
        backgroundCanvas.sortingLayerName = "Modals";
        backgroundCanvas.sortingOrder = 1;

        // add a graphic raycaster to block clicking
        m_background.AddComponent<GraphicRaycaster>();
    }

    private void RemoveBackground()
    {
        var image = m_background.GetComponent<Image>();
        if (image != null)
        {
            image.CrossFadeAlpha(0f, 0.2f, false);
            // The texture and sprite made in AddBackground go with it.
            Destroy(image.sprite.texture);
            Destroy(image.sprite);
        }

        Destroy(m_background);
    }

    private void ShowCompliment() {
        Timer.Schedule(this, 0.5f, () => {
            Sound.instance.Play(Sound.Others.ComplimentShow);
            compliment.ShowRandom();
        });
    }

    /// <summary>
    /// These waits use scaled time, unlike the realtime waits in the start countdown.
    /// </summary>
    public IEnumerator PlayEndOfGameSequence()
    {
        yield return new WaitForSeconds(0.6f);
        Sound.instance.Play(Sound.Others.ComplimentShow);
        compliment.ShowRandom();
        yield return new WaitForSeconds(0.75f);
        WordsearchController.instance.OnGameCompleted();
    }
}
