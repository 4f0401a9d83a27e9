/*
 * Exercises the crossroad piece's moving parts on a track loaded from the code ST CR FI TD1. These
 * are the AI vehicles that speed up, stop and loop, the two groups of traffic lights, the crossing
 * cars that wrap along their lane, and a physics car that brakes and is put back at its start.
 * Timings assume a 0.02 s frame step, as the crossing-car distances show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CrossroadTests
{
    /// <summary>
    /// Loads the shortest track that holds one crossroad and runs five frames, so later frame
    /// counts start from frame 5.
    /// </summary>
    static Play Crossroad()
    {
        var play = new Play("--random", "1");
        play.Run("type SeedInput ST CR FI TD1", "click Precalculate ManualSeed", "frames 5");
        return play;
    }

    static Vector3 At(string name) => Play.Obj(name).transform.position;

    [Fact]
    public void VehiclesSpeedUpStopAtTheRaisedLightAndLoop()
    {
        var play = Crossroad();
        var ai = Play.Get<CrossRoadAIV2>("CrossRoadAI");
        Assert.Equal(2, ai.CRVehicles.Count);
        Assert.All(ai.CRVehicles, v => Assert.Same(ai.transform, v.parent));
        var vehicle = ai.CRVehicles[1];
        var wheel = vehicle.Find("Wheel_1").localRotation;
        var before = vehicle.position;
        play.Run("frames 2");
        float first = Vector3.Distance(before, vehicle.position);
        play.Run("frames 2");
        // Covering more than twice the first two frames' distance in four frames means the vehicle
        // is accelerating, not moving at a constant speed.
        Assert.True(Vector3.Distance(before, vehicle.position) > 2 * first);
        Assert.NotEqual(wheel, vehicle.Find("Wheel_1").localRotation);
        // A paused game (time scale 0) leaves the wheels turnable.
        Time.timeScale = 0;
        play.Run("frames 1");
        Time.timeScale = 1;
        play.Run("frames 1");
        Assert.False(float.IsNaN(vehicle.Find("Wheel_1").localRotation.x));
        play.Run("frames 100");
        before = vehicle.position;
        play.Run("frames 20");
        // About 120 frames later the vehicle stands still for 20 frames while the CarTriggers flag
        // on its Trigger child is set.
        Assert.Equal(before, vehicle.position);
        Assert.True(vehicle.Find("Trigger").GetComponent<CarTriggers>().TriggerActivated);
        float farthest = 0;
        bool back = false;
        for (int i = 0; i < 700; i++)
        {
            play.Run("frames 1");
            // back is checked before farthest is raised, so it counts only a return to the first
            // target after the vehicle has moved away; farthest over 90 shows it went round a long
            // loop.
            back |= farthest > 0 && Vector3.Distance(vehicle.position, ai.targetPos[0].position) < 0.5f;
            farthest = System.MathF.Max(farthest, Vector3.Distance(vehicle.position, ai.targetPos[0].position));
        }
        Assert.True(back && farthest > 90);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void AtMostFiveVehicles()
    {
        var play = new Play("--random", "1");
        // Editing the crossroad prefab before loading gives the spawned AI seven spawn points, all
        // equal to the first; only five vehicles may come of them.
        var prefab = Play.Get<PreCalculate>("Precalculate").TrackPieces[6].GetComponentInChildren<CrossRoadAIV2>();
        prefab.SpawnPoints = Enumerable.Repeat(prefab.SpawnPoints[0], 7).ToArray();
        play.Run("type SeedInput ST CR FI TD1", "click Precalculate ManualSeed", "frames 5");
        Assert.Equal(5, Play.Get<CrossRoadAIV2>("CrossRoadAI").CRVehicles.Count);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void LightGroupsSwapEveryTenSeconds()
    {
        var play = Crossroad();
        var lights = Play.Get<TrafficLightSwitcher>("CrossRoad(Clone)");
        // Heights relative to each light's unmodified position: -20 means lowered, 0 means in its
        // place.
        float Road() => At("RoadLight").y - lights.UnmodifiedNtlPos[0].y;
        float Cross() => At("CrossLight").y - lights.UnmodifiedCrtlPos[0].y;
        Assert.Equal((-20f, 0f), (Road(), Cross()));
        // At 0.02 s a frame, 485 frames is 9.7 s and 515 frames is 10.3 s, so the swap falls at
        // ten seconds; by 1015 frames (20.3 s) the groups have swapped back.
        play.Run("frames 480");
        Assert.Equal((-20f, 0f), (Road(), Cross()));
        play.Run("frames 30");
        Assert.Equal((0f, -20f), (Road(), Cross()));
        play.Run("frames 500");
        Assert.Equal((-20f, 0f), (Road(), Cross()));
    }

    [Fact]
    public void CrossingCarsWrapAndTheFirstGroupSlowsForWhatIsAhead()
    {
        var play = Crossroad();
        var cars = Play.Get<CrossRoadCars>("CrossRoadCars");
        var car = cars.CarsPos[0];
        float z = car.localPosition.z, opposing = cars.OpposingCarsPos[0].localPosition.z;
        play.Run("frames 10");
        // Ten frames at 0.02 s and speed 10 move the car 2 units down z and the opposing car 2
        // units up z.
        Assert.Equal(z - 10 * 0.02f * 10, car.localPosition.z, 2);
        Assert.Equal(opposing + 10 * 0.02f * 10, cars.OpposingCarsPos[0].localPosition.z, 2);
        var ahead = car.position + car.forward * 6;
        // A player six units ahead of the car drops CarSpeed below 8; moving the player away
        // brings it back to 10.
        play.Run($"move Player_Human {ahead.x} 0.5 {ahead.z}", "frames 3");
        Assert.True(cars.CarSpeed < 8);
        play.Run("move Player_Human 0 0 -10", "frames 20");
        Assert.Equal(10, cars.CarSpeed);
        bool wrapped = false;
        for (int i = 0; i < 500; i++)
        {
            float previous = car.localPosition.z;
            play.Run("frames 1");
            // A wrap is a jump in one frame from below -54 to exactly 55.
            wrapped |= car.localPosition.z == 55 && previous < -54;
        }
        Assert.True(wrapped);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void PhysicsCarBrakesAtTheLightAndStartsAgainAtItsStart()
    {
        var play = Crossroad();
        var traffic = Play.Get<CrossRoadTraffic>("CrossTrafficCar");
        var body = traffic.GetComponent<Rigidbody>();
        // After five frames the car is already near its SpeedLimit but not above it.
        Assert.InRange(body.velocity.magnitude, traffic.SpeedLimit - 2, traffic.SpeedLimit);
        play.Run("frames 200");
        Assert.True(traffic.BrakeTrigger.TriggerActivated && body.velocity.magnitude < 0.1f);
        // The visible wheel mesh is placed at its wheel collider's pose.
        Assert.Equal(At("WheelFL"), At("WheelMeshFL"));
        bool restarted = false;
        for (int i = 0; i < 800 && !restarted; i++)
        {
            float x = traffic.transform.position.x;
            play.Run("frames 1");
            // A drop of more than 50 in x in one frame is the jump back to StartingPos, which the
            // next check matches to the nearest unit.
            restarted = traffic.transform.position.x < x - 50;
        }
        Assert.True(restarted);
        Assert.Equal(traffic.StartingPos.position.x, traffic.transform.position.x, 0);
        Assert.Empty(play.Errors);
    }
}
