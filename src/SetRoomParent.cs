/*
 * Each frame, moves this object under the scene object named RoomParent, then switches itself off
 * once the parent's name matches.
 */
using UnityEngine;
using ModTool.Interface;

public class SetRoomParent : ModBehaviour
{
    GameObject NewParent;
    void Update()
    {
        NewParent = GameObject.Find("RoomParent");
        transform.parent = NewParent.transform;

        if (transform.parent.name == "RoomParent")
        {
            GetComponent<SetRoomParent>().enabled = false;
        }
    }
}
