/*
 * Sets IsBraking while a collider named exactly Car1, Car2 or Car3 enters this trigger, and clears
 * it when such a collider exits.
 */
using UnityEngine;
using ModTool.Interface;

public class CarTrigger : ModBehaviour
{
    public bool IsBrakeTrigger = true;
    public bool IsBraking = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3")
        {
            IsBraking = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.name == "Car1" || other.name == "Car2" || other.name == "Car3")
        {
            IsBraking = false;
        }
    }
}
