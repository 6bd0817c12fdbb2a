/*
 * GameData subclass that carries a single integer worldSize setting, which defaults to 100.
 */
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace DeterminismTest
{
    public class DetTestSpaceData : GameData
    {
        public int worldSize = 100;
    }
}
