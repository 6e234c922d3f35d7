// Stands in for Unity's player: loads the first scene, runs frames at 30 per second, feeds typed commands in between.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.RegisterAll();
        var lines = new BlockingCollection<string>();
        // Console lines are read on a background thread so the frame loop never blocks on
        // ReadLine; at end of input CompleteAdding lets the loop stop once every queued line is
        // taken.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // A first argument that isn't a whole number is a scene name; "2" loads build index 2, and
        // no argument loads index 0.
        if (args.Length > 0 && !int.TryParse(args[0], out _)) EngineHost.LoadScene(args[0]);
        else EngineHost.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);

        while (!Commands.Quit && !EngineHost.QuitRequested)
        {
            if (lines.TryTake(out var line))
            {
                if (line.Trim().Length > 0) Console.WriteLine("> " + Commands.Run(line).Replace("\n", "\n> "));
            }
            else if (lines.IsCompleted) break;
            EngineHost.RunFor(1f / 30f);
        }
    }
}
