using System;
using System.IO;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Capture
{
    /// <summary>
    /// Runs the action and returns what it printed (Debug writes to the console).
    /// </summary>
    public static string Output(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }

    public static int Count(string text, string line)
    {
        int count = 0;
        foreach (var l in text.Split('\n'))
            if (l.TrimEnd('\r') == line)
                count++;
        return count;
    }
}
