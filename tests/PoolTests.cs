/*
 * Splits the pool scene's output at "-- " markers and counts ECSComponentBehaviour entries per
 * section: 8 at first, none after the frame end, then 4.
 */
using System.Linq;
using Xunit;

public class PoolTests
{
    [Fact]
    public void PoolCreatedObjectsLoseTheirECSBehavioursAtTheFrameEnd()
    {
        var sections = Capture.Output(() => PoolScene.Run(new string[0])).Split("-- ");
        int Count(int i) => sections[i].Split('\n').Sum(l => l.Split("ECSComponentBehaviour<").Length - 1);
        Assert.Equal(8, Count(1));
        Assert.Equal(0, Count(2));
        Assert.Equal(4, Count(3));
        // Two barrel clones are left with exactly these three components.
        Assert.Equal(2, sections[2].Split('\n').Count(l => l == "  Barrel(Clone): SpriteRenderer, ECSGameObject, RemoveECSBehaviors"));
    }
}
