/*
 * Each frame, copies a wheel collider's world position and rotation onto this object's transform.
 */
using UnityEngine;
using ModTool.Interface;

public class WheelMeshMover : ModBehaviour {

    public WheelCollider wheelcollider;

    void Start()
    {
        
    }

    void Update()
    {
        Vector3 pos;
        Quaternion quat;
        wheelcollider.GetWorldPose(out pos, out quat);
        transform.position = pos;
        transform.rotation = quat;
    }
}
