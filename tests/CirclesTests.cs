/*
 * Puts the managed CirclesScene and the bursted CirclesBurstedScene through the same packing
 * cases. Each result is read as (id, x, y, r) tuples and must have no overlaps, and the bursted
 * result must print exactly as the managed one does.
 */
using System.Collections.Generic;
using System.Linq;
using CircleAlgorithms;
using GGWorldGen;
using Unity.Collections;
using UnityEngine;
using Xunit;
using static CirclesScene;
using static CirclesBurstedScene;

public class CirclesTests
{
    /// <summary>
    /// This is the distance between centres minus both radii. For example, centres (0,0) and (3,4)
    /// with radii 2 and 2 give 5 - 2 - 2 = 1, and a negative result means the circles overlap.
    /// </summary>
    static float Gap((int id, float x, float y, float r) a, (int id, float x, float y, float r) b)
        => Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)) - a.r - b.r;

    static void AssertApart((int id, float x, float y, float r)[] c)
    {
        // Every ordered pair is checked, so an overlap fails with both ids in the message. The
        // -0.01 slack lets circles that just touch pass despite float rounding.
        Assert.All(c, a => Assert.All(c.Where(b => b.id != a.id), b => Assert.True(Gap(a, b) > -0.01f, $"{a.id} overlaps {b.id}")));
    }

    [Fact]
    public void DoItAllPacksCirclesAgainstEachOtherWithoutOverlap()
    {
        var m = Load(CirclesScene.Build);
        m.DoItAll();

        var c = Circles(m);
        Assert.Equal(8, c.Length);
        AssertApart(c);
        Assert.Contains((0, 0f, 0f), c.Select(a => (a.id, a.x, a.y)));
        // Each circle must touch at least one other circle, to within 0.01.
        Assert.All(c, a => Assert.Contains(c, b => b.id != a.id && Gap(a, b) < 0.01f));
    }

    [Fact]
    public void BurstedDoItAllPacksAsTheManagedOneAndStopsPackingWhenAllArePlaced()
    {
        var b = Load(CirclesBurstedScene.Build);
        b.DoItAll();
        // This PackOne runs after every circle is already placed. The comparison below then
        // requires that it changed nothing relative to the managed result.
        b.PackOne();
        var bursted = Circles(b);
        var m = Load(CirclesScene.Build);
        m.DoItAll();

        AssertApart(bursted);
        Assert.Equal(Capture.Output(() => Print("", Circles(m))), Capture.Output(() => Print("", bursted)));
    }

    [Fact]
    public void SeparatePushesApartCirclesOnOneSpot()
    {
        var m = Load(CirclesScene.Build);
        m.circleCount = 2;
        m.SetUp();
        ((List<Circle>)F(m, "_unpacked")).ForEach(k => k.position = Vector3.zero);
        m.Separate();
        AssertApart(Circles(m));

        var b = Load(CirclesBurstedScene.Build);
        b.circleCount = 2;
        b.SetUp();
        var a = (NativeArray<IslandCircle>)F(b, "_circles");
        // Rebuilding each element keeps only its radius, so both circles sit at the origin. The
        // first circle also keeps the default id 0.
        a[0] = new IslandCircle { collisionRadius = a[0].collisionRadius };
        a[1] = new IslandCircle { id = 1, collisionRadius = a[1].collisionRadius };
        b.Separate();
        AssertApart(Circles(b));
    }

    [Fact]
    public void ACircleStartingNearTheCentreIsPackedClearOfTheCentreCircle()
    {
        var m = Load(CirclesScene.Build);
        m.circleCount = 2;
        m.SetUp();
        var u = (List<Circle>)F(m, "_unpacked");
        (u[0].position, u[1].position) = (new Vector3(0.6f, 0.3f), new Vector3(1f, 0.7f));
        m.PackAll();
        AssertApart(Circles(m));

        var b = Load(CirclesBurstedScene.Build);
        b.circleCount = 2;
        b.SetUp();
        var a = (NativeArray<IslandCircle>)F(b, "_circles");
        a[0] = new IslandCircle { position = new Unity.Mathematics.float2(0.6f, 0.3f), collisionRadius = a[0].collisionRadius };
        a[1] = new IslandCircle { id = 1, position = new Unity.Mathematics.float2(1f, 0.7f), collisionRadius = a[1].collisionRadius };
        b.PackAll();
        AssertApart(Circles(b));
    }
}
