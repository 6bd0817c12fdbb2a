// Scenes `circles`, `circles-bursted`: 8 circles packed by DoItAll, then step by step with circles 0 and 1 put on the centre.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CircleAlgorithms;
using GGWorldGen;
using Unity.Collections;
using UnityEngine;
using static CirclesScene;

public static class CirclesScene
{
    public const string Name = "circles";

    public static void Run(string[] args)
    {
        // The algorithm is created by the scene callback during LoadScene.
        var c = Load(Build);
        c.DoItAll();
        Print("DoItAll", Circles(c));
        c.SetUp();
        // This is the algorithm's own list, not a copy, so the loop further down can watch its
        // Count drop.
        var u = (List<Circle>)F(c, "_unpacked");
        // Circle is a reference type (a List element's member can be assigned), so both circles
        // move inside the algorithm's list.
        u[0].position = u[1].position = Vector3.zero;
        Print("SetUp, circles 0 and 1 put on the centre", Circles(c));
        c.Separate();
        Print("Separate", Circles(c));
        c.Sort();
        Print("Sort", Circles(c));
        // Ends only once PackOne has emptied _unpacked; with circleCount 8 that is the eight calls
        // the label names.
        while (u.Count > 0)
            c.PackOne();
        Print("PackOne x8", Circles(c));
    }

    public static CirclePackingAlgorithm Build()
    {
        var c = new GameObject("Circles").AddComponent<CirclePackingAlgorithm>();
        (c.circleCount, c.minCircleRadius, c.maxCircleRadius, c.mapSize) = (8, 2, 5, 40);
        return c;
    }

    /// <summary>
    /// Packed circles come first, then unpacked ones; Print sorts by id, so the order here does not
    /// show.
    /// </summary>
    public static (int id, float x, float y, float r)[] Circles(CirclePackingAlgorithm c)
        => ((List<Circle>)F(c, "_packed")).Concat((List<Circle>)F(c, "_unpacked")).Select(k => (k.id, k.x, k.y, k.radius)).ToArray();

    public static T Load<T>(Func<T> build)
    {
        EngineHost.Reset();
        T c = default;
        EngineHost.RegisterScene("circles", 0, () => c = build());
        EngineHost.LoadScene("circles");
        return c;
    }

    /// <summary>
    /// Reads a private instance field by name; a missing name makes GetField return null and the
    /// GetValue call throw.
    /// </summary>
    public static object F(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    public static void Print(string step, (int id, float x, float y, float r)[] circles)
    {
        Console.WriteLine("-- " + step);
        foreach (var k in circles.OrderBy(k => k.id))
            Console.WriteLine(FormattableString.Invariant($"{k.id}: ({k.x:F2}, {k.y:F2}) r {k.r:F2}"));
    }
}

public static class CirclesBurstedScene
{
    public const string Name = "circles-bursted";

    public static void Run(string[] args)
    {
        var c = Load(Build);
        c.DoItAll();
        Print("DoItAll", Circles(c));
        c.SetUp();
        // NativeArray copies share the same native buffer, so writing through this copy changes
        // the algorithm's circles.
        var a = (NativeArray<IslandCircle>)F(c, "_circles");
        // Every field except the radius is reset to its default, putting the circle at the origin
        // with id 0.
        a[0] = new IslandCircle { collisionRadius = a[0].collisionRadius };
        a[1] = new IslandCircle { id = 1, collisionRadius = a[1].collisionRadius };
        Print("SetUp again, circles 0 and 1 put on the centre", Circles(c));
        c.Separate();
        Print("Separate", Circles(c));
        c.Sort();
        Print("Sort", Circles(c));
        // Nine calls for eight circles; the label then prints how many _alreadyPacked really
        // holds.
        for (int i = 0; i < 9; i++)
            c.PackOne();
        Print($"PackOne x9: {((NativeList<IslandCircle>)F(c, "_alreadyPacked")).Length} packed", Circles(c));
    }

    public static CirclePackingAlgorithmBursted Build()
    {
        var c = new GameObject("Circles").AddComponent<CirclePackingAlgorithmBursted>();
        (c.circleCount, c.minCircleRadius, c.maxCircleRadius, c.mapSize) = (8, 2, 5, 40);
        return c;
    }

    public static (int id, float x, float y, float r)[] Circles(CirclePackingAlgorithmBursted c)
    {
        var a = (NativeArray<IslandCircle>)F(c, "_circles");
        // Read straight from the native array in index order, using position.x and position.y.
        return Enumerable.Range(0, a.Length).Select(i => (a[i].id, a[i].position.x, a[i].position.y, a[i].collisionRadius)).ToArray();
    }
}
