 using UnityEngine;

/// <summary>
/// Crossword level.
/// </summary>
public class CrosswordLevel
{
	/// <summary>
	/// The level data.
	/// </summary>
	public LevelData LevelData;

	/// <summary>
	/// Leaves LevelData null until it is assigned.
	/// </summary>
	public CrosswordLevel()
	{}

	public CrosswordLevel(LevelData levelData) : this()
	{
		this.LevelData = levelData;
	}
}
