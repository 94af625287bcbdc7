// The engine's part for this project: registers the scenes, loads the first one (Title, or the one
// the first argument names), runs the frame loop and turns typed commands into input until `quit`.
// A scene named there is reached as a player reaches it, so the objects that last across scenes are
// there: GameSetting stands alone, the others come from Title, and Battle from Preparetion's sortie.
using System;
using UnityEngine;

var first = args.Length > 0 ? args[0] : "Title";
Scenes.RegisterAll();
string[] route = first switch
{
    "Title" or "GameSetting" => new[] { first },
    "Battle" => new[] { "Title", "Preparetion" },
    _ => new[] { "Title", first },
};
foreach (var scene in route)
{
    Engine.LoadScene(scene);
    Engine.Run(0.1f);
}
if (first == "Battle")
{
    Commands.Press("Button_Sortie");
    Engine.Run(0.1f);
}
Console.WriteLine(Commands.Help);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    var report = Commands.Execute(line);
    Engine.Frame();
    if (report != "") Console.WriteLine(report);
}
