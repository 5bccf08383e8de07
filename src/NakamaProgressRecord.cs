/// <summary>
/// JSON record of player progress: the furthest unlocked world and level, the world and level now
/// in progress, and that level's word state and found words as two string arrays. It is the
/// progress part of both the sync pull and the sync push.
/// </summary>
[System.Serializable]
public class NakamaProgressRecord
{
    [Newtonsoft.Json.JsonProperty("created_on")]
    public long CreatedOn { get; set; }

    [Newtonsoft.Json.JsonProperty("unlocked_world")]
    public int UnlockedWorld { get; set; }

    [Newtonsoft.Json.JsonProperty("unlocked_level")]
    public int UnlockedLevel { get; set; }
    [Newtonsoft.Json.JsonProperty("inprogress_world")]
    public int InProgressWorld { get; set; }

    [Newtonsoft.Json.JsonProperty("inprogress_level")]
    public int InProgressLevel { get; set; }

    [Newtonsoft.Json.JsonProperty("inprogress_words_state")]
    public string[] InProgressWordsState { get; set; }

    [Newtonsoft.Json.JsonProperty("inprogress_words_found")]
    public string[] InProgressWordsFound { get; set; }
}
