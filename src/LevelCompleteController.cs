/*
 * Shows the summary screen after a level is finished, for the world and level recorded in
 * GameState. Start fills the texts from the found words, score and stars, and blocks input on the
 * Canvas. It then works out the tokens earned. These fly one by one into the currency balance, and
 * each token is credited when its animation ends. Input comes back once the flights end, or at
 * once if nothing is awarded. The screen also picks the next scene and can share a screenshot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class LevelCompleteController : BaseController
{
	public Text WorldNameText;

	public Text LevelNumberText;

	public Text FoundWordsCountText;

	public Text BonusWordsCountText;

	public Text ExtraWordsCountText;

	public Text TokensWonCountText;

	public Text TipWordsText;

	public Text ScoreText;

	public SceneTransition NextLevelButton;

	public Image Star1;

	public Image Star2;

	public Image Star3;

	public Color EnabledStarColor;

	public GameObject RatingPopupPrefab;

	public GameObject NoMoreLevelsPopupPrefab;

	public GameObject[] ButtonsToBlock;

	private LevelData gameLevel;

	private int giftedTokens;

	private int tokensWon;

	/// <summary>
	/// Set in Awake, so it points at the most recently awoken controller.
	/// </summary>
	public static LevelCompleteController instance = null;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	protected override void Start()
	{
		base.Start();
		gameLevel = LevelManager.instance.LoadLevel(GameState.CompletedWorldId, GameState.CompletedLevelId);
		WorldData worldData = LevelManager.instance.GetWorldData(GameState.CompletedWorldId);
		WorldNameText.text = worldData.WorldName;
		LevelNumberText.text = string.Format("Puzzle {0}", gameLevel.LevelNumber);
		FoundWordsCountText.text = ExtraWord.instance.WordsFound.Count.ToString();
		BonusWordsCountText.text = ExtraWord.instance.WordsFound.Count(c => c.IsBonusWord).ToString();
		ExtraWordsCountText.text = ExtraWord.instance.WordsFound.Count(c => c.IsExtraWord).ToString();
		ScoreText.text = ScoreCounter.instance.CurrentScore.ToString();
		// Blocks clicks on the Canvas while tokens are awarded. It is turned back on either in
		// CalculateTokensWon or at the end of HandleTokensWon.
		GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = false;
		SetTipWords();
		CalculateTokensWon();
		UpdateStars();
		UpdateExtraWordsAchievement();
		HandleNoMoreLevels();
	}

	private void HandleNoMoreLevels()
	{
		if (ObscuredPrefs.GetBool("finished_game", false))
		{
			PopupOpener.OpenPopup(GameObject.Find("Canvas"), NoMoreLevelsPopupPrefab);
		}
	}

	private void UpdateExtraWordsAchievement()
	{
		var extraWordsAmount = ExtraWord.instance.WordsFound.Count(c => c.IsExtraWord);
		if (extraWordsAmount > 0)
		{
			// The same extra-word count is added to each of the four bonus achievement keys.
			AchievementManager.instance.IncreaseAchievementAccumulator(new string[] { "bonus1", "bonus2", "bonus3", "bonus4" }, ExtraWord.instance.WordsFound.Count(c => c.IsExtraWord));
		}
	}

	private void SetTipWords()
	{
		// This query is deferred, so it runs again for Count and for Join. Tip words must match
		// the found word strings exactly.
		IEnumerable<string> tipWordsNotFound = (from c in gameLevel.TipWords
						   where !ExtraWord.instance.WordsFound.Select(d => d.Word).Contains(c)
						   select c);
		if (tipWordsNotFound.Count() > 0)
		{
			TipWordsText.text = string.Join(", ", tipWordsNotFound);
		}
		else
		{
			TipWordsText.text = "All Tip words found!";
		}
	}

	private void CalculateTokensWon()
	{
		LocalNotificationInfo notificationGift = NotificationController.instance.GetNotificationGift();
		// A missing gift counts as zero tokens.
		giftedTokens = notificationGift?.GiftQty ?? 0;
		// Every fifth level has its own reward. Found words give 0 for none, 3 for 1 to 23 words,
		// and count minus 20 above that. Each bonus word adds 3 more. For example, 25 words with 2
		// bonus words gives 5 + 6 = 11.
		if (GameState.CompletedLevelId % 5 == 0)
		{
			int wordsFoundCount = ExtraWord.instance.WordsFound.Count();
			tokensWon = ((wordsFoundCount != 0) ? ((wordsFoundCount <= 23) ? 3 : (wordsFoundCount - 20)) : 0);
			tokensWon += ExtraWord.instance.WordsFound.Count(c => c.IsBonusWord) * 3;
		}
		else
		{
			// Other levels award one token per extra word.
			tokensWon = ExtraWord.instance.WordsFound.Count(c => c.IsExtraWord);
		}
		// Shows the gift separately, e.g. "4 + 2 FREE".
		TokensWonCountText.text = ((giftedTokens == 0) ? tokensWon.ToString() : string.Format("{0} + {1} FREE", tokensWon.ToString(), giftedTokens));
		SaveWallet();
		// No coroutine runs in this branch, so the rating popup is not offered here.
		if (GameState.IsLevelReplay || tokensWon + giftedTokens == 0)
		{
			TokensWonCountText.transform.parent.gameObject.SetActive(false);
			GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = true;
		}
		else
		{
			StartCoroutine(HandleTokensWon());
		}
	}

	private IEnumerator HandleTokensWon()
	{
		yield return new WaitForSeconds(2f);
		GameObject currBalance = GameObject.FindGameObjectWithTag("CurrencyBalance");
		Sound.instance.Play(Sound.Others.TokenIncrease);
		int totalTokensWon = tokensWon + giftedTokens;
		if (totalTokensWon > 20)
		{
			Time.timeScale = 3f;
		}
		int i = 0;
		while (i < totalTokensWon)
		{
			// Builds a three-point path from the reward text to the balance through a middle
			// point. DOPath follows it as a Catmull-Rom curve.
			Vector3[] waypoints = CreatePathAnimationWaypoints(TokensWonCountText.transform.position, currBalance.transform.position, 1.5f);
			GameObject tokenPrefabInstance = Instantiate(CommonPrefabs.instance.TokenPrefab, CommonPrefabs.instance.TextFlyTransform, false);
			tokenPrefabInstance.transform.position = TokensWonCountText.transform.position;
			tokenPrefabInstance.transform.localScale = Vector3.one * 1.3f;
			tokenPrefabInstance.transform.DOPath(waypoints, 0.55f, PathType.CatmullRom);
			tokenPrefabInstance.transform.DOScale(0.3f, 0.6f).OnComplete(delegate
			{
				Destroy(tokenPrefabInstance);
				// The balance grows by one as each token lands, not all at once.
				TokenCurrencyManager.instance.CreditBalance(1);
			});
			yield return new WaitForSeconds(0.1f);
			i++;
		}
		yield return new WaitForSeconds(0.2f);
		Time.timeScale = 1f;
		GameObject.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = true;
		ShowRatingPopup();
	}

	private void SaveWallet()
	{
	}

	private void UpdateStars()
	{
		if (LevelProgressBar.instance.Stars >= 1)
		{
			Star1.color = EnabledStarColor;
		}
		if (LevelProgressBar.instance.Stars >= 2)
		{
			Star2.color = EnabledStarColor;
		}
		if (LevelProgressBar.instance.Stars >= 3)
		{
			Star3.color = EnabledStarColor;
		}
	}

	private void ShowRatingPopup()
	{
		// Offered only when the game is not rated, the world id is above 1 and the level id is a
		// multiple of 5.
		if (!CUtils.IsGameRated() && GameState.CompletedWorldId > 1 && GameState.CompletedLevelId % 5 == 0)
		{
			PopupOpener.OpenPopup(GameObject.Find("Canvas"), RatingPopupPrefab);
		}
	}

	public void GoToNextLevel()
	{
		Sound.instance.PlayButton();
		if (ObscuredPrefs.GetBool("finished_game", false))
		{
			NextLevelButton.scene = "Home";
			NextLevelButton.PerformTransition();
		}
		else
		{
			// Uses CurrentLevel, not CompletedLevelId. Multiples of 5 go to Wordsearch and all
			// other levels go to Crossword.
			NextLevelButton.scene = ((GameState.CurrentLevel % 5 != 0) ? "Crossword" : "Wordsearch");
			NextLevelButton.PerformTransition();
		}
	}

	private Vector3[] CreatePathAnimationWaypoints(Vector3 begin, Vector3 end, float delta)
	{
		Vector3 middlePoint = CUtils.GetMiddlePoint(begin, end, delta);
		return new Vector3[3]
		{
			begin,
			middlePoint,
			end
		};
	}

	public void ShareScreenshot()
	{
		StartCoroutine(ShareScreenshotCoroutine());
	}

	public IEnumerator ShareScreenshotCoroutine()
	{
		yield return new WaitForEndOfFrame();
		GameObject go = GameObject.Find("Canvas").transform.Find("ShareOverlay").gameObject;
		go.SetActive(true);
		// The overlay gets 0.2 seconds plus a frame end to draw before ReadPixels copies the
		// screen.
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		// Uses a fixed name in the temporary cache, so each share overwrites the previous image.
		string filePath = Path.Combine(Application.temporaryCachePath, "lullo_screenshot.png");
		File.WriteAllBytes(filePath, tex.EncodeToPNG());
		Destroy(tex);
		go.SetActive(false);
		new NativeShare().AddFile(filePath).SetSubject("Lullo - Can you do better?").SetText("Check out my score!").Share();
		// Each share adds one to all three social achievement keys.
		AchievementManager.instance.IncreaseAchievementAccumulator(new string[3] { "social1", "social2", "social3" }, 1);
	}

	private void OnApplicationQuit()
	{
	}
}
