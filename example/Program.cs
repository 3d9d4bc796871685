using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part. It loads scene 0, then reads one command a line from standard
/// input and prints the screen line after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        Console.WriteLine(Commands.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            try
            {
                Commands.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine((e.InnerException ?? e).Message);
            }
            Console.WriteLine(Commands.Screen());
        }
    }
}
