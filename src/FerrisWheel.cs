/*
 * Spins its own transform on every physics step by adding SpinSpeed degrees per second to an angle
 * and applying that angle to the local Euler axes weighted by SpinDir.
 */
using ModTool.Interface;
using UnityEngine;

public class FerrisWheel : ModBehaviour
{
    public Transform Wheel;
    private float Rot;
    public Vector3 SpinDir = new Vector3(1, 0, 0);
    public int SpinSpeed = 10;
    public bool flipedwheels;

    private void FixedUpdate()
    {
        // Wheel is overwritten with this transform on every step, so any value assigned to it
        // elsewhere has no effect.
        Wheel = transform;

        Rot += Time.deltaTime * SpinSpeed;
        if (flipedwheels)
        {
            // flipedwheels adds a fixed 180-degree yaw on top of the spin.
            Wheel.localEulerAngles = new Vector3(Rot * SpinDir.x, (Rot * SpinDir.y) + 180, Rot * SpinDir.z);
        }
        else
        {
            Wheel.localEulerAngles = new Vector3(Rot * SpinDir.x, Rot * SpinDir.y, Rot * SpinDir.z);
        }
    }
}
