// The start: `dotnet run --project example -- <SceneName>` loads that scene as Unity's player would, then reads the
// host's commands from standard input, one a line, until `quit`, the end of input or the game's Application.Quit.
using System;

namespace Example {
    static class Program {
        static int Main(string[] _args) {
            if (_args.Length < 1) {
                Console.Error.WriteLine("usage: dotnet run --project example -- <SceneName>");
                return 2;
            }
            Host.Start(_args[0]);
            string line;
            while ((line = Console.ReadLine()) != null) {
                if (!Host.Run(line) || UnityEngine.Application.isQuitting) break;
            }
            return 0;
        }
    }
}
