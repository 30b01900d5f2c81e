// Stand-in for Unity's textures and low-level drawing, with no GPU: a Texture2D keeps its pixels,
// and every Blit or DrawTexture is written to the stand-in PlayerLoop's draw record; a null render
// texture is the screen.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly Color32[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, _pixels, colors.Length);

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }
    }

    public sealed class RenderTexture : Texture
    {
        internal RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
    }

    public static class Graphics
    {
        /// <summary>Copies into dest, or onto the screen when dest is null, and makes dest the active target.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            Rect rect = dest == null ? new Rect(0, 0, Screen.width, Screen.height) : new Rect(0, 0, dest.width, dest.height);
            PlayerLoop.Record(source, rect, new Rect(0, 0, 1, 1), Color.white, dest);
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) =>
            PlayerLoop.Record(texture, screenRect, sourceRect, Color.white, RenderTexture.active);
    }

    /// <summary>Matrix calls have nothing to act on without a GPU.</summary>
    public static class GL
    {
        public static void PushMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }

        public static void PopMatrix()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : Object
    {
    }

    public static class GraphicsSettings
    {
        /// <summary>Null means the built-in pipeline; a host or a test can set one.</summary>
        public static RenderPipelineAsset currentRenderPipeline { get; set; }
    }
}
