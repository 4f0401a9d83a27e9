// The game scene that the mod is loaded into (../shared/scene.md), built from blank placeholder objects
// and wired as the scene's inspector would. Engine scenes are not written; missing art is a blank box.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Type = RoomBehavior.TypeList;

public static class GameScene
{
    /// <summary>
    /// Creates a named object, optionally parented, with its position set locally, so a piece's
    /// children are placed relative to the piece's root; only a yaw is applied, so pitch and roll
    /// stay zero.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, float yaw = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localEulerAngles = new Vector3(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// Adds a Collider of the given size to the object; with trigger true it only reports overlaps,
    /// otherwise it is a solid box.
    /// </summary>
    static Collider Box(GameObject go, float x, float y, float z, bool trigger = false)
    {
        var box = go.AddComponent<Collider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// UI elements are made as separate root objects at the origin, with no canvas parent.
    /// </summary>
    static T Ui<T>(string name) where T : Component, new() => Obj(name).AddComponent<T>();

    /// <summary>A road piece 20 long: ObjectID, SnapPoint, TerrainPos, a waypoint each way and a mesh.</summary>
    static GameObject Piece(string name, string goid, Type type, bool slopped, float snapX, float snapY, float snapZ, float snapYaw = 0)
    {
        // Every piece is 20 long along its local z: the mesh centred at z 10 with depth 20 spans z
        // 0 to 20, and the terrain marker and both waypoints sit at its middle.
        var root = Obj(name);
        root.AddComponent<ObjectID>().GOID = goid;
        // SnapPoint marks where the next piece attaches, in this piece's coordinates. Straights
        // put it at (0, 0, 20), the far end. Turns put it at x ±10, z 10 with a yaw of ±90, so the
        // next piece leaves sideways. Hill pieces raise it to y 5.
        Obj("SnapPoint", root, snapX, snapY, snapZ, snapYaw);
        Obj("TerrainPos", root, 0, -1, 10);
        // The two lanes are 4 apart: the waypoint at x 2 is for the forward lane, the oncoming
        // waypoint at x -2 for the other.
        Obj("WayPoint", root, 2, 0, 10).AddComponent<WayPointID>();
        Obj("OncomingWayPoint", root, -2, 0, 10).AddComponent<OncomingWPID>();
        Obj("Mesh", root, 0, 0, 10).AddComponent<MeshRenderer>().size = new Vector3(10, 1, 20);
        var room = root.AddComponent<RoomBehavior>();
        room.PieceType = type;
        // Hill pieces keep their shape in PieceType but all share SloppedPiece as StaticPieceType.
        // HillLeft, for example, gets TurnLeftPiece and SloppedPiece, while the flat TurnLeft gets
        // TurnLeftPiece for both.
        room.StaticPieceType = slopped ? Type.SloppedPiece : type;
        return root;
    }

    static TimerTrigger Timer(GameObject piece, string name, float x, float z)
    {
        // Each timer trigger sits 1 above the road, with a trigger box 4 wide, 3 high and 2 deep.
        var go = Obj(name, piece, x, 1, z);
        Box(go, 4, 3, 2, true);
        return go.AddComponent<TimerTrigger>();
    }

    static GameObject Start()
    {
        var start = Piece("Start", "ST", Type.StraightPiece, false, 0, 0, 20);
        // Besides the Piece parts, the start root carries the GameController tag, start-line
        // points, two start triggers and spawn markers for each lane.
        start.tag = "GameController";
        var points = start.AddComponent<CityStartingWaypoints>();
        // Each lane gets one start-line point 2 into the piece: x 2 for the forward lane, x -2 for
        // the oncoming one.
        points.StartlinePoints = new[] { Obj("StartLinePoint", start, 2, 0, 2).transform };
        points.OncomingStartlinePoints = new[] { Obj("OncomingStartLinePoint", start, -2, 0, 2).transform };
        // Trigger 1 covers the forward side at x 2.5 and trigger 2 the oncoming side at x -2.5,
        // both at z 4, just past the start-line points.
        Timer(start, "StartTrigger1", 2.5f, 4).IsFirstStartTrigger = true;
        Timer(start, "StartTrigger2", -2.5f, 4).IsSecondStartTrigger = true;
        Obj("Ongoing_Teleport_Spot", start, 2, 1, 4);
        Obj("PathFollowerWarp", start, 2, 0, 4);
        Obj("FailSafePos", start, 2, 0, 6).AddComponent<FailSafePosID>();
        return start;
    }

    static GameObject Finish()
    {
        // The finish is built without Piece, so it has no SnapPoint and no RoomBehavior. Nothing
        // can attach after it, and Link skips it, while its ObjectID still gives it GOID FI.
        var finish = Obj("Finish");
        finish.AddComponent<ObjectID>().GOID = "FI";
        finish.AddComponent<FinishID>();
        finish.AddComponent<SetRoomParent>();
        Timer(finish, "FinishTrigger", 0, 10).IsFinish = true;
        Obj("TerrainPos", finish, 0, -1, 10);
        Obj("WayPoint", finish, 2, 0, 10).AddComponent<WayPointID>();
        Obj("OncomingWayPoint", finish, -2, 0, 10).AddComponent<OncomingWPID>();
        Obj("Mesh", finish, 0, 0, 10).AddComponent<MeshRenderer>().size = new Vector3(10, 1, 20);
        // The oncoming lane's markers sit near the finish's far end, on x -2 at z 16 to 18. The
        // teleport spot is turned 180 to face back toward z 0.
        Obj("Car_Oncoming_Teleport_Spot", finish, -2, 1, 16, 180);
        Obj("CarOncomingPathFollowerWarp", finish, -2, 0, 16);
        Obj("OncomingFailSafePos", finish, -2, 0, 18).AddComponent<FailSafePosID>();
        return finish;
    }

    static GameObject Drainage()
    {
        var piece = Piece("Drainage", "DR", Type.StraightPiece, false, 0, 0, 20);
        // Drainage holds two TeleportationAreas that run opposite ways. The forward one is on the
        // root, with its spot at x 3, z 4 near the entry and a DrainageEnd marker at z 16. The
        // oncoming one is on a child at x -3, z 4, turned 180 and flagged IsOncoming, with its
        // spot at z 16.
        var area = piece.AddComponent<TeleportationArea>();
        area.TeleportationSpot1 = Obj("TeleportationSpot1", piece, 3, 0, 4);
        Obj("DrainageEnd", piece, 3, 0, 16);
        var oncoming = Obj("DrainageEndOncoming", piece, -3, 0, 4, 180).AddComponent<TeleportationArea>();
        oncoming.IsOncoming = true;
        oncoming.TeleportationSpot1 = Obj("OncomingTeleportationSpot1", piece, -3, 0, 16);
        return piece;
    }

    static GameObject TrafficLight(string name, GameObject piece, float x, float z, float sizeX, float sizeZ)
    {
        // Lights stand 2 above the road with a solid, non-trigger box 4 tall; each caller gives
        // the box's footprint.
        var light = Obj(name, piece, x, 2, z);
        light.AddComponent<TrafficLightID>();
        Box(light, sizeX, 4, sizeZ);
        return light;
    }

    static GameObject CrossVehicle()
    {
        // This is the crossing vehicle prefab: four wheel markers at the corners (x ±1, z ±1.5)
        // and a trigger box 3 ahead flagged as crossroad traffic. CrossRoad hands it to
        // CrossRoadAIV2 as its only car prefab.
        var vehicle = Obj("CrossVehicle");
        Obj("Wheel_1", vehicle, -1, 0, 1.5f);
        Obj("Wheel_1_2", vehicle, 1, 0, 1.5f);
        Obj("Wheel_1_3", vehicle, -1, 0, -1.5f);
        Obj("Wheel_1_4", vehicle, 1, 0, -1.5f);
        var trigger = Obj("Trigger", vehicle, 0, 1, 3);
        trigger.AddComponent<CarTriggers>().IsCrossroadTraffic = true;
        Box(trigger, 2, 2, 2, true);
        return vehicle;
    }

    /// <summary>A straight with a crossing street along x at z 3..17: its vehicles, lights, crossing cars and a physics car.</summary>
    static GameObject CrossRoad(GameObject vehiclePrefab)
    {
        var piece = Piece("CrossRoad", "CR", Type.StraightPiece, false, 0, 0, 20);
        // The AI object sits at the piece's middle, turned 90, so the local z of its spawn and
        // target points runs along the piece's x axis, the crossing street. The spawns are 25 and
        // 40 back, and the targets 50 to either side.
        var ai = Obj("CrossRoadAI", piece, 0, 0, 10, 90).AddComponent<CrossRoadAIV2>();
        ai.SpawnPoints = new[] { Obj("SpawnPoint1", ai.gameObject, 2, 0, -40).transform, Obj("SpawnPoint2", ai.gameObject, 2, 0, -25).transform };
        ai.targetPos = new[] { Obj("TargetPos1", ai.gameObject, 2, 0, -50).transform, Obj("TargetPos2", ai.gameObject, 2, 0, 50).transform };
        ai.CRCarPrefabs = new[] { vehiclePrefab };

        var switcher = piece.AddComponent<TrafficLightSwitcher>();
        // The normal light is a small 3 by 2 box on the forward lane near the entry; the crossing
        // light is a 6 by 8 box at x -8, beside the crossing.
        switcher.NormalTrafficLights = new[] { TrafficLight("RoadLight", piece, 2, 1, 3, 2).transform };
        switcher.CrossRoadTrafficLights = new[] { TrafficLight("CrossLight", piece, -8, 10, 6, 8).transform };

        // The parked crossing cars share a parent turned 90 like the AI. Their lane values (7, 5,
        // -5, -7) are therefore offsets across the crossing street, and their z values are
        // positions along it. The first two groups face yaw 180 and the opposing ones yaw 0.
        var cars = Obj("CrossRoadCars", piece, 0, 0, 10, 90);
        var groups = cars.AddComponent<CrossRoadCars>();
        Transform CrossCar(string name, float lane, float z, float yaw)
        {
            var car = Obj(name, cars, lane, 0, z, yaw);
            Box(car, 2, 2, 2);
            return car.transform;
        }
        groups.CarsPos = new[] { CrossCar("CrossCar1", 7, 0, 180) };
        groups.CarsPos2 = new[] { CrossCar("CrossCar2", 5, 20, 180) };
        groups.OpposingCarsPos = new[] { CrossCar("CrossCar3", -5, -20, 0) };
        groups.OpposingCarsPos2 = new[] { CrossCar("CrossCar4", -7, 30, 0) };
        // Groups 1 and 3 run at 10, groups 2 and 4 at 8.
        groups.CarSpeed = groups.CarSpeed3 = 10;
        groups.CarSpeed2 = groups.CarSpeed4 = 8;

        // The physics car drives from x -45 to x 45 at z 12, inside the span z 3 to 17 that the
        // crossing street covers. It is created on its start point.
        var start = Obj("CrossTrafficStart", piece, -45, 0.5f, 12, 90);
        var end = Obj("CrossTrafficEnd", piece, 45, 0.5f, 12, 90);
        var car = Obj("CrossTrafficCar", piece, -45, 0.5f, 12, 90);
        Box(car, 2, 1, 2);
        var body = car.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.drag = 0.2f;
        var wheels = new WheelCollider[4];
        string[] corners = { "FL", "FR", "RL", "RR" };
        // Index i picks the corner: even i gives x -1 (left) and odd i gives x 1 (right); i below
        // 2 gives z 1.5 (front), otherwise -1.5. So FL is at (-1, -0.5, 1.5) and RR at (1, -0.5,
        // -1.5), which makes wheels 0 and 1 the steering pair and wheels 2 and 3 the powered pair
        // below.
        for (int i = 0; i < 4; i++)
        {
            wheels[i] = Obj("Wheel" + corners[i], car, i % 2 == 0 ? -1 : 1, -0.5f, i < 2 ? 1.5f : -1.5f).AddComponent<WheelCollider>();
            // Each wheel mesh object stays at the car's origin and is tied to its own collider
            // through WheelMeshMover.
            Obj("WheelMesh" + corners[i], car).AddComponent<WheelMeshMover>().wheelcollider = wheels[i];
        }
        var trigger = Obj("Trigger", car, 0, 0, 3);
        Box(trigger, 2, 2, 2, true);
        var traffic = car.AddComponent<CrossRoadTraffic>();
        traffic.SteeringWheels = new[] { wheels[0], wheels[1] };
        traffic.PoweredWheels = new[] { wheels[2], wheels[3] };
        traffic.BrakeTrigger = trigger.AddComponent<CarTriggers>();
        traffic.StartingPos = start.transform;
        traffic.EndingPos = end.transform;
        return piece;
    }

    /// <summary>Child 0 "PathFollower" with the agent, child 1 "Body" with the body and the driver.</summary>
    static GameObject TrafficCar()
    {
        // The child order in the summary follows from the order of the two Obj calls, PathFollower
        // first. The body holds everything else: collider, a rigidbody of mass 200000, obstacle
        // marker, wheels, AI, avoidance and brake trigger.
        var car = Obj("TrafficCar");
        var agent = Obj("PathFollower", car).AddComponent<NavMeshAgent>();
        var body = Obj("Body", car);
        Box(body, 2, 1.5f, 4);
        body.AddComponent<Rigidbody>().mass = 200000;
        body.AddComponent<TrafficObstacleID>();
        var wheels = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
            wheels[i] = Obj("Wheel" + i, body, i % 2 == 0 ? -1 : 1, -0.5f, i < 2 ? 1.5f : -1.5f).AddComponent<WheelCollider>();
        var ai = body.AddComponent<TrafficAI>();
        // The AI is left disabled, so the engine sends it no Start or Update messages until
        // something enables it.
        ai.enabled = false;
        ai.Pathfollower = agent;
        ai.SteeringWheels = new[] { wheels[0], wheels[1] };
        ai.PoweredWheels = new[] { wheels[2], wheels[3] };
        // The rear wheels, left then right, serve as the left and right wheel examples.
        ai.LeftWheelExample = wheels[2].transform;
        ai.RightWheelExample = wheels[3].transform;
        ai.AvoidenceComponent = Obj("Avoidance", body, 0, 0, 2).AddComponent<PlayerAvoidence>();
        var trigger = Obj("Trigger", body, 0, 0, 3);
        Box(trigger, 2, 2, 2, true);
        ai.BrakeTrigger = trigger.AddComponent<CarTriggers>();
        // This is set explicitly so this brake trigger differs from the crossing vehicle's
        // trigger, which has IsCrossroadTraffic true.
        ai.BrakeTrigger.IsCrossroadTraffic = false;
        return car;
    }

    /// <summary>Every piece prefab, the start first: the start, eight straights (the eighth the hill transition),
    /// the turns, the hill pieces, the finish.</summary>
    static GameObject[] Pieces(GameObject vehicle) => new[]
    {
        Start(),
        Piece("Straight1", "S1", Type.StraightPiece, false, 0, 0, 20),
        Piece("Straight2", "S2", Type.StraightPiece, false, 0, 0, 20),
        Piece("Straight3", "S3", Type.StraightPiece, false, 0, 0, 20),
        Piece("Straight4", "S4", Type.StraightPiece, false, 0, 0, 20),
        Piece("Straight5", "S5", Type.StraightPiece, false, 0, 0, 20),
        CrossRoad(vehicle),
        Drainage(),
        Piece("HillStart", "HT", Type.StraightPiece, true, 0, 5, 20),
        Piece("TurnLeft", "TL", Type.TurnLeftPiece, false, -10, 0, 10, -90),
        Piece("TurnRight", "TR", Type.TurnRightPiece, false, 10, 0, 10, 90),
        Piece("HillRoad", "HS", Type.StraightPiece, true, 0, 5, 20),
        Piece("HillLeft", "HL", Type.TurnLeftPiece, true, -10, 5, 10, -90),
        Piece("HillRight", "HR", Type.TurnRightPiece, true, 10, 5, 10, 90),
        Finish(),
    };

    /// <summary>
    /// Fills the RoomBehavior lists of the pieces with the prefabs of the other set: a prefab's reference
    /// to its own root would point at the copy, as in the engine, so each set names its twin.
    /// </summary>
    static void Link(GameObject[] pieces, GameObject[] lists)
    {
        // The indices follow the order of Pieces. Index 0 is the start; 1 to 8 are the straights
        // (Straight1 to Straight5, CrossRoad, Drainage, HillStart); 9 and 10 are the flat turns;
        // 11 to 13 are the hill road and hill turns; 14 is the finish. Reordering Pieces breaks
        // these lists.
        foreach (var piece in pieces)
        {
            var room = piece.GetComponent<RoomBehavior>();
            // Only the finish lacks a RoomBehavior, because Piece does not build it, so it gets
            // none of these lists.
            if (room == null) continue;
            room.AllStartingRooms = new[] { lists[0] };
            // The range 1..9 excludes its end, so the eight pieces at indices 1 to 8 become the
            // straight rooms, and each piece gets its own new array.
            room.AllStraightRooms = lists[1..9];
            room.AllLeftTurns = new[] { lists[9] };
            room.AllRightTurns = new[] { lists[10] };
            room.AllHillRoads = new[] { lists[11] };
            room.AllHillLeftTurns = new[] { lists[12] };
            room.AllHillRightTurns = new[] { lists[13] };
            room.AllFinishRooms = new[] { lists[14] };
        }
    }

    /// <summary>Builds the scene into the engine stand-in; the mod starts with the first frame.</summary>
    public static void Build(int serverPort, bool multiplayer)
    {
        var vehicle = CrossVehicle();
        // Pieces runs twice, building two identical sets that share one crossing-vehicle prefab;
        // the two Link calls then make each set's lists name the other set's prefabs.
        GameObject[] pieces = Pieces(vehicle), twins = Pieces(vehicle);
        Link(pieces, twins);
        Link(twins, pieces);
        GameObject start = pieces[0], left = pieces[9], right = pieces[10], hill = pieces[11], hillLeft = pieces[12], hillRight = pieces[13], finish = pieces[14];
        var straights = pieces[1..9];
        var car = TrafficCar();
        // MakePrefab takes both piece sets, the traffic car and the crossing vehicle out of the
        // scene. They are then never found, started or updated, and serve only as originals to
        // copy.
        foreach (var prefab in new[] { car, vehicle }) Engine.MakePrefab(prefab);
        foreach (var piece in pieces.Concat(twins)) Engine.MakePrefab(piece);

        // In multiplayer, IsSingleplayer is cleared on the timer triggers of both start prefabs,
        // so copies made from either one carry the change.
        if (multiplayer)
            foreach (var trigger in start.GetComponentsInChildren<TimerTrigger>().Concat(twins[0].GetComponentsInChildren<TimerTrigger>()))
                trigger.IsSingleplayer = false;
        var roomParent = Obj("RoomParent");
        // The only piece placed at build time is a copy of the start prefab, under RoomParent,
        // which PreCalculate receives below as TheRoomParent.
        Object.Instantiate(start).transform.SetParent(roomParent.transform);
        var trafficParent = Obj("Traffic");

        var player = Obj("Player_Human", null, 0, 0, -10);
        Box(player, 1, 2, 1);
        var spot = Obj("Spotlight", Obj("steer_Jnt", Obj("Frame_Jnt", Obj("root_Jnt", Obj("BikeModel", player)))));
        spot.AddComponent<Light>();
        // The networked player is added only in multiplayer, 4 behind the human player.
        if (multiplayer) Box(Obj("Player_Networked", null, 0, 0, -14), 1, 2, 1);

        // Light1 and Light2 must exist under these names before the GameObject.Find calls that
        // hand them to PreCalculate.
        Obj("Light1").AddComponent<Light>();
        Obj("Light2").AddComponent<Light>();
        var water = Obj("Water", null, 0, -2, 0);

        var mainCamera = Obj("MainCamera", null, 0, 3, -16);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraBlur>().postprocessMaterial = new Material { name = "Blur" };
        var spawnerCamera = Obj("SpawnerCamera", null, 0, 20, 0);
        spawnerCamera.AddComponent<Camera>().orthographicSize = 100;
        var editorCamera = Obj("EditorCamera");
        var zoomable = Obj("ZoomableCamera", editorCamera, 0, 0, -30);
        zoomable.AddComponent<Camera>();
        // The depth camera, 500 above the origin, renders into this 64 by 64 texture;
        // TerrainMorphing receives the same texture and camera.
        var heightTexture = new RenderTexture(64, 64, 0) { name = "RenderTextureHeight" };
        var depthCamera = Obj("DepthCamera", null, 0, 500, 0).AddComponent<Camera>();
        depthCamera.targetTexture = heightTexture;
        depthCamera.gameObject.AddComponent<CameraDepth>().postprocessMaterial = new Material { name = "Depth" };

        var seedInput = Ui<Text>("SeedInput");
        var roomCount = Ui<Text>("RoomCount");
        var seedResult = Ui<InputField>("SeedResult");
        var trafficStatus = Ui<Text>("TrafficStatus");
        var menuCanvas = Obj("MenuCanvas");
        var primaryCanvas = Obj("PrimaryCanvas");
        var secondaryCanvas = Obj("SecondaryCanvas");
        var seedOutput = Ui<InputField>("SeedOutput");
        var blockType = Ui<Dropdown>("BlockType");
        var timerText = Ui<InputField>("TimerText");
        timerText.gameObject.AddComponent<Image>();
        var seedButtons = new Text[10];
        // Ten buttons, named SeedButton1 to SeedButton10, go to the client as one array.
        for (int i = 0; i < 10; i++) seedButtons[i] = Ui<Text>("SeedButton" + (i + 1));
        var refreshTimer = Ui<InputField>("RefreshTimer");
        var heightPreview = Ui<RawImage>("HeightPreview");

        // The editor switch runs before PreCalculate, so that its Shift+R sees the code before the reset.
        var menu = Obj("Menu").AddComponent<PauseDetection>();
        var enabler = Obj("EditorSwitch").AddComponent<CreationEnabler>();
        var precalculate = Obj("Precalculate");
        var pre = precalculate.AddComponent<PreCalculate>();
        var waypoints = precalculate.AddComponent<AllWayPoints>();
        var client = Obj("Client").AddComponent<Client>();
        // The client connects over loopback to the port from --server-port, which defaults to
        // 7778, the same default as the code-sharing server.
        client.ip = "127.0.0.1";
        client.port = serverPort;
        client.Seedbuttons = seedButtons;
        client.Rtimer = refreshTimer;
        // Client and PreCalculate reference each other: m_PreCal here, TheClient below.
        client.m_PreCal = pre;

        // PreCalculate gets only the first set of piece prefabs; the twin set is reached through
        // their RoomBehavior lists.
        pre.TrackPieces = pieces;
        pre.TheRoomParent = roomParent;
        pre.TheClient = client;
        pre.textField = seedInput;
        pre.SpawnNumSettings = roomCount;
        pre.GenSeedResults = seedResult;
        pre.Light1 = GameObject.Find("Light1");
        pre.Light2 = GameObject.Find("Light2");
        pre.Water = water.transform;
        pre.TimeofDay1 = new Material { name = "TimeofDay1" };
        pre.TimeofDay2 = new Material { name = "TimeofDay2" };

        waypoints.TrafficSpawnStatus = trafficStatus;
        // Each starting-point array has one slot, left null.
        waypoints.StartingPoints = new Transform[1];
        waypoints.OncomingStartingPoints = new Transform[1];
        waypoints.GenerationStatus = pre;
        waypoints.CarPrefabs = new[] { car };
        waypoints.CarSpawnParent = trafficParent;

        var trackCreation = Obj("TrackCreation");
        // The object is made inactive before TrackCreation is added, so the editor gets no Start
        // or Update while it stays inactive. CreationEnabler holds this object below as
        // CreationObject.
        trackCreation.SetActive(false);
        var editor = trackCreation.AddComponent<TrackCreation>();
        editor.EditorCamera = editorCamera.transform;
        editor.ZoomableCamera = zoomable.transform;
        editor.StartBlock = start;
        // Since straights holds indices 1 to 8 of Pieces, straights[0] to [7] are Straight1 to
        // Straight5, CrossRoad, Drainage and HillStart. So NarrowRoads is Straight1, Straight2 and
        // the flat turns; WideRoads holds Straight3, Straight4 and CrossRoad; DrainageDitch and
        // NarrowDrain hold Drainage and Straight5; Tunnels pairs HillStart with HillRoad.
        editor.NarrowRoads = new[] { straights[0], straights[1], left, right, finish };
        editor.WideRoads = new[] { straights[2], straights[3], straights[5], finish };
        editor.DrainageDitch = new[] { straights[6], straights[4], finish };
        editor.NarrowDrain = new[] { straights[4], straights[6] };
        editor.Tunnels = new[] { straights[7], hill };
        editor.Pipes = new[] { hillLeft, hillRight };
        editor.BossJumps = new[] { hill, finish };
        editor.SeedOutput = seedOutput;
        editor.BlockTypeSelect = blockType;
        editor.Seed.Add(" ");
        // Any dropdown change calls ChangeOnButton; the selected index is not passed on.
        blockType.onValueChanged = value => editor.ChangeOnButton();

        // Menu and editor switch reference each other: TrackEditorSwitch here, and SeedMenu below
        // points back at the menu.
        menu.MenuCanvas = new[] { menuCanvas };
        menu.SpawnerCamera = spawnerCamera;
        menu.TrackEditorSwitch = enabler;
        enabler.EditorCamera = editorCamera;
        enabler.PrimaryCanvas = primaryCanvas;
        enabler.SecondaryCanvas = secondaryCanvas;
        enabler.AWP = waypoints;
        enabler.PreC = pre;
        enabler.SeedMenu = menu;
        enabler.CreationObject = trackCreation;

        var timer = Obj("Timer").AddComponent<EventTimer>();
        timer.TimerString = timerText;
        // The timer writes its text into TimerText, the InputField that also carries an Image.
        timer.Countdown = true;

        var terrain = Obj("Terrain").AddComponent<Terrain>();
        terrain.terrainData = new TerrainData { heightmapResolution = 33, name = "TerrainData" };
        var morphing = terrain.gameObject.AddComponent<TerrainMorphing>();
        morphing.DepthCamera = depthCamera;
        morphing.LevelTerrain = terrain;
        morphing.RenderTextureHeight = heightTexture;
        morphing.testImage = heightPreview;

        Obj("FerrisWheel", null, 200, 40, 0).AddComponent<FerrisWheel>();
        // Two ferris wheels stand 200 to either side of the origin at height 40; the one at x -200
        // has flipedwheels set.
        var flipped = Obj("FerrisWheelFlipped", null, -200, 40, 0).AddComponent<FerrisWheel>();
        flipped.flipedwheels = true;
        Obj("Sky").AddComponent<FollowCamera>();
        Obj("PlayerMarker").AddComponent<FollowPlayer>();
        Obj("Shadows").AddComponent<TwoSidedShadow>();
        Obj("LevelSaver").AddComponent<LevelSaver>();

        var car1 = Obj("Car1", null, 5, 0, 0);
        Box(car1, 2, 2, 4);
        var car1Move = car1.AddComponent<CarMove>();
        car1Move.IsRoaming = true;
        // Car1's brake zone is a separate trigger object, not a child of the car, at (2, 0, 20):
        // the forward lane at the far end of a piece starting at the origin.
        var brakeZone = Obj("BrakeZone", null, 2, 0, 20);
        Box(brakeZone, 4, 3, 4, true);
        car1Move.Braking = brakeZone.AddComponent<CarTrigger>();

        var route = Obj("Car2Route", null, 100, 0, 100);
        var car2 = Obj("Car2", route);
        Box(car2, 2, 2, 4);
        // Car2's four waypoints are children of its route, so they form a 20 by 20 square in route
        // coordinates, (0,0), (20,0), (20,20) and (0,20). In the world that square runs from (100,
        // 0, 100) to (120, 0, 120).
        car2.AddComponent<CarMove>().Waypoints = new[]
        {
            Obj("Car2Point1", route, 0, 0, 0).transform, Obj("Car2Point2", route, 20, 0, 0).transform,
            Obj("Car2Point3", route, 20, 0, 20).transform, Obj("Car2Point4", route, 0, 0, 20).transform,
        };
        var guide = Obj("Guide", null, 125, 0, 110);
        var guideAgent = guide.AddComponent<NavMeshAgent>();
        // The guide's agent has speed 0 and a destination at x 200 on the guide's own z;
        // Pathfollower links this agent to Car2.
        guideAgent.speed = 0;
        guideAgent.destination = new Vector3(200, 0, 110);
        var follower = guide.AddComponent<Pathfollower>();
        follower.PathfollowerController = guideAgent;
        follower.Car = car2.transform;
        // LoadScene comes last so that, after all the wiring, every scene component's serialized
        // strings, arrays and lists that are still null become empty, as MakePrefab already did
        // for the prefabs.
        Engine.LoadScene();
    }
}
