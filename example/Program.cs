// The start: plays the engine's part for the scene. Arguments: the chat host and port (the script's
// own when none). Typed lines are clicks and typing; `quit` or the end of input stops.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

var scene = new Scene();
if (args.Length > 0) scene.twitch.URL = args[0];
if (args.Length > 1) scene.twitch.PORT = int.Parse(args[1]);

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

Run(() => scene.Send("Awake"));
Run(() => scene.Send("Start"));
var clock = Stopwatch.StartNew();
string shown = null;
while (true)
{
    UnityEngine.Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
    clock.Restart();
    Run(() => scene.Send("Update"));
    var screen = scene.Screen();
    if (screen != shown) Console.Write(shown = screen);
    if (lines.TryTake(out var line, 16))
    {
        if (line.Trim() == "quit") break;
        Run(() => scene.Type(line));
    }
    else if (lines.IsCompleted) break;
}

// As in the engine, an exception thrown by a script is printed and the loop goes on.
static void Run(Action step)
{
    try { step(); }
    catch (Exception e) { Console.WriteLine(e); }
}
