/*
 * Loads the "Main" scene with engine logs on the console and runs it one second. Then it executes
 * each typed line as a host command and prints any reply, until "quit", end of input or a game
 * quit. PlayerPrefs are saved before exit.
 */
using System;
using UnityEngine;

// The start: plays the engine's part for one player at a terminal.
internal static class Program
{
    public static int Main()
    {
        Engine.Reset();
        Engine.Logged += Console.WriteLine;
        Engine.LoadScene("Main");
        Engine.Run(1f);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            if (line == "quit")
            {
                break;
            }
            string output = HostCommands.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        PlayerPrefs.Save();
        return 0;
    }
}
