/*
 * Toggles a menu with the m key or joystick button 5 and drives a second orthographic camera that
 * serves both as a minimap and as a track overview. While the menu is open and time is running,
 * the menu canvases are shown unless the track editor switch is on, and the camera widens to frame
 * the ObjectID pieces across the full screen. Otherwise it follows the main camera from above in
 * the lower-left quarter. Targets are chosen every frame, and the camera's size, position,
 * rotation and viewport ease toward them.
 */
using UnityEngine;
using ModTool.Interface;

public class PauseDetection : ModBehaviour
{
    public bool MenuActive = false;

    public GameObject[] MenuCanvas;
    public GameObject SpawnerCamera;
    public ObjectID[] SpawnedRoomIds;
    public CreationEnabler TrackEditorSwitch;
    public float PointsDist;

    public void HideMenu()
    {
        MenuActive = false;
    }
    private void Update()
    {
        // A time scale below 0.2 counts as paused, so the cursor is shown whatever the menu state.
        if (Time.timeScale < 0.2f)
        {
            Cursor.visible = true;
        }
        if (Input.GetKeyDown("m") || Input.GetKeyDown("joystick button 5"))
        {
            MenuActive = !MenuActive;
        }
        for (int i = 0; i < MenuCanvas.Length; i++)
        {
            if (MenuActive && Time.timeScale > 0.2f)
            {
                // With the editor switch on, the canvases are left as they are, but the cursor is
                // still shown.
                if (!TrackEditorSwitch.TCratorSwitch)
                {
                    MenuCanvas[i].SetActive(true);
                }
                Cursor.visible = true;
            }
            else
            {
                // This branch is also taken while paused. Canvases stay hidden even with
                // MenuActive set and appear once time scale rises above 0.2.
                MenuCanvas[i].SetActive(false);
            }
        }
        // The cursor is hidden only at near-normal speed with the menu closed; a time scale
        // between 0.2 and 0.7 leaves it as it was.
        if (Time.timeScale > 0.7f && !MenuActive)
        {
            Cursor.visible = false;
        }

        SpawnedRoomIds = FindObjectsOfType<ObjectID>();
        // The span from first to last found is used as the overview size; with no ObjectID in the
        // scene there is no overview and the minimap stays in its corner.
        if (SpawnedRoomIds.Length > 0)
        {
            PointsDist = Vector3.Distance(SpawnedRoomIds[0].transform.position, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position);
        }

        if (MenuActive && SpawnedRoomIds.Length > 0)
        {
            // Overview target: the orthographic size equals the distance between the first and
            // last piece found, centred on their midpoint, full viewport and north-up. For
            // example, pieces at x 0 and x 800 give size 800 and centre x 400.
            TempSize = PointsDist;
            TempPosX = Mathf.Lerp(SpawnedRoomIds[0].transform.position.x, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position.x, 0.5f);
            TempPosZ = Mathf.Lerp(SpawnedRoomIds[0].transform.position.z, SpawnedRoomIds[SpawnedRoomIds.Length - 1].transform.position.z, 0.5f);
            TempViewportRect = new Vector2(1, 1);
            TempRot = 0;
        }
        else
        {
            // Minimap target: fixed size 100 in the lower-left quarter, following and turning with
            // the main camera. Without a main camera, the position, viewport and rotation targets
            // keep their previous values.
            TempSize = 100;
            if (GameObject.FindWithTag("MainCamera") != null)
            {
                TempPosX = Camera.main.transform.position.x;
                TempPosZ = Camera.main.transform.position.z;
                TempViewportRect = new Vector2(0.25f, 0.25f);
                TempRot = Camera.main.transform.eulerAngles.y;
            }
        }

        // Each value covers the fraction deltaTime*10 of its remaining gap per frame. At 60 fps
        // that is about 17%, leaving under 7% after a quarter second; at 10 fps or slower the
        // value snaps straight to the target.
        NewOrthSize = Mathf.Lerp(NewOrthSize, TempSize, Time.deltaTime * 10);
        NewPosX = Mathf.Lerp(NewPosX, TempPosX, Time.deltaTime * 10);
        NewPosZ = Mathf.Lerp(NewPosZ, TempPosZ, Time.deltaTime * 10);
        ViewportRect = Vector2.Lerp(ViewportRect, TempViewportRect, Time.deltaTime * 10);
        NewRot = Mathf.LerpAngle(NewRot, TempRot, Time.deltaTime * 10);
        SpawnerCamera.transform.eulerAngles = new Vector3(90, NewRot, 0);
        // The clamp keeps the applied size between 100 and 1100 even when the overview distance is
        // smaller or larger, while NewOrthSize itself stays unclamped.
        SpawnerCamera.GetComponent<Camera>().orthographicSize = Mathf.Clamp(NewOrthSize, 100, 1100);
        SpawnerCamera.GetComponent<Camera>().rect = new Rect(0, 0, ViewportRect.x, ViewportRect.y);
        // The camera sits at a fixed height of 20 with a 90-degree pitch, so it looks straight
        // down.
        SpawnerCamera.transform.position = new Vector3(NewPosX, 20, NewPosZ);
        if (Camera.main != null)
        {
            // The main camera's culling mask is overwritten from CameraMask on every frame.
            Camera.main.cullingMask = CameraMask;
        }
    }
    /// <summary>
    /// Targets chosen each frame; the New* fields and ViewportRect hold the eased values that are
    /// actually applied.
    /// </summary>
    private float TempSize;
    private float TempPosX;
    private float TempPosZ;

    public float NewOrthSize;
    private float NewPosX;
    private float NewPosZ;

    private float TempRot;
    private float NewRot;

    private Vector2 ViewportRect;
    private Vector2 TempViewportRect;

    public LayerMask CameraMask;
}
