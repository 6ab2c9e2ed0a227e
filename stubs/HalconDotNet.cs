// Stand-in for the HALCON vision library (HalconDotNet): a small working replacement of the
// tuples, iconic objects and operators that BHS calls. Images hold 8-bit ("byte") channels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace HalconDotNet
{
    public class HTuple
    {
        // Each value is a long, a double or a string.
        internal readonly object[] V;

        public HTuple() { V = new object[0]; }
        public HTuple(int i) { V = new object[] { (long)i }; }
        public HTuple(long l) { V = new object[] { l }; }
        public HTuple(double d) { V = new object[] { d }; }
        public HTuple(string s) { V = new object[] { s }; }
        public HTuple(HTuple t) { V = (object[])t.V.Clone(); }
        internal HTuple(IEnumerable<object> v) { V = v.ToArray(); }
        internal static HTuple Of(IEnumerable<double> d) => new HTuple(d.Cast<object>());

        public static implicit operator HTuple(int i) => new HTuple(i);
        public static implicit operator HTuple(long l) => new HTuple(l);
        public static implicit operator HTuple(double d) => new HTuple(d);
        public static implicit operator HTuple(string s) => new HTuple(s);
        public static explicit operator int(HTuple t) => t.I;

        public int Length => V.Length;
        public HTuple this[int index] => new HTuple(new[] { V[index] });
        public long L => V[0] is long l ? l : (long)Convert.ToDouble(V[0]);
        public int I => (int)L;
        public double D => Convert.ToDouble(V[0]);
        public string S => (string)V[0];
        public double[] DArr => V.Select(Convert.ToDouble).ToArray();

        static HTuple Op(HTuple a, HTuple b, Func<long, long, long> onLong, Func<double, double, double> onDouble)
        {
            if (a.Length != b.Length && a.Length != 1 && b.Length != 1)
                throw new ArgumentException("tuples of different length");
            int n = a.Length == 0 || b.Length == 0 ? 0 : Math.Max(a.Length, b.Length);
            var r = new object[n];
            for (int i = 0; i < n; i++)
            {
                object x = a.V[a.Length == 1 ? 0 : i], y = b.V[b.Length == 1 ? 0 : i];
                r[i] = x is long lx && y is long ly ? onLong(lx, ly) : onDouble(Convert.ToDouble(x), Convert.ToDouble(y));
            }
            return new HTuple(r);
        }

        public static HTuple operator +(HTuple a, HTuple b) => Op(a, b, (x, y) => x + y, (x, y) => x + y);
        public static HTuple operator -(HTuple a, HTuple b) => Op(a, b, (x, y) => x - y, (x, y) => x - y);
        public static HTuple operator *(HTuple a, HTuple b) => Op(a, b, (x, y) => x * y, (x, y) => x * y);
        public static HTuple operator /(HTuple a, HTuple b) => Op(a, b, (x, y) => x / y, (x, y) => x / y);

        int Compare(HTuple o)
        {
            for (int i = 0; i < Math.Min(Length, o.Length); i++)
            {
                object x = V[i], y = o.V[i];
                int c = x is string || y is string
                    ? string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture))
                    : Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
                if (c != 0) return c;
            }
            return Length.CompareTo(o.Length);
        }

        static HTuple Bool(bool b) => new HTuple(b ? 1 : 0);
        public HTuple TupleEqual(HTuple o) => Bool(Compare(o) == 0);
        public HTuple TupleLess(HTuple o) => Bool(Compare(o) < 0);
        public HTuple TupleLessEqual(HTuple o) => Bool(Compare(o) <= 0);
        public HTuple TupleGreater(HTuple o) => Bool(Compare(o) > 0);
        public HTuple TupleGreaterEqual(HTuple o) => Bool(Compare(o) >= 0);
        /// <summary>
        /// Only the first value of each tuple is read, so longer tuples give a single result, while
        /// HALCON's tuple_or works element by element.
        /// </summary>
        public HTuple TupleOr(HTuple o) => Bool(I != 0 || o.I != 0);
        public HTuple TupleConcat(HTuple o) => new HTuple(V.Concat(o.V));
        public HTuple TupleSelect(HTuple index) => new HTuple(index.V.Select(i => V[Convert.ToInt32(i)]));
        public HTuple TupleLength() => new HTuple(Length);
        public HTuple TupleRad() => Of(DArr.Select(d => d * Math.PI / 180));
        public HTuple TupleAdd(HTuple o) => this + o;
        public HTuple Clone() => new HTuple(this);

        // The test of a generated for loop: go on while the counter has not passed the end value.
        public bool Continue(HTuple final, HTuple step) => step.D >= 0 ? Compare(final) <= 0 : Compare(final) >= 0;
    }

    internal class Image
    {
        public string Type;
        public int Width, Height;
        public byte[][] Channels;
        public IntPtr Pointer(int c) => Marshal.UnsafeAddrOfPinnedArrayElement(Channels[c], 0);
        public double Gray(int row, int col) => Channels[0][row * Width + col];
    }

    internal class Contour
    {
        public double[] Rows, Cols;
    }

    public class HObject : IDisposable
    {
        // An image, an XLD contour, or several of them concatenated.
        internal readonly List<object> Items = new List<object>();

        public HObject() { }
        internal HObject(IEnumerable<object> items) { Items.AddRange(items); }
        internal Image Image => Items.OfType<Image>().FirstOrDefault() ?? throw new ArgumentException("no image in the object");

        public void Dispose() => Items.Clear();
    }

    public class HImage : HObject
    {
        public void GenImage1(HTuple type, HTuple width, HTuple height, HTuple pixelPointer) =>
            Gen(type, width, height, pixelPointer);

        public void GenImage3(HTuple type, HTuple width, HTuple height, HTuple pixelPointerRed, HTuple pixelPointerGreen, HTuple pixelPointerBlue) =>
            Gen(type, width, height, pixelPointerRed, pixelPointerGreen, pixelPointerBlue);

        void Gen(HTuple type, HTuple width, HTuple height, params HTuple[] pointers)
        {
            // Only byte images are accepted here. HALCON's gen_image1 and gen_image3 also take
            // other pixel types, such as uint2 and real.
            if (type.S != "byte") throw new ArgumentException("only byte images are supported");
            var image = new Image { Type = type.S, Width = width.I, Height = height.I };
            image.Channels = pointers.Select(p =>
            {
                var pixels = GC.AllocateArray<byte>(image.Width * image.Height, pinned: true);
                Marshal.Copy(new IntPtr(p.L), pixels, 0, pixels.Length);
                return pixels;
            }).ToArray();
            Items.Clear();
            Items.Add(image);
        }
    }

    public static class HDevWindowStack
    {
        /// <summary>
        /// Always reports that no window is open, and GetActive gives an empty tuple. In HALCON,
        /// IsOpen is true while a window is on the HDevelop window stack, and GetActive returns its
        /// handle.
        /// </summary>
        public static bool IsOpen() => false;
        public static HTuple GetActive() => new HTuple();
    }

    public static class HOperatorSet
    {
        class Measure { public double Row, Col, Phi, Length1, Length2; }
        static readonly Dictionary<long, Measure> measures = new Dictionary<long, Measure>();
        static long nextHandle = 1;

        public static void GenEmptyObj(out HObject emptyObject) => emptyObject = new HObject();

        public static void ConcatObj(HObject objects1, HObject objects2, out HObject objectsConcat) =>
            objectsConcat = new HObject(objects1.Items.Concat(objects2.Items));

        /// <summary>
        /// Does nothing here. HALCON sets the fill mode used to draw regions in the given window.
        /// </summary>
        public static void SetDraw(HTuple windowHandle, HTuple mode) { }

        public static void GetImageSize(HObject image, out HTuple width, out HTuple height)
        {
            var i = image.Image;
            (width, height) = (i.Width, i.Height);
        }

        public static void GetImagePointer1(HObject image, out HTuple pointer, out HTuple type, out HTuple width, out HTuple height)
        {
            var i = image.Image;
            (pointer, type, width, height) = ((long)i.Pointer(0), i.Type, i.Width, i.Height);
        }

        public static void GetImagePointer3(HObject imageRGB, out HTuple pointerRed, out HTuple pointerGreen, out HTuple pointerBlue,
            out HTuple type, out HTuple width, out HTuple height)
        {
            var i = imageRGB.Image;
            if (i.Channels.Length != 3) throw new ArgumentException("image has not three channels");
            (pointerRed, pointerGreen, pointerBlue) = ((long)i.Pointer(0), (long)i.Pointer(1), (long)i.Pointer(2));
            (type, width, height) = (i.Type, i.Width, i.Height);
        }

        public static void TupleLength(HTuple tuple, out HTuple length) => length = tuple.TupleLength();

        public static void TupleAbs(HTuple t, out HTuple abs) =>
            abs = new HTuple(t.V.Select(v => v is long l ? (object)Math.Abs(l) : Math.Abs(Convert.ToDouble(v))));

        public static void TupleAtan2(HTuple y, HTuple x, out HTuple aTan) =>
            aTan = HTuple.Of(y.DArr.Select((yi, i) => Math.Atan2(yi, x.DArr[x.Length == 1 ? 0 : i])));

        // Angle of the line from (row1, column1) to (row2, column2) with the horizontal axis.
        public static void AngleLx(HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple angle) =>
            angle = Math.Atan2(row1.D - row2.D, column2.D - column1.D);

        public static void GenContourPolygonXld(out HObject contour, HTuple row, HTuple col) =>
            contour = new HObject(new[] { new Contour { Rows = row.DArr, Cols = col.DArr } });

        public static void GenRectangle2ContourXld(out HObject rectangle, HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2)
        {
            double c = Math.Cos(phi.D), s = Math.Sin(phi.D);
            var corners = new[] { (1, 1), (-1, 1), (-1, -1), (1, -1), (1, 1) };
            rectangle = new HObject(new[] { new Contour {
                Rows = corners.Select(k => row.D - k.Item1 * length1.D * s - k.Item2 * length2.D * c).ToArray(),
                Cols = corners.Select(k => column.D + k.Item1 * length1.D * c - k.Item2 * length2.D * s).ToArray() } });
        }

        // One contour a point, its two arms of the given size crossing at the point.
        public static void GenCrossContourXld(out HObject cross, HTuple row, HTuple col, HTuple size, HTuple angle)
        {
            double h = size.D / 2, c = Math.Cos(angle.D) * h, s = Math.Sin(angle.D) * h;
            cross = new HObject(row.DArr.Select((r, i) =>
            {
                double cc = col.DArr[i];
                return (object)new Contour
                {
                    Rows = new[] { r - s, r + s, r, r - c, r + c },
                    Cols = new[] { cc + c, cc - c, cc, cc - s, cc + s },
                };
            }));
        }

        public static void GetContourXld(HObject contour, out HTuple row, out HTuple col)
        {
            var c = contour.Items.OfType<Contour>().First();
            (row, col) = (HTuple.Of(c.Rows), HTuple.Of(c.Cols));
        }

        public static void GenMeasureRectangle2(HTuple row, HTuple column, HTuple phi, HTuple length1, HTuple length2,
            HTuple width, HTuple height, HTuple interpolation, out HTuple measureHandle)
        {
            // Width, height and interpolation are ignored, and MeasurePos later samples the
            // nearest pixel. HALCON prepares the measure for that image size and interpolates as
            // chosen.
            measures[nextHandle] = new Measure { Row = row.D, Col = column.D, Phi = phi.D, Length1 = length1.D, Length2 = length2.D };
            measureHandle = nextHandle++;
        }

        public static void CloseMeasure(HTuple measureHandle) => measures.Remove(measureHandle.L);

        // Edges along the major axis of the measure rectangle: the gray values are averaged across
        // its width, smoothed with a Gaussian of the given sigma, and differentiated; each local
        // extreme of the derivative of at least the threshold and the given transition is an edge.
        public static void MeasurePos(HObject image, HTuple measureHandle, HTuple sigma, HTuple threshold, HTuple transition,
            HTuple select, out HTuple rowEdge, out HTuple columnEdge, out HTuple amplitude, out HTuple distance)
        {
            var img = image.Image;
            var m = measures[measureHandle.L];
            double ur = -Math.Sin(m.Phi), uc = Math.Cos(m.Phi);
            int n1 = (int)Math.Round(m.Length1), n2 = (int)Math.Round(m.Length2);
            var profile = new double[2 * n1 + 1];
            for (int t = -n1; t <= n1; t++)
            {
                double sum = 0;
                int count = 0;
                for (int s = -n2; s <= n2; s++)
                {
                    int r = (int)Math.Round(m.Row + t * ur + s * uc), c = (int)Math.Round(m.Col + t * uc - s * ur);
                    if (r < 0 || c < 0 || r >= img.Height || c >= img.Width) continue;
                    sum += img.Gray(r, c);
                    count++;
                }
                profile[t + n1] = count > 0 ? sum / count : 0;
            }
            var smooth = Smooth(profile, sigma.D);
            var amp = new double[smooth.Length];
            for (int i = 1; i < amp.Length - 1; i++) amp[i] = (smooth[i + 1] - smooth[i - 1]) / 2;

            var edges = new List<int>();
            for (int i = 1; i < amp.Length - 1; i++)
            {
                double a = Math.Abs(amp[i]);
                bool wanted = transition.S == "all" || (transition.S == "positive" ? amp[i] > 0 : amp[i] < 0);
                if (wanted && a >= threshold.D && a >= Math.Abs(amp[i - 1]) && a > Math.Abs(amp[i + 1]))
                    edges.Add(i);
            }
            if (select.S == "first") edges = edges.Take(1).ToList();
            if (select.S == "last") edges = edges.Skip(Math.Max(0, edges.Count - 1)).ToList();

            // Edges lie on whole sample steps along the axis. HALCON's measure_pos returns
            // subpixel edge positions, so rows, columns and distances can differ from it by a
            // fraction of a pixel.
            rowEdge = HTuple.Of(edges.Select(i => m.Row + (i - n1) * ur));
            columnEdge = HTuple.Of(edges.Select(i => m.Col + (i - n1) * uc));
            amplitude = HTuple.Of(edges.Select(i => amp[i]));
            distance = HTuple.Of(edges.Skip(1).Select((i, k) => (double)(i - edges[k])));
        }

        static double[] Smooth(double[] p, double sigma)
        {
            if (sigma <= 0) return p;
            int k = (int)Math.Ceiling(3 * sigma);
            var result = new double[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                double sum = 0, weights = 0;
                for (int j = -k; j <= k; j++)
                {
                    int x = Math.Clamp(i + j, 0, p.Length - 1);
                    double w = Math.Exp(-j * j / (2 * sigma * sigma));
                    sum += w * p[x];
                    weights += w;
                }
                result[i] = sum / weights;
            }
            return result;
        }

        public static void DistancePl(HTuple row, HTuple column, HTuple row1, HTuple column1, HTuple row2, HTuple column2, out HTuple distance)
        {
            double dr = row2.D - row1.D, dc = column2.D - column1.D, len = Math.Sqrt(dr * dr + dc * dc);
            distance = len == 0
                ? Math.Sqrt(Math.Pow(row.D - row1.D, 2) + Math.Pow(column.D - column1.D, 2))
                : Math.Abs(dc * (row.D - row1.D) - dr * (column.D - column1.D)) / len;
        }

        // Least-squares line through the contour points (at most maxNumPoints of them, evenly
        // spread), refitted iterations times without the points farther than clippingFactor
        // times the mean distance. The line is nr * row + nc * col = dist.
        public static void FitLineContourXld(HObject contours, HTuple algorithm, HTuple maxNumPoints, HTuple clippingEndPoints,
            HTuple iterations, HTuple clippingFactor, out HTuple rowBegin, out HTuple colBegin, out HTuple rowEnd, out HTuple colEnd,
            out HTuple nr, out HTuple nc, out HTuple dist)
        {
            // Only the first contour is fitted, and algorithm is ignored, so every call clips
            // outliers. HALCON fits each contour it is given, returning one line per contour, and
            // in its regression mode clips no points.
            var c = contours.Items.OfType<Contour>().First();
            int skip = clippingEndPoints.I, n = c.Rows.Length - 2 * skip;
            if (n < 2) throw new ArgumentException("too few contour points");
            int used = maxNumPoints.I < 0 ? n : Math.Min(n, maxNumPoints.I);
            var index = Enumerable.Range(0, used).Select(i => skip + (used == 1 ? 0 : i * (n - 1) / (used - 1))).Distinct().ToList();
            double a = 0, b = 0, d = 0;
            for (int it = 0; it <= iterations.I; it++)
            {
                double mr = index.Average(i => c.Rows[i]), mc = index.Average(i => c.Cols[i]);
                double srr = index.Sum(i => (c.Rows[i] - mr) * (c.Rows[i] - mr));
                double scc = index.Sum(i => (c.Cols[i] - mc) * (c.Cols[i] - mc));
                double src = index.Sum(i => (c.Rows[i] - mr) * (c.Cols[i] - mc));
                double theta = 0.5 * Math.Atan2(2 * src, scc - srr);
                (a, b) = (Math.Cos(theta), -Math.Sin(theta));
                d = a * mr + b * mc;
                double limit = clippingFactor.D * index.Average(i => Math.Abs(a * c.Rows[i] + b * c.Cols[i] - d));
                var kept = index.Where(i => Math.Abs(a * c.Rows[i] + b * c.Cols[i] - d) <= limit).ToList();
                if (kept.Count < 2 || kept.Count == index.Count) break;
                index = kept;
            }
            if (d < 0) (a, b, d) = (-a, -b, -d);
            double Project(double r, double col, bool row) => (row ? r : col) - (a * r + b * col - d) * (row ? a : b);
            int first = index.First(), last = index.Last();
            (rowBegin, colBegin) = (Project(c.Rows[first], c.Cols[first], true), Project(c.Rows[first], c.Cols[first], false));
            (rowEnd, colEnd) = (Project(c.Rows[last], c.Cols[last], true), Project(c.Rows[last], c.Cols[last], false));
            (nr, nc, dist) = (a, b, d);
        }
    }
}
