// The host: plays Unity's part for the test scripts. It builds the scene named on the command line
// in code, runs its frames, presses its keys and clicks its buttons, and prints what it shows.
// Each scene is a static class in Scenes/ with a `Name` constant and a `Run(string[] args)` method.
using System;
using System.Linq;
using System.Reflection;

public static class Program
{
    public static int Main(string[] args)
    {
        var scenes = typeof(Program).Assembly.GetTypes()
            .Where(t => t.GetField("Name") != null && t.GetMethod("Run", new[] { typeof(string[]) }) != null)
            .ToDictionary(t => (string)t.GetField("Name").GetValue(null), t => t.GetMethod("Run"));
        if (args.Length == 0 || !scenes.TryGetValue(args[0], out var run))
        {
            Console.WriteLine("usage: SCENE [args]; scenes: " + string.Join(", ", scenes.Keys.OrderBy(n => n)));
            return 2;
        }

        run.Invoke(null, new object[] { args.Skip(1).ToArray() });
        return 0;
    }
}
