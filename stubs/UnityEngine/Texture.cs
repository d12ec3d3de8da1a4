// Stand-in for UnityEngine.Texture and Texture2D: textures keep their pixels in memory (rows from
// the bottom, as Unity stores them); PNG/JPG bytes are decoded with StbImageSharp and encoded with
// StbImageWriteSharp. Nothing is uploaded to a GPU: Apply and Compress keep the pixels as they are.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public partial class Texture2D : Texture
    {
        private Color32[] _pixels;


        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            SetSize(width, height);
        }

        private static Texture2D _white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (_white == null)
                {
                    _white = new Texture2D(4, 4) { name = "white" };
                    _white.Fill(new Color32(255, 255, 255, 255));
                }
                return _white;
            }
        }

        private void SetSize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color32[Math.Max(0, w * h)];
        }

        /// <summary>Unity's old name for Reinitialize: a new size with blank pixels.</summary>
        public bool Resize(int w, int h) { SetSize(w, h); return true; }

        /// <summary>Sets every pixel to the colour (what a renderer's blank page is).</summary>
        internal void Fill(Color32 color) { Array.Fill(_pixels, color); }

        public Color GetPixel(int x, int y) => _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        private void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public void Compress(bool highQuality) { }

        /// <summary>
        /// Copies a block of the active render texture (blank when none is active, as nothing is
        /// rendered) into this texture at (destX, destY).
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++)
            {
                var color = rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : new Color32(0, 0, 0, 255);
                SetPixel(destX + x, destY + y, color);
            }
        }

        /// <summary>
        /// Decodes PNG or JPG bytes, resizing the texture to the image. Returns false, leaving the
        /// texture unchanged, when the bytes are not an image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }

            SetSize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    int i = row + x * 4;
                    _pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        private byte[] TopDownRgba()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                var c = _pixels[y * width + x];
                int i = ((height - 1 - y) * width + x) * 4;
                data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(TopDownRgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }
    }
}
