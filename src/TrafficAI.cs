/*
 * Drives a Rigidbody car with wheel colliders along a waypoint route by chasing a NavMeshAgent
 * that runs ahead of it. Start builds the route from named scene objects: ongoing cars walk it
 * forward and oncoming cars walk it backwards. Each frame, AIUpdate moves the agent's destination
 * through the waypoints, steers toward the agent, adds avoidance steering and braking, and applies
 * motor torque, drag and stabilising torques. It runs from Update when the player is within 40
 * units and from LateUpdate otherwise. At the end of the route the car is teleported to a restart
 * spot, and a timer turns it toward the agent when it is tipped over or stuck.
 */
using UnityEngine;
using UnityEngine.AI;
using ModTool.Interface;

public class TrafficAI : ModBehaviour
{
    public bool IsRoaming = true;
    public int Torque = 3000;
    public WheelCollider[] PoweredWheels;
    public WheelCollider[] SteeringWheels;
    public float CarDrag = 0.04f;

    public Transform LeftWheelExample;
    public Transform RightWheelExample;
    public Vector3 destination;
    public NavMeshAgent Pathfollower;
    public PreCalculate FinishedSeed;
    public GameObject DestinationGO;

    float HeightDifference;
    float CarResetTimer;

    public LayerMask HitLayers;

    public CarTriggers BrakeTrigger;
    public PlayerAvoidence AvoidenceComponent;

    /// <summary>
    /// Index of the current target waypoint; Start and AIUpdate wrap it into the route's length
    /// with Mathf.Repeat.
    /// </summary>
    public int WaypointsIndex;
    public Transform[] Waypoints;
    AllWayPoints AWP;
    Transform[] TempWaypointsPos;
    Transform[] TempOncomingWaypointsPos;
    public Vector3 MassCenter = new Vector3(0, 0.5f, 0);

    public Transform TeleportSpot;
    public Transform PathWarp;

    /// <summary>
    /// Seconds counted in AIUpdate only until about 0.45; it gates the snap-to-agent and alignment
    /// phases.
    /// </summary>
    float CalibrationTime;

    /// <summary>
    /// Seconds spent within 10 units of the current waypoint; past 2 the waypoint counts as reached
    /// even if the agent never gets within 3.
    /// </summary>
    float NextCheckpointTimer;

    /// <summary>
    /// Oncoming cars walk the waypoint list from the end toward index 0.
    /// </summary>
    public bool IsOncoming = false;
    float ObstacleSteering = 0; bool tempstop = false;
    public float DistanceFromWaypoint;

    bool Braking = false;

    Transform FailSafePos;
    /// <summary>
    /// Set once the agent is warped onto FailSafePos, and cleared only when the agent is more than
    /// 4.1 units away.
    /// </summary>
    bool NearFailSafe = false;

    /// <summary>
    /// True when AIUpdate runs from LateUpdate instead of Update.
    /// </summary>
    bool LateAI = false;

    Transform Player;

    /// <summary>
    /// Brake torque that builds while braking and drops to zero as soon as braking stops.
    /// </summary>
    float SmoothBraking = 0;

    Rigidbody CarRB;

    public float TestBrakeFloat;

    void Start()
    {
        CarRB = GetComponent<Rigidbody>();
        // Only roaming cars build a route and look up scene objects; each named object must exist
        // or its .transform access throws.
        if (IsRoaming == true)
        {

            Pathfollower.destination = Pathfollower.transform.position;
            FinishedSeed = FindObjectOfType(typeof(PreCalculate)) as PreCalculate;

            AWP = GameObject.Find("Precalculate").GetComponent<AllWayPoints>();


            if (IsOncoming == false)
            {
                // The route is the starting points followed by all car waypoints, so index 0 is
                // the first starting point.
                Waypoints = new Transform[AWP.StartingPoints.Length + AWP.AllCarWaypoints.Length];
                TempWaypointsPos = new Transform[AWP.AllCarWaypoints.Length];
                // Wraps an inspector-set index into the combined length, e.g. 14 with 12 entries
                // becomes 2.
                WaypointsIndex = (int)Mathf.Repeat(WaypointsIndex, AWP.StartingPoints.Length + AWP.AllCarWaypoints.Length);


                for (int i = 0; i < AWP.AllCarWaypoints.Length; i++)
                {
         
                    TempWaypointsPos[i] = AWP.AllCarWaypoints[i].gameObject.GetComponent<Transform>();
                }

                AWP.StartingPoints.CopyTo(Waypoints, 0);
                TempWaypointsPos.CopyTo(Waypoints, AWP.StartingPoints.Length);
            }

            if (IsOncoming == true)
            {
                // Same layout, built from the oncoming lists.
                Waypoints = new Transform[AWP.OncomingStartingPoints.Length + AWP.AllOncoming.Length];
                TempOncomingWaypointsPos = new Transform[AWP.AllOncoming.Length];
                WaypointsIndex = (int)Mathf.Repeat(WaypointsIndex, AWP.OncomingStartingPoints.Length + AWP.AllOncoming.Length);


                for (int i = 0; i < AWP.AllOncoming.Length; i++)
                {

                    TempOncomingWaypointsPos[i] = AWP.AllOncoming[i].gameObject.GetComponent<Transform>();
                }

                AWP.OncomingStartingPoints.CopyTo(Waypoints, 0);
                TempOncomingWaypointsPos.CopyTo(Waypoints, AWP.OncomingStartingPoints.Length);
            }




            if (IsOncoming == false)
            {
                TeleportSpot = GameObject.Find("Ongoing_Teleport_Spot").transform;
                PathWarp = GameObject.Find("PathFollowerWarp").transform;
                FailSafePos = GameObject.Find("FailSafePos").transform;
            }

            if (IsOncoming == true)
            {
                TeleportSpot = GameObject.Find("Car_Oncoming_Teleport_Spot").transform;
                PathWarp = GameObject.Find("CarOncomingPathFollowerWarp").transform;

                FailSafePos = GameObject.Find("OncomingFailSafePos").transform;
            }
        }

        // Runs whether roaming or not; CarRB is set above either way.
        CarRB.centerOfMass = MassCenter;
    }

    void Update()
    {
        if(GameObject.Find("Player_Human") != null)
        {
            Player = GameObject.Find("Player_Human").transform;

            // Beyond 50 units avoidance is switched off and its readings are set to angle 0 and
            // distance 100, which neither steer nor brake below.
            if(Vector3.Distance(Player.position, transform.position) > 50)
            {
                AvoidenceComponent.Angle = 0;
                AvoidenceComponent.ObstacleDistance = 100;
                AvoidenceComponent.enabled = false;
            }
            else
            {
                AvoidenceComponent.enabled = true;
            }

            // Close cars drive from Update; distant ones, and every car when no player exists,
            // drive from LateUpdate.
            if(Vector3.Distance(Player.position, transform.position) < 40)
            {
                AIUpdate();
                LateAI = false;
            }
            else
            {
                LateAI = true;
            }
        }

        else
        {
            LateAI = true;
        }
    }

    void LateUpdate()
    {
        if (LateAI == true)
        {
            AIUpdate();
        }
    }

    void AIUpdate()
    {
        // Re-wrapped each call because the steps below move the index, e.g. the teleport leaves it
        // at 1.
        WaypointsIndex = (int)Mathf.Repeat(WaypointsIndex, Waypoints.Length);

        if (Vector3.Distance(Pathfollower.transform.position, Waypoints[WaypointsIndex].position) < 10)
        {
            NextCheckpointTimer += Time.deltaTime;
        }

        // A waypoint counts as reached within 3 units or after 2 seconds near it; the index stops
        // at the last entry (ongoing) or at 0 (oncoming), leaving the end-of-route check to act.
        if (Vector3.Distance(Pathfollower.transform.position, Waypoints[WaypointsIndex].position) < 3 || NextCheckpointTimer > 2)
        {
            if (IsOncoming == false)
            {
                if (WaypointsIndex != Waypoints.Length - 1)
                {
                    
                    WaypointsIndex++;

                    NextCheckpointTimer = 0;
                }
            }

            if (IsOncoming == true)
            {
                if (WaypointsIndex != 0)
                {
                    
                    WaypointsIndex--;

                    NextCheckpointTimer = 0;
                }
            }
        }

        if (IsOncoming == false)
        {
            // When the agent is within 4 units of the final waypoint it is targeting, car and
            // agent move to the restart spots, the car is pushed forward at 5 units per second,
            // and the index ends at 1 (set to 0, then incremented).
            if (Vector3.Distance(Pathfollower.transform.position, Waypoints[Waypoints.Length - 1].position) < 4)
            {
                if (WaypointsIndex == Waypoints.Length - 1)
                {
                    WaypointsIndex = 0;
                    tempstop = true;

                    transform.position = TeleportSpot.position;
                    transform.rotation = TeleportSpot.rotation;
                    Pathfollower.Warp(PathWarp.position);

                    if(tempstop == true)
                    {
                        CarRB.velocity = TeleportSpot.forward * 5;
                        tempstop = false;
                    }

                    WaypointsIndex++;
                }
            }
        }

        else
        {
            // Oncoming cars restart when the agent nears waypoint 0 and resume from the last
            // index.
            if (Vector3.Distance(Pathfollower.transform.position, Waypoints[0].position) < 4)
            {
                tempstop = true;
                WaypointsIndex = Waypoints.Length - 1;

                transform.position = TeleportSpot.position;
                transform.rotation = TeleportSpot.rotation;
                Pathfollower.Warp(PathWarp.position);

                if (tempstop == true)
                {
                    CarRB.velocity = TeleportSpot.forward * 5;
                    tempstop = false;
                }
            }
        }


        DistanceFromWaypoint = Vector3.Distance(Pathfollower.transform.position, Waypoints[WaypointsIndex].position);

        // An obstacle 1 to 10 units ahead at -30 to 0 degrees drives the offset down at 120
        // degrees per second; one at 0 to 30 degrees drives it up.
        ObstacleSteering = Mathf.Clamp(ObstacleSteering, -60f, 60f);
        if (AvoidenceComponent.Angle > -30f && AvoidenceComponent.Angle < 0 && AvoidenceComponent.ObstacleDistance > 1 && AvoidenceComponent.ObstacleDistance < 10)
        {
            ObstacleSteering -= Time.deltaTime * 120;
        }

        else if (AvoidenceComponent.Angle > 0 && AvoidenceComponent.Angle < 30f && AvoidenceComponent.ObstacleDistance > 1 && AvoidenceComponent.ObstacleDistance < 10)
        {
            ObstacleSteering += Time.deltaTime * 120;
        }
    
        // Outside ±30 degrees or beyond 10 units the offset drops straight back to zero.
        if (AvoidenceComponent.Angle < -30f || AvoidenceComponent.Angle > 30f || AvoidenceComponent.ObstacleDistance > 10)
        {
            ObstacleSteering = 0;
        }
        



        Vector3 relative = Pathfollower.transform.position;
        // In car space, Atan2(x, z) gives the agent's heading from the car's forward axis, e.g.
        // local (5, 0, 5) gives 45 degrees.
        Vector3 relative2 = transform.InverseTransformPoint(relative);

        float angle = Mathf.Atan2(relative2.x, relative2.z) * Mathf.Rad2Deg;

        angle = Mathf.Clamp(angle, -60f, 60f);

        // The target is clamped to ±60 and each wheel turns toward it at up to 250 degrees per
        // second; only elements 0 and 1 of SteeringWheels are driven.
        SteeringWheels[0].steerAngle = Mathf.MoveTowards(SteeringWheels[0].steerAngle, Mathf.Clamp(angle + ObstacleSteering, -60f, 60f), Time.deltaTime * 250);
        SteeringWheels[1].steerAngle = Mathf.MoveTowards(SteeringWheels[1].steerAngle, Mathf.Clamp(angle + ObstacleSteering, -60f, 60f), Time.deltaTime * 250);

        float magnitude = (Vector3.Distance(Pathfollower.transform.position, transform.position));

        SmoothBraking = Mathf.Clamp(SmoothBraking, 0 , 10000);

        // && binds tighter than ||, so braking happens on the brake trigger alone, or for an
        // obstacle within 15 units inside ±5 degrees.
        if (AvoidenceComponent.Angle > -5 && AvoidenceComponent.Angle < 5 && AvoidenceComponent.ObstacleDistance < 15 || BrakeTrigger.TriggerActivated == true)
        {
            // Brake torque rises by 8000 per second up to the 10000 clamp, while velocity is
            // scaled by 0.85 on each call.
            SmoothBraking += Time.deltaTime * 8000;

            CarRB.velocity *= 0.85f; Braking = true;
        }
        else
        {
            Braking = false;
            SmoothBraking = 0;
            // The pull toward the agent grows with the square of the gap: 5 units ahead adds 5 × 5
            // × 0.003 = 0.075 units per second of velocity per call.
            CarRB.AddForce(((Pathfollower.transform.position - transform.position) * Vector3.Distance(Pathfollower.transform.position, transform.position)) * 0.003f,ForceMode.VelocityChange);
            if (LateAI == false)
            {
                // Torque fades for gaps under 1 unit and drops by 10 per unit of speed: Torque
                // 3000, gap 2, speed 20 gives 3000 − 200 = 2800.
                PoweredWheels[0].motorTorque = Torque * Mathf.Clamp(magnitude, 0, 1) - CarRB.velocity.magnitude * 10;
                PoweredWheels[1].motorTorque = Torque * Mathf.Clamp(magnitude, 0, 1) - CarRB.velocity.magnitude * 10;
            }
            else
            {
                PoweredWheels[0].motorTorque = Torque * Mathf.Clamp(magnitude, 0, 1) - CarRB.velocity.magnitude * 10;
                PoweredWheels[1].motorTorque = Torque * Mathf.Clamp(magnitude, 0, 1) - CarRB.velocity.magnitude * 10;
            }
        }

        // Drag scales with speed, e.g. 20 × 0.04 = 0.8.
        CarRB.drag = CarRB.velocity.magnitude * CarDrag;

        PoweredWheels[0].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);
        PoweredWheels[1].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);

        SteeringWheels[0].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);
        SteeringWheels[1].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);

        TestBrakeFloat = PoweredWheels[0].brakeTorque;


        // Left minus right wheel height; the roll torque below counters it with five times the
        // difference.
        HeightDifference = LeftWheelExample.localPosition.y - RightWheelExample.localPosition.y;


        if (LateAI == false)
        {
            // Yaw torque in proportion to the first steering wheel's angle.
            CarRB.AddTorque(transform.up * 3000 * SteeringWheels[0].steerAngle, ForceMode.Force);

            CarRB.AddRelativeTorque(0, 0, HeightDifference * -5, ForceMode.VelocityChange);
        }

        else
        {
            CarRB.AddTorque(transform.up * 3000 * SteeringWheels[0].steerAngle,ForceMode.Force);

            CarRB.AddRelativeTorque(0, 0, HeightDifference * -5, ForceMode.VelocityChange);
        }

        if (IsOncoming == false)
        {
            DestinationGO = Waypoints[WaypointsIndex].gameObject;
        }

        else
        {
            DestinationGO = Waypoints[WaypointsIndex].gameObject;
        }

        // The agent is warped onto the fail-safe point once on coming within 4 units; the flag
        // clears only past 4.1, so lingering near it does not warp it again.
        if (Vector3.Distance(Pathfollower.transform.position, FailSafePos.position) < 4 && NearFailSafe == false)
        {
            NearFailSafe = true;

            Pathfollower.Warp(FailSafePos.position);
        }

        else if (Vector3.Distance(Pathfollower.transform.position, FailSafePos.position) > 4.1)
        {
            NearFailSafe = false;
        }






        // After calibration the agent halts while more than 7 units ahead of the car, otherwise it
        // moves at 80 scaled by timeScale.
        if (CalibrationTime > 0.3f)
        {
            if (Vector3.Distance(Pathfollower.transform.position, transform.position) > 7)
            {
                Pathfollower.speed = 0;
                Pathfollower.velocity = Vector3.zero;
            }
            else
            {
                Pathfollower.speed = 80 * Time.timeScale;
            }
        }



        // Destinations are set only once PreCalculate reports GeneratedSeed.
        if (FinishedSeed.GeneratedSeed == true)
        {
            destination = Waypoints[WaypointsIndex].position;
            Pathfollower.destination = destination;
        }

        // For the first 0.3 seconds the car is pinned 1 unit above the agent with zero velocity.
        if (CalibrationTime < 0.3f)
        {
            transform.rotation = Pathfollower.transform.rotation;
            transform.position = new Vector3(Pathfollower.transform.position.x, Pathfollower.transform.position.y + 1, Pathfollower.transform.position.z);
            CarRB.velocity = new Vector3(0, 0, 0);
            Pathfollower.speed = 60;
            CalibrationTime += Time.deltaTime;
        }


        // From 0.3 to 0.45 seconds the car takes the agent's yaw, angular velocity is cut to 10%
        // per call, and the brake trigger is cleared; after that CalibrationTime stops growing.
        if (CalibrationTime > 0.3f && CalibrationTime < 0.45f)
        {
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, Pathfollower.transform.eulerAngles.y, transform.eulerAngles.z);

            CalibrationTime += Time.deltaTime;

            CarRB.angularVelocity = new Vector3( CarRB.angularVelocity.x * 0.1f,CarRB.angularVelocity.y * 0.1f, CarRB.angularVelocity.z * 0.1f);

            BrakeTrigger.TriggerActivated = false;
            AvoidenceComponent.enabled = true;
        }


        // eulerAngles run from 0 to 360, so pitch or roll between 45 and 315 means a tilt of more
        // than 45 degrees either way.
        if ((transform.eulerAngles.x > 45 && transform.eulerAngles.x < 315) || (transform.eulerAngles.z > 45 && transform.eulerAngles.z < 315))
        {
            CarResetTimer += Time.deltaTime;
        }
        else if (CarRB.velocity.magnitude < 1 && BrakeTrigger.TriggerActivated == false && Braking == false)
        {
            // It also counts while nearly stopped, under 1 unit per second, without braking.
            CarResetTimer += Time.deltaTime;
        }
        // Driving on clears the count, unless a reset is already under way.
        else if (CarResetTimer <= 2)
        {
            CarResetTimer = 0;
        }

        // Past 2 seconds the timer keeps running and the car faces the agent each frame until the
        // timer passes 5 and resets.
        if (CarResetTimer > 2)
        {
            CarResetTimer += Time.deltaTime;

            transform.LookAt(Pathfollower.transform.position);
        }

        if (CarResetTimer > 5)
        {
            CarResetTimer = 0;
        }
    }
}
