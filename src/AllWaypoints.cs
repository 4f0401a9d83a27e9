/*
 * Spawns and clears roaming traffic cars on the waypoints found in the scene, driven each frame by
 * GenerationStatus.GeneratedSeed and the CanSpawnCar toggle. While the flag is false, Update
 * re-collects the crossroad vehicles and both waypoint sets, destroys every spawned car and
 * re-arms SpawnWait. Once it turns true, a 0.1 s coroutine clears SpawnWait, and a later frame
 * spawns one wave: a car on each spawn-enabled forward and oncoming waypoint, each given its
 * starting waypoint index through TrafficAI. FixedUpdate then trims AllSpawnedCars toward Maxcars,
 * and other components read that same list.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ModTool.Interface;

public class AllWayPoints : ModBehaviour 
{   
    public Text TrafficSpawnStatus;

    public Transform[] StartingPoints;
    public Transform[] OncomingStartingPoints;
    public WayPointID[] AllCarWaypoints;
    public OncomingWPID[] AllOncoming;
    public PreCalculate GenerationStatus;

    public List<GameObject> AllSpawnedCars = new List<GameObject>();

    public List<CrossRoadAIV2> CrossRoadVehicles = new List<CrossRoadAIV2>();
    public bool CarsSpawned = false;
    public bool CanSpawnCar = true;

    public GameObject[] CarPrefabs;

    public int Maxcars = 30;

    public GameObject CarSpawnParent; 

    public bool SpawnWait = true; 

    public void SwitchSpawn()
    {
        // Update reacts on the next frame. Turning spawning off destroys the cars and hides the
        // crossroad vehicles. Turning it back on finds CarsSpawned false and SpawnWait already
        // false, so a new wave spawns at once, without the delay.
        CanSpawnCar = !CanSpawnCar;
    }

    IEnumerator SpawnWaitEnum ()
    {
        yield return new WaitForSeconds (0.1f);
        SpawnWait = false;
    }

	void Update () 
	{
        // Null entries, meaning destroyed vehicles, are skipped. Nothing is toggled until the seed
        // is generated.
        foreach (CrossRoadAIV2 CRV2 in CrossRoadVehicles)
        {
            if (CRV2 != null && GenerationStatus.GeneratedSeed)
            {
                if (CanSpawnCar)
                {
                    CRV2.gameObject.SetActive(true);
                }
                else
                {
                    CRV2.gameObject.SetActive(false);
                }
            }
        }

        if (!GenerationStatus.GeneratedSeed)
        {
            SpawnWait = true; 
            // The list is refreshed every frame of generation, so it includes crossroad pieces
            // created during that time.
            CrossRoadVehicles = FindObjectsOfType<CrossRoadAIV2>().ToList();
        }
        if (!CanSpawnCar)
        {
            // The label reads opposite to the flag: with spawning off it shows the text for
            // disabling the mode.
            TrafficSpawnStatus.text = "Disable Pure Time Attack Mode";
            // This runs every frame while spawning is off. After the first frame the list is
            // empty, so the loop does nothing. Resetting CarsSpawned lets a fresh wave spawn when
            // spawning is re-enabled.
            foreach (GameObject lol in AllSpawnedCars)
            {
                Destroy(lol);
            }

            AllSpawnedCars.Clear();

            CarsSpawned = false;
        }
        else
        {
            TrafficSpawnStatus.text = "Enable Pure Time Attack Mode";
        }

        

        if (!GenerationStatus.GeneratedSeed)
        {
            AllCarWaypoints = FindObjectsOfType(typeof(WayPointID)) as WayPointID[];
            // The reversed order of the found objects is the route order that the WaypointsIndex
            // values handed to TrafficAI and CarMove refer to.
            Array.Reverse(AllCarWaypoints);

            AllOncoming = FindObjectsOfType(typeof(OncomingWPID)) as OncomingWPID[];
            Array.Reverse(AllOncoming);

            foreach (GameObject lol in AllSpawnedCars)
            {
                Destroy(lol);
            }

            AllSpawnedCars.Clear();

            CarsSpawned = false;
        }

        if (CanSpawnCar)
        {
            if (GenerationStatus.GeneratedSeed && SpawnWait)
            {
                // Several coroutines can start before the first one finishes; each only clears the
                // same flag.
                StartCoroutine(SpawnWaitEnum());
            }

            if (GenerationStatus.GeneratedSeed && !CarsSpawned && !SpawnWait)
            {
                // The flag is set before the loops, so the wave runs once per generation until
                // something resets it.
                CarsSpawned = true;

                foreach (WayPointID CurrentWaypoints in AllCarWaypoints)
                {
                    if (CurrentWaypoints.CanSpawnCar)
                    {
                        // Cars appear 1 unit above their waypoint, turned 90 degrees left of it.
                        GameObject carPrefab = Instantiate(CarPrefabs[UnityEngine.Random.Range(0, CarPrefabs.Length)], new Vector3(CurrentWaypoints.transform.position.x, CurrentWaypoints.transform.position.y + 1f, CurrentWaypoints.transform.position.z), Quaternion.Euler(CurrentWaypoints.transform.eulerAngles.x, CurrentWaypoints.transform.eulerAngles.y - 90, CurrentWaypoints.transform.eulerAngles.z)) as GameObject;
                        carPrefab.name = "RoamingCar";
                        carPrefab.transform.SetParent(CarSpawnParent.transform);

                        // The forward car aims at the waypoint after its spawn point. For example,
                        // a car spawned on entry 4 gets WaypointsIndex 5.
                        int index = Array.IndexOf(AllCarWaypoints, CurrentWaypoints);
                        // The prefab's second child is expected to carry the TrafficAI.
                        carPrefab.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex = index + 1;
                        carPrefab.transform.GetChild(1).GetComponent<TrafficAI>().enabled = true;

                        AllSpawnedCars.Add(carPrefab);
                    }
                }

                foreach (OncomingWPID CurrentWaypoints in AllOncoming)
                {
                    // Oncoming cars keep their own spawn index and always use CarPrefabs[0].
                    int index = Array.IndexOf(AllOncoming, CurrentWaypoints);
                    Transform CurrentPos = CurrentWaypoints.transform;
                    if (CurrentWaypoints.CanSpawnCar)
                    {
                        GameObject carPrefab = Instantiate(CarPrefabs[0], new Vector3(CurrentPos.position.x, CurrentPos.position.y + 1f, CurrentPos.position.z), Quaternion.Euler(CurrentPos.eulerAngles.x, CurrentPos.eulerAngles.y - 90, CurrentPos.eulerAngles.z)) as GameObject;
                        carPrefab.name = "RoamingCar";
                        carPrefab.transform.SetParent(CarSpawnParent.transform);

                        carPrefab.transform.GetChild(1).GetComponent<TrafficAI>().WaypointsIndex = index;
                        carPrefab.transform.GetChild(1).GetComponent<TrafficAI>().IsOncoming = true;
                        carPrefab.transform.GetChild(1).GetComponent<TrafficAI>().enabled = true;

                        AllSpawnedCars.Add(carPrefab);
                    }
                }
            }
        }

    }

    void FixedUpdate()
    {
        // Random.Range with ints excludes the upper bound, so the index is valid whenever the list
        // is non-empty. It is only used when the count exceeds Maxcars.
        int cIndex = UnityEngine.Random.Range(0, AllSpawnedCars.Count);

        // One random car is removed per physics step. For example, 34 cars with Maxcars 30 need
        // four steps.
        if (AllSpawnedCars.Count > Maxcars)
        {
            AllSpawnedCars[cIndex].transform.position = new Vector3(AllSpawnedCars[cIndex].transform.position.x, AllSpawnedCars[cIndex].transform.position.y + 100, AllSpawnedCars[cIndex].transform.position.z);
            Destroy(AllSpawnedCars[cIndex]);
            AllSpawnedCars.RemoveAt(cIndex);
        }
            
    }
}
