/*
 * Runs a race clock that is reset while the player stands in the start trigger (or both players in
 * multiplayer), freezes at the finish trigger, and shows the time, a checkpoint count or a
 * countdown in TimerString. Update rescans the scene's TimerTrigger objects every frame, so
 * triggers spawned later are picked up, and reads the InTrigger flags those triggers set. TimeStop
 * pauses counting in both modes and StopWatch toggles it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ModTool.Interface;

//oof, Awful timer script
public class EventTimer : ModBehaviour
{
    public bool isCheckpointCounter;
    public InputField TimerString;
    public float TimerTime;
    public bool isCounter = true;
    public bool TimeStop = false;
    public bool Countdown = false;
    public float CountdownTime = 5;
    public int CheckpointsRemaining;
    public int MaxChecks;
    string MinuteString;
    string SecondString;

    TimerTrigger[] TimeTrialTrigger;
    public TimerTrigger FirstTTT;
    public TimerTrigger SecondTTT;
    TimerTrigger FinishTTT;

    public void StopWatch() {
        TimeStop = !TimeStop;
    }

    void Update()
    {
        // When several triggers carry the same flag, the last one found wins; FirstTTT must be set
        // by this point, either found here or assigned in the Inspector.
        TimeTrialTrigger = FindObjectsOfType<TimerTrigger>();

        foreach (TimerTrigger triggers in TimeTrialTrigger)
        {
            if (triggers.IsFirstStartTrigger)
            {
                FirstTTT = triggers;
            }
            if (triggers.IsSecondStartTrigger)
            {
                SecondTTT = triggers;
            }
            if (triggers.IsFinish)
            {
                FinishTTT = triggers;
            }
        }        

        if (!FirstTTT.IsSingleplayer) { //multiplayer
            // Both start triggers must be occupied at once; while they are, the clock is reset
            // every frame, so timing effectively begins when someone leaves.
            if (FirstTTT.InTrigger && SecondTTT.InTrigger)
            {
                TimeStop = false;
                TimerTime = 0;
                TimerString.gameObject.GetComponent<Image>().enabled = true;
            }
        }
        else {
            if (FirstTTT.InTrigger) //single 
            {
                TimeStop = false;
                TimerTime = 0;
                TimerString.gameObject.GetComponent<Image>().enabled = true;
            }
        }

        if (FinishTTT != null)
        {
            if (FinishTTT.InTrigger)
            {
                TimeStop = true;
                StartCoroutine(TimerHide());
            }
        }

        if (isCheckpointCounter)
        {
            TimerString.text = "Checkpoints: " + CheckpointsRemaining.ToString() + "/" + MaxChecks.ToString();
        }
        
        if (Countdown == false)
        {
            if (!TimeStop) //TimeStop gets triggered after finishing the level
            {
                TimerTime += Time.deltaTime;
            }
            // Example: TimerTime 75.25 shows "Time:01:15.250". The fraction is padded to three
            // digits, so 0.05 s shows ".050".
            float minutes = Mathf.Floor(TimerTime / 60);
            float seconds = TimerTime % 60;
            float fraction = (int)(TimerTime * 1000) % 1000;
            if (minutes < 10)
            {
                MinuteString = ("0" + minutes.ToString());
            }
            else
            {
                MinuteString = minutes.ToString();
            }
            if (seconds < 10)
            {

                SecondString = ("0" + ((int)seconds).ToString());
            }
            else
            {
                SecondString = (((int)seconds).ToString());
            }

            // A checkpoint counter keeps showing its count.
            if (!isCheckpointCounter)
            {
                TimerString.text = "Time:" + MinuteString + ":" + SecondString + "." + fraction.ToString("000");
            }
        }
        else 
        {
            if (!TimeStop)
            {
                CountdownTime -= Time.deltaTime;
                // This only bounds the value from below, so it reaches exactly 0 and the zero
                // check further down can fire.
                CountdownTime = Mathf.Clamp(CountdownTime, 0f, CountdownTime);

                // Example: 3.4 shows "3"; from 1.0 down to 0 the text is "GO!" and TimerTime
                // already starts counting.
                if (CountdownTime > 1)
                {
                    TimerString.text = ((int)CountdownTime).ToString();
                }
                else
                {
                    TimerString.text = "GO!";
                    isCounter = true;
                    TimerTime += Time.deltaTime;
                }

                // Once zero, the next frame falls into the count-up branch above, which carries on
                // from the time gathered during "GO!".
                if (CountdownTime == 0)
                {
                    Countdown = false;
                }
            }
        }
    }

    IEnumerator TimerHide()
    {
        // Six seconds after the finish the timer background is hidden.
        yield return new WaitForSeconds(6f);
        // A run started since then keeps its background.
        if (TimeStop)
        {
            TimerString.gameObject.GetComponent<Image>().enabled = false;
        }
    }
}
