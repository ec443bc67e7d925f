// Stand-in for OpenCASCADE's Bnd package (.NET binding): an axis-aligned bounding box. Real.
using System;
using gp;
using Standard;

namespace Bnd
{
    public partial class Bnd_Box : Standard_Transient
    {
        double xmin = double.MaxValue, ymin = double.MaxValue, zmin = double.MaxValue;
        double xmax = double.MinValue, ymax = double.MinValue, zmax = double.MinValue, gap;
        public Bnd_Box() { }
        public bool IsVoid() => xmin > xmax;
        public void SetVoid() { xmin = ymin = zmin = double.MaxValue; xmax = ymax = zmax = double.MinValue; gap = 0; }
        public void Update(double x, double y, double z)
        {
            xmin = Math.Min(xmin, x); ymin = Math.Min(ymin, y); zmin = Math.Min(zmin, z);
            xmax = Math.Max(xmax, x); ymax = Math.Max(ymax, y); zmax = Math.Max(zmax, z);
        }
        public void Add(gp_Pnt p) => Update(p.X(), p.Y(), p.Z());
        public void Add(Bnd_Box b)
        {
            if (b.IsVoid()) return;
            Update(b.xmin, b.ymin, b.zmin); Update(b.xmax, b.ymax, b.zmax); gap = Math.Max(gap, b.gap);
        }
        public double GetGap() => gap;
        public void SetGap(double tol) => gap = Math.Abs(tol);
        public void Enlarge(double tol) => gap = Math.Max(gap, Math.Abs(tol));
        /// <summary>Bounds including the gap; throws on a void box, as OCCT does.</summary>
        public void Get(out double x0, out double y0, out double z0, out double x1, out double y1, out double z1)
        {
            if (IsVoid()) throw new InvalidOperationException("Bnd_Box is void");
            x0 = xmin - gap; y0 = ymin - gap; z0 = zmin - gap; x1 = xmax + gap; y1 = ymax + gap; z1 = zmax + gap;
        }
        public gp_Pnt CornerMin() { Get(out var x0, out var y0, out var z0, out _, out _, out _); return new gp_Pnt(x0, y0, z0); }
        public gp_Pnt CornerMax() { Get(out _, out _, out _, out var x1, out var y1, out var z1); return new gp_Pnt(x1, y1, z1); }
        public double SquareExtent() => IsVoid() ? 0 : CornerMin().SquareDistance(CornerMax());
        /// <summary>
        /// No side of the box can be opened here, so IsOut always tests all six bounds widened by
        /// the gap, whereas OCCT skips the sides opened with OpenXmin and the like.
        /// </summary>
        public bool IsOut(gp_Pnt p) => IsVoid()
            || p.X() < xmin - gap || p.X() > xmax + gap || p.Y() < ymin - gap || p.Y() > ymax + gap || p.Z() < zmin - gap || p.Z() > zmax + gap;
        public bool IsOut(Bnd_Box b) => IsVoid() || b.IsVoid()
            || b.xmin - b.gap > xmax + gap || b.xmax + b.gap < xmin - gap || b.ymin - b.gap > ymax + gap
            || b.ymax + b.gap < ymin - gap || b.zmin - b.gap > zmax + gap || b.zmax + b.gap < zmin - gap;
        public double Distance(Bnd_Box b)
        {
            double D(double a0, double a1, double b0, double b1) => Math.Max(0, Math.Max(b0 - a1, a0 - b1));
            Get(out var x0, out var y0, out var z0, out var x1, out var y1, out var z1);
            b.Get(out var u0, out var v0, out var w0, out var u1, out var v1, out var w1);
            double dx = D(x0, x1, u0, u1), dy = D(y0, y1, v0, v1), dz = D(z0, z1, w0, w1);
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
