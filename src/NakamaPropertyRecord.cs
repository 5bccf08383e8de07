using Newtonsoft.Json;
using System;

/// <summary>
/// Generic key and value setting as JSON, both strings, with a creation timestamp, carried in both
/// sync payloads.
/// </summary>
[System.Serializable]
public class NakamaPropertyRecord
{
    [Newtonsoft.Json.JsonProperty("created_on")]
    public long CreatedOn { get; set; }
    [Newtonsoft.Json.JsonProperty("key")]
    public string Key { get; set; }
    [Newtonsoft.Json.JsonProperty("value")]
    public string Value { get; set; }
}
