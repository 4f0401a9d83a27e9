/*
 * Each frame this picks the nearest thing to avoid among a nearby traffic obstacle, the closest
 * other spawned car and the "Player_Human" object. It publishes that object's distance as
 * ObstacleDistance and its signed, clamped bearing as Angle. The car list is the same list object
 * as AllWayPoints.AllSpawnedCars, so spawns and removals made there show up here.
 */
using System.Collections.Generic;
using UnityEngine;
using ModTool.Interface;

public class PlayerAvoidence : ModBehaviour 
{
    Transform HumanPlayer;

    public TrafficObstacleID[] AllObstacles;

    public float Angle;
    public float ObstacleDistance;

    public Transform ClosestObstacle;
    public Transform ClosestCar;
    public Transform ClosestObject;
    public Transform ClosestObject2;
    
    public List<GameObject> AllCars = new List<GameObject>();
    AllWayPoints spawnedCars;

    float Distance1;
    float Distance2;
    float Distance3;
    float Distance4;

    /// <summary>
    /// Measures squared distance to each car's second child and skips null entries and this car's
    /// own root (the grandparent of this transform). It returns null when no other car exists.
    /// </summary>
    public GameObject FindClosestCar()
    {
        GameObject[] gos;
        // The snapshot lets the loop run even if the shared list changes.
        gos = AllCars.ToArray();
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in gos)
        {
            if (go != transform.parent.parent.gameObject && go != null)
            {
                Vector3 diff = go.transform.GetChild(1).transform.position - position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    closest = go;
                    distance = curDistance;
                }
            }
        }
 
        return closest;
    }

    void Start() 
    {
        AllObstacles = FindObjectsOfType(typeof(TrafficObstacleID)) as TrafficObstacleID[];
        if (AllObstacles.Length > 0)
        {
            ClosestObstacle = AllObstacles[0].transform;
            // The car's own obstacle is no candidate while another one exists.
            if (AllObstacles[0] == transform.parent.GetComponent<TrafficObstacleID>() && AllObstacles.Length > 1)
            {
                ClosestObstacle = AllObstacles[1].transform;
            }
        }

        spawnedCars = (AllWayPoints) FindObjectOfType(typeof(AllWayPoints));
        AllCars = spawnedCars.AllSpawnedCars;
    }

	void LateUpdate () 
	{
        if (GameObject.Find("Player_Human") != null)
        {
            HumanPlayer = GameObject.Find("Player_Human").transform;
        }
        else
        {
            // Without a player, the distance is set far enough that the player is chosen only when
            // everything else is even farther. Otherwise the last measured value is kept.
            Distance2 = 10000f;
        }

        foreach (TrafficObstacleID child in AllObstacles)
        {
            // The last obstacle in array order within 50 units wins, not the nearest one. If none
            // is within range, the previous choice stays.
            if (Vector3.Distance(transform.position,child.transform.position) < 50f && child != transform.parent.GetComponent<TrafficObstacleID>())
            {
                ClosestObstacle = child.transform;
            }
        }

        

        // With no other car, as in the last frame of cars being cleared, there is nothing to compare.
        GameObject closestCar = FindClosestCar();
        if (closestCar == null)
        {
            return;
        }
        ClosestCar = closestCar.transform;

        Distance1 = Vector3.Distance(ClosestObstacle.position, transform.position);
        if (GameObject.Find("Player_Human") != null)
        {
            Distance2 = Vector3.Distance(HumanPlayer.position, transform.position);
        }
        Distance3 = Vector3.Distance(ClosestCar.transform.GetChild(1).transform.position, transform.position);

        // On a tie, the car is chosen.
        if (Distance1 < Distance3)
        {
            ClosestObject2 = ClosestObstacle;
        } else
        {
            ClosestObject2 = ClosestCar.transform.GetChild(1);
        }

        Distance4 = Vector3.Distance(ClosestObject2.transform.position, transform.position);
        // On a tie, the player is chosen.
        if (Distance2 > Distance4)
        {
            ClosestObject = ClosestObject2;
        } else {
             ClosestObject = HumanPlayer;
        }

        ObstacleDistance = Vector3.Distance(ClosestObject.position, transform.position);

        Vector3 relativeVector = ClosestObject.position;
        Vector3 localTarget = transform.InverseTransformPoint(relativeVector);
        Angle = (Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg);
        // Negation makes a target on the right negative. A target directly right gives 90, then
        // -90. A target straight behind gives 180, clamped to -100.
        Angle = Mathf.Clamp(Angle, -100, 100) * -1;
	}
}
