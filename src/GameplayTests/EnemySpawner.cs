/*
 * Pairs an icon sprite with an enemy GameObject, serializable for Unity fields.
 */
using System;
using UnityEngine;

namespace GameplayTests
{
    [Serializable]
    public struct EnemySpawner
    {
        public Sprite icon;
        public GameObject enemy;
    }
}
