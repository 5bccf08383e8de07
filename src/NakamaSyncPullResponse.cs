using Newtonsoft.Json;
using System;

/// <summary>
/// JSON body for a sync pull response: the server's sync time plus wallet, progress, achievements,
/// level results and properties. Here the wallet is a single record, while the push request sends
/// wallet as an array.
/// </summary>
[System.Serializable]
public class NakamaSyncPullResponse
{
    [Newtonsoft.Json.JsonProperty("server_sync_date")]
    public long ServerSyncDate { get; set; }
    [Newtonsoft.Json.JsonProperty("wallet")]
    public NakamaWalletRecord Wallet { get; set; }
    [Newtonsoft.Json.JsonProperty("progress")]
    public NakamaProgressRecord Progress { get; set; }
    [Newtonsoft.Json.JsonProperty("achievements")]
    public NakamaAchievementRecord[] Achievements { get; set; }
    [Newtonsoft.Json.JsonProperty("levels")]
    public NakamaLevelRecord[] Levels { get; set; }
    [Newtonsoft.Json.JsonProperty("properties")]
    public NakamaPropertyRecord[] Properties { get; set; }
}
