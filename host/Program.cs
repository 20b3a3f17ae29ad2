/*
 * Boots the scene named by the first argument (Startup by default) and, if a second argument is
 * given, first checks it as an ArcadeCarControl subclass for bots. It then feeds each
 * standard-input line to GameHost.Execute until input ends or the engine quits.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 1)
        {
            Scenes.bot_controller = typeof(ArcadeCarControl).Assembly.GetType(args[1]);
            if (Scenes.bot_controller == null || !typeof(ArcadeCarControl).IsAssignableFrom(Scenes.bot_controller))
            {
                Console.WriteLine("No bot controller " + args[1] + " (ArcadeCarAIRace, ArcadeCarAIControl or ArcadeCarAILearn)");
                return;
            }
        }
        GameHost.Boot(args.Length > 0 ? args[0] : "Startup");
        string line;
        while ((line = Console.ReadLine()) != null && !Engine.quitting)
        {
            GameHost.Execute(line);
        }
        Engine.Quit();
    }
}
