/*
 * Button helper that forwards a click to its parent TestSpawnEnemies, along with the index it was
 * given at creation.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameplayTests
{
    public class TestSpawnEnemyButton : MonoBehaviour
    {
        public int index;
        public TestSpawnEnemies parent;
        public Image icon;

        public void SpawnEnemy()
        {
            parent.SpawnEnemy(index);
        }
    }
}
