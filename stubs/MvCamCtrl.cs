// Stand-in for the Hikvision MVS camera SDK (MvCamCtrl.NET). No camera is attached here; the
// pixel formats carry the GigE Vision codes and the conversion works on the caller's buffers.
using System;
using System.Runtime.InteropServices;

namespace MvCamCtrl.NET
{
    public class MyCamera
    {
        public const int MV_OK = 0;
        public const int MV_E_PARAMETER = unchecked((int)0x80000004);
        public const int MV_E_SUPPORT = unchecked((int)0x80000001);

        public enum MvGvspPixelType
        {
            PixelType_Gvsp_Mono8 = 0x01080001,
            PixelType_Gvsp_Mono10 = 0x01100003,
            PixelType_Gvsp_Mono10_Packed = 0x010C0004,
            PixelType_Gvsp_Mono12 = 0x01100005,
            PixelType_Gvsp_Mono12_Packed = 0x010C0006,
            PixelType_Gvsp_BayerGR8 = 0x01080008,
            PixelType_Gvsp_BayerRG8 = 0x01080009,
            PixelType_Gvsp_BayerGB8 = 0x0108000A,
            PixelType_Gvsp_BayerBG8 = 0x0108000B,
            PixelType_Gvsp_BayerGR10 = 0x0110000C,
            PixelType_Gvsp_BayerRG10 = 0x0110000D,
            PixelType_Gvsp_BayerGB10 = 0x0110000E,
            PixelType_Gvsp_BayerBG10 = 0x0110000F,
            PixelType_Gvsp_BayerGR12 = 0x01100010,
            PixelType_Gvsp_BayerRG12 = 0x01100011,
            PixelType_Gvsp_BayerGB12 = 0x01100012,
            PixelType_Gvsp_BayerBG12 = 0x01100013,
            PixelType_Gvsp_BayerGR10_Packed = 0x010C0026,
            PixelType_Gvsp_BayerRG10_Packed = 0x010C0027,
            PixelType_Gvsp_BayerGB10_Packed = 0x010C0028,
            PixelType_Gvsp_BayerBG10_Packed = 0x010C0029,
            PixelType_Gvsp_BayerGR12_Packed = 0x010C002A,
            PixelType_Gvsp_BayerRG12_Packed = 0x010C002B,
            PixelType_Gvsp_BayerGB12_Packed = 0x010C002C,
            PixelType_Gvsp_BayerBG12_Packed = 0x010C002D,
            PixelType_Gvsp_RGB8_Packed = 0x02180014,
            PixelType_Gvsp_BGR8_Packed = 0x02180015,
            PixelType_Gvsp_RGBA8_Packed = 0x02200016,
            PixelType_Gvsp_BGRA8_Packed = 0x02200017,
            PixelType_Gvsp_YUV422_Packed = 0x0210001F,
            PixelType_Gvsp_YUV422_YUYV_Packed = 0x02100032,
            PixelType_Gvsp_YCBCR411_8_CBYYCRYY = 0x020C003C,
        }

        /// <summary>
        /// The SDK's structure also has an nDstLen field, through which the length of the converted
        /// data is returned. This one has no such field, so callers get no output length.
        /// </summary>
        public struct MV_PIXEL_CONVERT_PARAM
        {
            public ushort nWidth;
            public ushort nHeight;
            public MvGvspPixelType enSrcPixelType;
            public IntPtr pSrcData;
            public uint nSrcDataLen;
            public MvGvspPixelType enDstPixelType;
            public IntPtr pDstBuffer;
            public uint nDstBufferSize;
        }

        // Converts Mono8, RGB8 and BGR8 sources into RGB8 or Mono8.
        public int MV_CC_ConvertPixelType_NET(ref MV_PIXEL_CONVERT_PARAM p)
        {
            int n = p.nWidth * p.nHeight;
            int srcChannels = p.enSrcPixelType switch
            {
                MvGvspPixelType.PixelType_Gvsp_Mono8 => 1,
                MvGvspPixelType.PixelType_Gvsp_RGB8_Packed or MvGvspPixelType.PixelType_Gvsp_BGR8_Packed => 3,
                _ => 0,
            };
            int dstChannels = p.enDstPixelType switch
            {
                MvGvspPixelType.PixelType_Gvsp_Mono8 => 1,
                MvGvspPixelType.PixelType_Gvsp_RGB8_Packed => 3,
                _ => 0,
            };
            // The SDK also converts Bayer, packed mono and YUV sources and writes more target
            // formats. Here any other pair of formats returns MV_E_SUPPORT.
            if (srcChannels == 0 || dstChannels == 0) return MV_E_SUPPORT;
            if (p.nSrcDataLen < n * srcChannels || p.nDstBufferSize < n * dstChannels)
                return MV_E_PARAMETER;

            var src = new byte[n * srcChannels];
            var dst = new byte[n * dstChannels];
            Marshal.Copy(p.pSrcData, src, 0, src.Length);
            bool bgr = p.enSrcPixelType == MvGvspPixelType.PixelType_Gvsp_BGR8_Packed;
            for (int i = 0; i < n; i++)
            {
                byte r, g, b;
                if (srcChannels == 1) r = g = b = src[i];
                else
                {
                    r = src[3 * i + (bgr ? 2 : 0)];
                    g = src[3 * i + 1];
                    b = src[3 * i + (bgr ? 0 : 2)];
                }
                if (dstChannels == 1)
                    dst[i] = (byte)Math.Round(0.299 * r + 0.587 * g + 0.114 * b);
                else
                {
                    dst[3 * i] = r;
                    dst[3 * i + 1] = g;
                    dst[3 * i + 2] = b;
                }
            }
            Marshal.Copy(dst, 0, p.pDstBuffer, dst.Length);
            return MV_OK;
        }
    }
}
