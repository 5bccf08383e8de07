// Stand-in for the Wordnik word-definition API: definitions read from WordNet's files (Debian package wordnet-base).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class WordDefinitions
{
    const string Dir = "/usr/share/wordnet/";
    static readonly (string file, string name)[] Parts = { ("noun", "noun"), ("verb", "verb"), ("adj", "adjective"), ("adv", "adverb") };

    public static void Map(RouteGroupBuilder g)
    {
        // Only the path word is read here: query parameters such as api_key, limit and
        // sourceDictionaries are ignored, while Wordnik rejects requests without a valid key and
        // filters and caps its results by those parameters.
        g.MapGet("/v4/word.json/{word}/definitions", (string word) =>
        {
            var list = Lookup(word);
            var body = list.Count > 0 ? JsonSerializer.Serialize(list)
                : JsonSerializer.Serialize(new { reason = "Not Found", code = 404, message = $"No definitions found for {word}", type = "error" });
            return Results.Text(body, "application/json", System.Text.Encoding.UTF8, list.Count > 0 ? 200 : 404);
        });
    }

    // WordNet's suffix rules (morphy) for each part of speech: inflected ending, base ending.
    static readonly Dictionary<string, (string ending, string baseEnding)[]> Suffixes = new()
    {
        ["noun"] = new[] { ("s", ""), ("ses", "s"), ("xes", "x"), ("zes", "z"), ("ches", "ch"), ("shes", "sh"), ("men", "man"), ("ies", "y") },
        ["verb"] = new[] { ("s", ""), ("ies", "y"), ("es", "e"), ("es", ""), ("ed", "e"), ("ed", ""), ("ing", "e"), ("ing", "") },
        ["adj"] = new[] { ("er", ""), ("est", ""), ("er", "e"), ("est", "e") },
        ["adv"] = new (string, string)[0],
    };

    static List<object> Lookup(string word)
    {
        var lemma = word.Trim().ToLowerInvariant().Replace(' ', '_');
        var result = new List<object>();
        foreach (var (file, name) in Parts) Add(result, word, file, name, lemma);
        if (result.Count > 0) return result;
        // No entry for the exact form: its base forms, as WordNet finds them (the exception list, then the suffix rules).
        foreach (var (file, name) in Parts)
            foreach (var b in File.ReadLines(Dir + file + ".exc").Select(l => l.Split(' ')).Where(t => t[0] == lemma).SelectMany(t => t.Skip(1))
                .Concat(Suffixes[file].Where(x => lemma.Length > x.ending.Length && lemma.EndsWith(x.ending)).Select(x => lemma[..^x.ending.Length] + x.baseEnding)).Distinct())
                Add(result, word, file, name, b);
        return result;
    }

    static void Add(List<object> result, string word, string file, string name, string lemma)
    {
        var line = File.ReadLines(Dir + "index." + file).FirstOrDefault(l => l.StartsWith(lemma + " "));
        if (line == null) return;
        var t = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        using var data = new FileStream(Dir + "data." + file, FileMode.Open, FileAccess.Read);
        // index line: lemma pos synset_cnt p_cnt ptrs... sense_cnt tagsense_cnt offsets (the last synset_cnt tokens)
        foreach (var offset in t.Skip(t.Length - int.Parse(t[2])))
        {
            data.Position = long.Parse(offset);
            var entry = new StreamReader(data).ReadLine();
            var gloss = entry.Substring(entry.IndexOf(" | ") + 3).Split("; \"")[0].Trim();
            // Every entry here is tagged wordnet and carries only these fields, while Wordnik
            // returns definitions from several dictionaries with more fields, such as
            // attributionText.
            result.Add(new { word, text = gloss, partOfSpeech = name, sourceDictionary = "wordnet", sequence = result.Count });
        }
    }
}
