using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Hammock;
using UnityEngine;
using Xunit;

// World 1 Level 4: STONE (0,2) H and NOTES (4,5) V cross at E; WordNet has "stone", and "notes" by its base form "note".
public class DefinitionTests : GameTest
{
    const string Grid = "Canvas/Content/Grid/PuzzleRegion/GridArea/", Popup = "Canvas/WordDefinitionPopup(Clone)";

    /// <summary>
    /// Drags the word and gives its find a second to settle.
    /// </summary>
    static void Word(string w)
    {
        DragWord(w);
        Host.Step(1f);
    }

    [Fact]
    public void TappingASolvedTileShowsTheDefinitionsOfEverySolvedWordOnIt()
    {
        // Disposing the WebApplication at the end of the test stops both servers.
        using var servers = StandInServers.Start();
        Boot();
        OpenCrossword(1, 4, 4);

        Tap(Grid + "PuzzleWord (NOTES)/Tile (N)");
        // A tile of an unsolved word opens no popup.
        Assert.Null(Host.Find(Popup));

        Word("STONE");
        Tap(Grid + "PuzzleWord (STONE)/Tile (E)");
        // The definition arrives over real HTTP, so frames run with real time between them until
        // the text is filled or 10 s pass.
        Assert.True(WaitFor(() => TextAt(Popup + "/Definition") != ""));
        Assert.Equal("STONE", TextAt(Popup + "/Word"));
        var lines = TextAt(Popup + "/Definition").Split('\n');
        // The popup shows three definition lines for STONE, each as "partOfSpeech: text".
        Assert.Equal(3, lines.Length);
        Assert.All(lines, l => Assert.StartsWith("noun: ", l));
        Assert.Equal("STONE", GameState.WordForDefinition);
        Tap(Popup + "/Close", 0.5f);
        Assert.Null(Host.Find(Popup));

        Word("NOTES");
        Tap(Grid + "PuzzleWord (STONE)/Tile (E)");
        // Blocks for different words are separated by a blank line, so a "\n\n" means the second
        // word's block has arrived.
        Assert.True(WaitFor(() => TextAt(Popup + "/Definition").Contains("\n\n")));
        Assert.Equal("STONE / NOTES", TextAt(Popup + "/Word"));
        // Each block is the word as a heading followed by its lines, STONE before NOTES; NOTES
        // gets "note"'s first noun gloss because the server resolves the base form.
        Assert.StartsWith(string.Join("\n", lines.Prepend("STONE")) + "\n\nNOTES\nnoun: a brief written record\n", TextAt(Popup + "/Definition"));
    }

    // World 2 Level 2: CLOUD (0,3) H and COULD (2,4) V cross at O; WordNet has no "could" nor a base form of it.
    [Fact]
    public void AWordWithoutDefinitionsShowsTheErrorMessage()
    {
        using var servers = StandInServers.Start();
        Boot();
        OpenCrossword(2, 2, 2);
        Word("CLOUD");
        Word("COULD");
        Tap(Grid + "PuzzleWord (CLOUD)/Tile (O)");
        Assert.True(WaitFor(() => TextAt(Popup + "/Definition").Contains("\n\n")));
        Assert.StartsWith("CLOUD\nnoun: ", TextAt(Popup + "/Definition"));
        // The 404 error's message is shown in place of COULD's definitions.
        Assert.EndsWith("\n\nCOULD\nNo definitions found for could", TextAt(Popup + "/Definition"));
    }

    /// <summary>
    /// The body carries an unknown field "other", which the typed read below passes over.
    /// </summary>
    static RestResponse<List<WordnikDefinition>> Typed(HttpStatusCode status, string type) =>
        new RestResponse<List<WordnikDefinition>> { StatusCode = status, ContentType = type, Content = "[{\"text\":\"a body\",\"partOfSpeech\":\"noun\",\"other\":1}]" };

    static object Untyped(HttpStatusCode status, string type) => new JsonNetSerializer().Deserialize(
        new RestResponse { StatusCode = status, ContentType = type, Content = "{\"message\":\"Not here\",\"code\":404}" }, typeof(WordnikError));

    [Fact]
    public void TypedReadNeedsStatus200AndJsonWhileUntypedReadsAnyJsonBody()
    {
        var s = new JsonNetSerializer();
        // A 200 response with a JSON content type yields the single definition.
        Assert.Equal("noun: a body", s.Deserialize(Typed(HttpStatusCode.OK, "application/json")).Select(d => d.PartOfSpeech + ": " + d.Text).Single());
        // Either a non-200 status or a non-JSON content type makes the typed read return null.
        Assert.Null(s.Deserialize(Typed(HttpStatusCode.NotFound, "application/json")));
        Assert.Null(s.Deserialize(Typed(HttpStatusCode.OK, "text/html")));

        // The untyped read takes a 404 JSON body and maps message and code to Message and
        // ErrorCode.
        var error = Assert.IsType<WordnikError>(Untyped(HttpStatusCode.NotFound, "application/json"));
        Assert.Equal(("Not here", 404), (error.Message, error.ErrorCode));
        // A non-JSON content type still gives null here.
        Assert.Null(Untyped(HttpStatusCode.NotFound, "text/html"));
    }

    [Fact]
    public void CloneCopiesAllButTheBodyIntoANewResponse()
    {
        var source = Typed(HttpStatusCode.NotFound, "application/json");
        source.Headers = new NameValueCollection();
        source.RequestUri = new Uri("http://127.0.0.1/x");
        source.TimesTried = 2;
        var target = new RestResponse();

        // Clone builds a new response from source: target keeps its default status 0, and the
        // clone gets every field but Content.
        var clone = target.Clone(source);

        Assert.NotSame(target, clone);
        Assert.Equal((HttpStatusCode)0, target.StatusCode);
        Assert.Null(clone.Content);
        // Headers and RequestUri come across as the same instances as the source's.
        Assert.Equal((HttpStatusCode.NotFound, "application/json", source.Headers, source.RequestUri, 2),
            (clone.StatusCode, clone.ContentType, clone.Headers, clone.RequestUri, clone.TimesTried));
    }

    [Fact]
    public void PathParamsComeInPairsAndNullValuesAreDropped()
    {
        // Arguments after the path are name/value pairs, joined in order as a query string.
        Assert.Equal("w?a=1&b=x", PathUtil.GetPathWithParams("w", "a", 1, "b", "x"));
        // A pair with a null value is dropped entirely, and a path with no remaining pairs has no
        // "?".
        Assert.Equal("w?b=x", PathUtil.GetPathWithParams("w", "a", null, "b", "x"));
        Assert.Equal("w", PathUtil.GetPathWithParams("w", "a", null));
        Assert.Equal("w", PathUtil.GetPathWithParams("w"));
        // An odd number of pair arguments throws ArgumentException.
        Assert.Throws<ArgumentException>(() => PathUtil.GetPathWithParams("w", "a", 1, "b"));
    }
}
