// The host: plays Unity's part for the test scripts. It builds the scene named on the command line
// in code, runs its frames, presses its keys and clicks its buttons, and prints what it shows.
using System;
using System.Collections.Generic;
using System.Linq;

public static class Program
{
    private static readonly Dictionary<string, Action<string[]>> _scenes = new Dictionary<string, Action<string[]>>
    {
        ["jobs"] = JobsScene.Run,
    };

    public static int Main(string[] args)
    {
        if (args.Length == 0 || !_scenes.TryGetValue(args[0], out var run))
        {
            Console.WriteLine("usage: SCENE [args]; scenes: " + string.Join(", ", _scenes.Keys));
            return 2;
        }

        run(args.Skip(1).ToArray());
        return 0;
    }
}
