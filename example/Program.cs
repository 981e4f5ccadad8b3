/*
 * The start: loads the garage and reads the player's commands from standard input, one a line,
 * until the input ends or the game quits; the PlayerPrefs are kept in ./save between starts.
 */
using System;
using UnityEngine;

Engine.OnError = e => Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
Console.WriteLine(Game.Start("save"));
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    Console.WriteLine(Game.Run(line));
}
PlayerPrefs.Save();
