/*
 * When a pooled object is first created, destroys each ECSComponentBehaviourBase that
 * GetComponentsInChildren finds on it and its children; the other pool callbacks do nothing.
 */
using GGECS.Unity;
using Unity.Collections;
using UnityEngine;
using UnityPooler;

public class RemoveECSBehaviors : MonoBehaviour, IGameObjectPoolable
{

    public void OnObjectCreated()
    {
        foreach (var comp in GetComponentsInChildren<ECSComponentBehaviourBase>())
        {
            Destroy(comp);
        }
    }

    public void OnObjectReused()
    {
    }

    public void OnObjectGrabbed()
    {
    }

    public void OnObjectReleased()
    {
    }
}
