/*
 * Once at start, sets every mesh renderer whose root object is named "RoomParent" to cast
 * two-sided shadows.
 */
using UnityEngine;
using System.Collections.Generic;
using ModTool.Interface;

public class TwoSidedShadow : ModBehaviour
{

    List<MeshRenderer> m_Renderer = new List<MeshRenderer>();

    void Start()
    {
        foreach (MeshRenderer renderer in FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[])
        {
            if (renderer.transform.root.name == "RoomParent")
            {
                // The Contains check keeps each renderer in the list once.
                if (m_Renderer.Contains(renderer)) continue;
                m_Renderer.Add(renderer);
            }
        }

        foreach(MeshRenderer renderer in m_Renderer)
        {
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
        }
    }
    void Update()
    {
        
    }
}
