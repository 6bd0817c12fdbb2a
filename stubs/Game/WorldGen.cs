// Stand-in for the maker's world generation (GGWorldGen): island circles and the packing steps,
// ported from the managed circle packing algorithm (CircleAlgorithms.CirclePackingAlgorithm) to
// float2 and native containers, measured by each circle's collision radius.
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;

namespace GGWorldGen
{
    public struct IslandCircle
    {
        public int id;
        public float2 position;
        public float collisionRadius;
        public float generationRadius;
        public NativeList<int> regions;

        public void Dispose() => regions.Dispose();
    }

    public static class PackIslandJob
    {
        // Pushes overlapping circles apart, half the overlap each, keeping them inside [min, max] on
        // both axes; stops after a pass with no overlap or after the given iterations.
        public static void Separate(NativeArray<IslandCircle> circles, float min, float max, int iterations, ref Random rand)
        {
            for (int it = 0; it < iterations; it++)
            {
                bool overlap = false;
                for (int i = 0; i < circles.Length; i++)
                {
                    var a = CheckBorder(circles[i], min, max);
                    for (int j = 0; j < circles.Length; j++)
                    {
                        var b = circles[j];
                        float r = a.collisionRadius + b.collisionRadius;
                        float2 delta = b.position - a.position;
                        if (i != j && math.lengthsq(delta) < r * r)
                        {
                            overlap = true;
                            float d = math.lengthsq(delta);
                            if (delta.x == 0 && delta.y == 0)
                                delta = new float2(rand.NextFloat(1), rand.NextFloat(1));
                            float2 dir = NormalizeSafe(delta) * ((r - math.sqrt(d)) * 0.5f);
                            b.position += dir;
                            a.position -= dir;
                            circles[j] = CheckBorder(b, min, max);
                        }
                        a = CheckBorder(a, min, max);
                        circles[i] = a;
                    }
                }
                if (!overlap)
                    break;
            }
        }

        // Nearest the midpoint first; ids are renumbered in that order, as the managed Sort does.
        public static void SortByMidpoint(NativeArray<IslandCircle> circles, float2 midpoint)
        {
            var sorted = Enumerable.Range(0, circles.Length).Select(i => circles[i])
                .OrderBy(c => math.lengthsq(c.position - midpoint)).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                sorted[i].id = i;
                circles[i] = sorted[i];
            }
        }

        // Moves the circle toward the midpoint until it rests against the packed circles: for each
        // packed circle met on the line from the circle to the midpoint, the spot on that line where
        // they touch; the one farthest out along the heading wins, so it clears every packed circle
        // on that line, the midpoint when none is met.
        public static IslandCircle PackOne(IslandCircle circle, NativeList<IslandCircle> alreadyPacked, float2 midpoint)
        {
            var order = Enumerable.Range(0, alreadyPacked.Length)
                .OrderBy(i => math.distance(alreadyPacked[i].position, circle.position) - alreadyPacked[i].collisionRadius - circle.collisionRadius).ToArray();
            float2 best = midpoint;
            float2 heading = NormalizeSafe(circle.position - midpoint);
            foreach (int i in order)
            {
                var packed = alreadyPacked[i];
                float2 p = ClosestPoint(circle.position, midpoint, packed.position);
                float rR = circle.collisionRadius + packed.collisionRadius;
                if (math.distancesq(p, packed.position) < rR * rR)
                {
                    float leg3 = math.distance(p, packed.position);
                    float2 resolved = p + heading * math.sqrt(rR * rR - leg3 * leg3);
                    if (math.dot(resolved - best, heading) > 0)
                        best = resolved;
                }
            }
            circle.position = best;
            return circle;
        }

        static IslandCircle CheckBorder(IslandCircle c, float min, float max)
        {
            float r = c.collisionRadius;
            if (c.position.x + r >= max)
                c.position.x = max - r;
            else if (c.position.x - r <= min)
                c.position.x = min + r;
            if (c.position.y + r >= max)
                c.position.y = max - r;
            else if (c.position.y - r <= min)
                c.position.y = min + r;
            return c;
        }

        // The foot of the perpendicular from p3 to the line through p1 and p2.
        static float2 ClosestPoint(float2 p1, float2 p2, float2 p3)
        {
            if (p1.x == p2.x)
                return new float2(p1.x, p3.y);
            if (p1.y == p2.y)
                return new float2(p3.x, p1.y);
            float a = (p2.y - p1.y) / (p2.x - p1.x);
            float aBar = -1 / a;
            float x = (a * p1.x - aBar * p3.x + p3.y - p1.y) / (a - aBar);
            return new float2(x, aBar * (x - p3.x) + p3.y);
        }

        static float2 NormalizeSafe(float2 v)
        {
            float len = math.length(v);
            return len > 1e-5f ? v / len : float2.zero;
        }
    }
}
