// A stand-in for the Unity engine: colours and a texture that keeps real pixels, origin bottom-left.
// LoadImage decodes through StbImageSharp and EncodeToPNG writes through StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }

        /// <summary>
        /// Exact comparison of all four channels, unlike Unity, where Color equality allows a small
        /// tolerance.
        /// </summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            return lhs.r == rhs.r && lhs.g == rhs.g && lhs.b == rhs.b && lhs.a == rhs.a;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Color color && this == color;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
    }

    public enum TextureFormat { RGBA32 }

    public enum FilterMode { Point, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D
    {
        private Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Format and mipChain are ignored here: pixels are always kept as float colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Takes the image's own size; its top row lands at y = height-1. False on bytes that are no image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int row = height - 1 - i / width;
                pixels[row * width + i % width] = new Color(image.Data[i * 4] / 255f, image.Data[i * 4 + 1] / 255f, image.Data[i * 4 + 2] / 255f, image.Data[i * 4 + 3] / 255f);
            }
            return true;
        }

        /// <summary>
        /// A coordinate outside the texture wraps (Repeat) or is clamped (Clamp).
        /// </summary>
        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            else
            {
                x = (x % width + width) % width;
                y = (y % height + height) % height;
            }
            return y * width + x;
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        /// <summary>
        /// The block row by row from its bottom; a block that does not fit in the texture throws.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int i = 0; i < block.Length; i++)
            {
                block[i] = GetPixel(x + i % blockWidth, y + i / blockWidth);
            }
            return block;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                pixels[i] = new Color(colors[i].r / 255f, colors[i].g / 255f, colors[i].b / 255f, colors[i].a / 255f);
            }
        }

        /// <summary>
        /// Empty here, unlike Unity, where Apply uploads changed pixels to the GPU; in this stub a
        /// pixel change is seen at once.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// For the host: the image upright, its top row (y = height-1) first.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color color = pixels[(height - 1 - i / width) * width + i % width];
                data[i * 4] = ToByte(color.r);
                data[i * 4 + 1] = ToByte(color.g);
                data[i * 4 + 2] = ToByte(color.b);
                data[i * 4 + 3] = ToByte(color.a);
            }
            MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255);
        }
    }
}
