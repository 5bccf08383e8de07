/*
 * Json.NET model for a Wordnik error body; opt-in serialization maps only the reason, code,
 * message and type keys onto these properties.
 */
using System;
using Newtonsoft.Json;


[Serializable, JsonObject( MemberSerialization = MemberSerialization.OptIn )]
public sealed class WordnikError
{
    public WordnikError()
    {
    }

    [JsonProperty( PropertyName = "reason" )] public string Reason { get; set; }
    [JsonProperty( PropertyName = "code" )] public int ErrorCode { get; set; }
    [JsonProperty( PropertyName = "message" )] public string Message { get; set; }
    [JsonProperty( PropertyName = "type" )] public string Type { get; set; }
}
