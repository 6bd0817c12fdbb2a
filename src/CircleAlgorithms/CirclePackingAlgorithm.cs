using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CircleAlgorithms
{
    /// <summary>
    /// Mutable 2D circle for the packing experiment; the z of position is ignored by the distance
    /// methods.
    /// </summary>
    public class Circle : IComparer<Circle>
    {
        public int id;
        public Vector3 position;

        public float radius;

        public float x
        {
            get => position.x;
            set => position.x = value;
        }

        public float y
        {
            get => position.y;
            set => position.y = value;
        }

        /// <summary>
        /// Gap between edges; negative when the circles overlap.
        /// </summary>
        public float SpaceBetween(Circle c)
        {
            var dir = (c.position - position);
            float a = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
            float b = c.radius + radius;
            return a - b;
        }
        public float SpaceBetween(Vector3 p)
        {
            var dir = (p - position);
            float a = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
            return a - radius;
        }

        /// <summary>
        /// Touching circles, at exactly the sum of radii, do not count as intersecting.
        /// </summary>
        public bool Intersects(Circle c)
        {
            float r = (radius + c.radius);
            return ((c.position - position).sqrMagnitude < r * r);
        }

        /// <summary>
        /// Sorting by X Radial Units
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(Circle x, Circle y)
        {
            // Orders by distance from the origin, including z.
            return x.position.magnitude.CompareTo(y.position.magnitude);
        }
    }

    /// <summary>
    /// Scatters random circles, pushes overlaps apart, then packs them one by one toward the
    /// origin.
    /// </summary>
    public class CirclePackingAlgorithm : MonoBehaviour
    {
        public int circleCount;
        public float minCircleRadius;
        public float maxCircleRadius;

        public float mapSize = 100;

        List<Circle> _unpacked = new List<Circle>();
        List<Circle> _packed = new List<Circle>();
        /// <summary>
        /// Packing everything
        /// </summary>
        public void DoItAll()
        {
            // Steps run in this order because Sort and PackAll expect circles that are already
            // spread out.
            SetUp();
            Separate();
            Sort();
            PackAll();
        }

        /// <summary>
        /// Create All of the Circles
        /// </summary>
        public void SetUp()
        {
            Debug.Log("Set Up");
            _packed.Clear();
            _unpacked.Clear();

            int id = 0;
            for (int i = 0; i < circleCount; i += 1)
            {
                var c = new Circle();
                // Centers start uniformly in a square of side mapSize centered on the origin.
                c.position.x = mapSize * Random.value - mapSize / 2;
                c.position.y = mapSize * Random.value - mapSize / 2;
                c.radius = minCircleRadius + Random.value * (maxCircleRadius - minCircleRadius);
                c.id = id;
                id += 1;

                _unpacked.Add(c);
            }
        }

        public void Separate()
        {
            // trim some iterations
            float iterations = 100;

            bool hasOverlapBorder;
            // Seeds a local generator used only when two centers coincide.
            var rand = GGUtil.Math.MathUtil.GetRandom((int)(1000 * Random.value));
            for (int _ = 0; _ < iterations; _ += 1)
            {
                hasOverlapBorder = false;
                for (int i = 0; i < _unpacked.Count; i += 1)
                {
                    var cA = _unpacked[i];
                    // Check for borders
                    cA = CheckBorder(cA, -1 * mapSize / 2, mapSize / 2);

                    // For each A, check intersect with B    
                    for (int j = 0; j < _unpacked.Count; j += 1)
                    {
                        var cB = _unpacked[j];
                        // Overlapping pairs are each pushed half the overlap along the line
                        // between them; e.g. radii 3 and 2 at distance 4 move each by 0.5.
                        if (i != j && cA.Intersects(cB))
                        {
                            // Both A and B needs setting apart
                            hasOverlapBorder = true;
                            float dx = cB.x - cA.x;
                            float dy = cB.y - cA.y;
                            float r = cA.radius + cB.radius;
                            float d = dx * dx + dy * dy;

                            // Coincident centers have no direction, so a random one is used
                            // instead of normalizing a zero vector.
                            if (dx == 0 && dy == 0)
                            {
                                dx = rand.NextFloat(1);
                                dy = rand.NextFloat(1);
                            }
                            Vector2 dir = new Vector2(dx, dy);
                            dir = Vector2.Normalize(dir);

                            dir *= (float)((r - Mathf.Sqrt(d)) * 0.5);

                            cB.x += dir.x;
                            cB.y += dir.y;

                            cA.x -= dir.x;
                            cA.y -= dir.y;

                            // Check for borders
                            cB = CheckBorder(cB, -1 * mapSize / 2, mapSize / 2);

                            // Apply back to array
                            _unpacked[i] = cA;
                            _unpacked[j] = cB;
                        }
                        _unpacked[i] = CheckBorder(cA, -1 * mapSize / 2, mapSize / 2);
                    }
                }
                // Stops early once a full pass finds no overlap, otherwise after 100 passes.
                if (!hasOverlapBorder)
                {
                    break;
                }
            }
            Debug.Log("Separate");
        }

        public void Sort()
        {
            Debug.Log("Sorting");
            // Closest to the origin first, so packing starts from the center.
            _unpacked.Sort((a, b) => a.position.sqrMagnitude.CompareTo(b.position.sqrMagnitude));

            // Set up id again.
            int id = 0;
            // Renumbers ids so packed circles come first, then unpacked ones in sorted order.
            for (int i = 0; i < _packed.Count; i += 1)
            {
                var p = _packed[i];
                p.id = id;
                _packed[i] = p;
                id += 1;
            }

            for (int i = 0; i < _unpacked.Count; i += 1)
            {
                var u = _unpacked[i];
                u.id = id;
                _unpacked[i] = u;
                id += 1;
            }
        }

        public void PackOne()
        {
            Debug.Log("Set Up");
            // Throws if no circles remain unpacked.
            _unpacked.Sort((a, b) => a.position.sqrMagnitude.CompareTo(b.position.sqrMagnitude));
            var firstCircle = _unpacked[0];
            _unpacked.Remove(firstCircle);

            // Sort packed by space to this circle
            _packed.Sort((a, b) => a.SpaceBetween(firstCircle).CompareTo(b.SpaceBetween(firstCircle)));

            // The best position starts at the origin, so the first circle lands at the center, and
            // moves out along the circle's heading to the farthest touching spot, which clears
            // every packed circle on that line.
            Vector3 bestPosition = Vector3.zero;
            for (int i = 0; i < _packed.Count; i += 1)
            {
                // Got the closest point
                Vector3 p1 = firstCircle.position;
                Vector3 p2 = Vector3.zero;
                Vector3 p3 = _packed[i].position;

                var p = GetClosestPoint(p1, p2, p3);

                // Resolve collision with other circles
                float rR = firstCircle.radius + _packed[i].radius;
                var colDir = (_packed[i].position - p);

                if (colDir.sqrMagnitude < rR * rR)
                {
                    // Collide & resolve position: bring away
                    var resolveP = ResolveCollision(firstCircle.position.normalized, _packed[i].position, p, rR);

                    // Keeps the candidate farthest out along the circle's heading.
                    if (Vector3.Dot(resolveP - bestPosition, firstCircle.position) > 0)
                    {
                        bestPosition = resolveP;
                    }
                }
            }


            firstCircle.position = bestPosition;
            _packed.Add(firstCircle);
        }

        public void PackAll()
        {
            while (_unpacked.Count > 0)
            {
                PackOne();
            }
        }

        /// <summary>
        /// Clamps a circle inside a square from min to max on both axes; a circle wider than the
        /// square ends up clamped to the max side only.
        /// </summary>
        Circle CheckBorder(Circle c, float min, float max)
        {
            if (c.x + c.radius >= max)
            {
                c.x = max - c.radius;
            }
            else if (c.x - c.radius <= min)
            {
                c.x = min + c.radius;
            }
            if (c.y + c.radius >= max)
            {
                c.y = max - c.radius;
            }
            else if (c.y - c.radius <= min)
            {
                c.y = min + c.radius;
            }
            return c;
        }

        // No real points, points as a matter of concept.
        Vector3 GetClosestPoint(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Remember, points anything everything direction on the 2D plane
            // So we do not need to find "3D" perpendicular

            // Find perpendicular y=ax+b.
            Vector3 p = Vector3.zero;
            // The vertical and horizontal cases avoid dividing by a zero or infinite slope.
            if (p1.x == p2.x)
            {
                p.x = p1.x;
                p.y = p3.y;
                return p;
            }

            if (p1.y == p2.y)
            {
                p.x = p3.x;
                p.y = p1.y;
                return p;
            }

            // Projects p3 onto the line through p1 and p2 by meeting it with the perpendicular
            // through p3.
            float a = (p2.y - p1.y) / (p2.x - p1.x);
            float aBar = -1 / a;

            p.x = (a * p1.x - aBar * p3.x + p3.y - p1.y) / (a - aBar);
            p.y = aBar * (p.x - p3.x) + p3.y;

            return p;
        }

        /// <summary>
        /// Bring back the point with necessary distance with the target circle
        /// </summary>
        /// <param name="heading">direction to move along</param>
        /// <param name="point">position of the target circle</param>
        /// <param name="nearestP">nearest point out of a triangle with another circle</param>
        /// <param name="targetDistance">distance required from the target circle</param>
        /// <returns></returns>
        Vector3 ResolveCollision(Vector3 heading, Vector3 point, Vector3 nearestP, float targetDistance)
        {
            // Use Pythagorus find the distance to bring back.(hopefully)
            // Hypotheneuse is distance between the closest point and p1 and p3 relativelyy
            // Leg 2 is distance between current point and the second location to be moved
            // Leg 1 is distance between current point and second locatio with relative to p2
            float leg3 = (point - nearestP).magnitude;

            // Since we are pushing the target circle to a farther location, we are increasing place this much:
            float leg2 = Mathf.Sqrt(targetDistance * targetDistance - leg3 * leg3);

            // Target Circle is now moved some distance in this 
            return nearestP + heading * leg2;
        }
    }
}
