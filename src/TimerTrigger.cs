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
        // Both name checks on the same root cannot be true at once, so this branch never sets
        // InTrigger.
        if (other.transform.root.name == "Player_Human" && other.transform.root.name == "Player_Networked" && IsFinish == false && IsSingleplayer == false)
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
