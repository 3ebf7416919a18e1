// The start: loads the Start scene as the Unity player does, then runs one command a line from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var runner = new Runner();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            runner.Execute(line);
        }
    }
}
