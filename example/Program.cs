// The start: plays Unity's part for the game's scripts with the stand-in of stubs/. Builds the
// scene, runs the first frames, then one typed step a line from standard input (see Scene.Step),
// printing what the screen shows after each. --prefs FILE names the PlayerPrefs file.
using System;
using System.IO;

var prefs = args.Length == 2 && args[0] == "--prefs" ? args[1] : Path.Combine(AppContext.BaseDirectory, "prefs.txt");
var scene = Scene.Load(prefs);
Scene.Run(0.1f);
Console.WriteLine(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + line);
    scene.Step(line);
    Console.WriteLine(scene.Screen());
}
