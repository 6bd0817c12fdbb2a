/*
 * Declares a Timeline marker type that adds no data or behaviour of its own.
 */
using UnityEngine.Timeline;
using UnityEngine;

public class CustomMarker : Marker
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
