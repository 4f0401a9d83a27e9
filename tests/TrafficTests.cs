/*
 * Tests the traffic on the track and the scene's CarMove cars. AllWayPoints, on the Precalculate
 * object, spawns cars under Traffic, each driven by the TrafficAI on its second child. Spawned
 * loads a code and steps single frames until CarsSpawned, so the tests that use it start from
 * placed cars. Tests then step frames and read waypoint indexes, positions and brake values, or
 * toggle spawning through SwitchSpawn and lower Maxcars. The CarMove tests use a plain host and
 * watch Car1, Car2 and the Guide on their fixed routes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrafficTests
{
    static AllWayPoints Waypoints => Play.Get<AllWayPoints>("Precalculate");
    /// <summary>
    /// Child 1 carries the TrafficAI and is the body that moves; tests read that child's position
    /// rather than the car root's.
    /// </summary>
    static TrafficAI Driver(GameObject car) => car.transform.GetChild(1).GetComponent<TrafficAI>();

    /// <summary>Loads the code and runs frames until its cars are spawned.</summary>
    static Play Spawned(string code)
    {
        var play = new Play("--random", "1");
        play.Run("type SeedInput " + code, "click Precalculate ManualSeed");
        // Gives up after 200 frames, after which the test's own asserts fail if no cars were
        // spawned.
        for (int i = 0; i < 200 && !Waypoints.CarsSpawned; i++) play.Run("frames 1");
        return play;
    }

    [Fact]
    public void CarsSpawnPerWaypointAndTheSwitchClearsThemAll()
    {
        var play = Spawned("ST S1 CR S2 FI TD1");
        var awp = Waypoints;
        // The code has five pieces and ten cars are expected: five forward and five oncoming.
        Assert.Equal(10, Play.Obj("Traffic").transform.Cast<Transform>().Count());
        Assert.Equal(Play.Obj("StartLinePoint").transform, awp.StartingPoints[0]);
        var cars = awp.AllSpawnedCars;
        // Each car is turned 90 degrees left of its waypoint, which faces along the road.
        Assert.All(cars, c => Assert.Equal(270, c.transform.eulerAngles.y, 2));
        // Forward car i heads for waypoint i + 1 and its oncoming partner, car i + 5, for waypoint
        // i, so for i = 0 the pair targets waypoints 1 and 0.
        for (int i = 0; i < 5; i++)
        {
            Assert.True(Driver(cars[i]).enabled && !Driver(cars[i]).IsOncoming);
            Assert.Equal(i + 1, Driver(cars[i]).WaypointsIndex);
            Assert.True(Driver(cars[i + 5]).IsOncoming);
            Assert.Equal(i, Driver(cars[i + 5]).WaypointsIndex);
        }
        // SwitchSpawn removes every car, empties Traffic and hides CrossRoadAI; its label then
        // offers to disable time attack.
        play.Run("click Precalculate SwitchSpawn", "frames 1");
        Assert.Empty(awp.AllSpawnedCars);
        Assert.Empty(Play.Obj("Traffic").transform.Cast<Transform>());
        Assert.False(awp.CarsSpawned || Play.Obj("CrossRoadAI").activeInHierarchy);
        Assert.Equal("Disable Pure Time Attack Mode", Play.Get<Text>("TrafficStatus").text);
        play.Run("click Precalculate SwitchSpawn", "frames 10");
        // Count(c => c) uses Unity's bool conversion, which skips destroyed objects; matching the
        // plain Count means the respawned list holds no destroyed cars.
        Assert.Equal(10, awp.AllSpawnedCars.Count(c => c));
        Assert.Equal(10, awp.AllSpawnedCars.Count);
        Assert.True(Play.Obj("CrossRoadAI").activeInHierarchy);
        Assert.Equal("Enable Pure Time Attack Mode", Play.Get<Text>("TrafficStatus").text);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void OverMaxcarsOneCarGoesEachStep()
    {
        var play = Spawned("ST S1 S2 S3 FI TD1");
        // Five pieces give ten cars; one goes per frame, 9 after one frame, and after five more
        // the count has stopped at 6 instead of reaching 4.
        Waypoints.Maxcars = 6;
        play.Run("frames 1");
        Assert.Equal(9, Waypoints.AllSpawnedCars.Count);
        play.Run("frames 5");
        Assert.Equal(6, Waypoints.AllSpawnedCars.Count);
        Assert.Equal(6, Play.Obj("Traffic").transform.Cast<Transform>().Count());
    }

    [Fact]
    public void CarsDriveTheRouteAndComeBackAtTheTeleportSpots()
    {
        var play = Spawned("ST S1 DR S2 FI TD1");
        var cars = Waypoints.AllSpawnedCars.ToList();
        // Each car's waypoint index on the previous frame, compared with the current one to spot
        // teleports and single steps.
        var last = cars.ToDictionary(c => c, c => Driver(c).WaypointsIndex);
        var seen = new HashSet<string>();
        for (int frame = 0; frame < 600; frame++)
        {
            play.Run("frames 1");
            foreach (var car in cars)
            {
                var ai = Driver(car);
                var body = car.transform.GetChild(1).position;
                int route = ai.Waypoints.Length;
                // A forward car whose index goes from the last waypoint to 1 has just teleported;
                // the entry records whether its body is within 1 unit of Ongoing_Teleport_Spot.
                if (!ai.IsOncoming && last[car] == route - 1 && ai.WaypointsIndex == 1)
                    seen.Add("forward teleport " + (Vector3.Distance(body, Play.Obj("Ongoing_Teleport_Spot").transform.position) < 1));
                // An oncoming car that lands on the last index from another index has teleported;
                // its body should be within 1 unit of Car_Oncoming_Teleport_Spot.
                if (ai.IsOncoming && ai.WaypointsIndex == route - 1 && last[car] != route - 1)
                    seen.Add("oncoming teleport " + (Vector3.Distance(body, Play.Obj("Car_Oncoming_Teleport_Spot").transform.position) < 1));
                if (!ai.IsOncoming && ai.WaypointsIndex > last[car] && ai.WaypointsIndex - last[car] == 1)
                    seen.Add("advance");
                // Any car body within 0.2 of (Taken)DrainageEnd marks that some car's route passes
                // that point.
                if (Vector3.Distance(body, Play.Obj("(Taken)DrainageEnd").transform.position) < 0.2f)
                    seen.Add("drainage");
                last[car] = ai.WaypointsIndex;
            }
        }
        // During its first 0.3 s a car is pinned above its agent, wherever the teleport put it.
        Assert.Superset(new HashSet<string> { "advance", "drainage", "forward teleport True", "oncoming teleport True" }, seen);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void CarsBrakeForARaisedLightAndForThePlayerDeadAhead()
    {
        var play = Spawned("ST CR S1 FI TD1");
        var body = Waypoints.AllSpawnedCars[0].transform.GetChild(1);
        play.Run("frames 3");
        // A point 3 units ahead of the first car's avoidance object, along the body's forward
        // axis.
        var ahead = Driver(body.parent.gameObject).AvoidenceComponent.transform.position + body.forward * 3;
        play.Run($"move Player_Human {ahead.x} {ahead.y} {ahead.z}", "frames 2");
        Assert.Equal("Player_Human", Driver(body.parent.gameObject).AvoidenceComponent.ClosestObject.name);
        // With the player as the closest object, the car brakes and TestBrakeFloat rises above
        // zero.
        Assert.True(Driver(body.parent.gameObject).TestBrakeFloat > 0);
        // The player is moved away first; 700 frames are 14 s at 50 frames a second, past the 10 s
        // the road light needs.
        play.Run("move Player_Human 0 0 -10", "frames 700");
        // The road light is raised after 10 s: a forward car stops with its trigger on it.
        Assert.Contains(Waypoints.AllSpawnedCars.Select(Driver), ai => ai.BrakeTrigger.TriggerActivated
            && ai.TestBrakeFloat > 0 && ai.GetComponent<Rigidbody>().velocity.magnitude < 0.5f);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void CarMoveDrivesTheRouteAndLoopsAndTheGuideWaitsForCar2()
    {
        var play = new Play("--random", "1");
        var car1 = Play.Get<CarMove>("Car1");
        var car2 = Play.Get<CarMove>("Car2");
        var guide = Play.Obj("Guide").transform;
        var indexes = new List<int>();
        var guideMoves = new List<float>();
        bool slowedInZone = false, fastOutside = false;
        // Over 400 frames this records Car2's index changes, the distance from Car2 to each point
        // the Guide leaves, and whether Car1 is slow in the brake zone and fast outside it.
        for (int frame = 0; frame < 400; frame++)
        {
            var before = guide.position;
            play.Run("frames 1");
            if (indexes.LastOrDefault() != car2.WaypointsIndex) indexes.Add(car2.WaypointsIndex);
            if (Vector3.Distance(before, guide.position) > 0) guideMoves.Add(Vector3.Distance(car2.transform.position, before));
            bool inZone = Play.Get<CarTrigger>("BrakeZone").IsBraking;
            // Car1 should run at speed 1 while BrakeZone reports braking, and at 10 outside it
            // once at its start position.
            slowedInZone |= inZone && car1.CarSpeed == 1;
            fastOutside |= !inZone && car1.CarSpeed == 10 && car1.AtStartingPos;
        }
        Assert.True(slowedInZone && fastOutside);
        // Past the last waypoint Car2 snaps back to the first and goes round again.
        Assert.Equal(new[] { 1, 2, 3, 4, 1 }, indexes.Take(5));
        Assert.NotEmpty(guideMoves);
        // Every Guide step must begin within 7 units of Car2, so the guide moves only while the
        // car is close.
        Assert.All(guideMoves, d => Assert.True(d < 7));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void OncomingCarMoveSnapsOntoItsOwnRoute()
    {
        var play = new Play("--random", "1");
        var car1 = Play.Get<CarMove>("Car1");
        car1.OncomingTraffic = true;
        // Setting OncomingTraffic makes Car1 move to its own route; within 20 frames it must sit
        // exactly on its current waypoint.
        for (int frame = 0; frame < 20 && !car1.AtStartingPos; frame++) play.Run("frames 1");
        Assert.True(car1.AtStartingPos);
        Assert.Equal(car1.Waypoints[car1.WaypointsIndex].position, car1.transform.position);
        Assert.Empty(play.Errors);
    }
}
