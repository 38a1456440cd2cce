using System;
using System.IO;

namespace Fruitomation.Example
{
    /// <summary>
    /// Starts the game on the stand-in engine, then runs the commands read from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Commands.Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fruitomation"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                foreach (var output in Commands.Run(line))
                {
                    Console.WriteLine(output);
                }
                if (Commands.HasQuit)
                {
                    return;
                }
            }
            Commands.Run("quit");
        }
    }
}
