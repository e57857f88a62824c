/*
 * Starts the host and runs console lines as commands until input ends or quitting.
 */
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Start();
        string line;
        while (!UnityEngine.Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!GameHost.Execute(line, Console.Out))
                break;
        }
        return 0;
    }
}
