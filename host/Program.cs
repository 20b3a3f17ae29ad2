using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameHost.Boot();
        string line;
        while ((line = Console.ReadLine()) != null && !Engine.quitting)
        {
            GameHost.Execute(line);
        }
        Engine.Quit();
    }
}
