/// <summary>
/// JSON record of one level's result: its world and level ids, the stars and score earned, and a
/// creation timestamp.
/// </summary>
[System.Serializable]
public class NakamaLevelRecord
{
    [Newtonsoft.Json.JsonProperty("created_on")]
    public long CreatedOn { get; set; }

    [Newtonsoft.Json.JsonProperty("world")]
    public int World { get; set; }

    [Newtonsoft.Json.JsonProperty("level")]
    public int Level { get; set; }

    [Newtonsoft.Json.JsonProperty("stars")]
    public int Stars { get; set; }

    [Newtonsoft.Json.JsonProperty("score")]
    public int Score { get; set; }

}
