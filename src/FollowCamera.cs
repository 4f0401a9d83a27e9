/*
 * On each physics step, moves this object to the main camera's position whenever an object tagged
 * MainCamera exists.
 */
using UnityEngine;
using ModTool.Interface;

public class FollowCamera : ModBehaviour
{
    private void FixedUpdate()
    {
        if (GameObject.FindWithTag("MainCamera") != null)
        {
            transform.position = Camera.main.transform.position;
        }
    }
}
