using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// dotnet run --project host -- [--data DIR] [--script FILE] [the program's own flags]
    /// Starts the program, then runs the input lines of the script or of standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Player.Start(args);
            using (TextReader input = Player.Script != null ? File.OpenText(Player.Script) : Console.In)
            {
                string line;
                while (!Player.HasQuit && (line = input.ReadLine()) != null)
                {
                    if (!Player.Run(line))
                    {
                        break;
                    }
                }
            }
            if (!Player.HasQuit)
            {
                Player.Run("quit");
            }
            return 0;
        }
    }
}
