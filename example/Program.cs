using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The host's part: registers the scene builders, loads "Loading" and runs frames, one command a line.
public static class Program
{
    public static void Main(string[] args)
    {
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "word-game");
        Scenes.Boot(dataPath);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            var arg = parts.Length > 1 ? parts[1] : "";
            float F(int i) => float.Parse(arg.Split(' ')[i], CultureInfo.InvariantCulture);
            switch (parts[0])
            {
                case "tap": Console.WriteLine(Host.Tap(arg) ? "tapped " + arg : "cannot tap " + arg); Host.Frame(); break;
                case "press": Host.Press(F(0), F(1)); Host.Frame(); break;
                case "move": Host.Move(F(0), F(1)); Host.Frame(); break;
                case "release": Host.Release(); Host.Frame(); break;
                case "wait": Wait(F(0)); break;
                case "show":
                    foreach (var t in Host.Texts())
                        Console.WriteLine($"{t.path} ({t.position.x:0.#}, {t.position.y:0.#}): {t.text}");
                    break;
                case "pause": Host.Pause(); break;
                case "resume": Host.Resume(); break;
                case "quit": Host.Quit(); return;
                default: Console.WriteLine("commands: tap PATH, press X Y, move X Y, release, wait SECONDS, show, pause, resume, quit"); break;
            }
        }
        Host.Quit();
    }

    // Frames of game time, each given a few real milliseconds so network answers can arrive.
    static void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FrameStep)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(5);
        }
    }
}
