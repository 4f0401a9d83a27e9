/*
 * Drives a physics car with wheel colliders toward EndingPos. It steers the front wheels within
 * ±60°, adds yaw torque in proportion to the steering, and holds speed near SpeedLimit. While
 * BrakeTrigger is active it ramps up brake torque and bleeds off velocity. It resets the car to
 * StartingPos within 3 units of the end and rotates it back toward upright once it tilts past 30°.
 */
using UnityEngine;
using ModTool.Interface;

    public class CrossRoadTraffic : ModBehaviour 
    {
        public WheelCollider[] SteeringWheels;
        public WheelCollider[] PoweredWheels;
        public CarTriggers BrakeTrigger;
        float SmoothBraking;
        public int Torque = 5000;
        public int SpeedLimit = 20;
        public Transform StartingPos;
        public Transform EndingPos;
        Rigidbody CarRB;
        
        void Start ()
        {
            CarRB = GetComponent<Rigidbody>();
            // The car starts already moving at the limit, for example 20 units per second forward.
            CarRB.velocity = transform.forward * SpeedLimit;
        }
        
        void Update () 
        { 
            Vector3 relativeVector = EndingPos.position;
            Vector3 localTarget = transform.InverseTransformPoint(relativeVector);
            // Atan2(x, z) of the local target gives the signed angle from the car's forward axis,
            // positive to the right.
            float targetAngle = Mathf.Atan2 (localTarget.x, localTarget.z) * Mathf.Rad2Deg;
            targetAngle = Mathf.Clamp (targetAngle, -60, 60);
            // Multiplying by timeScale drops the steering to zero while time is paused.
            SteeringWheels[0].steerAngle = Mathf.MoveTowards (SteeringWheels[0].steerAngle, Mathf.Clamp(targetAngle, -60, 60), Time.deltaTime * 250) * Time.timeScale;
            SteeringWheels[1].steerAngle = Mathf.MoveTowards (SteeringWheels[1].steerAngle, Mathf.Clamp(targetAngle, -60, 60), Time.deltaTime * 250) * Time.timeScale;

            CarRB.AddTorque(transform.up * 3000 * SteeringWheels[0].steerAngle * Time.timeScale, ForceMode.Force);

            if (!BrakeTrigger.TriggerActivated) 
            {
                // Above the limit, one unit per second of forward velocity is removed each frame.
                if (CarRB.velocity.magnitude > SpeedLimit)
                {
                    CarRB.AddForce(transform.forward * -1, ForceMode.VelocityChange);
                } 
                else 
                {
                    // The pull toward the end is 0.3% of the remaining offset, applied as a
                    // velocity change each frame. Motor torque falls by 10 per unit of speed, so
                    // at 20 units per second it is 4800.
                    CarRB.AddForce((EndingPos.position - transform.position) * 0.003f, ForceMode.VelocityChange);

                    PoweredWheels[0].motorTorque = Torque - CarRB.velocity.magnitude * 10;
                    PoweredWheels[1].motorTorque = Torque - CarRB.velocity.magnitude * 10;
                }
            }

            // The clamp comes before this frame's increase. The stored value can therefore exceed
            // 10000 by one frame's step, which is why each wheel clamps again.
            SmoothBraking = Mathf.Clamp(SmoothBraking, 0, 10000);

            if (BrakeTrigger.TriggerActivated) 
            {
                // Brake torque grows by 9000 per second and reaches its 10000 cap after about 1.1
                // s, while the velocity is cut by 10% every frame.
                SmoothBraking += Time.deltaTime * 9000;
                CarRB.velocity = CarRB.velocity * 0.9f;
            }
            else 
            {
                SmoothBraking = 0;
            }

            PoweredWheels[0].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);
            PoweredWheels[1].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);
            SteeringWheels[0].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);
            SteeringWheels[1].brakeTorque = Mathf.Clamp(SmoothBraking, 0, 10000);

            if (Vector3.Distance(transform.position, EndingPos.position) < 3)
            {
                transform.position = StartingPos.position;
                transform.rotation = StartingPos.rotation;
            }

            // Euler angles run from 0 to 360, so values between 30 and 330 mean a tilt of more
            // than 30° in either direction.
            if ((transform.eulerAngles.x > 30 && transform.eulerAngles.x < 330) || (transform.eulerAngles.z > 30 && transform.eulerAngles.z < 330))
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, EndingPos.rotation, Time.deltaTime * 100);
            }
        }
    }
