/*
 * Runs the line scene with four coordinates and two widths and compares the printed 40x20 texture
 * grid, where 'o' marks the centre, '#' the rest of the width and '.' an empty cell.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LineTests
{
    [Fact]
    public void LineOffBothEndsIsClippedWithItsCentreRowMarkedThenCleared()
    {
        string output = Capture.Output(() => LineScene.Run(new[] { "-5", "10", "45", "10", "3", "3" }));

        // Row 9 holds the centre, and rows 8, 10 and 11 fill the rest of the width; the line spans
        // all 40 columns because both ends lie off the texture.
        var rows = Enumerable.Range(0, 20).Select(k => new string(k == 9 ? 'o' : k == 8 || k == 10 || k == 11 ? '#' : '.', 40));
        Assert.EndsWith("old texture destroyed: True\ntexture 40x20\n" + string.Join("\n", rows) + "\nClearMap: texture 1x1\n.\n", output);
    }

    [Fact]
    public void LineWithoutLengthDrawsItsStartWidthAcrossThePoint()
    {
        string output = Capture.Output(() => LineScene.Run(new[] { "5", "5", "5", "5", "4", "4" }));

        // Only row 14 is drawn: the point at column 5 with two '#' cells on each side.
        var rows = Enumerable.Range(0, 20).Select(k => k == 14 ? "...##o##" + new string('.', 32) : new string('.', 40));
        Assert.Contains("texture 40x20\n" + string.Join("\n", rows) + "\nClearMap", output);
    }

    [Fact]
    public void RandomLineStartsOnAWholeGridCellMarkedAsCentre()
    {
        EngineHost.Reset();
        var line = LineScene.Build(40, 20);
        line.RandomLine();

        // Every endpoint coordinate and both widths must be whole numbers.
        Assert.All(new[] { line.p1.x, line.p1.y, line.p2.x, line.p2.y, line.startWidth, line.endWidth }, v => Assert.Equal((int)v, v));
        // The start cell is painted red in the map texture.
        Assert.Equal(Color.red, ((Texture2D)line.drawing.mapRenderer.sharedMaterial.mainTexture).GetPixel((int)line.p1.x, (int)line.p1.y));
    }
}
