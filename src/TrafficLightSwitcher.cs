/*
 * Alternates two groups of traffic-light transforms every 10 seconds by dropping one group 20
 * units below its recorded position while the other sits at its own. Start records each light's
 * world position, and Update rebuilds every position from those records, so offsets never build
 * up.
 */
using UnityEngine;
using ModTool.Interface;

public class TrafficLightSwitcher : ModBehaviour
{
    public Transform[] NormalTrafficLights;
    public Transform[] CrossRoadTrafficLights;

    public Vector3[] UnmodifiedCrtlPos;
    public Vector3[] UnmodifiedNtlPos;

    private void Start()
    {
        UnmodifiedNtlPos = new Vector3[NormalTrafficLights.Length];
        for (int i = 0; i < NormalTrafficLights.Length; i++)
        {
            UnmodifiedNtlPos[i] = NormalTrafficLights[i].position;
        }
        UnmodifiedCrtlPos = new Vector3[CrossRoadTrafficLights.Length];
        for (int i = 0; i < CrossRoadTrafficLights.Length; i++)
        {
            UnmodifiedCrtlPos[i] = CrossRoadTrafficLights[i].position;
        }
    }

    private float LightTimer;
    /// <summary>
    /// The flags start opposite and flip together, so exactly one group is lowered at a time,
    /// beginning with the normal lights.
    /// </summary>
    private bool Normalbool = true;
    private bool CrossRoadBool = false;

    private void Update()
    {
        LightTimer += Time.deltaTime;
        // The timer resets to zero instead of subtracting 10, so any overshoot is dropped: at
        // 10.02 the next phase starts at 0.
        if (LightTimer > 10)
        {
            LightTimer = 0;
            Normalbool = !Normalbool;
            CrossRoadBool = !CrossRoadBool;
        }
        for (int i = 0; i < NormalTrafficLights.Length; i++)
        {
            if (Normalbool)
            {
                // A light recorded at y 5 is moved to y -15 while its group is lowered.
                NormalTrafficLights[i].position = new Vector3(UnmodifiedNtlPos[i].x, UnmodifiedNtlPos[i].y - 20, UnmodifiedNtlPos[i].z);
            }
            else
            {
                NormalTrafficLights[i].position = new Vector3(UnmodifiedNtlPos[i].x, UnmodifiedNtlPos[i].y, UnmodifiedNtlPos[i].z);
            }
        }
        for (int i = 0; i < CrossRoadTrafficLights.Length; i++)
        {
            if (CrossRoadBool)
            {
                CrossRoadTrafficLights[i].position = new Vector3(UnmodifiedCrtlPos[i].x, UnmodifiedCrtlPos[i].y - 20, UnmodifiedCrtlPos[i].z);
            }
            else
            {
                CrossRoadTrafficLights[i].position = new Vector3(UnmodifiedCrtlPos[i].x, UnmodifiedCrtlPos[i].y, UnmodifiedCrtlPos[i].z);
            }
        }
    }
}
