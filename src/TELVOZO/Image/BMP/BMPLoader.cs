using System;
using UnityEngine;
using System.Collections.Generic;

namespace TELVOZO.Image.BMP
{
    /// <summary>
    /// The BMP file header fields in file order.
    /// </summary>
    public struct BMPFileHeader
    {
        /// <summary>
        /// "BM" (0x4D42)
        /// </summary>
        public UInt16 magic;
        /// <summary>
        /// size of the whole file in bytes
        /// </summary>
        public UInt32 filesize;
        /// <summary>
        /// reserved, 0
        /// </summary>
        public UInt16 reserved1;
        /// <summary>
        /// reserved, 0
        /// </summary>
        public UInt16 reserved2;
        /// <summary>
        /// offset of the pixel data from the start of the file
        /// </summary>
        public UInt32 offset;
    }

    /// <summary>
    /// The compression methods of the info header.
    /// </summary>
    public enum BMPComressionMode : UInt32
    {
        BI_RGB = 0x00,
        BI_RLE8 = 0x01,
        BI_RLE4 = 0x02,
        BI_BITFIELDS = 0x03,
        BI_JPEG = 0x04,
        BI_PNG = 0x05,
        BI_ALPHABITFIELDS = 0x06,
        BI_CMYK = 0x0B,
        BI_CMYKRLE8 = 0x0C,
        BI_CMYKRLE4 = 0x0D
    }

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
