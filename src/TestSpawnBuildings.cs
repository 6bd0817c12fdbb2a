/*
 * Holds inspector fields only: a start position, spacing, a row count, building prefabs and a
 * parent transform.
 */
using Unity.Mathematics;
using UnityEngine;

public class TestSpawnBuildings : MonoBehaviour
{    
    public Vector3 startPostion;
    public float spaceBetweenItems;
    public int rows;
    public GameObject[] buildings;

    public Transform parent;
}
