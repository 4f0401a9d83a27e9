/*
 * Turns the image in RenderTextureHeight into terrain heights. UpdateHeightMap copies it to a CPU
 * texture, cubes each colour and mirrors it left to right into FinalResults, then samples that per
 * heightmap point and cubes the grayscale again. The terrain sits at (-2500, -750, -2500) and is
 * sized 5000 by 5000 by 750, so it is centred on the origin in X and Z and heights 0 to 1 span Y
 * -750 to 0.
 */
using UnityEngine;
using ModTool.Interface;
using UnityEngine.UI;

public class TerrainMorphing : ModBehaviour
{
    public Camera DepthCamera;
    public Terrain LevelTerrain;
    public RenderTexture RenderTextureHeight;
    public RawImage testImage;
    public Texture2D HeightMapResult;

    private Texture2D FinalResults;

    void Start()
    {
        LevelTerrain.transform.position = new Vector3(-2500f, -750f, -2500f);
    }


    public void UpdateHeightMap()
    {
        RenderTexture.active = RenderTextureHeight;

        // The textures of an earlier call are released before new ones are made.
        Destroy(HeightMapResult);
        Destroy(FinalResults);
        // ReadPixels copies from RenderTexture.active, which is why the active texture is set
        // before it and reset after.
        HeightMapResult = new Texture2D(RenderTextureHeight.width, RenderTextureHeight.height, TextureFormat.RGB24, false);

        HeightMapResult.ReadPixels(new Rect(0, 0, RenderTextureHeight.width, RenderTextureHeight.height), 0, 0);

        RenderTexture.active = null;
        
        {
            FinalResults = new Texture2D(HeightMapResult.width, HeightMapResult.height);
            for (int x = 0; x < HeightMapResult.width; x++)
            {
                for (int y = 0; y < HeightMapResult.height; y++)
                {
                    Color color = HeightMapResult.GetPixel(x, y);

                    color = color * color * color;

                    FinalResults.SetPixel(HeightMapResult.width - x - 1, y, color);
                }
            }
            FinalResults.Apply();
        }



        int width = LevelTerrain.terrainData.heightmapWidth;
        int height = LevelTerrain.terrainData.heightmapHeight;
        float[,] heights = LevelTerrain.terrainData.GetHeights(0, 0, width, height);

        for (int x = 0; x < height; x++)
        {
            for (int y = 0; y < width; y++)
            {
                // Scales a heightmap index to a pixel: with 100 samples and a 200-pixel texture,
                // sample 50 reads pixel 100.
                float widthpos = (1f / width) * y * RenderTextureHeight.width;
                float heightpos = (1f / height) * x * RenderTextureHeight.height;

                Color pixel = FinalResults.GetPixel((int)widthpos, (int)heightpos);
                float grayscale = pixel.grayscale;
                // There are two cubings in all: grey 0.5 becomes 0.125 in FinalResults, then about
                // 0.002 as a height.
                float edited = grayscale * grayscale * grayscale;

                int Multiplier = 1;

                heights[y, x] = edited * Multiplier;
            }
        }
        LevelTerrain.terrainData.SetHeights(0, 0, heights);
        LevelTerrain.terrainData.size = new Vector3(5000, LevelTerrain.transform.position.y * -1, 5000);



        RenderTexture.active = null;

        testImage.texture = FinalResults;
    }
}
