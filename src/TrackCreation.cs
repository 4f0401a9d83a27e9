/*
 * Lets the player build a track by chaining block prefabs, each snapped to the "SnapPoint" child
 * of the last placed piece, and builds a seed string from the pieces' GOIDs. A preview copy of the
 * chosen prefab waits at the current snap point: the dropdown picks a category through
 * ChangeOnButton, the wheel steps through it, middle click places a copy of the preview and right
 * click removes the last piece. SpawnedBlocks and Seed grow and shrink together, one entry per
 * piece. LateUpdate works out the camera's target and angles, and Update applies them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ModTool.Interface;

public class TrackCreation : ModBehaviour
{
    public Transform EditorCamera;
    public Transform ZoomableCamera;
    public GameObject StartBlock;
    public GameObject PreviewBlock;

    /// <summary>
    /// Prefab lists per category, in dropdown order 0 to 6.
    /// </summary>
    public GameObject[] NarrowRoads;
    public GameObject[] WideRoads;
    public GameObject[] DrainageDitch;
    public GameObject[] NarrowDrain;
    public GameObject[] Tunnels;
    public GameObject[] Pipes;
    public GameObject[] BossJumps;

    public InputField SeedOutput;
    public Dropdown BlockTypeSelect;

    public List<GameObject> EveryBlock = new List<GameObject>();
    public List<GameObject> SpawnedBlocks = new List<GameObject>();

    public int BlockIndex;

    /// <summary>
    /// Cumulative seed per placed piece: entry i holds the GOIDs of pieces 0 to i, so undoing a
    /// piece just drops the last entry.
    /// </summary>
    public List<string> Seed = new List<string>();

    private Vector3 CamPos;
    private Vector3 CamRot;

    private bool TimeOfDayChange = false;
    public void TimeChange() {
        TimeOfDayChange = !TimeOfDayChange;
    }

    public void ChangeOnButton() //Triggered on change for the dropdown
    {        
        // Values outside 0 to 6 leave EveryBlock as it was.
        if (BlockTypeSelect.value == 0)
        {
            EveryBlock = NarrowRoads.ToList();
        }
        if (BlockTypeSelect.value == 1)
        {
            EveryBlock = WideRoads.ToList();
        }
        if (BlockTypeSelect.value == 2)
        {
            EveryBlock = DrainageDitch.ToList();
        }
        if (BlockTypeSelect.value == 3)
        {
            EveryBlock = NarrowDrain.ToList();
        }
        if (BlockTypeSelect.value == 4)
        {
            EveryBlock = Tunnels.ToList();
        }
        if (BlockTypeSelect.value == 5)
        {
            EveryBlock = Pipes.ToList();
        }
        if (BlockTypeSelect.value == 6)
        {
            EveryBlock = BossJumps.ToList();
        }        

        // The preview is rebuilt from the first prefab of the new category at the last piece's
        // snap point, so SpawnedBlocks must not be empty here.
        BlockIndex = 0;
        Destroy(PreviewBlock);
        PreviewBlock = null;
        PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
        if (PreviewBlock.GetComponent<RoomBehavior>() != null)
        {
            PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
        }
    }

    /// <summary>
    /// Clears both lists and moves the preview to the origin without destroying placed pieces; an
    /// empty SpawnedBlocks is what makes OnEnable rebuild the start piece the next time it runs.
    /// </summary>
    public void ResetEditor()
    {
        if (GameObject.Find("StartingLine") != null)
        {
            Destroy(GameObject.Find("StartingLine"));
        }
        if (PreviewBlock != null)
        {
            PreviewBlock.transform.position = Vector3.zero;
            PreviewBlock.transform.eulerAngles = Vector3.zero;
        }

        EveryBlock = NarrowRoads.ToList();

        CamPos = Vector3.zero;
        CamRot.x = EditorCamera.eulerAngles.x;
        CamRot.y = EditorCamera.eulerAngles.y;

        Seed.Clear();
        Seed.Add(" ");

        SpawnedBlocks.Clear();        
    }

    void OnEnable()
    {
        // Runs before Start on the first enable, and on later enables only when the lists were
        // emptied, such as by ResetEditor.
        if (SpawnedBlocks.Count == 0)
        {
            // Pieces from an earlier session are cleared from RoomParent before the new start
            // piece is added.
            foreach (Transform child in GameObject.Find("RoomParent").transform)
            {
                Destroy(child.gameObject);
            }           

            SpawnedBlocks.Add(Instantiate(StartBlock, Vector3.zero, Quaternion.identity) as GameObject);
            SpawnedBlocks[0].GetComponent<RoomBehavior>().enabled = false;
            SpawnedBlocks[0].GetComponent<CityStartingWaypoints>().enabled = false;
            SpawnedBlocks[0].transform.SetParent(GameObject.Find("RoomParent").transform);

            // Seed starts with the start piece's GOID followed by a space; every later piece
            // appends to this. On the first enable Start has not yet added its entry.
            if (Seed.Count == 0)
            {
                Seed.Add(" ");
            }
            Seed[Seed.Count - 1] = SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<ObjectID>().GOID + " ";

            Destroy(PreviewBlock);
            PreviewBlock = null;
            PreviewBlock = Instantiate(NarrowRoads[0], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            PreviewBlock.GetComponent<RoomBehavior>().enabled = false;

            // Resets the browser to narrow roads at index 0, which also replaces the preview made
            // just above.
            BlockTypeSelect.value = 0;
            ChangeOnButton();
        }
    }

    void Start()
    {
        if (GameObject.Find("StartingLine") != null)
        {
            Destroy(GameObject.Find("StartingLine"));
        }
        if (PreviewBlock != null)
        {
            PreviewBlock.transform.position = Vector3.zero;
            PreviewBlock.transform.eulerAngles = Vector3.zero;
        }

        EveryBlock = NarrowRoads.ToList();

        CamPos = Vector3.zero;
        CamRot.x = EditorCamera.eulerAngles.x;
        CamRot.y = EditorCamera.eulerAngles.y;

        Seed.Clear();
        Seed.Add(" ");

        SpawnedBlocks.Clear();


        // This also removes the start piece OnEnable placed under RoomParent, so only the one made
        // below remains.
        foreach (Transform child in GameObject.Find("RoomParent").transform)
        {
            Destroy(child.gameObject);
        }

        SpawnedBlocks.Add(Instantiate(StartBlock, Vector3.zero, Quaternion.identity) as GameObject);
        SpawnedBlocks[0].GetComponent<RoomBehavior>().enabled = false;
        SpawnedBlocks[0].GetComponent<CityStartingWaypoints>().enabled = false;
        SpawnedBlocks[0].transform.SetParent(GameObject.Find("RoomParent").transform);

        Seed[Seed.Count - 1] = SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<ObjectID>().GOID + " ";

        Destroy(PreviewBlock);
        PreviewBlock = null;
        PreviewBlock = Instantiate(EveryBlock[0], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
        PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
    }

    void LateUpdate()
    {
        // The camera targets the centre of the first Renderer found under the preview.
        Vector3 center = PreviewBlock.GetComponentInChildren<Renderer>().bounds.center;
        Vector3 zoom = ZoomableCamera.localPosition;

        // Clamping happens before this frame's scroll step, so a step can overshoot for one frame:
        // -6 plus 2 gives -4, which is pulled back to -6 the next frame.
        zoom.z = Mathf.Clamp(zoom.z, -120, -6);

        // Moves at up to 250 units per second horizontally and 150 vertically.
        CamPos.x = Mathf.MoveTowards(EditorCamera.position.x, center.x, Time.deltaTime * 250);
        CamPos.y = Mathf.MoveTowards(EditorCamera.position.y, center.y, Time.deltaTime * 150);
        CamPos.z = Mathf.MoveTowards(EditorCamera.position.z, center.z, Time.deltaTime * 250);

        CamRot.x = Mathf.Clamp(CamRot.x, 0, 90);

        // Dragging with the left button held orbits the view by 5 degrees per unit of mouse axis;
        // movement within 0.1 of zero is ignored.
        if (Input.GetAxis("Mouse Y") < -0.1 && Input.GetMouseButton(0)
            || Input.GetAxis("Mouse Y") > 0.1 && Input.GetMouseButton(0))
        {
            CamRot.x += Input.GetAxis("Mouse Y") * 5;
        }
        if (Input.GetAxis("Mouse X") < -0.1 && Input.GetMouseButton(0)
            || Input.GetAxis("Mouse X") > 0.1 && Input.GetMouseButton(0))
        {
            CamRot.y += Input.GetAxis("Mouse X") * 5;
        }

        // The wheel with the left button held zooms; without the button, Update uses the wheel to
        // step through blocks.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && Input.GetMouseButton(0)) // forward
        {
            zoom.z += 2;            
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && Input.GetMouseButton(0)) // backwards
        {
            zoom.z -= 2;            
        }

        ZoomableCamera.localPosition = zoom;
    }

    void Update()
    {
        if (PreviewBlock != null)
        {
            EditorCamera.position = CamPos;
            EditorCamera.eulerAngles = CamRot;
        }


        // Browsing and placing are disabled while the last placed piece carries a FinishID.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && !SpawnedBlocks[(SpawnedBlocks.Count - 1)].GetComponent<FinishID>() && !Input.GetMouseButton(0))  // forward
        {
            Destroy(PreviewBlock);
            PreviewBlock = null;

            BlockIndex += 1;
            // Forward stepping stops at the last prefab: with 4 prefabs, index 3 becomes 4 and is
            // set back to 3.
            if (BlockIndex < 0)
            {
                BlockIndex = EveryBlock.Count;
            }
            if (BlockIndex > EveryBlock.Count - 1)
            {
                BlockIndex = EveryBlock.Count - 1;
            }
            PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            if (PreviewBlock.GetComponent<RoomBehavior>() != null)
            {
                PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
            }
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && !SpawnedBlocks[(SpawnedBlocks.Count - 1)].GetComponent<FinishID>() && !Input.GetMouseButton(0)) // backwards
        {
            Destroy(PreviewBlock);
            PreviewBlock = null;

            BlockIndex -= 1;
            // Backward stepping stops at the first prefab: with 4 prefabs, index 0 becomes -1,
            // then 4, then 0.
            if (BlockIndex < 0)
            {
                BlockIndex = EveryBlock.Count;
            }
            if (BlockIndex > (EveryBlock.Count - 1))
            {
                BlockIndex = 0;
            }
            PreviewBlock = Instantiate(EveryBlock[BlockIndex], SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject;
            if (PreviewBlock.GetComponent<RoomBehavior>() != null)
            {
                PreviewBlock.GetComponent<RoomBehavior>().enabled = false;
            }
        }

        if (Input.GetMouseButtonDown(2) && !SpawnedBlocks[(SpawnedBlocks.Count - 1)].GetComponent<FinishID>())  // Add a new block
        {
            // The placed piece is a copy of the preview, so it keeps the enabled state of the
            // preview's components.
            SpawnedBlocks.Add(Instantiate(PreviewBlock, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.position, SpawnedBlocks[SpawnedBlocks.Count - 1].transform.Find("SnapPoint").transform.rotation) as GameObject);
            SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.SetParent(GameObject.Find("RoomParent").transform);

            Seed.Add(" ");
            // Example: if the previous entry is "s " and the new piece's GOID is g, the new entry
            // is "s g ".
            Seed[Seed.Count - 1] = Seed[Seed.Count - 2] + SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<ObjectID>().GOID + " ";
            if (SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<FinishID>())
            {
                if (TimeOfDayChange)
                {
                    // A finish piece ends the seed with " RT0" and then " TD2" or " TD1" after its
                    // GOID, chosen by TimeChange, in place of a trailing space.
                    Seed[Seed.Count - 1] = Seed[Seed.Count - 2] + SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<ObjectID>().GOID + " RT0" + " TD2";
                }
                else
                {
                    Seed[Seed.Count - 1] = Seed[Seed.Count - 2] + SpawnedBlocks[SpawnedBlocks.Count - 1].GetComponent<ObjectID>().GOID + " RT0" + " TD1";
                }
            }

            if (SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.Find("SnapPoint") != null)
            {
                PreviewBlock.transform.position = SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.Find("SnapPoint").transform.position;
                PreviewBlock.transform.rotation = SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.Find("SnapPoint").transform.rotation;
            }
        }
        if (Input.GetMouseButtonDown(1) && SpawnedBlocks.Count != 1)  // remove last block
        {
            Seed.RemoveAt(Seed.Count -1);
            Destroy(SpawnedBlocks[(SpawnedBlocks.Count - 1)]);
            SpawnedBlocks.RemoveAt(SpawnedBlocks.Count - 1);

            // The preview moves back to the snap point of the piece that is now last.
            PreviewBlock.transform.position = SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.Find("SnapPoint").transform.position;
            PreviewBlock.transform.rotation = SpawnedBlocks[(SpawnedBlocks.Count - 1)].transform.Find("SnapPoint").transform.rotation;
        }

        SeedOutput.text = Seed[Seed.Count - 1];        

        if (PreviewBlock.GetComponentInChildren<TeleportationArea>() != null)
        {
            // Checked every frame because the preview is replaced on each browse step.
            PreviewBlock.GetComponentInChildren<TeleportationArea>().enabled = false;
        }
    }
}
