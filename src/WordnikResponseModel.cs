/*
 * Base for Wordnik models, giving them compact single-line JSON through Json.NET.
 */
using Newtonsoft.Json;


public abstract class WordnikResponseModel
{
    protected WordnikResponseModel()
    {
    }

    public virtual string ToJson()
    {
        return JsonConvert.SerializeObject(this, Formatting.None);
    }
}
