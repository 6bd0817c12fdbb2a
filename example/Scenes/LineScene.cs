// Scene `line [x1 y1 x2 y2 startWidth endWidth]`: a line drawn into a 40x20 texture ('.' black, '#' line, 'o' centre); then ClearMap.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class LineScene
{
    public const string Name = "line";

    public static void Run(string[] args)
    {
        EngineHost.Reset();
        LineAlgorithm line = null;
        EngineHost.RegisterScene(Name, 0, () => line = Build(40, 20));
        EngineHost.LoadScene(Name);
        // The 1x1 texture is kept as old; Unity's == reports a destroyed object as null, so the
        // printed check shows whether drawing destroyed it.
        var old = line.drawing.mapRenderer.sharedMaterial.mainTexture = new Texture2D(1, 1);
        // With fewer than six numbers a random line is drawn instead.
        if (args.Length < 6)
            line.RandomLine();
        else
        {
            // Parsed with the invariant culture, so "1.5" is read the same everywhere.
            var v = args.Select(a => float.Parse(a, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            (line.p1, line.p2, line.startWidth, line.endWidth) = (new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), v[4], v[5]);
            line.GenerateLine();
        }
        Console.WriteLine($"line ({line.p1.x}, {line.p1.y})-({line.p2.x}, {line.p2.y}) width {line.startWidth}-{line.endWidth}, old texture destroyed: {old == null}");
        Console.Write(Show(line.drawing));
        line.drawing.ClearMap();
        Console.Write("ClearMap: " + Show(line.drawing));
    }

    public static LineAlgorithm Build(int width, int height)
    {
        var go = new GameObject("Line");
        var line = go.AddComponent<LineAlgorithm>();
        line.drawing = go.AddComponent<TestTextureDrawing>();
        line.drawing.mapRenderer = go.AddComponent<Renderer>();
        line.drawing.mapRenderer.sharedMaterial = new Material();
        (line.width, line.height, line.subDiv) = (width, height, 1);
        return line;
    }

    public static string Show(TestTextureDrawing drawing)
    {
        var t = (Texture2D)drawing.mapRenderer.sharedMaterial.mainTexture;
        var sb = new StringBuilder($"texture {t.width}x{t.height}\n");
        // Rows are printed from the top y down to 0, so y grows upward on screen.
        for (int y = t.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < t.width; x++)
            {
                var c = t.GetPixel(x, y);
                // Colors are compared exactly; any other color prints '?'.
                sb.Append(c == Color.black ? '.' : c == Color.white ? '#' : c == Color.red ? 'o' : '?');
            }
            sb.Append('\n');
        }
        return sb.ToString();
    }
}
