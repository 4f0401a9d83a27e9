// Stand-in for the Unity engine's rendering (UnityEngine, UnityEngine.Rendering): textures held as
// pixels, render textures and their temporary pool, Blit as a pixel copy (no shader is run), cameras,
// renderers and the terrain's heights. Not a renderer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        public int width, height;
        public Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y) => pixels[System.Math.Clamp(y, 0, height - 1) * width + System.Math.Clamp(x, 0, width - 1)];
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        /// <summary>Copies the rectangle from RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, RenderTexture.active.GetPixel((int)source.x + x, (int)source.y + y));
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal static readonly List<RenderTexture> pool = new List<RenderTexture>();
        bool inUse;

        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public static RenderTexture GetTemporary(int width, int height)
        {
            var rt = pool.FirstOrDefault(t => !t.inUse && t.width == width && t.height == height);
            if (rt == null) pool.Add(rt = new RenderTexture(width, height, 0));
            rt.inUse = true;
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) => temp.inUse = false;
    }

    public class Material : Object { }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the destination, scaled to its size; no shader is run.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.GetPixel(x * source.width / dest.width, y * source.height / dest.height);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        /// <summary>
        /// For the host: the drawn frame goes to OnRenderImage as the source; returns the destination,
        /// its targetTexture or the screen.
        /// </summary>
        public RenderTexture Render(Texture frame)
        {
            var source = new RenderTexture(frame.width, frame.height, 0);
            Graphics.Blit(frame, source, null);
            var destination = targetTexture ?? new RenderTexture(frame.width, frame.height, 0);
            bool drawn = false;
            foreach (var b in gameObject.components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList())
                drawn |= Engine.Call(b, "OnRenderImage", source, destination);
            if (!drawn) Graphics.Blit(source, destination, null);
            return destination;
        }
    }

    /// <summary>Its bounds stand around its transform with the given size.</summary>
    public class Renderer : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class MeshRenderer : Renderer { }

    public class Terrain : Component
    {
        public TerrainData terrainData;
    }

    public class TerrainData : Object
    {
        public int heightmapResolution;
        public Vector3 size;
        float[,] heights;

        public int heightmapWidth => heightmapResolution;
        public int heightmapHeight => heightmapResolution;
        float[,] Heights => heights ??= new float[heightmapResolution, heightmapResolution];

        /// <summary>Indexed [row y, column x].</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) result[y, x] = Heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            for (int y = 0; y < values.GetLength(0); y++)
                for (int x = 0; x < values.GetLength(1); x++) Heights[yBase + y, xBase + x] = values[y, x];
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
