// The engine's part for this project: registers the scenes, loads the first one (Title, or the one
// the first argument names), runs the frame loop and turns typed commands into input until `quit`.
using System;
using UnityEngine;

Scenes.RegisterAll();
Engine.LoadScene(args.Length > 0 ? args[0] : "Title");
Engine.Run(0.1f);
Console.WriteLine(Commands.Help);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    var report = Commands.Execute(line);
    Engine.Frame();
    if (report != "") Console.WriteLine(report);
}
