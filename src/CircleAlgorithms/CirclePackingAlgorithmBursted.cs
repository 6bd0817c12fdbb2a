/*
 * Creates circleCount circles with random positions and radii inside a square of side mapSize
 * centred on the origin, keeps them in persistent native memory, and passes them through
 * PackIslandJob's Separate, SortByMidpoint and PackOne. DoItAll runs SetUp, Separate, Sort and
 * PackAll in that order. PackOne can also be called one step at a time, using _packOneIndex as a
 * cursor into _circles. Each placed circle is written back into _circles and appended to
 * _alreadyPacked, which the later placements read. The component owns both native containers and
 * frees them in Dispose, which SetUp and OnDestroy both call.
 */
using GGWorldGen;
using System;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace CircleAlgorithms
{
    public class CirclePackingAlgorithmBursted : MonoBehaviour, IDisposable
    {
        public int circleCount;
        public float minCircleRadius;
        public float maxCircleRadius;

        public float mapSize = 100;

        NativeArray<IslandCircle> _circles;
        NativeList<IslandCircle> _alreadyPacked;

        int _packOneIndex;
        /// <summary>
        /// Packing everything
        /// </summary>
        public void DoItAll()
        {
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
            // Frees the containers from an earlier SetUp before new ones are allocated, so calling
            // SetUp again does not leave the old memory behind.
            Dispose();
            // Uninitialized memory is enough here because the loop below writes every element
            // before anything reads it.
            _circles = new NativeArray<IslandCircle>(circleCount, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _alreadyPacked = new NativeList<IslandCircle>(circleCount, Allocator.Persistent);

            int id = 0;
            for (int i = 0; i < _circles.Length; i += 1)
            {
                var c = new IslandCircle();
                // Maps Random.value in 0..1 to -mapSize/2..mapSize/2; with mapSize 100 and a value
                // of 0.25 this gives -25.
                c.position.x = mapSize * UnityEngine.Random.value - mapSize / 2;
                c.position.y = mapSize * UnityEngine.Random.value - mapSize / 2;
                // Picks a radius evenly between the two limits; with min 2, max 6 and a value of
                // 0.5 this gives 4. The generation radius starts equal to it.
                c.collisionRadius = minCircleRadius + UnityEngine.Random.value * (maxCircleRadius - minCircleRadius);
                c.generationRadius = c.collisionRadius;

                c.id = id;

                _circles[i] = c;
                id += 1;
            }

            // Resets the cursor so the next PackOne starts again from the first circle.
            _packOneIndex = 0;
        }

        public void Separate()
        {
            // Seeded from 1 to 9999 because a Unity.Mathematics Random must not have a zero seed.
            var rand = new Unity.Mathematics.Random((uint)UnityEngine.Random.Range(1, 10000));
            // The random state is passed by ref, so it advances inside the call.
            PackIslandJob.Separate(_circles, -mapSize / 2, mapSize / 2, 100, ref rand);
        }

        public void Sort()
        {
            PackIslandJob.SortByMidpoint(_circles, float2.zero);
        }

        public void PackOne()
        {
            // Does nothing once every circle has been placed.
            if (_packOneIndex < _circles.Length)
            {
                var c = PackIslandJob.PackOne(_circles[_packOneIndex], _alreadyPacked, float2.zero);

                // Adding the circle here lets the later PackOne calls take it into account.
                _alreadyPacked.Add(ref c);
                _circles[_packOneIndex] = c;

                _packOneIndex += 1;
            }
        }

        public void PackAll()
        {
            while (_packOneIndex < _circles.Length)
            {
                PackOne();
            }
        }

        public void Dispose()
        {
            // Guards the case where SetUp has never allocated the containers.
            if (_circles.IsCreated)
            {
                for (int i = 0; i < _circles.Length; i += 1)
                {
                    var c = _circles[i];
                    // Frees each circle's own regions before the array that holds them.
                    if (c.regions.IsCreated)
                    {
                        c.Dispose();
                    }
                }
                _circles.Dispose();
            }

            if (_alreadyPacked.IsCreated)
            {
                _alreadyPacked.Dispose();
            }
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
