/*
 * Lets the NavMeshAgent move at speed 60 only while Car is within 7 units of this object, and
 * stops it otherwise.
 */
using UnityEngine;
using UnityEngine.AI;
using ModTool.Interface;

public class Pathfollower : ModBehaviour 
{
    public NavMeshAgent PathfollowerController;
	
    public Transform Car;

	void Start () 
	{
	}
	
	void Update () 
	{
        if (Vector3.Distance(Car.position, transform.position) < 7)
        {
            PathfollowerController.speed = 60;
        } else {
            PathfollowerController.speed = 0;
        }
	}
}
