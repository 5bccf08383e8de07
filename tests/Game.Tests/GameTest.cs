using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the game as example/ does, in its own persistentDataPath, with the game's statics fresh as at a launch.
public abstract class GameTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    static System.Collections.Generic.Dictionary<FieldInfo, object> initial;

    protected GameTest()
    {
        var types = typeof(PuzzleRegion).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition).Concat(new[] {
            typeof(UnityEngine.Purchasing.UnityPurchasing), typeof(UnityEngine.Purchasing.StandInStore), typeof(UnityEngine.Advertisements.Advertisement),
            typeof(Assets.SimpleAndroidNotifications.NotificationManager), typeof(Facebook.Unity.AccessToken) });
        initial ??= types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var kv in initial) kv.Key.SetValue(null, kv.Value);
    }

    // Boots at Loading and waits until Home is up.
    protected void Boot(float seconds = 4f)
    {
        Scenes.Boot(Dir);
        Host.Step(seconds);
    }

    // Opens a crossword level as Home's Play does, with the unlocked level set first.
    protected static void OpenCrossword(int world, int level, int unlockedLevel)
    {
        Prefs.UnlockedLevel = unlockedLevel;
        GameState.CurrentWorld = world; GameState.CurrentLevel = level;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Crossword");
        Host.Step(0.5f);
    }

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static string TextAt(string path) => Host.Texts().FirstOrDefault(t => t.path == path).text;

    protected static bool ShowsText(string text) => Host.Texts().Any(t => t.text == text);

    protected static void Tap(string path, float wait = 0.1f)
    {
        Assert.True(Host.Tap(path), "cannot tap " + path);
        Host.Step(wait);
    }

    // Presses on the first point, moves through the others and releases.
    protected static void Drag(params Vector3[] points)
    {
        Host.Press(points[0].x, points[0].y); Host.Frame();
        foreach (var p in points.Skip(1)) { Host.Move(p.x, p.y); Host.Frame(); }
        Host.Release(); Host.Frame();
    }

    // Drags a word over the crossword's letter wheel.
    protected static void DragWord(string word)
    {
        var wheel = Host.Texts().Where(t => t.path.StartsWith("Canvas/Wheel/Letter(Clone)")).ToList();
        Drag(word.Select(c => wheel.First(t => t.text == c.ToString()).position).ToArray());
    }

    // The log lines written while the action runs.
    protected static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    // Waits on a network answer: frames with real time between them, bounded.
    protected static bool WaitFor(Func<bool> done, double seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && DateTime.UtcNow < end) { Host.Frame(); System.Threading.Thread.Sleep(10); }
        return done();
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
