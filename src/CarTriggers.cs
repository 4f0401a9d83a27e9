/*
 * Tracks whether a trigger collider is touching something a car should brake for. With
 * IsCrossroadTraffic set, that means traffic lights and obstacles; otherwise it means traffic
 * lights and traffic colliders. Only the latest such collider is remembered.
 */
using UnityEngine;
using ModTool.Interface;

public class CarTriggers : ModBehaviour 
{
    Collider CurrCollider;

    public bool IsBrakeTrigger = false;

    public bool IsCrossroadTraffic = true;

    public bool TriggerActivated = false;

    void Start() 
    {
        TriggerActivated = false;
    }

    void OnTriggerEnter (Collider other)
    {
        if (IsCrossroadTraffic)
        {
	        if (other.GetComponent<TrafficLightID>() || other.GetComponent<TrafficObstacleID>())
            {
                CurrCollider = other;
                TriggerActivated = true;
            }
        }
        else 
        {
            if (other.GetComponent<TrafficLightID>() || other.GetComponent<TrafficColliderID>())
            {
                CurrCollider = other;
                TriggerActivated = true;
            }
        }
    }
    
    void OnTriggerExit (Collider other)
    {
        // Exits of other colliders are ignored. A second entry replaces CurrCollider, so the flag
        // clears only when that later collider leaves.
        if (other == CurrCollider)
        {
            TriggerActivated = false;
            CurrCollider = null;
        }
    }
}
