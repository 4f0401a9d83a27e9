using UnityEngine;
using ModTool.Interface;

//also awful
//used for iterating timer start/stop in EventTimer.cs
//used for Multi/Single trial related stuff
public class TimerTrigger : ModBehaviour
{
    public bool IsFirstStartTrigger;
    public bool IsSecondStartTrigger;
    public bool IsFinish = false;
    public bool InTrigger = false;
    public bool IsSingleplayer = true;

    private void OnTriggerEnter(Collider other)
    {
        // In a multiplayer session either player registers at a start trigger.
        if ((other.transform.root.name == "Player_Human" || other.transform.root.name == "Player_Networked") && IsFinish == false && IsSingleplayer == false)
        {
            InTrigger = true;
        }
        if (other.transform.root.name == "Player_Human" && IsFinish == false && IsSingleplayer == true)
        {
            InTrigger = true;
        }
        if (other.transform.root.name == "Player_Human" && IsFinish == true)
        {
            InTrigger = true;
        }
    }

    /// <summary>
    /// Only the local player's exit clears the flag.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.name == "Player_Human")
        {
            InTrigger = false;
        }
    }
}
