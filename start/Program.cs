using System;

namespace Start
{
    // The host's part: points the stand-in engine at a game's data, creates the first scene's root
    // behaviour and runs the frame loop (filled as the engine stand-in lands).
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "dogs" && args[0] != "pritavex"))
            {
                Console.Error.WriteLine("usage: dotnet run --project start -- dogs|pritavex [buttons...]");
                return 2;
            }
            Console.Error.WriteLine(args[0] + ": the game's start is not in the build yet (see README.md)");
            return 1;
        }
    }
}
