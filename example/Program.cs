using System;
using System.Runtime.InteropServices;
using csLTDMC;
using HalconDotNet;
using OBTARIX;

var bhs = new BHS();

// Distance to pulses and back on the X axis.
int pulses = bhs.XMC(10, bhs.XQM, bhs.XDC);
Console.WriteLine($"10 mm on X = {pulses} pulses = {bhs.X(pulses, bhs.XQM, bhs.XDC):F3} mm");

// Move axis 0 of card 0 relative, then read where it is and its IO status.
bhs.LS_PosMove(0, 0, pulses, 1, 0, 100, 1000, 0.1, 0.1, 100);
Console.WriteLine($"axis 0 at {LTDMC.Axis(0, 0).Position} pulses, IO status {bhs.LS_GetAxisStatus(0, 0)}");

// Toggle output 3.
bhs.writeoutbit(3);
Console.WriteLine($"output 3 = {LTDMC.dmc_read_outbit(0, 3)}");

// Fit a line to a slanted edge in an image made here.
const int width = 120, height = 200;
var pixels = GC.AllocateArray<byte>(width * height, pinned: true);
for (int row = 0; row < height; row++)
    for (int col = 0; col < width; col++)
        pixels[row * width + col] = (byte)(col >= 50 + 0.1 * row ? 100 : 0);
var image = new HImage();
image.GenImage1("byte", width, height, (long)Marshal.UnsafeAddrOfPinnedArrayElement(pixels, 0));
bhs.FitLine1(image, out HObject line, out _, 10.0, 55.0, 190.0, 55.0, 20, 35, 2, 0, 0, 1.0, 20, 2.0, 5,
    out HTuple rows, out HTuple cols);
HOperatorSet.GetContourXld(line, out HTuple lineRows, out HTuple lineCols);
Console.WriteLine($"{rows.Length} edge points; line from ({lineRows[0].D:F1}, {lineCols[0].D:F1}) to ({lineRows[1].D:F1}, {lineCols[1].D:F1})");
