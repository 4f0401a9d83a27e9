/*
 * Records a built track as a seed string and rebuilds tracks from one. While no seed is fixed,
 * each frame it re-collects every ObjectID in reverse find order. Once a finish block is
 * registered, it writes their GOIDs plus trailing tags into Seed, fixes the seed on the next frame
 * and hands it to the client. CreateFromSeedV2 clears the track, and Update then chains pieces at
 * each previous piece's SnapPoint as SeedArray lists them. Tags RT0, TD1 and TD2 turn off car
 * spawning or pick one of two lighting setups.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ModTool.Interface;
using UnityEngine.UI;

public class PreCalculate : ModBehaviour
{
    public int CurrMaxRooms;
    public void Start()
    {
        CurrMaxRooms = MaxRooms + 2;
    }
    /// <summary>
    /// When more RoomBehavior components than this sit under the room parent, Update clears
    /// PrecalculateBool; for example, with 50 this happens at 51.
    /// </summary>
    public int MaxRooms = 50;
    public string[] AllGOIds;

    public float SpawnTimer;

    public GameObject TheRoomParent;

    public GameObject StartingRoom;

    public List<RoomBehavior> SpawnedRooms = new List<RoomBehavior>();

    public List<ObjectID> SpawnedRoomIds = new List<ObjectID>();

    public string Seed;

    public bool GeneratedSeed;

    public bool GenerateFromSeed;

    public bool FullSeed = false;

    public GameObject[] TrackPieces;

    public List<string> SeedArray = new List<string>();
    public List<string> GeneratedSeedArray = new List<string>();

    public string SeedInput;
    public int CurrSeedArrayIndex = 0;

    private GameObject SpawnedTP;
    public Text textField;
    public Text SpawnNumSettings;
    public InputField GenSeedResults;
    public InputField SeedLoader;
    public int number = 50;

    public int RngChance;

    public Client TheClient;

    public float FailTimer;

    public GameObject FinishBlock;
    public bool PrecalculateBool = true;
    public bool PreCalculateOnReset = false;

    public bool SpawnFromSeedV2 = false;
    public GameObject CurrentSpawnedRoom;
    public GameObject PreviousSpawnedRoom;

    private List<ObjectID> previousIDs = new List<ObjectID>();
    public Material TimeofDay1;
    [SerializeField]
    private int TimeRandomizer;
    public Material TimeofDay2;
    public GameObject Light1;
    public GameObject Light2;
    public Transform Water;

    private Light bikeLight;
    public void SetMaxRooms()
    {
        // Text that is not a number leaves MaxRooms unchanged, though TryParse still writes 0 into
        // number.
        if(Int32.TryParse(SpawnNumSettings.text, out number))
        {
            MaxRooms = number;
        }
    }
    public void ManualSeed()
    {
        SeedInput = string.Empty;
        SeedInput = textField.text;
        CreateFromSeedV2();
    }
    public void CreateFromSeedV2()//should be easiest way to create from seed
    {
        // At least two space-separated entries are needed; empty text or a single word does
        // nothing. "A B" splits into 2 entries and proceeds.
        if (SeedInput.Split(' ').ToList().Count >= 2)
        {
            CurrSeedArrayIndex = 0;
            GenerateFromSeed = true;
            GeneratedSeed = false;
            // Reading starts at entry 1, so entry 0 is never matched, and the first piece is
            // always TrackPieces[0] placed at the origin.
            CurrSeedArrayIndex = 1;
            // Every piece now, also one spawned after SpawnedRoomIds was last collected.
            foreach (ObjectID ID in FindObjectsOfType<ObjectID>())
            {
                Destroy(ID.gameObject);
            }
            foreach (Transform child in GameObject.Find("RoomParent").transform)
            {
                Destroy(child.gameObject);
            }
            FinishBlock = null;
            StartingRoom = Instantiate(TrackPieces[0], Vector3.zero, Quaternion.identity) as GameObject;
            StartingRoom.GetComponent<RoomBehavior>().enabled = false;
            CurrMaxRooms = SeedArray.Count;
            PreviousSpawnedRoom = StartingRoom;
            CurrentSpawnedRoom = StartingRoom;
            SpawnFromSeedV2 = true;
            // SeedArray is replaced after the flag is set; both take effect together on the next
            // Update.
            SeedArray = SeedInput.Split(' ').ToList();
        }
    }

    private void FixedUpdate()
    {
    }

    private void Update()
    {
        if(GameObject.Find("Player_Human") != null)
        {
            // Every named child along this path must exist, or the lookup throws before the light
            // is reached.
            bikeLight = GameObject.Find("Player_Human").transform.Find("BikeModel").transform.Find("root_Jnt").transform.Find("Frame_Jnt").transform.Find("steer_Jnt").transform.Find("Spotlight").GetComponent<Light>();
            // The spotlight is on whenever either the loaded seed or the generated seed contains
            // TD2.
            if (SeedArray.Contains("TD2") || GeneratedSeedArray.Contains("TD2"))
            {
                bikeLight.enabled = true;
            }
            else
            {
                bikeLight.enabled = false;
            }
        }
        if (SpawnFromSeedV2)
        {
            // Prefabs are tried in array order each frame. For each prefab, copies are placed for
            // as long as the current entry equals its GOID, so a frame can place several pieces
            // and the rest follow on later frames. With "X A A B" and pieces [X, A, B], prefab A
            // places two, B places one, and the last entry ends spawning.
            foreach (GameObject TP in TrackPieces)
            {
                // Tag entries RT0, TD1 and TD2 never match a prefab here, even if a prefab carries
                // that GOID.
                while (TP.GetComponent<ObjectID>().GOID == SeedArray[CurrSeedArrayIndex] && SeedArray[CurrSeedArrayIndex] != "RT0" && SeedArray[CurrSeedArrayIndex] != "TD1" && SeedArray[CurrSeedArrayIndex] != "TD2")
                {
                    PreviousSpawnedRoom = CurrentSpawnedRoom;
                    // If the previous piece has no SnapPoint, no new piece is made for this entry;
                    // the same piece is parented again and the index still advances.
                    if (PreviousSpawnedRoom.transform.Find("SnapPoint") != null)
                    {
                        CurrentSpawnedRoom = Instantiate(TP, PreviousSpawnedRoom.transform.Find("SnapPoint").position, PreviousSpawnedRoom.transform.Find("SnapPoint").rotation) as GameObject;
                    }
                    if (CurrentSpawnedRoom.GetComponent<RoomBehavior>() != null)
                    {
                        CurrentSpawnedRoom.GetComponent<RoomBehavior>().enabled = false;
                    }
                    CurrentSpawnedRoom.transform.SetParent(GameObject.Find("RoomParent").transform);
                    // On the last entry the index stays put, the loop breaks and seed spawning
                    // ends, so it cannot run past the list or place the last piece again.
                    if (CurrSeedArrayIndex != SeedArray.Count - 1)
                    {
                        CurrSeedArrayIndex++;
                    }
                    else
                    {
                        SpawnFromSeedV2 = false;
                        break;
                    }
                }

                // RT0 turns off car spawning on this object's AllWayPoints.
                if (SeedArray.Contains("RT0"))
                {
                    GetComponent<AllWayPoints>().CanSpawnCar = false;
                }
                // Each time tag applies only when the other is absent, so a seed holding both TD1
                // and TD2 changes neither the lighting nor the lights.
                if (SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                {
                    RenderSettings.skybox = TimeofDay1;

                    Color Skycolor;
                    if (ColorUtility.TryParseHtmlString("#8292BA", out Skycolor))
                        RenderSettings.ambientSkyColor = Skycolor;

                    Color EquatorColor;
                    if (ColorUtility.TryParseHtmlString("#9D8AA3", out EquatorColor))
                        RenderSettings.ambientEquatorColor = EquatorColor;


                    Color GroundColor;
                    if (ColorUtility.TryParseHtmlString("#2A2733", out GroundColor))
                        RenderSettings.ambientGroundColor = GroundColor;
                    Light1.SetActive(true);
                    Light2.SetActive(false);
                    if (bikeLight != null)
                    {
                        bikeLight.enabled = false;
                    }
                }
                if (SeedArray.Contains("TD2") && !SeedArray.Contains("TD1"))
                {
                    RenderSettings.skybox = TimeofDay2;

                    Color Skycolor;
                    if (ColorUtility.TryParseHtmlString("#1B2A49", out Skycolor))
                        RenderSettings.ambientSkyColor = Skycolor;

                    Color EquatorColor;
                    if (ColorUtility.TryParseHtmlString("#111F29", out EquatorColor))
                        RenderSettings.ambientEquatorColor = EquatorColor;


                    Color GroundColor;
                    if (ColorUtility.TryParseHtmlString("#0C0B09", out GroundColor))
                        RenderSettings.ambientGroundColor = GroundColor;
                    Light1.SetActive(false);
                    Light2.SetActive(true);
                    if (bikeLight != null)
                    {
                        bikeLight.enabled = true;
                    }
                }
                // Once the latest placed piece has a FinishID, seed spawning stops even if entries
                // remain.
                if (CurrentSpawnedRoom.GetComponent<FinishID>())
                {
                    SpawnFromSeedV2 = false;
                }
            }
            // An entry that names no piece, such as a tag before the end, is passed over.
            if (!TrackPieces.Any(TP => TP.GetComponent<ObjectID>().GOID == SeedArray[CurrSeedArrayIndex]) && CurrSeedArrayIndex != SeedArray.Count - 1)
            {
                CurrSeedArrayIndex++;
            }
        }

        // FailTimer counts only while a finish block exists and no seed is fixed; past one second
        // it forces the reset below.
        if (!GeneratedSeed && FinishBlock != null)
        {
            FailTimer += Time.deltaTime;
        }
        else
        {
            FailTimer = 0;
        }
        // RngChance cycles through 1 to 10: Repeat turns 10 back into 0, and one is then added.
        RngChance = (int)Mathf.Repeat(RngChance, 10);
        RngChance++;
        // The start piece is found again by its GameController tag every frame, replacing the
        // reference set earlier, and is renamed each time.
        StartingRoom = GameObject.FindWithTag("GameController");
        StartingRoom.name = "StartingLine";
        GenSeedResults.text = Seed;
        // Shift+R works only after a seed is fixed; the timeout can fire whenever a finish block
        // exists without one.
        if ((Input.GetKey("left shift") && Input.GetKeyDown("r") && GeneratedSeed) || FailTimer > 1)
        {
            SeedInput = string.Empty;
            SeedArray.Clear();
            CurrMaxRooms = MaxRooms + 2;
            FinishBlock = null;
            Destroy(StartingRoom);
            foreach (Transform child in TheRoomParent.transform)
            {
                Destroy(child.gameObject);
            }
            StartingRoom = Instantiate(TrackPieces[0], Vector3.zero, Quaternion.identity) as GameObject;
            StartingRoom.GetComponent<RoomBehavior>().enabled = false;
            StartingRoom.GetComponentInChildren<RoomBehavior>().enabled = true;
            StartingRoom.GetComponentInChildren<RoomBehavior>().CanSpawnRoom = true;
            StartingRoom.GetComponentInChildren<RoomBehavior>().SpawnedRoom = null;
            StartingRoom.GetComponentInChildren<RoomBehavior>().EnteredRoom = false;
            StartingRoom.GetComponentInChildren<RoomBehavior>().NewSpawnedRoom = false;
            GenerateFromSeed = false;
            GeneratedSeed = false;
            FullSeed = false;
            FailTimer = 0;
            // PrecalculateBool is set again only when PreCalculateOnReset is on; otherwise it
            // keeps its value.
            if (PreCalculateOnReset)
            {
                PrecalculateBool = true;
            }
        }
        // The piece lists are rebuilt every frame until the seed is fixed, then keep their last
        // contents.
        if (!GeneratedSeed)//generate seed
        {

            SpawnedRooms = TheRoomParent.GetComponentsInChildren<RoomBehavior>().ToList();
            SpawnedRoomIds = FindObjectsOfType<ObjectID>().ToList();
        }
        // The split is taken before this frame's appends, so the count check below sees last
        // frame's seed.
        GeneratedSeedArray = Seed.Split(' ').ToList();
        if (TheRoomParent == null)
        {
            TheRoomParent = GameObject.Find("RoomParent");
        }
        if (!GeneratedSeed)
        {
            // The fresh list is reversed once per frame; after the seed is fixed the list is
            // neither rebuilt nor reversed again.
            SpawnedRoomIds.Reverse();
        }
        // Integer Range excludes its maximum, so draws are 0 to 6: 0 to 5 pick TD1 and 6 picks
        // TD2.
        TimeRandomizer = UnityEngine.Random.Range(0, 7);
        for (int i = 0; i < SpawnedRoomIds.Count; i++)
        {
            if (FinishBlock != null)
            {
                // With pieces A and B: the first frame splits an empty Seed into 1 entry, which is
                // not more than 2, so "A B " is written. The next frame splits it into 3 entries,
                // which fixes the seed.
                if (GeneratedSeedArray.Count > SpawnedRoomIds.Count && !GeneratedSeed)
                {
                    GeneratedSeed = true;
                    // Drops the trailing space left by the last append.
                    Seed = Seed.Substring(0, Seed.Length - 1);
                    TheClient.OutgoingSeed = Seed;
                    // The water height comes from the TerrainPos child of the last entry in the
                    // reversed list.
                    Water.position = new Vector3(0, SpawnedRoomIds[SpawnedRoomIds.Count-1].transform.Find("TerrainPos").transform.position.y, 0);
                }
                if (!GeneratedSeed)
                {
                    Seed = Seed + SpawnedRoomIds[i].GetComponentInChildren<ObjectID>().GOID + " ";
                    // At the finish piece, tags are added. A random TD1 or TD2 is chosen only when
                    // not spawning from a seed and the loaded seed has no time tag; otherwise the
                    // loaded seed's RT0, TD1 and TD2 are carried over.
                    if ((bool)SpawnedRoomIds[i].GetComponentInChildren<FinishID>())
                    {
                        if (TimeRandomizer <= 5 && !SpawnFromSeedV2 && !SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                        {
                            RenderSettings.skybox = TimeofDay1;

                            Color Skycolor;
                            if (ColorUtility.TryParseHtmlString("#8292BA", out Skycolor))
                                RenderSettings.ambientSkyColor = Skycolor;

                            Color EquatorColor;
                            if (ColorUtility.TryParseHtmlString("#9D8AA3", out EquatorColor))
                                RenderSettings.ambientEquatorColor = EquatorColor;


                            Color GroundColor;
                            if (ColorUtility.TryParseHtmlString("#2A2733", out GroundColor))
                                RenderSettings.ambientGroundColor = GroundColor;
                            Light1.SetActive(true);
                            Light2.SetActive(false);
                            if (bikeLight != null)
                            {
                                bikeLight.enabled = false;
                            }
                            Seed += "TD1 ";
                        }
                        if (TimeRandomizer > 5 && !SpawnFromSeedV2 && !SeedArray.Contains("TD1") && !SeedArray.Contains("TD2"))
                        {
                            RenderSettings.skybox = TimeofDay2;

                            Color Skycolor;
                            if (ColorUtility.TryParseHtmlString("#1B2A49", out Skycolor))
                                RenderSettings.ambientSkyColor = Skycolor;

                            Color EquatorColor;
                            if (ColorUtility.TryParseHtmlString("#111F29", out EquatorColor))
                                RenderSettings.ambientEquatorColor = EquatorColor;


                            Color GroundColor;
                            if (ColorUtility.TryParseHtmlString("#0C0B09", out GroundColor))
                                RenderSettings.ambientGroundColor = GroundColor;
                            Light1.SetActive(false);
                            Light2.SetActive(true);
                            if (bikeLight != null)
                            {
                                bikeLight.enabled = true;
                            }
                            Seed += "TD2 ";
                        }
                        if (SeedArray.Contains("RT0"))
                        {
                            Seed += "RT0 ";
                        }
                        if (SeedArray.Contains("TD1"))
                        {
                            Seed += "TD1 ";
                        }
                        if (SeedArray.Contains("TD2"))
                        {
                            Seed += "TD2 ";
                        }
                    }
                }
            }
        }
        // Without a finish block the seed is emptied each frame, so it is built from scratch once
        // one appears.
        if (FinishBlock == null)
        {
            Seed = string.Empty;
        }
        // Any room whose SpawnedRoom is null gets this object assigned, so none stays null after
        // this pass.
        for (int e = 0; e < SpawnedRooms.Count; e++)
        {
            if (SpawnedRooms[e].SpawnedRoom == null)
            {
                SpawnedRooms[e].SpawnedRoom = gameObject;
            }
        }

        if (SpawnedRooms.Count > MaxRooms)
        {
            PrecalculateBool = false;
        }
    }
}
