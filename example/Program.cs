using System;
using UnityEngine;

/// <summary>
/// The example host: builds the title page and plays the typed lines from standard input.
/// </summary>
static class Program
{
    static void Main()
    {
        Scenes.Register();
        Engine.LoadFirstScene(0);
        var commands = new Commands();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!commands.Run(line)) break;
        }
        Engine.Out.Flush();
    }
}
