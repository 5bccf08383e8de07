/// <summary>
/// JSON shape of one achievement entry, mapping snake_case keys to properties, and ToString prints
/// all four values on one line. It appears in NakamaAchievementsRecord and in both the sync pull
/// and the sync push payloads.
/// </summary>
[System.Serializable]
public class NakamaAchievementRecord
{
    [Newtonsoft.Json.JsonProperty("created_on")]
    public long CreatedOn { get; set; }

    [Newtonsoft.Json.JsonProperty("achiv_id")]
    public string AchievementId { get; set; }

    [Newtonsoft.Json.JsonProperty("accu_count")]
    public int AccumulatorCount { get; set; }

    [Newtonsoft.Json.JsonProperty("unlock_count")]
    public int UnlockedCount { get; set; }

    public override string ToString()
    {
        return string.Format("createdOn: {0}, achiv_id: {1}, accu_count: {2}, unlock_count: {3}", CreatedOn, AchievementId, AccumulatorCount, UnlockedCount);
    }
}
