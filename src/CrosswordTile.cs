 /*
  * One letter cell of the crossword grid that shows its letter and plays the reveal, shake and
  * bonus-token animations. Start picks the letter Text from either the bonus or the normal child,
  * so LetterText is null until Start has run. RevealLetterAnimation starts an iTween chain that
  * OnMoveToComplete and OnScaleUpComplete continue by name, and all three share the letter's
  * original scale through originLetterScale.
  */
 using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class CrosswordTile : MonoBehaviour
{
	public Button TileButton;
	
	public GameObject NormalTile;
	
	public GameObject BonusTile;
	
	public Image TokenImage;
	
	/// <summary>
	/// Found in Start under the LetterText child of whichever tile variant is active, which is why
	/// it is hidden in the inspector.
	/// </summary>
	[HideInInspector]
	public Text LetterText;
	public string letter;

	public int XPos;

	public int YPos;

	/// <summary>
	/// Whether the letter is revealed: Start shows the text only when it is true, and a click asks
	/// for word definitions only while it is true.
	/// </summary>
	public bool isShown;

	public bool IsBonusTile = false;

	public Vector3 localScaleVal;

	public CrosswordWord PuzzleLine1;

	public CrosswordWord PuzzleLine2;

	Vector3 originLetterScale;

	void Start()
	{
		if (IsBonusTile)
		{
			BonusTile.SetActive(true);
			LetterText = BonusTile.transform.Find("LetterText").GetComponent<Text>();
			
			if (Prefs.IsReplayingLevel())
			{
				TokenImage.gameObject.SetActive(false);
			}
		}
		else
		{
			LetterText = NormalTile.transform.Find("LetterText").GetComponent<Text>();
		}
		
		LetterText.transform.localScale = localScaleVal;
		if (isShown)
		{
			ShowText();
		}
		
		TileButton.onClick.AddListener(() =>
		{
			if (isShown)
				PuzzleRegion.instance.GetWordsDefinition(this);
		});
	}

	public void ShowText()
	{
		LetterText.text = letter;
	}

	public void RevealLetterAnimation()
	{
		Vector3 wordPreviewLetter = WordPreview.instance.transform.position;

		// Captured before the letter is given the preview's scale below, because the callbacks
		// scale it back to this value.
		originLetterScale = LetterText.transform.localScale;
		
		Vector3 moveAbove = CUtils.GetMiddlePoint(wordPreviewLetter, transform.position, -0.3f);

		var pathVector3 = new[] {wordPreviewLetter, moveAbove, transform.position};

		ShowText();
		LetterText.transform.position = wordPreviewLetter;
		LetterText.transform.localScale = WordPreview.instance.text.transform.localScale;
		
		// The letter flies on the shared fly layer and OnMoveToComplete puts it back under the
		// active tile variant.
		LetterText.transform.SetParent(CommonPrefabs.instance.TextFlyTransform);
		
		// iTween calls OnMoveToComplete by name on this GameObject, so renaming that method stops
		// the chain without an error.
		iTween.MoveTo(LetterText.gameObject, iTween.Hash("path", pathVector3, "time", .2f, "oncomplete", "OnMoveToComplete", "oncompletetarget", gameObject));
		iTween.ScaleTo(LetterText.gameObject, iTween.Hash("scale", originLetterScale, "time", .2f));
	}
	
	public void ShakeTile()
	{
		transform.DOShakePosition(0.3f, 10, 50, 90, true, false);
	}

	void OnMoveToComplete()
	{
		LetterText.transform.SetParent(IsBonusTile ? BonusTile.transform : NormalTile.transform);
		// Overshoots to 1.3 times the original scale, and OnScaleUpComplete then settles it back,
		// which gives a short pop.
		iTween.ScaleTo(LetterText.gameObject, iTween.Hash("scale", originLetterScale * 1.3f, "time", .15f, "oncomplete", "OnScaleUpComplete", "oncompletetarget", gameObject));
	}

	void OnScaleUpComplete()
	{
		iTween.ScaleTo(LetterText.gameObject, iTween.Hash("scale", originLetterScale, "time", .15f));

	}

	public void BonusWordLetterAnimation()
	{
		// Needs an object tagged CurrencyBalance in the scene as the flight target.
		GameObject walletObj = GameObject.FindGameObjectWithTag("CurrencyBalance");

		Vector3 fromPosition = transform.position;
		Vector3 toPosition = walletObj.transform.position;

		originLetterScale = LetterText.transform.localScale;
		
		Vector3 moveAbove = CUtils.GetMiddlePoint(fromPosition, toPosition, 1.5f);
		
		var movePathVector3 = new[] {fromPosition, moveAbove, toPosition};
		var tokenPrefabInstance = Instantiate(CommonPrefabs.instance.TokenPrefab, CommonPrefabs.instance.TextFlyTransform, false);
		tokenPrefabInstance.transform.position = fromPosition;
		tokenPrefabInstance.transform.localScale = originLetterScale * 1.3f;
		
		// The token follows a Catmull-Rom curve from the tile through the computed midpoint to the
		// wallet in 0.55 s. The 0.6 s scale tween ends later and destroys the token.
		tokenPrefabInstance.transform.DOPath(movePathVector3, 0.55f, PathType.CatmullRom, PathMode.Full3D);
		
		tokenPrefabInstance.transform.DOScale(0.3f,  0.6f).OnComplete(() =>
		{
			Destroy(tokenPrefabInstance);
		});
	}
}
