/*
 * Post-processes each camera frame in two passes of postprocessMaterial: pass 0 writes into a
 * temporary texture the size of the source, and pass 1 writes that into the destination.
 */
using ModTool.Interface;
using UnityEngine;

public class CameraBlur : ModBehaviour
{
    public Material postprocessMaterial;

    void Start()
    {
        Camera cam = this.GetComponent<Camera>();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        RenderTexture tmp = RenderTexture.GetTemporary(source.width, source.height);

        Graphics.Blit(source, tmp, postprocessMaterial, 0);
        Graphics.Blit(tmp, destination, postprocessMaterial, 1);
        RenderTexture.ReleaseTemporary(tmp);
    }
}
