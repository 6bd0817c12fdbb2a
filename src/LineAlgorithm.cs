/*
 * Draws a line of varying width into an int grid and hands the grid to the texture drawer. It
 * steps from p1 to p2, and at each step fills a cross-section perpendicular to the line.
 */
using UnityEngine;

using Unity.Mathematics;
using Unity.Collections;
using Unity.Jobs;
using Random = UnityEngine.Random;

public class LineAlgorithm : MonoBehaviour
{
    /// <summary>
    /// Steps per grid cell along the line and across it; at 0.2 each step covers 5 cells.
    /// </summary>
    public float subDiv = 0.2f;
    public TestTextureDrawing drawing;

    public int width;
    public int height;

    public Vector2 p1;
    public Vector2 p2;
    public float startWidth;
    public float endWidth;

    private int[] grid;

    /// <summary>
    /// Picks random endpoints and widths, then draws the line.
    /// </summary>
    public void RandomLine()
    {
        Randomize();
        GenerateLine();
    }

    public void Randomize()
    {
        // Widths are whole numbers from 1 up to half the grid width plus 1.
        startWidth = (int)(1 + Random.value * width * 0.5f);
        endWidth = (int)(1 + Random.value * width * 0.5f);
        p1.x = (int)(Random.value * width);
        p1.y = (int)(Random.value * height);
        p2.x = (int)(Random.value * width);
        p2.y = (int)(Random.value * height);
    }

    public void GenerateLine()
    {
        grid = new int[width * height];

        float x1 = p1.x;
        float y1 = p1.y;

        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;

        // When p1 equals p2, d is 0 and the direction is NaN; t is then kept at 0, so the one
        // step draws the start width across the point.
        float d = math.sqrt(dx * dx + dy * dy);

        float ndx = (p2.x - p1.x) / d;
        float ndy = (p2.y - p1.y) / d;

        Vector2 p = new Vector2();
        Vector2 pp = new Vector2();
        // (-dy, dx) is perpendicular to the line, so cos and sin give the cross-section direction;
        // for a line along x, the angle is π/2 and the cross-section runs along y.
        p.x = -1 * dy;
        p.y = dx;
        float angle = Mathf.Atan2(p.y, p.x);
        float sin = math.sin(angle);
        float cos = math.cos(angle);

        ndx /= subDiv;
        ndy /= subDiv;

        // Runs floor(d * subDiv) + 1 steps; for d = 10 and subDiv 0.2 that is i = 0, 1, 2, ending
        // on p2.
        for (float i = 0; i <= d * subDiv; i++)
        {
            float t = d == 0 ? 0 : i / (d * subDiv);

            // Half of the width interpolated between the ends; with a start width of 4, an end
            // width of 8 and t = 0.5, w is 3 cells on each side.
            float w = (endWidth * t + startWidth * (1 - t)) / 2;

            p.x = x1 - (cos * w);
            p.y = y1 - (sin * w);

            DrawPoint(p.x, p.y, 1, false);

            pp.x = x1 + (cos * w);
            pp.y = y1 + (sin * w);

            DrawPoint(pp.x, pp.y, 1, false);

            float px = pp.x - p.x;
            float py = pp.y - p.y;

            // The cross-section is filled in steps of 1/subDiv cells between its two ends.
            float dd = math.sqrt(px * px + py * py) * subDiv;

            float cx = p.x;
            float cy = p.y;

            float xp = px / dd;
            float yp = py / dd;

            for (int xx = 0; xx <= dd; xx++)
            {
                DrawPoint(cx, cy, 1, false);
                cx += xp;
                cy += yp;
            }

            // The centre is drawn with writeOver set, so it replaces line cells, and later line
            // cells do not cover it.
            DrawPoint(x1, y1, 2);

            x1 += ndx;
            y1 += ndy;
        }

        drawing.DrawMap(grid, width, height);
    }

    void ClearMap()
    {
        drawing.ClearMap();
    }

    public void DrawPoint(float x, float y, int color, bool writeOver = true)
    {
        // Points outside the grid are dropped, so lines may extend past the edges.
        if (y < 0 || y >= height || x < 0 || x >= width)
            return;

        int index = (int)(math.floor(x) + math.floor(y) * width);
        if (writeOver || grid[index] == 0)
            grid[index] = color;
    }
}
