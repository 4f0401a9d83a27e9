/*
 * Switches each frame between an editor mode and normal play. While TCratorSwitch is on and
 * SeedMenu's menu is active, it shows the editor camera, the creation object, the secondary canvas
 * and any preview block, turns off car spawning and empties PreCalculate's spawned-room lists.
 * Otherwise it shows the primary canvas and hides the rest.
 */
using ModTool.Interface;
using UnityEngine;
using UnityEngine.UI;

public class CreationEnabler : ModBehaviour
{
    public GameObject EditorCamera;
    public GameObject PrimaryCanvas;
    public GameObject SecondaryCanvas;

    public AllWayPoints AWP;
    public PreCalculate PreC;
    public PauseDetection SeedMenu;

    public GameObject CreationObject;

    public bool TCratorSwitch = false;

    public void CreationSwitch()
    {
        TCratorSwitch = !TCratorSwitch;
    }

    void Update()
    {
        if(TCratorSwitch && SeedMenu.MenuActive)
        {
            if (CreationObject.GetComponent<TrackCreation>().PreviewBlock != null)
            {
                CreationObject.GetComponent<TrackCreation>().PreviewBlock.SetActive(true);
            }

            PrimaryCanvas.SetActive(false);
            SecondaryCanvas.SetActive(true);

            AWP.CanSpawnCar = false;
            PreC.SpawnedRooms.Clear();
            PreC.SpawnedRoomIds.Clear();
            EditorCamera.SetActive(true);
            CreationObject.SetActive(true);

            // Shift+R leaves the editor only after PreC has generated a seed: it flips the flag
            // off and resets the editor, and the next frame takes the play branch.
            if(Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown("r") && PreC.GeneratedSeed)
            {
                CreationSwitch();
                CreationObject.GetComponent<TrackCreation>().ResetEditor();
            }
        }
        else
        {
            if (CreationObject.GetComponent<TrackCreation>().PreviewBlock != null)
            {
                CreationObject.GetComponent<TrackCreation>().PreviewBlock.SetActive(false);
            }

            PrimaryCanvas.SetActive(true);
            SecondaryCanvas.SetActive(false);

            EditorCamera.SetActive(false);
            CreationObject.SetActive(false);
        }
    }
}
