/*
 * Each frame, copies this object's start-line and oncoming start-line transforms into the matching
 * slots of the AllWayPoints component on the object named Precalculate.
 */
using UnityEngine;
using ModTool.Interface;

public class CityStartingWaypoints : ModBehaviour
{
    private AllWayPoints AWP;

    public Transform[] StartlinePoints;
    public Transform[] OncomingStartlinePoints;

    private void Start()
    {
        
    }

    private void Update()
    {
        AWP = GameObject.Find("Precalculate").GetComponent<AllWayPoints>();
        // Both loops run over AllWayPoints' array lengths, so StartlinePoints and
        // OncomingStartlinePoints must each be at least that long or indexing throws.
        for (int i = 0; i < AWP.StartingPoints.Length; i++)
        {
            AWP.StartingPoints[i] = StartlinePoints[i];
        }
        for (int i = 0; i < AWP.OncomingStartingPoints.Length; i++)
        {
            AWP.OncomingStartingPoints[i] = OncomingStartlinePoints[i];
        }
    }
}
