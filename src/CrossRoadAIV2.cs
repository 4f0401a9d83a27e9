/*
 * Spawns up to five cars at the crossroad's spawn points and slides them straight toward
 * targetPos[1], sending each back to targetPos[0] when it gets within 1 unit. Each car has its own
 * throttle between 0 and 1. The throttle falls while the child "Trigger" of that car is activated
 * and rises otherwise. Wheel spin comes from the speed measured between frames. AllWayPoints
 * switches this object on and off with the spawn toggle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ModTool.Interface;

    public class CrossRoadAIV2 : ModBehaviour 
    {
        public Transform[] SpawnPoints;
        public List<Transform> CRVehicles = new List<Transform>();

        public int vehicleSpeed = 30;

        public GameObject[] CRCarPrefabs;

        public Transform[] targetPos;

        public CarTriggers[] BrakeTrigger;

        private Vector3[] TireRotation;
        private Vector3[] CurrentPos;
        private Vector3[] PreviousPos;
        private Vector3[] CurrentVelocty;
        private float[] Throttle;

        private GameObject m_Player;

        private float AIIntervale;

        bool FarAwayBlock = false;
        int BrakeMultiplier;
        int SpeedMultiplier;

        void Start()
        {
            foreach (Transform child in SpawnPoints)
            {
                // Spawn points after the fifth car are skipped. Three points give three cars.
                if (CRVehicles.Count < 5)
                {
                    GameObject AiPrefab = Instantiate(CRCarPrefabs[Random.Range(0, CRCarPrefabs.Length)], child.position, child.rotation) as GameObject;
                    AiPrefab.transform.parent = transform;
                    CRVehicles.Add(AiPrefab.transform);
                }
            }

            // Index i in these arrays refers to CRVehicles[i], which also holds the vehicles of a
            // copied piece.
            TireRotation = new Vector3[CRVehicles.Count];
            CurrentPos = new Vector3[CRVehicles.Count];
            PreviousPos = new Vector3[CRVehicles.Count];
            CurrentVelocty = new Vector3[CRVehicles.Count];
            Throttle = new float[CRVehicles.Count];
            BrakeTrigger = new CarTriggers[CRVehicles.Count];
        }

        /// <summary>
        /// Vehicles move every frame even though LateUpdate has no FixedUpdate counterpart; all
        /// movement is direct transform placement.
        /// </summary>
        void LateUpdate()
        {
            for (int i = 0; i < CRVehicles.Count; i++)
            {
                if (!FarAwayBlock)
                {
                    SpeedMultiplier = 1;
                    BrakeMultiplier = 1;
                } else {
                    SpeedMultiplier = 2;
                    BrakeMultiplier = 2;
                }

                // Throttle starts at 0, so cars start stationary. At full throttle with multiplier
                // 1 they move 30 units per second.
                CRVehicles[i].position = Vector3.MoveTowards(CRVehicles[i].position, targetPos[1].position, Time.deltaTime * vehicleSpeed * Throttle[i] * SpeedMultiplier);
                if (Vector3.Distance(CRVehicles[i].position, targetPos[1].position) < 1)
                {
                    CRVehicles[i].position = targetPos[0].position;
                }

                CurrentPos[i] = CRVehicles[i].position;
                // A paused frame (deltaTime 0) has no velocity, so no NaN reaches the wheel spin.
                CurrentVelocty[i] = Time.deltaTime > 0 ? (CurrentPos[i] - PreviousPos[i]) / Time.deltaTime : Vector3.zero;
                PreviousPos[i] = CurrentPos[i];
                // The forward speed in the crossroad's frame is added as degrees every frame, so
                // 30 units per second adds 30 degrees per frame.
                TireRotation[i] += new Vector3(transform.InverseTransformDirection(CurrentVelocty[i]).z, 0f, 0f);
                CRVehicles[i].Find("Wheel_1").transform.localEulerAngles = TireRotation[i];
                CRVehicles[i].Find("Wheel_1_2").transform.localEulerAngles = TireRotation[i];
                CRVehicles[i].Find("Wheel_1_3").transform.localEulerAngles = TireRotation[i];
                CRVehicles[i].Find("Wheel_1_4").transform.localEulerAngles = TireRotation[i];

                // The trigger is looked up by its child name each frame.
                BrakeTrigger[i] = CRVehicles[i].Find("Trigger").transform.GetComponent<CarTriggers>();

                if (BrakeTrigger[i].TriggerActivated)
                {
                    // With vehicleSpeed 30 the rate factor is 1 + 0.6 = 1.6. Braking drops the
                    // throttle by 3.2 per second, taking full to stop in about 0.31 s, and it
                    // recovers in about 0.63 s. Both rates double when FarAwayBlock is set.
                    Throttle[i] -= (Time.deltaTime * 2f * (1f + vehicleSpeed * 0.02f) * BrakeMultiplier);
                } else {
                    Throttle[i] += (Time.deltaTime * (1f + vehicleSpeed * 0.02f) * BrakeMultiplier);
                }
                Throttle[i] = Mathf.Clamp(Throttle[i], 0, 1);
            }
        }
    }
