/*
 * Checks that a track code typed into SeedInput and applied with the ManualSeed button replaces
 * the current track with the named pieces and sets the lights and traffic from its trailing tags.
 * Each test builds a fresh Play with the same arguments, and Load types the code, clicks, runs 100
 * frames and returns the Precalculate object's PreCalculate. Results are read back from
 * RoomParent's children, the echoed Seed, RenderSettings and the error log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CodeTests
{
    static PreCalculate Load(Play play, string code)
    {
        play.Run("type SeedInput " + code, "click Precalculate ManualSeed", "frames 100");
        return Play.Get<PreCalculate>("Precalculate");
    }

    [Fact]
    public void TypedCodeReplacesTheTrackAndComesBackUnchanged()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300");
        var old = Play.Obj("RoomParent").transform.GetChild(3).gameObject;
        var pre = Load(play, "ST S1 TL S2 CR FI RT0 TD2");
        // A destroyed Unity object converts to false, so this shows that the piece built before
        // the load is gone.
        Assert.False(old);
        // StartingLine holds the ST piece and the rest follow in RoomParent's child order; RT0 and
        // TD2 add no piece, so six pieces stand for eight words.
        var pieces = new[] { Play.Obj("StartingLine").transform }.Concat(Play.Obj("RoomParent").transform.Cast<Transform>()).ToList();
        Assert.Equal(new[] { "ST", "S1", "TL", "S2", "CR", "FI" }, pieces.Select(p => p.GetComponent<ObjectID>().GOID));
        // Each piece must start exactly at the SnapPoint of the piece before it.
        for (int i = 1; i < pieces.Count; i++)
            Assert.Equal(pieces[i - 1].Find("SnapPoint").position, pieces[i].position);
        Assert.Equal("ST S1 TL S2 CR FI RT0 TD2", pre.Seed);
        Assert.Equal(pre.Seed, Play.Get<InputField>("SeedResult").text);
        // TD2 picks the TimeofDay2 skybox and these three ambient colours, joined into one string
        // for a single comparison.
        Assert.Equal("TimeofDay2 #1B2A49 #111F29 #0C0B09", $"{RenderSettings.skybox} {RenderSettings.ambientSkyColor} {RenderSettings.ambientEquatorColor} {RenderSettings.ambientGroundColor}");
        // With TD2, Light2 is on, Light1 is off, the spotlight is enabled and cars may not spawn.
        Assert.True(Play.Obj("Light2").activeInHierarchy && !Play.Obj("Light1").activeInHierarchy && Play.Get<Light>("Spotlight").enabled);
        Assert.False(Play.Get<AllWayPoints>("Precalculate").CanSpawnCar);
        Assert.Equal("Disable Pure Time Attack Mode", Play.Get<Text>("TrafficStatus").text);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void DayCodeLightsTheDayAndLeavesTraffic()
    {
        var play = new Play("--random", "1");
        var pre = Load(play, "ST S2 TR FI TD1");
        Assert.Equal("ST S2 TR FI TD1", pre.Seed);
        Assert.Equal("TimeofDay1 #8292BA #9D8AA3 #2A2733", $"{RenderSettings.skybox} {RenderSettings.ambientSkyColor} {RenderSettings.ambientEquatorColor} {RenderSettings.ambientGroundColor}");
        Assert.True(Play.Obj("Light1").activeInHierarchy && !Play.Obj("Light2").activeInHierarchy && !Play.Get<Light>("Spotlight").enabled);
        Assert.True(Play.Get<AllWayPoints>("Precalculate").CanSpawnCar);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void CodeTypedWhileATrackGrowsBuildsOnlyThatTrack()
    {
        var play = new Play("--random", "1");
        play.Run("frames 41");
        // After 41 frames the generated track is still being built; the load must stop that and
        // leave only the four pieces of this code.
        Assert.Equal("ST S4 S4 FI TD1", Load(play, "ST S4 S4 FI TD1").Seed);
        Assert.Equal(4, Object.FindObjectsOfType<ObjectID>().Length);
    }

    [Fact]
    public void CodeEndingInAPieceOtherThanTheFinishPlacesItOnce()
    {
        var play = new Play("--random", "1");
        Load(play, "ST S1 S2");
        // Without FI the last piece S2 appears once, not twice; ST is not under RoomParent.
        Assert.Equal(new[] { "S1", "S2" }, Play.Obj("RoomParent").transform.Cast<Transform>().Select(t => t.GetComponent<ObjectID>().GOID));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void OneWordCodeIsIgnored()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300");
        var seed = Play.Get<PreCalculate>("Precalculate").Seed;
        var pieces = Play.Obj("RoomParent").transform.Cast<Transform>().ToList();
        // A one-word code keeps the old Seed and the very same child transforms, compared by
        // reference.
        Assert.Equal(seed, Load(play, "ST").Seed);
        Assert.Equal(pieces, Play.Obj("RoomParent").transform.Cast<Transform>());
    }
}
