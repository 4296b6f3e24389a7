// The start: builds the scene, runs frames in real time and reads the player's commands from
// standard input, one a line, until "quit" or the end of input. The score service's address is
// the SCORE_SERVICE_URL setting; RANDOM_SEED, if set, makes a session repeat the same way.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const string Usage = "commands: wait S | key K | click M [O] | look Y P | show | quit";

    public static void Main()
    {
        if (int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out var seed))
            UnityEngine.Random.InitState(seed);
        var scene = Scene.Build(Environment.GetEnvironmentVariable("SCORE_SERVICE_URL") ?? "http://127.0.0.1:5080/");
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        // The first frame runs every Start, so the first command meets the started scene.
        Engine.Step();
        float waitUntil = 0;
        while (Time.unscaledTime < waitUntil || !lines.IsCompleted)
        {
            if (Time.unscaledTime >= waitUntil && lines.TryTake(out var line))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                try
                {
                    if (words[0] == "wait")
                        waitUntil = Time.unscaledTime + Number(words[1]);
                    else if (words[0] == "key")
                        Engine.Press(Enum.Parse<KeyCode>(words[1], true));
                    else if (words[0] == "look")
                        scene.Look(Number(words[1]), Number(words[2]));
                    else if (words[0] == "show")
                        Console.WriteLine(scene.Show());
                    else if (words[0] != "click")
                        Console.WriteLine(Usage);
                    else if (!scene.Click(words[1], words.Length > 2 ? words[2] : null))
                        Console.WriteLine("No active button calls " + words[1]);
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
                {
                    Console.WriteLine(Usage);
                }
            }
            Engine.Step();
            var ahead = Time.unscaledTime * 1000 - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
        }
        Engine.Quit();
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
