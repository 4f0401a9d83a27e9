/*
 * Teleports spawned cars that come within 4 units of TeleportationSpot1 to TeleportationSpot2. The
 * second spot is claimed by renaming a scene object called "DrainageEnd" or "DrainageEndOncoming",
 * so a later search finds a different, unclaimed one. A teleported car has its NavMeshAgent
 * warped, its body placed on the spot moving 5 units per second forward, and its waypoint index
 * stepped once in its travel direction.
 */
using System.Collections.Generic;
using UnityEngine;
using ModTool.Interface;
using UnityEngine.AI;

public class TeleportationArea : ModBehaviour 
{
    public GameObject TeleportationSpot1;
    public GameObject TeleportationSpot2; 
    public bool IsOncoming = false;

    AllWayPoints AWPComponent;

    public List<GameObject> SpawnedCars = new List<GameObject>();

    void Start () 
	{
        AWPComponent = (AllWayPoints) FindObjectOfType(typeof(AllWayPoints));
	}
	
	void Update () 
	{
        if (TeleportationSpot2 == null)
        {
            // After renaming, GameObject.Find no longer returns this object, so another area
            // claims a different instance.
            if (IsOncoming == false && GameObject.Find("DrainageEnd") != null)
            {
                TeleportationSpot2 = GameObject.Find("DrainageEnd");
                TeleportationSpot2.name = "(Taken)DrainageEnd";
            }

            if (IsOncoming == true && GameObject.Find("DrainageEndOncoming") != null)
            {
                TeleportationSpot2 = GameObject.Find("DrainageEndOncoming");
                TeleportationSpot2.name = "(Taken)DrainageEndOncoming";
            }
        }

        // This is the same list object AllWayPoints fills and trims, read fresh each frame.
        SpawnedCars = AWPComponent.AllSpawnedCars;
        if (SpawnedCars.Count > 0)
        {
            foreach (GameObject lol in SpawnedCars)
            {
                bool lmao = false;
                if (lol != null)
                {
                    // The first child is expected to hold the NavMeshAgent and the second the car
                    // body with Rigidbody and TrafficAI.
                    NavMeshAgent Agent = lol.transform.GetChild(0).GetComponent<NavMeshAgent>();

                    if (Vector3.Distance(lol.transform.GetChild(1).transform.position, TeleportationSpot1.transform.position) < 4 && TeleportationSpot2 != null && !lmao)
                    {
                        lmao = true;
                        // Warping the agent keeps its navigation position in step with the moved
                        // body.
                        Agent.Warp(TeleportationSpot2.transform.position);
                        lol.transform.GetChild(1).transform.position = TeleportationSpot2.transform.position;
                        lol.transform.GetChild(1).transform.rotation = TeleportationSpot2.transform.rotation;
                        lol.transform.GetChild(1).GetComponent<Rigidbody>().velocity = TeleportationSpot2.transform.forward * 5;

                        if (!lol.transform.GetChild(1).GetComponent<TrafficAI>().IsOncoming)
                        {
                            // This skips the waypoint the car has passed by teleporting. For
                            // example, index 12 becomes 13 for a forward car, or 11 for an
                            // oncoming one.
                            lol.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex = lol.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex + 1;
                        } else {
                            lol.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex = lol.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex - 1;
                        }
                    }
                } else {
                    lmao = false;
                }
            }
        }
	}
}
