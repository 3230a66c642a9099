using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads scene 0, then plays one command a line from standard input until its end or quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Init();
        SceneManager.LoadScene(0);
        EngineLoop.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Piped input is echoed so the output reads as a transcript.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            if (!Commands.Execute(line))
            {
                break;
            }
        }

        // The quit frame delivers OnApplicationQuit, which saves stats, package and equipment.
        if (!EngineLoop.QuitRequested)
        {
            Application.Quit();
            EngineLoop.Frame();
        }
    }
}
