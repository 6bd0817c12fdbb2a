/*
 * Sets up a test panel for spawning enemies. Start closes the enemy list window and creates one
 * button for each enemyList entry, giving each button its index and a reference back to this
 * component. A button click calls SpawnEnemy with that index. SpawnEnemy reads the spawn point
 * chosen by the toggles and sends a create command through CreateTestEntityCmdSystem, which
 * OnPlayerStart fetches. SpawnEnemy therefore depends on OnPlayerStart having run first.
 */
using UI;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameplayTests
{
    public class TestSpawnEnemies : PlayerBehaviour
    {
        public UIWindow enemyListContainer;

        public Transform container;

        public EnemySpawner[] enemyList;
        public TestSpawnEnemyButton enemyButtonPrefab;

        public GameObject[] spawnLocations;
        public Toggle[] toggles;

        CreateTestEntityCmdSystem _testEntityCmdSystem;

        int _locationIndex = 0;
        protected override void OnPlayerStart()
        {
            _testEntityCmdSystem = world.GetSystem<CreateTestEntityCmdSystem>();
        }

        protected override void OnPlayerUpdate()
        {
            
        }

        // Start is called before the first frame update
        void Start()
        {
            enemyListContainer.CloseWindow();
            for (int i = 0; i < enemyList.Length; i += 1)
            {
                var butt = Instantiate(enemyButtonPrefab, container);
                butt.icon.sprite = enemyList[i].icon;

                butt.parent = this;
                butt.index = i;
            }
        }
        /// <summary>
        /// Checks every toggle, and the last one that is on sets the index. If no toggle is on, the
        /// previous index stays.
        /// </summary>
        public void SetLocationIndex(bool active)
        {
            for (int i = 0; i < toggles.Length; i += 1)
            {
                if (toggles[i].isOn)
                {
                    _locationIndex = i;
                }
            }
        }

        public void ToggleEnemyList()
        {
            enemyListContainer.ToggleWindow();
            // Clears the UI selection so the clicked control no longer holds focus after the
            // window toggles.
            EventSystem.current.SetSelectedGameObject(null);
        }

        public void SpawnEnemy(int i)
        {
            // Pass all serializable to create objects in the game world.
            var enemy = enemyList[i].enemy;
            if (enemy != null)
            {

                // The world XZ plane maps to the 2D position; a spawn point at (3, 0, 7) gives (3,
                // 7).
                float2 pos = Vector2.zero;
                pos.x = spawnLocations[_locationIndex].transform.position.x;
                pos.y = spawnLocations[_locationIndex].transform.position.z;

                _testEntityCmdSystem.SendCreateTestEntityCommand(enemy, pos);
            }
            else
            {
                // Logs the button index when its entry has no enemy assigned.
                Debug.LogError($"Missing enemy on button: {i}");
            }
        }
    }

}
