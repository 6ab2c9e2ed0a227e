/*
 * Tests the BHS helper against the LTDMC card model, the camera SDK and HALCON: unit-to-pulse
 * conversions, jog and point moves read back from LTDMC axis state, output bits, pixel-format
 * classes, frame conversion, channel copies, line fitting and substring counting. LTDMC state is
 * static and outlives each test, so each test keeps to its own axis or bit. Buffers handed to
 * native calls come from Pinned, so their addresses stay fixed while they are read.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using csLTDMC;
using HalconDotNet;
using MvCamCtrl.NET;
using OBTARIX;
using Xunit;
using PixelType = MvCamCtrl.NET.MyCamera.MvGvspPixelType;

public class BhsTests
{
    readonly BHS bhs = new BHS();

    /// <summary>
    /// The array is allocated pinned, so it cannot move and the returned address stays valid; the
    /// values fill the front and the rest stays zero.
    /// </summary>
    static (byte[] Data, IntPtr Ptr) Pinned(int length, params byte[] values)
    {
        var data = GC.AllocateArray<byte>(length, pinned: true);
        values.CopyTo(data, 0);
        return (data, Marshal.UnsafeAddrOfPinnedArrayElement(data, 0));
    }

    [Fact]
    public void ConvertsMillimetresAndDegreesToPulsesAndBack()
    {
        // 10 mm on X gives 782 pulses; Y and Z give -4000 and A gives -800 per unit, so those axes
        // count the other way. With both factors 1, 2.5 gives 2, so a half pulse does not round
        // up.
        Assert.Equal(782, bhs.XMC(10, bhs.XQM, bhs.XDC));
        Assert.Equal(-4000, bhs.YMC(1, bhs.YQM, bhs.YDC));
        Assert.Equal(-4000, bhs.ZMC(1, bhs.ZQM, bhs.ZDC));
        Assert.Equal(-800, bhs.AMC(1, bhs.AQM, bhs.ADC));
        Assert.Equal(2, bhs.XMC(2.5, 1, 1));
        // 782 pulses is not exactly 10 mm, so this round trip is compared to one decimal place
        // only.
        Assert.Equal(10.0, bhs.X(782, bhs.XQM, bhs.XDC), 1);
        Assert.Equal(1.0, bhs.Y(-4000, bhs.YQM, bhs.YDC));
        Assert.Equal(1.0, bhs.Z(-4000, bhs.ZQM, bhs.ZDC));
        Assert.Equal(1.0, bhs.A(-800, bhs.AQM, bhs.ADC));
    }

    [Fact]
    public void JogSetsProfileAndStartsTheAxisInThatDirection()
    {
        bhs.LS_JOGMove(1, 2, 1, 100, 1000, 0.1, 0.2, 50);
        var axis = LTDMC.Axis(1, 2);
        // No argument is 0.01, so LS_JOGMove sets that S factor itself; the other five values land
        // in the profile in order.
        Assert.Equal(0.01, axis.SFactor);
        Assert.Equal((100.0, 1000.0, 0.1, 0.2, 50.0), (axis.StartSpeed, axis.MaxSpeed, axis.AccTime, axis.DecTime, axis.StopSpeed));
        Assert.True(axis.Jogging);
        Assert.Equal(1, axis.JogDir);
    }

    [Fact]
    public void PositionMoveIsRelativeOrAbsoluteAndDirZeroIsNegative()
    {
        // The fourth argument is the direction and the fifth the mode: 500 with direction 1, mode
        // 0 moves +500; 200 with direction 0 moves -200, giving 300; 1000 with mode 1 then sets
        // 1000 outright.
        bhs.LS_PosMove(1, 3, 500, 1, 0, 10, 100, 0.1, 0.1, 10);
        bhs.LS_PosMove(1, 3, 200, 0, 0, 10, 100, 0.1, 0.1, 10);
        Assert.Equal(300, LTDMC.Axis(1, 3).Position);
        bhs.LS_PosMove(1, 3, 1000, 1, 1, 10, 100, 0.1, 0.1, 10);
        Assert.Equal(1000, LTDMC.Axis(1, 3).Position);
    }

    [Fact]
    public void ReadsTheAxisIoStatus()
    {
        LTDMC.Axis(1, 4).IoStatus = 0x12;
        Assert.Equal(0x12u, bhs.LS_GetAxisStatus(1, 4));
    }

    [Fact]
    public void SetsClearsAndTogglesOutputBits()
    {
        bhs.writeopen(5);
        Assert.Equal(1, LTDMC.dmc_read_outbit(0, 5));
        bhs.writeclose(5);
        Assert.Equal(0, LTDMC.dmc_read_outbit(0, 5));
        // writeoutbit flips the bit's current state on card 0, so a second call returns it to 0.
        bhs.writeoutbit(5);
        Assert.Equal(1, LTDMC.dmc_read_outbit(0, 5));
        bhs.writeoutbit(5);
        Assert.Equal(0, LTDMC.dmc_read_outbit(0, 5));
    }

    [Fact]
    public void ClassifiesPixelFormatsAsMonoOrColour()
    {
        Assert.True(bhs.IsMonoPixelFormat(PixelType.PixelType_Gvsp_Mono12_Packed));
        Assert.True(bhs.IsMonoData(PixelType.PixelType_Gvsp_Mono8));
        Assert.False(bhs.IsMonoPixelFormat(PixelType.PixelType_Gvsp_RGB8_Packed));
        Assert.False(bhs.IsColorPixelFormat(PixelType.PixelType_Gvsp_Mono8));
        // The two colour lists differ on BGR8 and YCbCr411.
        Assert.True(bhs.IsColorPixelFormat(PixelType.PixelType_Gvsp_BGR8_Packed));
        Assert.False(bhs.IsColorData(PixelType.PixelType_Gvsp_BGR8_Packed));
        Assert.True(bhs.IsColorData(PixelType.PixelType_Gvsp_YCBCR411_8_CBYYCRYY));
        Assert.False(bhs.IsColorPixelFormat(PixelType.PixelType_Gvsp_YCBCR411_8_CBYYCRYY));
    }

    [Fact]
    public void ConvertsCameraFramesToRgbAndMono()
    {
        var camera = new MyCamera();
        var bgr = Pinned(6, 10, 20, 30, 40, 50, 60);
        var rgb = Pinned(6);
        // Each of the two BGR pixels has its first and third bytes swapped, so 10, 20, 30 becomes
        // 30, 20, 10.
        Assert.Equal(0, bhs.ConvertToRGB(camera, bgr.Ptr, 1, 2, PixelType.PixelType_Gvsp_BGR8_Packed, rgb.Ptr));
        Assert.Equal(new byte[] { 30, 20, 10, 60, 50, 40 }, rgb.Data);

        var mono = Pinned(6);
        // The grey values agree with 0.299 R + 0.587 G + 0.114 B rounded: 30, 20, 10 gives 21.85,
        // so 22. Only two bytes are compared, one per pixel.
        Assert.Equal(MyCamera.MV_OK, bhs.ConvertToMono8(camera, rgb.Ptr, mono.Ptr, 1, 2, PixelType.PixelType_Gvsp_RGB8_Packed));
        Assert.Equal(new byte[] { 22, 52 }, mono.Data.Take(2));
    }

    [Fact]
    public void ConversionReportsNullBuffersAndFailures()
    {
        var camera = new MyCamera();
        var buffer = Pinned(8);
        // A null source or destination gives MV_E_PARAMETER; BayerRG8 into RGB and Mono12 into
        // Mono8 give -1 instead of an SDK status.
        Assert.Equal(MyCamera.MV_E_PARAMETER, bhs.ConvertToRGB(camera, IntPtr.Zero, 1, 1, PixelType.PixelType_Gvsp_Mono8, buffer.Ptr));
        Assert.Equal(MyCamera.MV_E_PARAMETER, bhs.ConvertToMono8(camera, buffer.Ptr, IntPtr.Zero, 1, 1, PixelType.PixelType_Gvsp_Mono8));
        Assert.Equal(-1, bhs.ConvertToRGB(camera, buffer.Ptr, 1, 1, PixelType.PixelType_Gvsp_BayerRG8, buffer.Ptr));
        Assert.Equal(-1, bhs.ConvertToMono8(camera, buffer.Ptr, buffer.Ptr, 1, 1, PixelType.PixelType_Gvsp_Mono12));
    }

    [Fact]
    public void TurnsHalconObjectsIntoImagesOfOneAndThreeChannels()
    {
        var (r, g, b) = (Pinned(4, 1, 2, 3, 4), Pinned(4, 5, 6, 7, 8), Pinned(4, 9, 9, 9, 9));
        var source = new HImage();
        source.GenImage3("byte", 2, 2, (long)r.Ptr, (long)g.Ptr, (long)b.Ptr);
        var copy = new HImage();
        bhs.HobjectToRGBHimage(source, ref copy);
        HOperatorSet.GetImagePointer3(copy, out var pr, out var pg, out var pb, out var type, out var width, out var height);
        Assert.Equal(("byte", 2, 2), (type.S, width.I, height.I));
        var green = new byte[4];
        Marshal.Copy(new IntPtr(pg.L), green, 0, 4);
        Assert.Equal(g.Data, green);

        var gray = new HImage();
        // The single channel holds the red plane's bytes at a different address than the copy's
        // red plane, so it owns its data.
        bhs.HobjectToHimage(copy, ref gray);
        HOperatorSet.GetImagePointer1(gray, out var pointer, out _, out _, out _);
        var red = new byte[4];
        Marshal.Copy(new IntPtr(pointer.L), red, 0, 4);
        Assert.Equal(r.Data, red);
        Assert.NotEqual(pr.L, pointer.L);
    }

    static HImage EdgeImage(bool withStrays)
    {
        const int width = 120, height = 200;
        var image = Pinned(width * height);
        // Grey 100 lies from column 50 + 0.1 row rightward and 0 to its left, so the edge runs
        // from column 50 at row 0 to 69.9 at row 199.
        for (int row = 0; row < height; row++)
            for (int col = 0; col < width; col++)
                image.Data[row * width + col] = (byte)(col >= 50 + 0.1 * row ? 100 : 0);
        // Bright spots to the left of the edge on the second and fourth caliper.
        foreach (int top in withStrays ? new[] { 24, 41 } : new int[0])
            for (int row = top; row < top + 7; row++)
                for (int col = 27; col < 31; col++)
                    image.Data[row * width + col] = 255;
        var result = new HImage();
        result.GenImage1("byte", width, height, (long)image.Ptr);
        return result;
    }

    [Fact]
    public void FitsALineToAnEdgeAndDropsStrayPoints()
    {
        bhs.FitLine1(EdgeImage(true), out var line, out var display, 10.0, 55.0, 190.0, 55.0, 20, 35, 2, 0, 0, 1.0, 20, 2.0, 5,
            out var rows, out var cols);

        // Between 15 and 18 points remain, each within 1.5 columns of the true edge, so points
        // from the stray spots must be dropped.
        Assert.InRange(rows.Length, 15, 18);
        for (int i = 0; i < rows.Length; i++)
            Assert.InRange(cols.DArr[i] - (50 + 0.1 * rows.DArr[i]), -1.5, 1.5);
        HOperatorSet.GetContourXld(line, out var lineRows, out var lineCols);
        for (int i = 0; i < 2; i++)
            Assert.InRange(lineCols.DArr[i] - (50 + 0.1 * lineRows.DArr[i]), -1.0, 1.0);
    }

    [Fact]
    public void FindsNoLineWithoutEdgesOrWithTooFewPoints()
    {
        var blank = new HImage();
        blank.GenImage1("byte", 50, 50, (long)Pinned(2500).Ptr);
        // A black image has no edge, so no points come back and the line contour is empty, which
        // GetContourXld rejects with an exception.
        bhs.FitLine1(blank, out var line, out _, 5.0, 25.0, 45.0, 25.0, 10, 20, 2, 0, 0, 1.0, 20, 2.0, 5, out var rows, out _);
        Assert.Equal(0, rows.Length);
        Assert.Throws<InvalidOperationException>(() => HOperatorSet.GetContourXld(line, out _, out _));

        bhs.GetLinePointByHough2(new HTuple(1.0).TupleConcat(2.0), new HTuple(1.0).TupleConcat(2.0), 2.0, out var rowOut, out var colOut);
        Assert.Equal((0, 0), (rowOut.Length, colOut.Length));
    }

    [Fact]
    public void CountsSubstrings()
    {
        // "aaa" holds "aa" once, so matches are counted without overlap.
        Assert.Equal(1, bhs.SubstringCount("aaa", "aa"));
        Assert.Equal(2, bhs.SubstringCount("abcabc", "bc"));
        Assert.Equal(0, bhs.SubstringCount("abc", "x"));
    }
}
