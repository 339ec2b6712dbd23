using System;
using UnityEngine;
using System.Collections.Generic;

namespace TELVOZO.Image.BMP
{
    /// <summary>
    /// The BMP info header fields in file order.
    /// </summary>
    public struct BitmapInfoHeader
    {
        /// <summary>
        /// number of bytes in the header (40)
        /// </summary>
        public uint size;
        /// <summary>
        /// image width
        /// </summary>
        public Int32 width;
        /// <summary>
        /// image height
        /// </summary>
        public Int32 height;
        /// <summary>
        /// must be 1
        /// </summary>
        public UInt16 nColorPlanes;
        /// <summary>
        /// 1,4,8,16,24 or 32
        /// </summary>
        public UInt16 nBitsPerPixel;
        /// <summary>
        /// compression algo used
        /// </summary>
        public BMPComressionMode compressionMethod;
        /// <summary>
        /// 0 valid for uncompressed images
        /// </summary>
        public UInt32 rawImageSize;
        /// <summary>
        /// Pixel per meter on x axis
        /// </summary>
        public Int32 xPPM;
        /// <summary>
        /// Pixel per meter on y axis
        /// </summary>
        public Int32 yPPM;
        /// <summary>
        /// number of colors of palette, or 0 for 2^n
        /// </summary>
        public UInt32 nPaletteColors;
        /// <summary>
        /// number of important colors, or 0 when every color is important
        /// </summary>
        public UInt32 nImportantColors;

        /// <summary>
        /// Height is negative in a top-down BMP, and width is stored signed, so the absolute value
        /// is used for sizes.
        /// </summary>
        public int absWidth{
            get{
                return Mathf.Abs(this.width);
            }
        }

        public int absHeight
        {
            get
            {
                return Mathf.Abs(this.height);
            }
        }
    }

    /// <summary>
    /// A decoded BMP: its headers, channel masks, palette and pixels.
    /// </summary>
    public class BMPImage
    {
        public BMPFileHeader header;
        public BitmapInfoHeader info;
        /// <summary>
        /// Default masks select 8 bits per channel in 0xRRGGBB order with no alpha.
        /// </summary>
        public uint rMask = 0xFF0000;
        public uint gMask = 0xFF00;
        public uint bMask = 0xFF;
        public uint aMask = 0;
        public List<Color32> palette;
        public Color32[] imageData;

        public Texture2D ToTexture2D()
        {
            // imageData must hold absWidth times absHeight pixels or SetPixels32 fails.
            Texture2D tex = new Texture2D(info.absWidth, info.absHeight);
            tex.SetPixels32(imageData);
            // Apply uploads the pixels; without it the texture stays blank on the GPU.
            tex.Apply();
            return tex;
        }
    }





}
