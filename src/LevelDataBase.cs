using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Odin serialization lets subclasses keep fields Unity cannot serialize on its own.
/// </summary>
[System.Serializable]           // Shouldn't be used directly, Instead use LevelData for basic Levels, and StoryMode Level for StoryMode
public abstract class LevelDataBase : SerializedScriptableObject
{

    [FoldoutGroup("Basics", expanded: true)] public int LevelNumber;        // LevelNumber that is seen by player in header
    [FoldoutGroup("Basics", expanded: true)] public int WorldId = 0;
    [FoldoutGroup("Basics", expanded: true)] public int LevelId = 0;
    [FoldoutGroup("Basics", expanded: true)] public Vector2Int GridSize = new Vector2Int(5, 5);
    [FoldoutGroup("Basics", expanded: true)] public LevelType LevelType;
    [FoldoutGroup("Basics", expanded: true)] public int PossibleWordsCount;  // PossibleCombination count for Crossword and Search Words for WordSearch

    
    public string GetFilename()
    {
        // Zero ids only log an error, and the name is still returned, for example World_0_Level_3.
        if (WorldId == 0 || LevelId == 0 || LevelNumber == 0)
        {
            Debug.LogError("LevelNumber, WorldId, LevelId cannot be 0.");
        }
        

        // With WorldId 2 and LevelId 7 this gives World_2_Level_7.
        return string.Format("World_{0}_Level_{1}", WorldId, LevelId);
    }

}
