using Newtonsoft.Json;
using System;

/// <summary>
/// JSON body of a sync push: the client's last sync time and the local wallet, progress,
/// achievements, levels, purchase receipts and properties. Unlike the pull response, it holds
/// wallet records as an array and adds receipts.
/// </summary>
[System.Serializable]
public class NakamaSyncPushRequest
{
    [Newtonsoft.Json.JsonProperty("last_client_sync")]
    public long LastClientSync { get; set; }
    [Newtonsoft.Json.JsonProperty("wallet")]
    public NakamaWalletRecord[] Wallet { get; set; }
    [Newtonsoft.Json.JsonProperty("progress")]
    public NakamaProgressRecord Progress { get; set; }
    [Newtonsoft.Json.JsonProperty("achievements")]
    public NakamaAchievementRecord[] Achievements { get; set; }
    [Newtonsoft.Json.JsonProperty("levels")]
    public NakamaLevelRecord[] Levels { get; set; }
    [Newtonsoft.Json.JsonProperty("receipts")]
    public NakamaPurchaseRecord[] Receipts { get; set; }
    [Newtonsoft.Json.JsonProperty("properties")]
    public NakamaPropertyRecord[] Properties { get; set; }

}
