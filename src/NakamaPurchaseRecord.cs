using Newtonsoft.Json;
using System;

/// <summary>
/// JSON record of one store purchase receipt, holding the store name, transaction and product ids,
/// price, purchase date as a string, and payload. Only the push request carries these, as its
/// receipts list.
/// </summary>
[System.Serializable]
public class NakamaPurchaseRecord
{
    [JsonProperty("created_on")]
    public long CreatedOn { get; set; }

    [JsonProperty("purchase_date")]
    public string PurchaseDate { get; set; }
    [JsonProperty("store")]
    public string Store { get; set; }
    [JsonProperty("transactionId")]
    public string TransactionId { get; set; }
    [JsonProperty("productId")]
    public string ProductId { get; set; }
    [JsonProperty("price")]
    public float Price { get; set; }
    [JsonProperty("payload")]
    public string Payload { get; set; }


}
