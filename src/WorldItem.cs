/*
 * Configures one world button in a world-selection list from LevelManager's data and the player's
 * saved progress, then starts a scene transition when it is clicked. Start derives the world id
 * from the item's position among its siblings and picks one of three looks: locked, current or
 * completed. A click records the chosen world's id and name in GameState before the transition
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class WorldItem : MonoBehaviour
{
    public Button WorldButton;
    public Text ProgressText;
    public Text WorldNameText;
    public MaskableGraphic WorldImage;
    public MaskableGraphic ProgressTextBg;
    public MaskableGraphic RightArrowImage;
    public MaskableGraphic LockImage;
    public MaskableGraphic CompletedImage;

    public Image WorldLogoImage;
    
    public int worldId;


    void Start()
    {
        // The sibling index is zero-based, so the first child is world 1; reordering the children
        // changes which world an item shows.
        worldId = transform.GetSiblingIndex()+1;
        var worldData = LevelManager.instance.GetWorldData(worldId);
        var levelCount = worldData.LevelCount;
        int currentWorld = Prefs.UnlockedWorld;
        int currentLevel = Prefs.UnlockedLevel;
        WorldLogoImage.sprite = worldData.WorldImage;
        WorldNameText.text = worldData.WorldName;
        // With unlocked world 2 at level 12 of 15 levels: world 1 shows 15/15 as completed, world
        // 2 pulses with 12/15, and world 3 is dimmed, shows 0/15 and cannot be clicked.
        if (worldId > currentWorld)
        {
            SetColorAlpha(WorldImage, 0.75f);
            SetColorAlpha(ProgressTextBg, 0.75f);
            SetColorAlpha(ProgressText, 0.75f);
            SetColorAlpha(WorldNameText, 0.75f);
            SetColorAlpha(LockImage, 0.5f);
            ProgressText.text = string.Format("0/{0}", levelCount);
            WorldButton.interactable = false;
        }
        else if (worldId == currentWorld)
        {
            LockImage.gameObject.SetActive(false);
            RightArrowImage.gameObject.SetActive(true);
            // Loops forever, yo-yoing the scale toward 1.05 over one second each way.
            transform.DOScale(1.05f, 1f).SetLoops(-1, LoopType.Yoyo);
            //Show 12/15
            ProgressText.text = string.Format("{0}/{1}", currentLevel, levelCount);
        }
        else
        {
            LockImage.gameObject.SetActive(false);
            RightArrowImage.gameObject.SetActive(false);
            CompletedImage.gameObject.SetActive(true);
            ProgressText.text = string.Format("{0}/{1}", levelCount, levelCount);
        }

        WorldButton.onClick.AddListener(OnWorldClicked);
    }

    void SetColorAlpha(MaskableGraphic graphic, float alpha)
    {
        // Keeps the existing RGB and replaces only alpha.
        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
    }

    private void OnWorldClicked()
    {
        Sound.instance.PlayButton(Sound.Button.Default);

        // GameState is updated before PerformTransition runs; the transition needs a
        // SceneTransition component on this same object.
        GameState.CurrentWorld = worldId;
        GameState.CurrentWorldName = WorldNameText.text;
        this.GetComponent<SceneTransition>().PerformTransition();
    }
}
