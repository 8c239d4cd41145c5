using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays Unity's part: registers the scenes and assets, loads the main menu and runs the frame
    /// loop on the commands read from standard input (or from the file named by the first argument).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var host = new GameHost();
            host.Start();

            string line;

            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
            {
                try
                {
                    host.Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"> {line}: {e.Message}");
                }
            }

            Application.Quit();
        }
    }
}
