// Stand-in for the Unity player: loads the game's scripts and its first scene (Scenes/Main, or
// the one its first argument names), then runs frames in real time (about 30 a second) until
// Application.Quit or the end of standard input, carrying out one command a line between
// frames (see PlayerConsole).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Assembly.Load("Game");
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Engine.LoadScene(args.Length > 0 ? args[0] : "Main");
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Engine.quitRequested && !commands.IsCompleted)
        {
            string command;
            while (commands.TryTake(out command))
            {
                PlayerConsole.Execute(command, Console.Out);
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(33);
        }
    }
}
