using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: does Unity's part as host. Loads the MetaGame scene, then reads the player's input from
    /// standard input, one command a line (see Player.Help), and prints what the screen shows after each,
    /// until the input ends or the game quits. "--editor" runs it as the editor (the developer keys work).
    /// Debug lines go to standard error.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Contains("--help"))
            {
                Console.Out.Write("Usage: dotnet run --project example [-- --editor]\n" + Player.Help);
                return 0;
            }
            Player.Start(args.Contains("--editor"));
            Console.Out.Write(Player.Screen());
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Out.WriteLine("> " + line);
                Console.Out.Write(Player.Do(line));
            }
            return 0;
        }
    }
}
