/*
 * Replaces each rendered camera frame with the output of postprocessMaterial's shader drawn over
 * it in a single blit.
 */
using ModTool.Interface;
using UnityEngine;

public class CameraDepth : ModBehaviour
{
    public Material postprocessMaterial;

    void Start()
    {
        Camera cam = this.GetComponent<Camera>();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, postprocessMaterial);
    }
}
