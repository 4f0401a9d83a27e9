/*
 * Tests EventTimer, the race clock shown in TimerText, by moving players into StartTrigger and
 * FinishTrigger objects and counting frames. The expected values assume 0.02 s per frame: 50
 * frames make one second, so a clock reset and then stepped once reads 0.02. MoveTo builds a move
 * line from an object's current position, so the tests follow the triggers wherever the scene
 * places them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimerTests
{
    static EventTimer Timer => Play.Get<EventTimer>("Timer");
    static bool ImageShown => Play.Get<Image>("TimerText").enabled;

    static string MoveTo(string name, string player = "Player_Human")
    {
        var p = Play.Obj(name).transform.position;
        return $"move {player} {p.x} {p.y} {p.z}";
    }

    [Fact]
    public void RaceStartsRunsStopsAndHidesTheTime()
    {
        var play = new Play("--random", "1");
        // The 300 frames let the track build before the player enters the start trigger, which
        // resets the clock to 0.02 after one frame.
        play.Run("type SeedInput ST S1 FI TD1", "click Precalculate ManualSeed", "frames 300", MoveTo("StartTrigger1"), "frames 1");
        Assert.Equal(0.02f, Timer.TimerTime, 3);
        Assert.True(ImageShown);
        play.Run("move Player_Human 2 1 30", "frames 50");
        Assert.Equal(1.02f, Timer.TimerTime, 2);
        // StopWatch pauses the clock, so 50 more frames leave it at 1.02.
        play.Run("click Timer StopWatch", "frames 50");
        Assert.Equal(1.02f, Timer.TimerTime, 2);
        // The second StopWatch click lets the clock run again before the finish.
        play.Run("click Timer StopWatch", MoveTo("FinishTrigger"), "frames 50");
        float finished = Timer.TimerTime;
        // The expected text is built from the same value: for 3.456 s it is Time:00:03.456, with
        // (int)(3456) % 1000 giving the 456.
        Assert.Equal($"Time:00:{(int)finished:00}.{(int)(finished * 1000) % 1000:000}", Play.Get<InputField>("TimerText").text);
        play.Run("frames 240");
        Assert.Equal(finished, Timer.TimerTime);
        Assert.True(ImageShown);
        // The image is hidden between 290 and 310 frames after reaching the finish, about 6 s at
        // 50 frames a second.
        play.Run("frames 20");
        Assert.False(ImageShown);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void CountdownShowsFourToOneThenGoWhileTheTimeRuns()
    {
        var play = new Play("--random", "1");
        var texts = new List<string>();
        // Keeps each change of TimerText over 260 frames, 5.2 s, enough for the countdown and the
        // first second of racing.
        for (int i = 0; i < 260; i++)
        {
            play.Run("frames 1");
            if (texts.LastOrDefault() != Play.Get<InputField>("TimerText").text) texts.Add(Play.Get<InputField>("TimerText").text);
        }
        Assert.Equal(new[] { "4", "3", "2", "1", "GO!" }, texts.Take(5));
        Assert.StartsWith("Time:00:01.", texts.Last());
    }

    [Fact]
    public void DisplayPadsTheFractionOrCountsCheckpoints()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300");
        // 75.05 s is one minute and 15 s, so the stopped clock reads 01:15 and the fraction is
        // padded to three digits, 050.
        Timer.TimerTime = 75.05f;
        Timer.TimeStop = true;
        play.Run("frames 1");
        Assert.Equal("Time:01:15.050", Play.Get<InputField>("TimerText").text);
        // With isCheckpointCounter set, the field shows checkpoints remaining over MaxChecks
        // instead of the time.
        Timer.isCheckpointCounter = true;
        Timer.CheckpointsRemaining = 2;
        Timer.MaxChecks = 5;
        play.Run("frames 1");
        Assert.Equal("Checkpoints: 2/5", Play.Get<InputField>("TimerText").text);
    }

    [Fact]
    public void MultiplayerResetsOnlyWithBothStartTriggersHeld()
    {
        var play = new Play("--random", "1", "--multiplayer");
        // With --multiplayer, the human in StartTrigger1 alone does not reset the clock, which has
        // kept running through the 300 frames.
        play.Run("frames 300", MoveTo("StartTrigger1"), "frames 1");
        Assert.True(Timer.TimerTime > 1);
        // Once Player_Networked also holds StartTrigger2, the clock resets to 0.02.
        play.Run(MoveTo("StartTrigger2", "Player_Networked"), "frames 1");
        Assert.Equal(0.02f, Timer.TimerTime, 3);
        // Only Player_Human's exit clears a trigger.
        play.Run("move Player_Networked 0 0 -14", "frames 5");
        Assert.Equal(0.02f, Timer.TimerTime, 3);
        play.Run("move Player_Human 0 0 -10", "frames 5");
        Assert.True(Timer.TimerTime > 0.05f);
        Assert.Empty(play.Errors);
    }
}
