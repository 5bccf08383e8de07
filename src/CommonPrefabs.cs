using UnityEngine;

public class CommonPrefabs : MonoBehaviour
{
    public CrosswordTile CrosswordTilePrefab;
    public CrosswordWord CrosswordWordPrefab;
    public Transform TextFlyTransform;
    public GameObject TokenPrefab;
    public GameObject WordDefinitionPopup;
    public GameObject HintEnergyBallThrowPrefab;
    public GameObject HintTileHitPrefab;
    public Color SceneTransitionColor = Color.black;

    public static CommonPrefabs instance;

    void Awake()
    {
        instance = this;
    }
}
