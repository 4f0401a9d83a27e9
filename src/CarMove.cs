/*
 * Moves a car along waypoints in one of two modes. In roaming mode it rebuilds its route every
 * frame from the AllWayPoints on the object named "Precalculate": starting points followed by
 * forward waypoints, or the oncoming equivalents. It first scans for a route entry within 10
 * units, snaps onto it, and then drives entry by entry, counting upward for forward cars and
 * downward for oncoming ones. Otherwise it loops in local space through the Waypoints array set on
 * the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ModTool.Interface;

public class CarMove : ModBehaviour 
{
    public Transform[] Waypoints;

    public AllWayPoints AWP;

    public bool IsRoaming = false;

    public int WaypointsIndex;

    public float CarSpeed = 10f;

    public Transform[] TempWaypointsPos;
    public Transform[] TempOncomingWaypointsPos;

    public bool AtStartingPos = false;

    public CarTrigger Braking;
    float TempSpeed;

    public bool OncomingTraffic = false;
	void Update () 
	{		
        if (IsRoaming)
        {
            AWP = GameObject.Find("Precalculate").GetComponent<AllWayPoints>();
            if (!OncomingTraffic)
            {
                // The arrays are rebuilt each frame, so the route follows any change to the
                // waypoint sets in AllWayPoints.
                Waypoints = new Transform[AWP.StartingPoints.Length + AWP.AllCarWaypoints.Length];
                TempWaypointsPos = new Transform[AWP.AllCarWaypoints.Length];
                // Mathf.Repeat wraps the index into the route. With 3 starting points and 20
                // waypoints, 23 becomes 0 and -1 becomes 22.
                WaypointsIndex = (int) Mathf.Repeat(WaypointsIndex, AWP.StartingPoints.Length + AWP.AllCarWaypoints.Length);
                for (int i = 0; i < AWP.AllCarWaypoints.Length; i++)
                {
                    TempWaypointsPos[i] = AWP.AllCarWaypoints[i].GetComponent<Transform>();
                }
                AWP.StartingPoints.CopyTo(Waypoints, 0);
                TempWaypointsPos.CopyTo(Waypoints, AWP.StartingPoints.Length);
            }
            else
            {
                Waypoints = new Transform[AWP.OncomingStartingPoints.Length + AWP.AllOncoming.Length];
                TempOncomingWaypointsPos = new Transform[AWP.AllOncoming.Length];
                WaypointsIndex = (int)Mathf.Repeat(WaypointsIndex, AWP.OncomingStartingPoints.Length + AWP.AllOncoming.Length);
                for (int i = 0; i < AWP.AllOncoming.Length; i++)
                {
                    TempOncomingWaypointsPos[i] = AWP.AllOncoming[i].GetComponent<Transform>();
                }
                AWP.OncomingStartingPoints.CopyTo(Waypoints, 0);
                TempOncomingWaypointsPos.CopyTo(Waypoints, AWP.OncomingStartingPoints.Length);
            }

            if (Braking != null)
            {
                if (Braking.IsBraking)
                {
                    TempSpeed = 1f;
                } 
                else 
                {
                    TempSpeed = 10f;
                }
            }
            // The speed changes by 50 units per second, so going from 10 down to 1 takes about
            // 0.18 s.
            CarSpeed = Mathf.MoveTowards(CarSpeed, TempSpeed, Time.deltaTime * 50);

            Vector3 myPosition = transform.position;
            Quaternion myRotation = transform.rotation;
            // The direction is taken before this frame's index change, so the rotation aims at the
            // waypoint that was current when the frame began.
            var dir = Waypoints[WaypointsIndex].position - transform.position;

            if (AtStartingPos)
            {
                if (Vector3.Distance(transform.position, Waypoints[WaypointsIndex].position) > 0.2f)
                {
                    if (!OncomingTraffic)
                    {
                        // At index 0 a forward car jumps straight onto entry 1 instead of driving
                        // to the first starting point.
                        if (WaypointsIndex == 0)
                        {
                            myPosition = Waypoints[1].position;
                            WaypointsIndex = 1;
                        } 
                        else 
                        {
                            myPosition = Vector3.MoveTowards(transform.position, Waypoints[WaypointsIndex].position, Time.deltaTime * CarSpeed);
                        }
                    }
                    else 
                    {
                        // At index 0 an oncoming car jumps to the last route entry, so its
                        // downward walk wraps from the start back to the end.
                        if (WaypointsIndex < 1)
                        {
                            myPosition = Waypoints[Waypoints.Length - 1].position;
                            WaypointsIndex = Waypoints.Length - 1;
                        } 
                        else 
                        {
                            myPosition = Vector3.MoveTowards(transform.position, Waypoints[WaypointsIndex].position, Time.deltaTime * CarSpeed);
                        }
                    }
                } 
                else if (Vector3.Distance(transform.position, Waypoints[WaypointsIndex].position) < 0.2f)
                {
                    if (!OncomingTraffic)
                    {
                        WaypointsIndex++;
                    }
                    else 
                    {
                        WaypointsIndex--;
                    }
                }

                // With a factor of deltaTime * 5, the car turns about 8% of the remaining angle
                // per frame at 60 fps.
                myRotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * 5);

                transform.position = myPosition;
                transform.rotation = myRotation;
            }
            else 
            {
                // Before the car has a starting position, each frame tests one entry: within 10
                // units it snaps there, otherwise it moves on to the next entry in its travel
                // direction.
                if (!OncomingTraffic)
                {
                    if (Vector3.Distance(transform.position, Waypoints[WaypointsIndex].position) < 10f)
                    {
                        transform.position = Waypoints[WaypointsIndex].position;
                        AtStartingPos = true;
                    } 
                    else 
                    {
                        WaypointsIndex++;
                    }
                } 
                else 
                {
                    if (Vector3.Distance(transform.position, Waypoints[WaypointsIndex].position) < 10f)
                    {
                        transform.position = Waypoints[WaypointsIndex].position;
                        AtStartingPos = true;
                    } 
                    else 
                    {
                        WaypointsIndex--;
                    }
                }
                
            }
        } 
        else 
        {
            // This mode needs a non-empty Waypoints array.
            WaypointsIndex = (int) Mathf.Repeat(WaypointsIndex, Waypoints.Length);

            Vector3 myPosition = transform.localPosition;
            Quaternion myRotation = transform.localRotation;

            // The comparison uses Unity's approximate Vector3 equality. MoveTowards lands exactly
            // on the target, so this test is eventually passed.
            if (transform.localPosition != Waypoints[WaypointsIndex].localPosition)
            {
                myPosition = Vector3.MoveTowards(transform.localPosition, Waypoints[WaypointsIndex].localPosition, Time.deltaTime * CarSpeed);
                myRotation = Quaternion.Lerp(transform.localRotation, Waypoints[WaypointsIndex].localRotation, Time.deltaTime * 10);
            }
            else if (transform.position == Waypoints[WaypointsIndex].position)
            {
                WaypointsIndex++;
            }

            // The index can equal Length only just after this frame's increment. With 4 waypoints,
            // leaving entry 3 gives 4, the car snaps to entry 0's local pose, and the next frame
            // wraps the index to 0.
            if (WaypointsIndex == Waypoints.Length)
            {
                myPosition = Waypoints[0].localPosition;
                myRotation = Waypoints[0].localRotation;
            }

            transform.localPosition = myPosition;
            transform.localRotation = myRotation;
        
        }
	}
}
