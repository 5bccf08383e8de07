/*
 * Json.NET model of one Wordnik definition entry. Opt-in serialization reads and writes only the
 * attributed properties, mapped to the API's camelCase keys, and ToJson is inherited from
 * WordnikResponseModel.
 */
using System;
using Newtonsoft.Json;


[Serializable, JsonObject( MemberSerialization = MemberSerialization.OptIn )]
public sealed class WordnikDefinition : WordnikResponseModel
{
    public WordnikDefinition()
    {
    }

    // Properties

    [JsonProperty( PropertyName = "word" )] public string Word { get; set; }
    [JsonProperty( PropertyName = "text" )] public string Text { get; set; }
    [JsonProperty( PropertyName = "partOfSpeech" )] public string PartOfSpeech { get; set; }
    [JsonProperty( PropertyName = "sourceDictionary" )] public string SourceDictionary { get; set; }
    [JsonProperty( PropertyName = "sequence" )] public int Sequence { get; set; }
}
