/// <summary>
/// Groups achievement entries under one timestamp, and CreatedOn here is an int rather than a long.
/// </summary>
[System.Serializable]
public class NakamaAchievementsRecord
{
    [Newtonsoft.Json.JsonProperty("created_on")]
    public int CreatedOn { get; set; }

    [Newtonsoft.Json.JsonProperty("achievements")]
    public NakamaAchievementRecord[] Achievements { get; set; }
}
