/*
 * Checks three paths: the depth image shaping the terrain, the main camera's blur pass, and
 * scenery that follows the player. Images are written as 4 × 4 plain-text PGM files in the temp
 * folder and fed to a camera with the render line. The result is then read back from the Terrain,
 * the HeightPreview texture, the output file or RenderTexture.pool.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TerrainTests
{
    /// <summary>A 4 × 4 grey image: the left column white, the next mid grey, the rest black.</summary>
    static string Image(string name, params int[] columns)
    {
        // A given name always maps to the same temp path, so a second call with that name
        // overwrites the file.
        var path = Path.Combine(Path.GetTempPath(), name);
        // P2 is the ASCII greyscale PGM header: width 4, height 4, maximum 255, then four
        // identical rows, so each value in columns becomes a vertical stripe.
        File.WriteAllText(path, "P2\n4 4\n255\n" + string.Join("\n", Enumerable.Repeat(string.Join(" ", columns), 4)) + "\n");
        return path;
    }

    [Fact]
    public void DepthImageShapesTheTerrainMirroredToTheNinthPower()
    {
        var play = new Play("--random", "1");
        play.Run("frames 1", $"render DepthCamera {Image("depth.pgm", 255, 128, 0, 0)} {Path.GetTempPath()}/out.pgm", "click Terrain UpdateHeightMap");
        var terrain = Play.Get<Terrain>("Terrain");
        // The terrain is centred on x and z and sunk by its own height of 750.
        Assert.Equal(new Vector3(-2500, -750, -2500), terrain.transform.position);
        Assert.Equal(new Vector3(5000, 750, 5000), terrain.terrainData.size);
        var heights = terrain.terrainData.GetHeights(0, 0, 33, 33);
        // Row y reads the mirrored pixel column y * 64 / 33: white from row 25, grey from row 17.
        Assert.All(Enumerable.Range(0, 33), x =>
        {
            Assert.Equal(1, heights[25, x], 4);
            // The grey value 128 / 255 raised to the ninth power is about 0.002, so grey rows sit
            // near zero while white rows reach 1.
            Assert.Equal(System.MathF.Pow(128 / 255f, 9), heights[20, x], 4);
            // Row 16 maps to 16 * 64 / 33 = 31, just outside the grey band once mirrored, so its
            // height is exactly zero.
            Assert.Equal(0, heights[16, x]);
        });
        var preview = (Texture2D)Play.Get<RawImage>("HeightPreview").texture;
        // Preview pixel 63 on the first row is white, the mirrored side of the image's white left
        // column.
        Assert.Equal(1, preview.GetPixel(63, 0).r, 4);
        // A second, all-black render must replace the heights rather than add to them.
        play.Run($"render DepthCamera {Image("flat.pgm", 0, 0, 0, 0)} {Path.GetTempPath()}/out.pgm", "click Terrain UpdateHeightMap");
        Assert.Equal(0, terrain.terrainData.GetHeights(0, 0, 33, 33)[25, 0]);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void BlurPassesTheFrameThroughOneReleasedTemporary()
    {
        var play = new Play("--random", "1");
        var output = Path.Combine(Path.GetTempPath(), "blur.pgm");
        var input = Image("frame.pgm", 255, 128, 0, 64);
        play.Run($"render MainCamera {input} {output}", $"render MainCamera {input} {output}");
        // After two renders the pool holds a single texture, so the two passes do not leave two
        // temporaries behind.
        Assert.Single(RenderTexture.pool);
        Assert.Equal(File.ReadAllText(input), File.ReadAllText(output));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void SceneryFollowsAndTurns()
    {
        var play = new Play("--random", "1");
        play.Run("move Player_Human 12 3 40", "frames 50");
        Assert.Equal(new Vector3(10, 0, 0), Play.Obj("FerrisWheel").transform.localEulerAngles);
        Assert.Equal(new Vector3(10, 180, 0), Play.Obj("FerrisWheelFlipped").transform.localEulerAngles);
        Assert.Equal(Camera.main.transform.position, Play.Obj("Sky").transform.position);
        // The marker keeps the player's x and z but sits at height 10, whatever the player's y of
        // 3.
        Assert.Equal(new Vector3(12, 10, 40), Play.Obj("PlayerMarker").transform.position);
        Assert.All(Play.Obj("RoomParent").GetComponentsInChildren<MeshRenderer>().Take(1),
            r => Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.TwoSided, r.shadowCastingMode));
        // Saving the level is checked only for printing no errors.
        play.Run("click LevelSaver SaveLevel");
        Assert.Empty(play.Errors);
    }
}
