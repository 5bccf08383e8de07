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
        g.MapGet("/v4/word.json/{word}/definitions", (string word) =>
        {
            var list = Lookup(word);
            var body = list.Count > 0 ? JsonSerializer.Serialize(list)
                : JsonSerializer.Serialize(new { reason = "Not Found", code = 404, message = $"No definitions found for {word}", type = "error" });
            return Results.Text(body, "application/json", null, list.Count > 0 ? 200 : 404);
        });
    }

    static List<object> Lookup(string word)
    {
        var lemma = word.Trim().ToLowerInvariant().Replace(' ', '_');
        var result = new List<object>();
        foreach (var (file, name) in Parts)
        {
            var line = File.ReadLines(Dir + "index." + file).FirstOrDefault(l => l.StartsWith(lemma + " "));
            if (line == null) continue;
            var t = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            using var data = new FileStream(Dir + "data." + file, FileMode.Open, FileAccess.Read);
            // index line: lemma pos synset_cnt p_cnt ptrs... sense_cnt tagsense_cnt offsets (the last synset_cnt tokens)
            foreach (var offset in t.Skip(t.Length - int.Parse(t[2])))
            {
                data.Position = long.Parse(offset);
                var entry = new StreamReader(data).ReadLine();
                var gloss = entry.Substring(entry.IndexOf(" | ") + 3).Split("; \"")[0].Trim();
                result.Add(new { word, text = gloss, partOfSpeech = name, sourceDictionary = "wordnet", sequence = result.Count });
            }
        }
        return result;
    }
}
