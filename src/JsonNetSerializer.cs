/*
 * Adapts Newtonsoft Json.NET to Hammock's serializer interfaces so request bodies are written and
 * response bodies read as JSON. One JsonSerializer is built at construction, either with defaults
 * that skip default, null and unknown members or with caller-supplied settings, and every later
 * call reuses it. Serialize writes through a JsonTextWriter into a StringWriter. Both Deserialize
 * overloads read the response content through a JsonTextReader and fall back to default or null
 * when the response is not JSON.
 */
using System.IO;
using Hammock;
using Hammock.Serialization;
using Newtonsoft.Json;


internal class JsonNetSerializer : Utf8Serializer, ISerializer, IDeserializer
{
    /// <summary>
    /// Shared by every Serialize and Deserialize call; it is assigned only in a constructor.
    /// </summary>
    private readonly JsonSerializer _serializer;

    public JsonNetSerializer()
    {
        if (_serializer == null)
        {
            // Ignoring default and null values keeps them out of written JSON, and ignoring
            // missing members lets response bodies carry fields the target type lacks.
            _serializer = JsonSerializer.Create( new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            } );
        }
    }

    public JsonNetSerializer(JsonSerializerSettings settings)
    {
        if (_serializer == null)
        {
            _serializer = JsonSerializer.Create(settings);
        }
    }

    public virtual string ContentType
    {
        get
        {
            return "application/json";
        }
    }

    public string Serialize(object instance, System.Type type)
    {
        using (var stringWriter = new StringWriter())
        {
            using (var jsonWriter = new JsonTextWriter(stringWriter))
            {

                _serializer.Serialize(jsonWriter, instance);
                return stringWriter.ToString();
            }
        }
    }

    public T Deserialize<T>(RestResponse<T> response)
    {
        // Returns default(T), which is null for classes, unless the media type is "application/json"
        // (a charset parameter aside) and the status is 200.
        if (response.ContentType.Split(';')[0].Trim().Equals("application/json") && response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonReader);
                }
            }
        }
        else
        {
            return default(T);
        }
    }

    public object Deserialize(RestResponse response, System.Type type)
    {
        // Unlike the generic overload, only the media type is checked here, so a JSON body with a
        // non-200 status is still deserialized into type.
        if (response.ContentType.Split(';')[0].Trim().Equals("application/json"))
        {
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize(jsonReader, type);
                }
            }
        }
        else
        {
            return null;
        }
    }
}
