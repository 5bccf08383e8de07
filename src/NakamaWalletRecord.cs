/*
 * JSON record of wallet balances for tokens, lollies, popsicles and magnets, plus a message
 * string. The lolly and magnet keys match the names their currency managers initialize with.
 */
using Newtonsoft.Json;
using System;

[System.Serializable]
public class NakamaWalletRecord
{
    [Newtonsoft.Json.JsonProperty("tokens")]
    public int Tokens { get; set; }
    [Newtonsoft.Json.JsonProperty("lollies")]
    public int Lollies { get; set; }
    [Newtonsoft.Json.JsonProperty("popsicles")]
    public int Popsicles { get; set; }
    [Newtonsoft.Json.JsonProperty("magnets")]
    public int Magnets { get; set; }
    [Newtonsoft.Json.JsonProperty("message")]
    public string Message { get; set; }
}
