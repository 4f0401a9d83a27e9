/*
 * Each frame, places this object 10 units up at the x and z of the object named Player_Human and
 * copies only its yaw, so pitch and roll stay zero.
 */
using ModTool.Interface;
using UnityEngine;

public class FollowPlayer : ModBehaviour
{
    private Transform PlayerPos;

    private void Update()
    {
        if (GameObject.Find("Player_Human") != null)
        {
            PlayerPos = GameObject.Find("Player_Human").transform;
            transform.position = new Vector3(PlayerPos.position.x, 10, PlayerPos.position.z);
            transform.eulerAngles = new Vector3(0, PlayerPos.eulerAngles.y, 0);
        }
    }
}
