/*
 * Gathers helpers for a motion-control and vision station. It converts millimetres or degrees to
 * motion-card pulse counts and back, and drives axes and output bits through the LTDMC card
 * library. It also classifies and converts pixel formats from the MvCamCtrl camera SDK, and turns
 * HALCON objects into HImage instances. Finally it finds a straight edge with a row of calipers.
 * The class keeps no state its methods read. The only internal call chain is FitLine1, which
 * passes the edge points it measured to GetLinePointByHough2 to filter them before fitting. Each
 * motion method sets the speed profile on the axis before it issues the move.
 */
using csLTDMC;
using HalconDotNet;
using MvCamCtrl.NET;
using System;

namespace OBTARIX
{
    public class BHS
    {
        //脉冲-机械转换公式
        public int XMC(double X, int YQM, double DC)
        {
            // Rounds distance times pulses-per-unit over units-per-turn with Math.Round's default
            // banker's rounding, so an exact .5 goes to the even integer. Example: X = 10 with
            // 13760 and 176 gives 137600 / 176 = 781.8, which becomes 782 pulses.
            return (int)Math.Round(X * YQM / DC, 0);
        }
        public int YMC(double Y, int YQM, double DC)
        {
            // Y, Z and A use the same formula with the sign flipped, so a positive machine
            // distance becomes a negative pulse count. Example: Y = 1 with 20000 and 5 gives -4000
            // pulses.
            return -(int)Math.Round(Y * YQM / DC, 0);
        }
        public int ZMC(double Z, int YQM, double DC)
        {
            return -(int)Math.Round(Z * YQM / DC, 0);
        }
        public int AMC(double A, int YQM, double DC)
        {
            return -(int)Math.Round(A * YQM / DC, 0);
        }
        //机械-脉冲转换公式
        public double X(long XMC, int YQM, double DC)
        {
            // Inverse of XMC with no rounding, so a round trip may not return the exact input.
            // Example: 782 pulses with 13760 and 176 gives 176 * 782 / 13760 = 10.0023.
            return (DC * XMC) / YQM;
        }
        public double Y(long YMC, int YQM, double DC)
        {
            // Negated like YMC, so that YMC followed by Y restores the sign of the original
            // distance. Example: -4000 pulses with 5 and 20000 gives 1.
            return -(DC * YMC) / YQM;

        }
        public double Z(long ZMC, int YQM, double DC)
        {
            return -(DC * ZMC) / YQM;
        }
        public double A(long AMC, int YQM, double DC)
        {
            return -(DC * AMC) / YQM;
        }
        /// <summary>
        /// The conversion methods above read only their own arguments and never these fields, so
        /// the value for the matching axis must be passed in explicitly. Example: A = 90 with AQM
        /// and ADC gives AMC = -(90 * 288000 / 360) = -72000.
        /// </summary>
        public int XQM = 13760;//轴选口脉冲num
        public int YQM = 20000;//轴选口脉冲num
        public int ZQM = 20000;//轴选口脉冲num
        public int AQM = 288000;
        public double XDC = 176;//丝杆螺距mm
        public double YDC = 5;//丝杆螺距mm
        public double ZDC = 5;
        public double ADC = 360;
        /// <summary>
        /// 电机以JOG模式移动
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Axis"></param>
        /// <param name="dir">方向 0 负向 1 正向</param>
        /// <param name="StartSpeed">起始速度</param>
        /// <param name="MoveSpeed">目标速度</param>
        /// <param name="AccTime">加速时间</param>
        /// <param name="DecTime">减速时间</param>
        /// <param name="StopSpeed">停止速度</param>
        public void LS_JOGMove(ushort CardNo, ushort Axis, ushort dir,
            double StartSpeed, double MoveSpeed, double AccTime, double DecTime, double StopSpeed)
        {

            LTDMC.dmc_set_s_profile(CardNo, Axis, 0, 0.01);//运动缓冲系数  越大运动越平缓
            // The S-curve setting and the speed profile are written before the move command, so
            // the move starts with these values and not with whatever profile the axis last had.
            LTDMC.dmc_set_profile(CardNo, Axis, StartSpeed, MoveSpeed, AccTime, DecTime, StopSpeed);
            // Starts continuous motion in direction dir and returns at once. Nothing in this
            // method waits for the axis or stops it.
            LTDMC.dmc_vmove(CardNo, Axis, dir);
        }

        /// <summary>
        /// IO输出值改变
        /// </summary>
        /// <param name="n"></param>
        public void writeoutbit(ushort n)//  IO输出值取反
        {
            // Reads the bit and writes its inverse, always on card 0 whatever card the motion
            // methods use. If the read returns neither 0 nor 1, nothing is written.
            if (LTDMC.dmc_read_outbit(0, n) == 0)
            {
                LTDMC.dmc_write_outbit(0, n, 1);
            }

            else if (LTDMC.dmc_read_outbit(0, n) == 1)
            {
                LTDMC.dmc_write_outbit(0, n, 0);
            }
        }

        public void writeopen(ushort n)//IO输出置1
        {
            // Like writeclose, this writes directly without reading the current state, so calling
            // it twice leaves the bit at 1.
            LTDMC.dmc_write_outbit(0, n, 1);
        }

        public void writeclose(ushort n)//IO输出置0
        {
            LTDMC.dmc_write_outbit(0, n, 0);
        }
        /// <summary>
        /// 电机以位置模式移动
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Axis"></param>
        /// <param name="Position">目标位置 轴运动的位置 pmove一定是相对 move会有判断绝对/相对</param>
        /// <param name="Dir">方向 0 负向 1 正向</param>
        /// <param name="Posi_Mode">0：相对定位 1：绝对定位</param>
        /// <param name="StartSpeed">起始速度</param>
        /// <param name="MoveSpeed">目标速度</param>
        /// <param name="AccTime">加速时间</param>
        /// <param name="DecTime">减速时间</param>
        /// <param name="StopSpeed">停止速度</param>
        public void LS_PosMove(ushort CardNo, ushort Axis, int Position, int Dir, ushort Posi_Mode,
            double StartSpeed, double MoveSpeed, double AccTime, double DecTime, double StopSpeed)
        {
            // Dir 0 negates the distance and 1 keeps Position unchanged.
            int PositionDir = Dir == 0 ? -Position : Position * Dir;
            // Same profile setup as LS_JOGMove. Both settings must be in place before dmc_pmove,
            // which starts the move using the axis's current profile.
            LTDMC.dmc_set_s_profile(CardNo, Axis, 0, 0.01);//运动缓冲系数  越大运动越平缓
            LTDMC.dmc_set_profile(CardNo, Axis, StartSpeed, MoveSpeed, AccTime, DecTime, StopSpeed);
            // Dir values other than 0 and 1 scale the distance, so Dir 2 with Position 500 sends
            // 1000. Posi_Mode decides whether PositionDir is an offset or an absolute target.
            LTDMC.dmc_pmove(CardNo, Axis, PositionDir, Posi_Mode);
        }

        /// <summary>
        /// 获取轴IO状态
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Axis"></param>
        /// <returns></returns>
        public uint LS_GetAxisStatus(ushort CardNo, ushort Axis)
        {
            // Returns the card's raw axis I/O status word unchanged. Which bit means which signal
            // is defined by the card library, not here.
            return LTDMC.dmc_axis_io_status(CardNo, Axis);
        }

        //是否能判断出格式
        public bool IsMonoPixelFormat(MyCamera.MvGvspPixelType enType)
        {
            // Matches exactly the five mono formats that IsMonoData accepts.
            switch (enType)
            {
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono12_Packed:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsColorPixelFormat(MyCamera.MvGvspPixelType enType)
        {
            // Differs from IsColorData: this list includes BGR8, RGBA8 and BGRA8 packed, but not
            // YCBCR411_8_CBYYCRYY.
            switch (enType)
            {
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_YUV422_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_YUV422_YUYV_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_RGB8_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BGR8_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_RGBA8_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BGRA8_Packed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 子串计数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="substring"></param>
        /// <returns></returns>
        public int SubstringCount(string str, string substring)
        {
            // A null str throws here. An empty substring passes Contains and then makes Replace
            // throw ArgumentException.
            if (str.Contains(substring))
            {
                string strReplaced = str.Replace(substring, "");
                // Every match that Replace removes shortens the string by substring.Length.
                // Example: "abcabcab" with "abc" becomes "ab", and (8 - 2) / 3 = 2. Matches are
                // counted without overlap, so "aaaa" with "aa" gives 2.
                return (str.Length - strReplaced.Length) / substring.Length;
            }
            return 0;
        }

            /// <summary>
            /// HObject类型转换为Hlmage类型
            /// </summary>
            /// <param name="hobject"></param>
            /// <returns></returns>
            public  void HobjectToHimage(HObject hobject, ref HImage image)
            {
                // The input must be a single-channel image for GetImagePointer1. image must
                // already be an HImage instance, because GenImage1 is called on it and the ref
                // parameter is never reassigned.
                HOperatorSet.GetImagePointer1(hobject, out HTuple pointer, out HTuple type, out HTuple width, out HTuple height);
                image.GenImage1(type, width, height, pointer);
            }

            /// <summary>
            /// HObject类型转换为HImage类型
            /// </summary>
            /// <param name="hobject"></param>
            /// <returns></returns>
            public  void HobjectToRGBHimage(HObject hobject, ref HImage image)
            {
                // Needs a three-channel image so that GetImagePointer3 can return one pointer per
                // plane. As above, image must be an existing instance.
                HOperatorSet.GetImagePointer3(hobject, out HTuple pointerR, out HTuple pointerG, out HTuple pointerB,
                    out HTuple type, out HTuple width, out HTuple height);
                image.GenImage3(type, width, height, pointerR, pointerG, pointerB);
            }
         public int ConvertToRGB(object obj, IntPtr pSrc, ushort nHeight, ushort nWidth, MyCamera.MvGvspPixelType nPixelType, IntPtr pDst)
        {
            // The return codes tell the cases apart: MV_E_PARAMETER for a null pointer, -1 when
            // the SDK conversion fails, 0 on success.
            if ((IntPtr.Zero == pSrc) || (IntPtr.Zero == pDst))
            {
                return MyCamera.MV_E_PARAMETER;
            }
            // If obj is not a MyCamera, device is null and the call to MV_CC_ConvertPixelType_NET
            // throws NullReferenceException.
            MyCamera device = obj as MyCamera;
            MyCamera.MV_PIXEL_CONVERT_PARAM stConvertParam = new MyCamera.MV_PIXEL_CONVERT_PARAM();
            stConvertParam.pSrcData = pSrc;

            //从上层获得源数据
            if (IntPtr.Zero == stConvertParam.pSrcData)
            {
                return -1;
            }

            stConvertParam.nWidth = nWidth;                                                  // ch:宽 | en:Width
            stConvertParam.nHeight = nHeight;                                                // ch:高 | en:Height
            stConvertParam.enSrcPixelType = nPixelType;                                      // ch:源数据的格式 | en:Source pixel format                
            // Takes bits 16 to 23 of the pixel type value as bits per pixel, multiplies by width
            // and height, and divides by 8 to get bytes. Example: 640 x 480 at 8 bits gives 307200
            // bytes.
            stConvertParam.nSrcDataLen = (uint)((stConvertParam.nWidth * stConvertParam.nHeight * (Int64)((uint)nPixelType >> 16 & 0x00ff)) >> 3);
            stConvertParam.pDstBuffer = pDst;                                                // ch:输出数据缓存 | en:Output data buffer
            stConvertParam.enDstPixelType = MyCamera.MvGvspPixelType.PixelType_Gvsp_RGB8_Packed;        // ch:目标像素格式 | en:Destination pixel format
            // ch:目标数据大小 | en:Destination data size, width * height * 3. At 640 x 480 that is
            // 921600 bytes, and pDst must hold at least that much.
            stConvertParam.nDstBufferSize = (uint)(stConvertParam.nWidth * stConvertParam.nHeight * 3);

            // The SDK reads the source buffer and writes into pDst. Any nonzero SDK code is
            // collapsed to -1, so the caller never sees the specific error.
            int nRet = device.MV_CC_ConvertPixelType_NET(ref stConvertParam);
            if (MyCamera.MV_OK != nRet)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same steps and return codes as ConvertToRGB, with Mono8 as the destination format.
        /// </summary>
        public int ConvertToMono8(object obj, IntPtr pInData, IntPtr pOutData, ushort nHeight, ushort nWidth, MyCamera.MvGvspPixelType nPixelType)
        {
            if ((IntPtr.Zero == pInData) || (IntPtr.Zero == pOutData))
            {
                return MyCamera.MV_E_PARAMETER;
            }
            MyCamera device = obj as MyCamera;
            MyCamera.MV_PIXEL_CONVERT_PARAM stConvertParam = new MyCamera.MV_PIXEL_CONVERT_PARAM();
            stConvertParam.pSrcData = pInData;

            if (IntPtr.Zero == stConvertParam.pSrcData)
            {
                return -1;
            }

            stConvertParam.nWidth = nWidth;
            stConvertParam.nHeight = nHeight;
            stConvertParam.enSrcPixelType = nPixelType;
            stConvertParam.nSrcDataLen = (uint)((stConvertParam.nWidth * stConvertParam.nHeight * (Int64)((uint)nPixelType >> 16 & 0x00ff)) >> 3);
            stConvertParam.pDstBuffer = pOutData;
            stConvertParam.enDstPixelType = MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono8;
            // The destination size given to the SDK is width * height * 3, so the buffer behind
            // pOutData should be at least that large.
            stConvertParam.nDstBufferSize = (uint)(stConvertParam.nWidth * stConvertParam.nHeight * 3);

            int nRet = device.MV_CC_ConvertPixelType_NET(ref stConvertParam);
            if (MyCamera.MV_OK != nRet)
            {
                return -1;
            }

            // nRet equals MV_OK here, so success returns the SDK's OK value rather than a literal
            // 0.
            return nRet;
        }
        
        /// <summary>
        /// Same five formats as IsMonoPixelFormat.
        /// </summary>
        public bool IsMonoData(MyCamera.MvGvspPixelType enGvspPixelType)
        {
            switch (enGvspPixelType)
            {
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono12_Packed:
                    return true;

                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Includes YCBCR411_8_CBYYCRYY but leaves out BGR8, RGBA8 and BGRA8 packed, unlike
        /// IsColorPixelFormat.
        /// </summary>
        public bool IsColorData(MyCamera.MvGvspPixelType enGvspPixelType)
        {
            switch (enGvspPixelType)
            {
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG8:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG10:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG12:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG10_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG12_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_YCBCR411_8_CBYYCRYY:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_YUV422_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_YUV422_YUYV_Packed:
                case MyCamera.MvGvspPixelType.PixelType_Gvsp_RGB8_Packed:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Places hv_iCaliperNum measure rectangles along the segment from start to end and keeps
        /// the strongest edge in each one. It removes stray points with GetLinePointByHough2 and
        /// fits a line to the rest. ho_m_LineXLD receives the fitted line, and ho_m_DisObj gathers
        /// the line, the caliper rectangles and the measured points for display. Both are owned by
        /// the caller, who must dispose them.
        /// </summary>
        public void FitLine1(HObject ho_Image, out HObject ho_m_LineXLD, out HObject ho_m_DisObj,
    HTuple hv_dStartRow, HTuple hv_dStartCol, HTuple hv_dEndRow, HTuple hv_dEndCol,
    HTuple hv_iCaliperNum, HTuple hv_dHeight, HTuple hv_dWidth, HTuple hv_iDirect, HTuple hv_iSelect,
    HTuple hv_dSigma, HTuple hv_iThr, HTuple hv_HoughLineDistanceThres, HTuple hv_iActivePoints, out HTuple hv_RowOut,
    out HTuple hv_ColOut)
        {

            // Local iconic variables 

            HObject ho_LineXLD = null, ho_ContourCross = null, ho_ContourRectangle = null;
            HObject ho_Crosses, ho_PointContour;

            // Local control variables 

            HTuple hv_Width = new HTuple(), hv_Height = new HTuple();
            HTuple hv_Area = new HTuple(), hv_iAngle = new HTuple();
            HTuple hv_NewLineAngle = new HTuple(), hv_oAngle2 = new HTuple();
            HTuple hv_iCrossRow = new HTuple(), hv_iCrossCol = new HTuple();
            HTuple hv_MeasureHandle = new HTuple(), hv_Index = new HTuple();
            HTuple hv_Direc = new HTuple(), hv_Sel = new HTuple();
            HTuple hv_RowPoint = new HTuple(), hv_ColPoint = new HTuple();
            HTuple hv_iRowPoint = new HTuple();
            HTuple hv_iColPoint = new HTuple(), hv_Amp = new HTuple();
            HTuple hv_Dis = new HTuple(), hv_m_iRowPoint = new HTuple();
            HTuple hv_m_iColPoint = new HTuple(), hv_Index2 = new HTuple();
            HTuple hv_iDisAmp1 = new HTuple();
            HTuple hv_iDisAmp1Max = new HTuple();
            HTuple hv_RowBegin = new HTuple();
            HTuple hv_ColBegin = new HTuple(), hv_RowEnd = new HTuple();
            HTuple hv_ColEnd = new HTuple(), hv_Nr = new HTuple();
            HTuple hv_Nc = new HTuple(), hv_Dist = new HTuple();

            // Initialize local and output iconic variables 
            HOperatorSet.GenEmptyObj(out ho_m_LineXLD);
            HOperatorSet.GenEmptyObj(out ho_m_DisObj);
            HOperatorSet.GenEmptyObj(out ho_LineXLD);
            HOperatorSet.GenEmptyObj(out ho_ContourCross);
            HOperatorSet.GenEmptyObj(out ho_ContourRectangle);
            HOperatorSet.GenEmptyObj(out ho_PointContour);
            HOperatorSet.GenEmptyObj(out ho_Crosses);
            hv_RowOut = new HTuple();
            hv_ColOut = new HTuple();
            // Sets only the draw mode of an open HDevelop-style window and does not affect the
            // measurement.
            if (HDevWindowStack.IsOpen())
            {
                HOperatorSet.SetDraw(HDevWindowStack.GetActive(), "margin");
            }
            HOperatorSet.GetImageSize(ho_Image, out hv_Width, out hv_Height);
            hv_Area = hv_Width * hv_Height;
            //绘制虚拟检测直线
            HOperatorSet.TupleAtan2(hv_dStartRow - hv_dEndRow, hv_dEndCol - hv_dStartCol,
                out hv_iAngle);
            //检测直线的水平角度
            ho_LineXLD.Dispose();
            HOperatorSet.GenContourPolygonXld(out ho_LineXLD, hv_dStartRow.TupleConcat(
                hv_dEndRow), hv_dStartCol.TupleConcat(hv_dEndCol));
            //生成XLD直线
            HOperatorSet.AngleLx(hv_iAngle, hv_iAngle, hv_iAngle, hv_iAngle, out hv_NewLineAngle);
            HOperatorSet.AngleLx(hv_dStartRow, hv_dStartCol, hv_dEndRow, hv_dEndCol, out hv_oAngle2);
            // The row difference is reversed in the atan2 call because image rows grow downward,
            // which gives a counter-clockwise angle. Adding 90 degrees turns each caliper so its
            // measure axis crosses the search line, and it finds edges running roughly along that
            // line.
            hv_iAngle = hv_iAngle + new HTuple(90).TupleRad();
            //得到跟直线方向垂直方向
            hv_m_iRowPoint = new HTuple();
            hv_m_iColPoint = new HTuple();
            ho_ContourCross.Dispose();
            HOperatorSet.GenEmptyObj(out ho_ContourCross);
            ho_m_DisObj.Dispose();
            HOperatorSet.GenEmptyObj(out ho_m_DisObj);
            HTuple end_val72 = hv_iCaliperNum;
            HTuple step_val72 = 1;
            // Caliper k is centred at fraction k / (N + 1) along the segment, so the endpoints
            // themselves are never used. Example: N = 4 from column 0 to column 100 puts centres
            // at columns 20, 40, 60 and 80.
            for (hv_Index = 1; hv_Index.Continue(end_val72, step_val72); hv_Index = hv_Index.TupleAdd(step_val72))
            {
                hv_iCrossRow = hv_dStartRow + ((hv_dEndRow - hv_dStartRow) * hv_Index) / (hv_iCaliperNum + 1);
                hv_iCrossCol = hv_dStartCol + ((hv_dEndCol - hv_dStartCol) * hv_Index) / (hv_iCaliperNum + 1);
                //计算卡尺中心点
                if ((int)((new HTuple(((hv_iCrossRow.TupleGreater(hv_Height - 1))).TupleOr(
                    hv_iCrossRow.TupleLess(0)))).TupleOr(hv_iCrossCol.TupleGreater(hv_Width - 1))).TupleOr(
                    hv_iCrossCol.TupleLess(0)) != 0)
                {
                    // A centre outside the image is skipped completely. No rectangle is drawn for
                    // it and no point is recorded.
                    continue;
                }
                //*卡尺检测矩形  计算矩形的角度
                HOperatorSet.GenMeasureRectangle2(hv_iCrossRow, hv_iCrossCol, hv_iAngle, hv_dHeight,
                    hv_dWidth, hv_Width, hv_Height, "nearest_neighbor", out hv_MeasureHandle);
                // hv_dHeight and hv_dWidth are used as the two half-lengths, in the same order for
                // the measure rectangle and for its display contour, so what is drawn matches what
                // is measured.
                ho_ContourRectangle.Dispose();
                HOperatorSet.GenRectangle2ContourXld(out ho_ContourRectangle, hv_iCrossRow,
                    hv_iCrossCol, hv_iAngle, hv_dHeight, hv_dWidth);
                //检测卡尺矩形
                //梯度方向
                if ((int)(hv_iDirect.TupleEqual(0)) != 0)
                {
                    hv_Direc = "all";
                }
                else if ((int)(hv_iDirect.TupleEqual(1)) != 0)
                {
                    hv_Direc = "positive";
                }
                else if ((int)(hv_iDirect.TupleEqual(2)) != 0)
                {
                    hv_Direc = "negative";
                }
                //*搜寻点的模式
                if ((int)(hv_iSelect.TupleEqual(1)) != 0)
                {
                    hv_Sel = "first";
                }
                else if ((int)(hv_iSelect.TupleEqual(0)) != 0)
                {
                    hv_Sel = "all";
                }
                else if ((int)(hv_iSelect.TupleEqual(2)) != 0)
                {
                    hv_Sel = "last";
                }
                //卡尺工具
                HOperatorSet.MeasurePos(ho_Image, hv_MeasureHandle, hv_dSigma, hv_iThr, hv_Direc,
                    hv_Sel, out hv_RowPoint, out hv_ColPoint, out hv_Amp, out hv_Dis);
                // A handle is created for each caliper and closed right after MeasurePos, so no
                // handle carries over into the next iteration.
                HOperatorSet.CloseMeasure(hv_MeasureHandle);
                //*从检测出来的点中选择最大直线的点
                hv_iColPoint = 0;
                hv_iRowPoint = 0;
                hv_iDisAmp1Max = 0;
                HTuple end_val113 = (new HTuple(hv_RowPoint.TupleLength())) - 1;
                HTuple step_val113 = 1;
                for (hv_Index2 = 0; hv_Index2.Continue(end_val113, step_val113); hv_Index2 = hv_Index2.TupleAdd(step_val113))
                {
                    HOperatorSet.TupleAbs(hv_Amp.TupleSelect(hv_Index2), out hv_iDisAmp1);
                    if ((int)(new HTuple(hv_iDisAmp1Max.TupleLess(hv_iDisAmp1))) != 0)
                    {
                        hv_iColPoint = hv_ColPoint.TupleSelect(hv_Index2);
                        hv_iRowPoint = hv_RowPoint.TupleSelect(hv_Index2);
                        HOperatorSet.TupleAbs(hv_Amp.TupleSelect(hv_Index2), out hv_iDisAmp1Max);
                    }
                }
                if ((int)(hv_iDisAmp1Max.TupleGreater(0)) != 0)
                {
                    // Each new point goes in front, so hv_m_iRowPoint and hv_m_iColPoint end up in
                    // reverse caliper order.
                    hv_m_iRowPoint = hv_iRowPoint.TupleConcat(hv_m_iRowPoint);
                    //y坐标
                    hv_m_iColPoint = hv_iColPoint.TupleConcat(hv_m_iColPoint);
                    //x坐标
                }
                {
                    HObject ExpTmpOutVar_0;
                    // The rectangle is added for display even when that caliper found no edge.
                    HOperatorSet.ConcatObj(ho_ContourCross, ho_ContourRectangle, out ExpTmpOutVar_0);
                    ho_ContourCross.Dispose();
                    ho_ContourCross = ExpTmpOutVar_0;
                }
            }
            // With no points, the outputs stay as they were initialised: empty tuples and empty
            // objects. Only the locals are disposed.
            if ((int)(new HTuple((new HTuple(hv_m_iRowPoint.TupleLength())).TupleLess(1))) != 0)
            {
                ho_LineXLD.Dispose();
                ho_ContourCross.Dispose();
                ho_ContourRectangle.Dispose();
                ho_Crosses.Dispose();
                ho_PointContour.Dispose();
            }
            else
            {
                // The filter puts its kept points in front too, which reverses the reversed list
                // back into caliper order before the contour is built.
                GetLinePointByHough2(hv_m_iRowPoint, hv_m_iColPoint, hv_HoughLineDistanceThres,
                    out hv_RowOut, out hv_ColOut);
                //* *最小二乘法拟合出直线
                if ((int)(new HTuple((new HTuple(hv_RowOut.TupleLength())).TupleGreater(hv_iActivePoints))) != 0)
                {
                    ho_PointContour.Dispose();
                    HOperatorSet.GenContourPolygonXld(out ho_PointContour, hv_RowOut, hv_ColOut);
                    // A fit happens only when more points survive than hv_iActivePoints. Example:
                    // 12 kept with hv_iActivePoints = 10 fits, but exactly 10 does not. The fit
                    // uses the gauss method with 5 iterations and clipping factor 2.
                    HOperatorSet.FitLineContourXld(ho_PointContour, "gauss", hv_iActivePoints,
                        0, 5, 2, out hv_RowBegin, out hv_ColBegin, out hv_RowEnd, out hv_ColEnd, out hv_Nr,
                        out hv_Nc, out hv_Dist);
                    ho_m_LineXLD.Dispose();
                    //生成直线XLD 
                    HOperatorSet.GenContourPolygonXld(out ho_m_LineXLD, hv_RowBegin.TupleConcat(
                        hv_RowEnd), hv_ColBegin.TupleConcat(hv_ColEnd));
                    {
                        HObject ExpTmpOutVar_0;
                        HOperatorSet.ConcatObj(ho_m_DisObj, ho_m_LineXLD, out ExpTmpOutVar_0);
                        ho_m_DisObj.Dispose();
                        ho_m_DisObj = ExpTmpOutVar_0;
                    }
                }
                ho_Crosses.Dispose();
                // Crosses are drawn at every measured point, including those the filter rejected,
                // so the display shows outliers too.
                HOperatorSet.GenCrossContourXld(out ho_Crosses, hv_m_iRowPoint, hv_m_iColPoint,
                    20, 0.79);
                {
                    HObject ExpTmpOutVar_0;
                    HOperatorSet.ConcatObj(ho_m_DisObj, ho_ContourCross, out ExpTmpOutVar_0);
                    ho_m_DisObj.Dispose();
                    ho_m_DisObj = ExpTmpOutVar_0;
                }
                {
                    HObject ExpTmpOutVar_0;
                    HOperatorSet.ConcatObj(ho_m_DisObj, ho_Crosses, out ExpTmpOutVar_0);
                    ho_m_DisObj.Dispose();
                    ho_m_DisObj = ExpTmpOutVar_0;
                }
                // Only locals are disposed here. ho_m_LineXLD is also concatenated into
                // ho_m_DisObj, and the caller owns both.
                ho_LineXLD.Dispose();
                ho_ContourCross.Dispose();
                ho_ContourRectangle.Dispose();
                ho_Crosses.Dispose();
                ho_PointContour.Dispose();
            }

            return;
        }

        /// <summary>
        /// Scores each point by how many lines through consecutive input points pass within
        /// hv_DistTHres of it. It keeps points with at least 10 votes and returns them in reverse
        /// input order.
        /// </summary>
        public void GetLinePointByHough2(HTuple hv_RowIn, HTuple hv_ColIn, HTuple hv_DistTHres,
    out HTuple hv_RowOut, out HTuple hv_ColOut)
        {



            // Local iconic variables 

            HObject ho_ContourCross;

            // Local control variables 

            HTuple hv_RowIn1 = new HTuple(), hv_ColIn1 = new HTuple();
            HTuple hv_Number = new HTuple();
            HTuple hv_RowKept = new HTuple(), hv_Votes = new HTuple();
            HTuple hv_ColKept = new HTuple(), hv_i = new HTuple(), hv_PointRow = new HTuple();
            HTuple hv_PointCol = new HTuple(), hv_j = new HTuple();
            HTuple hv_LineRow1 = new HTuple(), hv_LineCol1 = new HTuple();
            HTuple hv_LineRow2 = new HTuple(), hv_LineCol2 = new HTuple();
            HTuple hv_Dist = new HTuple();

            // Initialize local and output iconic variables 
            HOperatorSet.GenEmptyObj(out ho_ContourCross);


            // The working copies keep the caller's tuples separate from this method.
            hv_ColIn1 = hv_ColIn.Clone();
            hv_RowIn1 = hv_RowIn.Clone();

            //总行数
            HOperatorSet.TupleLength(hv_RowIn1, out hv_Number);

            ho_ContourCross.Dispose();
            HOperatorSet.GenEmptyObj(out ho_ContourCross);

            hv_RowKept = new HTuple();
            hv_Votes = 0;
            hv_ColKept = new HTuple();
            hv_RowOut = new HTuple();
            hv_ColOut = new HTuple();
            // Two or fewer points skip the loop and return empty outputs.
            if ((int)(new HTuple(hv_Number.TupleGreater(2))) != 0)
            {
                HTuple end_val20 = hv_Number - 1;
                HTuple step_val20 = 1;
                for (hv_i = 0; hv_i.Continue(end_val20, step_val20); hv_i = hv_i.TupleAdd(step_val20))
                {
                    //每个点向下计数
                    hv_PointRow = hv_RowIn1.TupleSelect(hv_i);
                    hv_PointCol = hv_ColIn1.TupleSelect(hv_i);
                    hv_Votes = 0;
                    HTuple end_val22 = hv_Number - 2;
                    HTuple step_val22 = 1;
                    // The pairs run j = 0 to N - 2, which is N - 1 lines. The line through the
                    // point itself has distance 0, so an interior point always gets 2 of its votes
                    // from its own neighbours.
                    for (hv_j = 0; hv_j.Continue(end_val22, step_val22); hv_j = hv_j.TupleAdd(step_val22))
                    {
                        //hv_j出到结束坐标的所有点
                        hv_LineRow1 = hv_RowIn1.TupleSelect(hv_j);
                        hv_LineCol1 = hv_ColIn1.TupleSelect(hv_j);
                        hv_LineRow2 = hv_RowIn1.TupleSelect(hv_j + 1);
                        hv_LineCol2 = hv_ColIn1.TupleSelect(hv_j + 1);
                        // DistancePl measures distance to the infinite line through the two
                        // points, not to the segment between them, so distant collinear pairs
                        // still vote.
                        HOperatorSet.DistancePl(hv_PointRow, hv_PointCol, hv_LineRow1, hv_LineCol1,
                            hv_LineRow2, hv_LineCol2, out hv_Dist);
                        if ((int)(new HTuple(hv_Dist.TupleLessEqual(hv_DistTHres))) != 0)
                        {
                            hv_Votes = hv_Votes + 1;//下一个符合条件的点
                        }

                    }
                    // Reaching 10 votes needs at least 10 pairs, so fewer than 11 input points
                    // always give empty outputs. Example: 11 points lying exactly on one line each
                    // get 10 votes and are all kept.
                    if ((int)(new HTuple(hv_Votes.TupleGreaterEqual(10))) != 0)
                    {
                        // Putting each kept point in front reverses the input order.
                        hv_RowKept = hv_PointRow.TupleConcat(hv_RowKept);
                        hv_ColKept = hv_PointCol.TupleConcat(hv_ColKept);

                    }

                }
            }

            // Outputs are clones of the kept tuples. If nothing reached the vote threshold, they
            // are empty.
            hv_RowOut = hv_RowKept.Clone();
            hv_ColOut = hv_ColKept.Clone();
            ho_ContourCross.Dispose();

            return;
        }
    }
    
}
