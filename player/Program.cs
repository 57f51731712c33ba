using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: does the Unity player's part. Opens a scene (default Splash) and runs frames at 60 per
    /// second as standard input commands it, one command a line (see Commands).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Splash";
            Game.Boot(scene);
            Host.Step();
            var commands = new Commands(Console.Out);
            string line;
            while (!Host.HasQuit && (line = Console.In.ReadLine()) != null)
            {
                if (!commands.Execute(line)) break;
            }
            Console.Out.Flush();
            return 0;
        }
    }
}
