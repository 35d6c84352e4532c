// Stand-in for Unity's textures, sprites and graphics (not Unity itself): textures hold RGBA
// pixels in memory, and PNG is written with StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 }

    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width, height;

        /// <summary>
        /// Four bytes a pixel, red, green, blue and alpha, row after row.
        /// </summary>
        public byte[] pixels;

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        /// <summary>
        /// Copies the source rectangle of RenderTexture.active to destX, destY.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int row = 0; row < (int)source.height; row++)
            {
                Array.Copy(from.pixels, (((int)source.y + row) * from.width + (int)source.x) * 4,
                    pixels, ((destY + row) * width + destX) * 4, (int)source.width * 4);
            }
        }

        /// <summary>
        /// Unity uploads the pixels to the GPU here; the stand-in has no GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }

        /// <summary>
        /// Unity frees the GPU copy here; the stand-in has none.
        /// </summary>
        public void Release() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => source.pixels.CopyTo(dest.pixels, 0);
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException($"The sprite's rectangle lies outside the {texture.width}x{texture.height} texture.");

            return new Sprite { texture = texture, rect = rect };
        }

        public override string ToString() => $"{name} {rect.width}x{rect.height}".Trim();
    }
}
