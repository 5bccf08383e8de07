/*
 * Serializable per-world configuration: id, display name, level count, artwork and availability
 * flag.
 */
using UnityEngine;


[System.Serializable]
public class WorldData
{
    public int WorldId;
    public string WorldName;
    public int LevelCount;
    public int PreviousWorldEndingLevelNumber;
    public Sprite WorldImage;

    public bool IsAvailable;
}
