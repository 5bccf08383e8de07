/*
 * Shows Wordnik definitions for one word, or for two joined by a slash. Build resets the view and
 * starts one request per word. Each reply fills its own slot in sections and rebuilds the text
 * from the slots filled so far, so replies may arrive in any order. A reply whose sections array
 * was replaced by a later Build is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Hammock;
using UnityEngine;
using UnityEngine.UI;

public class WordDefinitionPopup : MonoBehaviour
{
    public static WordDefinitionPopup instance;
    public Text wordText;
    public Text definitionText;
    public string apiBaseUrl = "";
    public string apiKey;
    const int DefinitionCount = 3;
    string[] sections;

    void Awake()
    {
        instance = this;
    }

    public void Build(string word, string secondWord)
    {
        GameState.WordForDefinition = word;
        // A null or empty second word gives a single section with no heading.
        var words = string.IsNullOrEmpty(secondWord) ? new[] { word } : new[] { word, secondWord };
        wordText.text = string.Join(" / ", words);
        definitionText.text = string.Empty;
        sections = new string[words.Length];
        for (int i = 0; i < words.Length; i++)
            Fetch(words, i);
    }

    void Fetch(string[] words, int index)
    {
        // Captured so that the reply can tell whether a later Build has replaced sections.
        var shown = sections;
        var serializer = new JsonNetSerializer();
        var client = new RestClient { Authority = apiBaseUrl, Serializer = serializer, Deserializer = serializer };
        var request = new RestRequest
        {
            Path = PathUtil.GetPathWithParams("word.json/" + words[index].ToLowerInvariant() + "/definitions", "limit", DefinitionCount, "api_key", apiKey)
        };
        client.BeginRequest<List<WordnikDefinition>>(request, (req, response, state) =>
        {
            if (shown != sections) return; // a later Build replaced this one
            string text;
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // A failed response is copied into a plain RestResponse so that its body can be
                // parsed as a WordnikError; if that error carries no message, the default text is
                // used.
                var errorResponse = new RestResponse().Clone(response);
                errorResponse.Content = response.Content;
                var error = serializer.Deserialize(errorResponse, typeof(WordnikError)) as WordnikError;
                text = error != null && !string.IsNullOrEmpty(error.Message) ? error.Message : "No definition found.";
            }
            else
            {
                var definitions = response.ContentEntity;
                text = definitions == null || definitions.Count == 0 ? "No definition found."
                    : string.Join("\n", definitions.Take(DefinitionCount).Select(d => d.PartOfSpeech + ": " + d.Text));
            }
            // Headings appear only when two words are shown: for "cat" and "dog", slot 0 becomes
            // cat, a line break, then its definitions.
            sections[index] = words.Length > 1 ? words[index] + "\n" + text : text;
            definitionText.text = string.Join("\n\n", sections.Where(s => s != null));
        });
    }
}
