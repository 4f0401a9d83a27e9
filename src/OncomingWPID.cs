/*
 * Holds a CanSpawnCar flag, true by default, and nothing else.
 */
using UnityEngine;
using ModTool.Interface;

public class OncomingWPID : ModBehaviour
{
    public bool CanSpawnCar = true;
}
