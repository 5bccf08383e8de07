/// <summary>
/// Static values shared without any instance: current and unlocked world and level (unlocked start
/// at -1), last completed ids, language, definition word, replay and purchase flags.
/// </summary>
public class GameState
{
    public static string CurrentWorldName = "world name";
    public static int CurrentWorld;
    public static int CurrentLevel;

    public static int UnlockedWorld = -1;
    public static int UnlockedLevel = -1;

    public static int CompletedWorldId;
    public static int CompletedLevelId;
    
    public static string CurrentLanguage { get; internal set; }
    public static string WordForDefinition { get; internal set; }
    public static bool IsLevelReplay;
    public static bool IsPurchaseInProgress { get; internal set; }
}
