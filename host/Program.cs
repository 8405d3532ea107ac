// The start: loads assets/ and the scene, then plays the game by commands read one a line from standard input.
using System;
using UnityEngine;

var host = new GameHost();
host.Start();
string line;
while (!host.QuitRequested && (line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#")) continue;
    Console.WriteLine("> " + line);
    var output = host.Execute(line);
    if (output.Length > 0) Console.WriteLine(output);
}
// The end of input quits as Unity does: OnApplicationQuit runs (the game saves).
if (!host.QuitRequested) Application.Quit();
