// Stand-in for OpenCASCADE's Geom package (.NET binding): curves and surfaces hold the data they were
// built from and give it back. Evaluation is exact for points, lines, circles and the elementary
// surfaces; B-splines and Béziers interpolate straight between their poles (bilinear on a pole grid).
// Extending adds an end pole (or pole row), knot insertion cuts the poles (Boehm), Segment keeps the
// part of the held polygon over the range.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Standard;
using gp;
using GeomAbs;
using TColgp;
using TColStd;

namespace Geom
{
    /// <summary>Helpers shared by the geometry stand-ins (points as double[] of 2 or 3 coordinates).</summary>
    internal static partial class StandIn_Geom
    {
        internal const double Inf = 2e100; // Precision::Infinite()
        internal static T NullHandle<T>() where T : class
        {
            var h = FormatterServices.GetUninitializedObject(typeof(T));
            if (h is Geom_Geometry g) g.nullHandle = true; else if (h is Geom2d.Geom2d_Geometry g2) g2.StandIn_null = true;
            return (T)h;
        }
        internal static T Cast<T>(object o) where T : class => o as T ?? NullHandle<T>();
        internal static Standard_Type TypeOf(Type t) => new Standard_Type(t);

        internal static double[] P(gp_Pnt p) => new[] { p.X(), p.Y(), p.Z() };
        internal static double[] P(gp_XYZ p) => new[] { p.X(), p.Y(), p.Z() };
        internal static double[] P(gp_Pnt2d p) => new[] { p.X(), p.Y() };
        internal static gp_XYZ X(double[] p) => new gp_XYZ(p[0], p[1], p[2]);
        internal static gp_Pnt Pnt(double[] p) => new gp_Pnt(p[0], p[1], p[2]);
        internal static gp_Pnt2d Pnt2d(double[] p) => new gp_Pnt2d(p[0], p[1]);
        internal static double[] Lerp(double[] a, double[] b, double t) => a.Select((x, i) => x + (b[i] - x) * t).ToArray();
        internal static double Dist(double[] a, double[] b) => Math.Sqrt(a.Select((x, i) => (b[i] - x) * (b[i] - x)).Sum());
        internal static double[] Uniform(double a, double b, int n) => Enumerable.Range(0, n).Select(i => n < 2 ? a : a + (b - a) * i / (n - 1)).ToArray();

        /// <summary>Segment index i and fraction t of u among increasing nodes (linear extrapolation outside).</summary>
        internal static void Locate(double[] nodes, double u, out int i, out double t)
        {
            i = 0; t = 0;
            if (nodes.Length < 2) return;
            while (i < nodes.Length - 2 && u > nodes[i + 1]) i++;
            double d = nodes[i + 1] - nodes[i];
            t = d > 0 ? (u - nodes[i]) / d : 0;
        }
        internal static double[] Polyline(double[][] pts, double[] nodes, double u)
        {
            if (pts.Length == 1) return (double[])pts[0].Clone();
            Locate(nodes, u, out int i, out double t);
            return Lerp(pts[i], pts[i + 1], t);
        }
        internal static double[] Flat(double[] knots, int[] mults) => knots.SelectMany((k, i) => Enumerable.Repeat(k, mults[i])).ToArray();
        /// <summary>Parameter of each pole: Greville abscissae when the knot vector fits, else uniform.</summary>
        internal static double[] Nodes(double[] knots, int[] mults, int degree, int nPoles, bool periodic)
        {
            var flat = Flat(knots, mults);
            if (!periodic && degree > 0 && flat.Length == nPoles + degree + 1)
                return Enumerable.Range(0, nPoles).Select(i => flat.Skip(i + 1).Take(degree).Average()).ToArray();
            if (periodic && knots.Length == nPoles + 1) return (double[])knots.Clone();
            return Uniform(knots.First(), knots.Last(), periodic ? nPoles + 1 : nPoles);
        }
        /// <summary>Knots and multiplicities of a degree-1 B-spline whose poles sit at the given parameters.</summary>
        internal static int[] Mults1(int n, bool periodic) => Enumerable.Range(0, n).Select(i => !periodic && (i == 0 || i == n - 1) ? 2 : 1).ToArray();
        /// <summary>Parameters of points: chord length (0), centripetal (1) or uniform (2), from 0.</summary>
        internal static double[] Params(IList<double[]> pts, int type)
        {
            var r = new double[pts.Count];
            for (int i = 1; i < r.Length; i++)
            {
                double d = Dist(pts[i - 1], pts[i]);
                r[i] = r[i - 1] + (type == 0 ? d : type == 1 ? Math.Sqrt(d) : 1);
            }
            if (r.Length > 1 && r[r.Length - 1] == 0) return Uniform(0, r.Length - 1, r.Length);
            return r;
        }
        internal static double[] Normalized(double[] p) { double l = p[p.Length - 1] - p[0]; return p.Select(x => l > 0 ? (x - p[0]) / l : 0).ToArray(); }
        /// <summary>Parameters in [a, b]: a, the given nodes strictly inside, b.</summary>
        internal static double[] Restrict(double[] nodes, double a, double b) =>
            new[] { a }.Concat(nodes.Where(x => x > a && x < b)).Concat(new[] { b }).ToArray();
        internal static GeomAbs_Shape Continuity(int degree, int[] mults, bool periodic)
        {
            int n = mults.Length, m = 0;
            for (int i = periodic ? 0 : 1; i < (periodic ? n : n - 1); i++) m = Math.Max(m, mults[i]);
            if (m == 0) return GeomAbs_Shape.GeomAbs_CN;
            int c = degree - m;
            return c < 0 || c == 0 ? GeomAbs_Shape.GeomAbs_C0 : c == 1 ? GeomAbs_Shape.GeomAbs_C1 : c == 2 ? GeomAbs_Shape.GeomAbs_C2 : c == 3 ? GeomAbs_Shape.GeomAbs_C3 : GeomAbs_Shape.GeomAbs_CN;
        }
        /// <summary>Parameters (u, v) within the box nearest to p on f: grid sampling, then refinement.</summary>
        internal static void Nearest(Func<double, double, double[]> f, double[] p, double u0, double u1, double v0, double v1, out double bu, out double bv)
        {
            const int n = 20;
            bu = u0; bv = v0; double best = double.MaxValue;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double u = u0 + (u1 - u0) * i / n, v = v0 + (v1 - v0) * j / n, d = Dist(f(u, v), p);
                    if (d < best) { best = d; bu = u; bv = v; }
                }
            double du = (u1 - u0) / n, dv = (v1 - v0) / n;
            for (int k = 0; k < 60; k++, du /= 2, dv /= 2)
                for (int a = -1; a <= 1; a++)
                    for (int b = -1; b <= 1; b++)
                    {
                        double u = Math.Max(u0, Math.Min(u1, bu + a * du)), v = Math.Max(v0, Math.Min(v1, bv + b * dv)), d = Dist(f(u, v), p);
                        if (d < best) { best = d; bu = u; bv = v; }
                    }
        }
    }

    /// <summary>Held data of a B-spline (or Bézier) curve of dimension 2 or 3; evaluation is the control polygon.</summary>
    internal partial class StandIn_Spline
    {
        internal double[][] poles; internal double[] weights, knots; internal int[] mults; internal int degree; internal bool periodic;
        internal StandIn_Spline Clone() => new StandIn_Spline { poles = poles.Select(p => (double[])p.Clone()).ToArray(), weights = (double[])weights?.Clone(), knots = (double[])knots.Clone(), mults = (int[])mults.Clone(), degree = degree, periodic = periodic };
        internal double[] Nodes() => StandIn_Geom.Nodes(knots, mults, degree, poles.Length, periodic);
        internal double[][] Polygon() => periodic ? poles.Concat(new[] { poles[0] }).ToArray() : poles;
        internal double[] Eval(double u) => StandIn_Geom.Polyline(Polygon(), Nodes(), u);
        internal double First()
        {
            var f = StandIn_Geom.Flat(knots, mults);
            return !periodic && f.Length == poles.Length + degree + 1 ? f[degree] : knots[0];
        }
        internal double Last()
        {
            var f = StandIn_Geom.Flat(knots, mults);
            return !periodic && f.Length == poles.Length + degree + 1 ? f[poles.Length] : knots[knots.Length - 1];
        }
        internal void Reverse()
        {
            double a = knots[0], b = knots[knots.Length - 1];
            if (periodic) poles = new[] { poles[0] }.Concat(poles.Skip(1).Reverse()).ToArray(); else Array.Reverse(poles);
            if (weights != null) Array.Reverse(weights);
            knots = knots.Select(k => a + b - k).Reverse().ToArray(); Array.Reverse(mults);
        }
        /// <summary>Degree-1 spline through points at the given parameters (periodic: closing point omitted).</summary>
        internal static StandIn_Spline Linear(double[][] pts, double[] prm, bool periodic) =>
            new StandIn_Spline { poles = pts, knots = prm, mults = StandIn_Geom.Mults1(prm.Length, periodic), degree = 1, periodic = periodic };
        /// <summary>A fit through points: degree 1, poles = the points, knots = the given or computed parameters.</summary>
        internal static StandIn_Spline Fit(double[][] pts, double[] prm, bool periodic, int type)
        {
            var closed = periodic ? pts.Concat(new[] { pts[0] }).ToArray() : pts;
            prm = prm ?? StandIn_Geom.Params(closed, type);
            if (pts.Length < 2 || prm.Length != closed.Length) throw new InvalidOperationException("Standard_ConstructionError: points and parameters do not match");
            return Linear(pts, prm, periodic);
        }
        internal static StandIn_Spline Sampled(Func<double, double[]> f, double[] prm) => Linear(prm.Select(f).ToArray(), prm, false);

        /// <summary>Adds p as a new last pole (first when !after), its knot beyond the end at the pace of the last leg;
        /// the end stays clamped (an unclamped or periodic spline is first taken as its degree-1 polygon).</summary>
        internal void Extend(double[] p, bool after)
        {
            if (!after) Reverse();
            if (periodic || StandIn_Geom.Flat(knots, mults).Length != poles.Length + degree + 1 || mults[mults.Length - 1] != degree + 1)
            { var nd = Nodes(); poles = Polygon(); knots = nd; mults = StandIn_Geom.Mults1(nd.Length, false); degree = 1; periodic = false; weights = null; }
            int n = poles.Length; double d = StandIn_Geom.Dist(poles[n - 1], p);
            if (d > 1e-12)
            {
                var nodes = Nodes(); double leg = n > 1 ? StandIn_Geom.Dist(poles[n - 2], poles[n - 1]) : 0, pace = leg > 0 ? (nodes[n - 1] - nodes[n - 2]) / leg : 0;
                knots = knots.Concat(new[] { knots[knots.Length - 1] + d * (pace > 0 ? pace : 1) }).ToArray();
                mults = mults.Take(mults.Length - 1).Concat(new[] { 1, degree + 1 }).ToArray();
                poles = poles.Concat(new[] { p }).ToArray();
                if (weights != null) weights = weights.Concat(new[] { 1.0 }).ToArray();
            }
            if (!after) Reverse();
        }
        /// <summary>The part over [a, b]: the knots inside kept, the ends clamped, the poles on the held polygon at the new pole parameters.</summary>
        internal void Segment(double a, double b)
        {
            var k = StandIn_Geom.Restrict(knots, Math.Min(a, b), Math.Max(a, b));
            var m = k.Select((x, i) => i == 0 || i == k.Length - 1 ? degree + 1 : Math.Min(degree, mults[Array.IndexOf(knots, x)])).ToArray();
            poles = StandIn_Geom.Nodes(k, m, degree, m.Sum() - degree - 1, false).Select(Eval).ToArray();
            knots = k; mults = m; weights = null; periodic = false;
        }
        /// <summary>Boehm's knot insertion of u, m times (up to the degree): the poles are cut so the spline stays as it is.</summary>
        internal void InsertKnot(double u, int m, double tol)
        {
            for (int r = 0; r < m; r++)
            {
                var f = StandIn_Geom.Flat(knots, mults); int n = poles.Length, d = degree, at = Array.FindIndex(knots, x => Math.Abs(x - u) <= tol);
                if (periodic || weights != null || f.Length != n + d + 1 || u <= f[d] || u >= f[n] || at >= 0 && mults[at] >= d) return;
                if (at >= 0) u = knots[at];
                int k = Array.FindLastIndex(f, x => x <= u);
                poles = Enumerable.Range(0, n + 1).Select(i => i <= k - d ? poles[i] : i > k ? poles[i - 1]
                    : StandIn_Geom.Lerp(poles[i - 1], poles[i], (u - f[i]) / (f[i + d] - f[i]))).ToArray();
                if (at >= 0) mults[at]++;
                else
                {
                    int j = Array.FindIndex(knots, x => x > u);
                    knots = knots.Take(j).Concat(new[] { u }).Concat(knots.Skip(j)).ToArray();
                    mults = mults.Take(j).Concat(new[] { 1 }).Concat(mults.Skip(j)).ToArray();
                }
            }
        }

        internal static double[] Reals(TColStd_Array1OfReal a) { int lo = a.Upper() - a.Length() + 1; return Enumerable.Range(lo, a.Length()).Select(a.Value).ToArray(); }
        internal static int[] Ints(TColStd_Array1OfInteger a, int n) => Enumerable.Range(a.Upper() - n + 1, n).Select(a.Value).ToArray();
        internal static TColStd_Array1OfReal Reals(double[] v) { var a = new TColStd_Array1OfReal(1, v.Length); for (int i = 0; i < v.Length; i++) a.SetValue(i + 1, v[i]); return a; }
        internal static TColStd_Array1OfInteger Ints(int[] v) { var a = new TColStd_Array1OfInteger(1, v.Length); for (int i = 0; i < v.Length; i++) a.SetValue(i + 1, v[i]); return a; }
        internal static StandIn_Spline Make(double[][] poles, TColStd_Array1OfReal w, TColStd_Array1OfReal k, TColStd_Array1OfInteger m, int deg, bool per)
        {
            var knots = Reals(k);
            return new StandIn_Spline { poles = poles, weights = w == null ? null : Reals(w), knots = knots, mults = Ints(m, knots.Length), degree = deg, periodic = per };
        }
        internal static double[][] Poles(TColgp_Array1OfPnt a) => Enumerable.Range(a.Lower(), a.Upper() - a.Lower() + 1).Select(i => StandIn_Geom.P(a.Value(i))).ToArray();
        internal static double[][] Poles(TColgp_Array1OfPnt2d a) => Enumerable.Range(a.Lower(), a.Upper() - a.Lower() + 1).Select(i => StandIn_Geom.P(a.Value(i))).ToArray();
    }

    public partial class Geom_Geometry : Standard_Transient
    {
        internal bool nullHandle;
        public override bool IsNull() => nullHandle;
        internal virtual void StandIn_CloneData() { }
        public Geom_Geometry Copy() { var c = (Geom_Geometry)MemberwiseClone(); c.StandIn_CloneData(); return c; }
        public virtual void Transform(gp_Trsf t) { }
        public Geom_Geometry Transformed(gp_Trsf t) { var c = Copy(); c.Transform(t); return c; }
        public static Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_Geometry));
        internal static gp_XYZ StandIn_Dir(gp_Trsf t, gp_XYZ d) { var v = t.ApplyVector(d); return v.Divided(v.Modulus()); }
    }

    public partial class Geom_Point : Geom_Geometry { }

    public partial class Geom_CartesianPoint : Geom_Point
    {
        gp_XYZ c;
        public Geom_CartesianPoint(gp_Pnt p) { c = p.XYZ(); }
        public Geom_CartesianPoint(double x, double y, double z) { c = new gp_XYZ(x, y, z); }
        public gp_Pnt Pnt() => new gp_Pnt(c);
        public double X() => c.X();
        public double Y() => c.Y();
        public double Z() => c.Z();
        public void SetCoord(double x, double y, double z) => c = new gp_XYZ(x, y, z);
        public override void Transform(gp_Trsf t) => c = t.Apply(c);
    }

    public partial class Geom_AxisPlacement : Geom_Geometry { }

    public partial class Geom_Axis2Placement : Geom_AxisPlacement
    {
        gp_Ax2 ax;
        public Geom_Axis2Placement(gp_Ax2 a) { ax = a; }
        public Geom_Axis2Placement(gp_Pnt p, gp_Dir n, gp_Dir vx) { ax = new gp_Ax2(p, n, vx); }
        public gp_Ax2 Ax2() => new gp_Ax2(ax.Location(), ax.Direction(), ax.XDirection());
        public gp_Pnt Location() => ax.Location();
        public override void Transform(gp_Trsf t) => ax = new gp_Ax2(ax.Location().Transformed(t), ax.Direction().Transformed(t), ax.XDirection().Transformed(t));
    }

    public partial class Geom_Transformation : Standard_Transient
    {
        gp_Trsf trsf;
        public Geom_Transformation() { trsf = new gp_Trsf(); }
        public Geom_Transformation(gp_Trsf t) { trsf = t.Copy(); }
        public gp_Trsf Trsf() => trsf.Copy();
        public void SetTrsf(gp_Trsf t) => trsf = t.Copy();
        public void SetScale(gp_Pnt p, double s) => trsf.SetScale(p, s);
    }

    // ---------------------------------------------------------------- curves

    public partial class Geom_Curve : Geom_Geometry
    {
        public static Geom_Curve DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_Curve>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_Curve));
        public virtual double FirstParameter() => 0;
        public virtual double LastParameter() => 0;
        public virtual bool IsPeriodic() => false;
        public virtual bool IsClosed() => Value(FirstParameter()).Distance(Value(LastParameter())) <= 1e-7;
        public virtual GeomAbs_Shape Continuity() => GeomAbs_Shape.GeomAbs_CN;
        internal virtual gp_XYZ StandIn_Eval(double u) => new gp_XYZ();
        /// <summary>First derivative: a central difference inside the range (exact where overridden).</summary>
        internal virtual gp_XYZ StandIn_D1(double u)
        {
            double a = FirstParameter(), b = LastParameter(), h = Math.Max(Math.Abs(b - a), 1e-9) * 1e-7;
            double u0 = Math.Max(a, u - h), u1 = Math.Min(b, u + h);
            if (u1 <= u0) { u0 = u - h; u1 = u + h; }
            return StandIn_Eval(u1).Subtracted(StandIn_Eval(u0)).Divided(u1 - u0);
        }
        public gp_Pnt Value(double u) => new gp_Pnt(StandIn_Eval(u));
        public void D0(double u, ref gp_Pnt p) => p = Value(u);
        public void D1(double u, ref gp_Pnt p, ref gp_Vec v) { p = Value(u); v = new gp_Vec(StandIn_D1(u)); }
        /// <summary>Parameters at which the curve is sampled for conversions (its pole parameters where it has poles).</summary>
        internal virtual double[] StandIn_Samples() => StandIn_Geom.Uniform(FirstParameter(), LastParameter(), 33);
        public virtual void Reverse() { }
        public virtual double ReversedParameter(double u) => u;
        public Geom_Curve Reversed() { var c = (Geom_Curve)Copy(); c.Reverse(); return c; }
    }

    public partial class Geom_Line : Geom_Curve
    {
        gp_XYZ loc, dir;
        public Geom_Line(gp_Pnt p, gp_Dir d) { loc = p.XYZ(); dir = d.XYZ(); }
        public Geom_Line(gp_Ax1 a) : this(a.Location(), a.Direction()) { }
        public gp_Ax1 Position() => new gp_Ax1(new gp_Pnt(loc), new gp_Dir(dir));
        public override double FirstParameter() => -StandIn_Geom.Inf;
        public override double LastParameter() => StandIn_Geom.Inf;
        public override bool IsClosed() => false;
        internal override gp_XYZ StandIn_Eval(double u) => loc.Added(dir.Multiplied(u));
        internal override gp_XYZ StandIn_D1(double u) => dir;
        internal override double[] StandIn_Samples() => new[] { -StandIn_Geom.Inf, StandIn_Geom.Inf };
        public override void Reverse() => dir = dir.Multiplied(-1);
        public override double ReversedParameter(double u) => -u;
        public override void Transform(gp_Trsf t) { var p = t.Apply(loc); dir = StandIn_Dir(t, dir); loc = p; }
    }

    public partial class Geom_Conic : Geom_Curve { }

    public partial class Geom_Circle : Geom_Conic
    {
        gp_XYZ c, x, y; double r;
        public Geom_Circle(gp_Circ circ) : this(circ.Position(), circ.Radius()) { }
        public Geom_Circle(gp_Ax2 a, double radius) { c = a.Location().XYZ(); x = a.XDirection().XYZ(); y = a.YDirection().XYZ(); r = radius; }
        public double Radius() => r;
        public gp_Circ Circ() => new gp_Circ(new gp_Ax2(new gp_Pnt(c), new gp_Dir(x.Crossed(y)), new gp_Dir(x)), r);
        public override double FirstParameter() => 0;
        public override double LastParameter() => 2 * Math.PI;
        public override bool IsPeriodic() => true;
        public override bool IsClosed() => true;
        internal override gp_XYZ StandIn_Eval(double u) => c.Added(x.Multiplied(r * Math.Cos(u))).Added(y.Multiplied(r * Math.Sin(u)));
        internal override gp_XYZ StandIn_D1(double u) => x.Multiplied(-r * Math.Sin(u)).Added(y.Multiplied(r * Math.Cos(u)));
        public override void Reverse() => y = y.Multiplied(-1);
        public override double ReversedParameter(double u) => 2 * Math.PI - u;
        public override void Transform(gp_Trsf t) { var p = t.Apply(c); x = StandIn_Dir(t, x); y = StandIn_Dir(t, y); c = p; r *= Math.Abs(t.ScaleFactor()); }
    }

    public partial class Geom_BoundedCurve : Geom_Curve
    {
        public gp_Pnt StartPoint() => Value(FirstParameter());
        public gp_Pnt EndPoint() => Value(LastParameter());
        /// <summary>Extends the curve to p after its end (before its start when !after); kept as it is where not overridden.</summary>
        internal virtual void StandIn_Extend(double[] p, bool after) { }
    }

    public partial class Geom_TrimmedCurve : Geom_BoundedCurve
    {
        Geom_Curve basis; double u1, u2;
        public Geom_TrimmedCurve(Geom_Curve c, double a, double b) : this(c, a, b, true) { }
        public Geom_TrimmedCurve(Geom_Curve c, double a, double b, bool sense)
        {
            basis = c is Geom_TrimmedCurve t ? t.basis : c;
            basis = (Geom_Curve)basis.Copy();
            if (!sense) { basis.Reverse(); a = basis.ReversedParameter(a); b = basis.ReversedParameter(b); }
            // Only orders the two parameters, with no error for equal parameters or ones outside
            // the basis range. A periodic basis gets no shift into one period. OCCT raises
            // Standard_ConstructionError for equal parameters and moves periodic ones so the
            // second lies within one period after the first.
            u1 = Math.Min(a, b); u2 = Math.Max(a, b);
        }
        public static new Geom_TrimmedCurve DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_TrimmedCurve>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_TrimmedCurve));
        public Geom_Curve BasisCurve() => basis;
        /// <summary>
        /// As in the constructor, there is no check and no periodic adjustment here, unlike OCCT.
        /// </summary>
        public void SetTrim(double a, double b) { u1 = Math.Min(a, b); u2 = Math.Max(a, b); }
        public override double FirstParameter() => u1;
        public override double LastParameter() => u2;
        public override GeomAbs_Shape Continuity() => basis.Continuity();
        internal override gp_XYZ StandIn_Eval(double u) => basis.StandIn_Eval(u);
        internal override gp_XYZ StandIn_D1(double u) => basis.StandIn_D1(u);
        internal override double[] StandIn_Samples() => StandIn_Geom.Restrict(basis.StandIn_Samples(), u1, u2);
        public override void Reverse() { basis.Reverse(); double a = basis.ReversedParameter(u2), b = basis.ReversedParameter(u1); u1 = a; u2 = b; }
        public override double ReversedParameter(double u) => basis.ReversedParameter(u);
        internal override void StandIn_CloneData() => basis = (Geom_Curve)basis.Copy();
        /// <summary>
        /// The trim parameters stay as they are. OCCT maps them through the basis curve's
        /// TransformedParameter, so under a scaling a trimmed line here keeps its old parameter
        /// range while OCCT's range grows or shrinks with the line.
        /// </summary>
        public override void Transform(gp_Trsf t) => basis.Transform(t);
        /// <summary>The trimmed part becomes a B-spline basis (the basis itself when it is one, trimmed at its ends), which is extended.</summary>
        internal override void StandIn_Extend(double[] p, bool after)
        {
            var b = basis is Geom_BSplineCurve bs && bs.FirstParameter() == u1 && bs.LastParameter() == u2 ? bs : GeomConvert.GeomConvert.CurveToBSplineCurve(this);
            b.StandIn_Extend(p, after); basis = b; u1 = b.FirstParameter(); u2 = b.LastParameter();
        }
    }

    public partial class Geom_BSplineCurve : Geom_BoundedCurve
    {
        internal StandIn_Spline s;
        internal Geom_BSplineCurve(StandIn_Spline data) { s = data; }
        public Geom_BSplineCurve(TColgp_Array1OfPnt poles, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree) : this(poles, null, knots, mults, degree, false) { }
        public Geom_BSplineCurve(TColgp_Array1OfPnt poles, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree, bool periodic) : this(poles, null, knots, mults, degree, periodic) { }
        public Geom_BSplineCurve(TColgp_Array1OfPnt poles, TColStd_Array1OfReal weights, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree) : this(poles, weights, knots, mults, degree, false) { }
        /// <summary>
        /// Poles, weights, knots, multiplicities and degree are taken as given, with no consistency
        /// check, and only the last knots.Length multiplicities are read. OCCT raises
        /// Standard_ConstructionError when these do not fit together.
        /// </summary>
        public Geom_BSplineCurve(TColgp_Array1OfPnt poles, TColStd_Array1OfReal weights, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree, bool periodic)
        { s = StandIn_Spline.Make(StandIn_Spline.Poles(poles), weights, knots, mults, degree, periodic); }
        public static new Geom_BSplineCurve DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_BSplineCurve>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_BSplineCurve));

        public int Degree() => s.degree;
        public int NbPoles() => s.poles.Length;
        public int NbKnots() => s.knots.Length;
        public bool IsRational() => s.weights != null;
        public override bool IsPeriodic() => s.periodic;
        public gp_Pnt Pole(int i) => StandIn_Geom.Pnt(s.poles[i - 1]);
        public double Weight(int i) => s.weights?[i - 1] ?? 1.0;
        public double Knot(int i) => s.knots[i - 1];
        public int Multiplicity(int i) => s.mults[i - 1];
        public TColStd_Array1OfReal Knots() => StandIn_Spline.Reals(s.knots);
        public TColStd_Array1OfInteger Multiplicities() => StandIn_Spline.Ints(s.mults);
        public TColgp_Array1OfPnt Poles() { var a = new TColgp_Array1OfPnt(1, NbPoles()); Poles(ref a); return a; }
        public void Poles(ref TColgp_Array1OfPnt a) { for (int i = 0; i < NbPoles(); i++) a.SetValue(a.Lower() + i, Pole(i + 1)); }
        public void SetPole(int i, gp_Pnt p) => s.poles[i - 1] = StandIn_Geom.P(p);
        /// <summary>
        /// Replaces the whole knot array, even with a different count or with knots out of order.
        /// The multiplicities are left unchanged. OCCT requires the same number of knots in
        /// increasing order and raises otherwise.
        /// </summary>
        public void SetKnots(TColStd_Array1OfReal k) => s.knots = StandIn_Spline.Reals(k);
        /// <summary>Not rebuilt: the held data stay as they are.</summary>
        public void IncreaseDegree(int degree) { }
        public void Segment(double u1, double u2) => s.Segment(u1, u2);
        internal override void StandIn_Extend(double[] p, bool after) => s.Extend(p, after);
        /// <summary>
        /// Never removes anything and always reports failure, whereas OCCT removes the knot and
        /// returns true when the curve stays within tol.
        /// </summary>
        public bool RemoveKnot(int index, int mult, double tol) => false;
        public override double FirstParameter() => s.First();
        public override double LastParameter() => s.Last();
        public override GeomAbs_Shape Continuity() => StandIn_Geom.Continuity(s.degree, s.mults, s.periodic);
        internal override gp_XYZ StandIn_Eval(double u) => StandIn_Geom.X(s.Eval(u));
        internal override double[] StandIn_Samples() => StandIn_Geom.Restrict(s.Nodes(), FirstParameter(), LastParameter());
        public override void Reverse() => s.Reverse();
        /// <summary>
        /// Mirrors u about the first and last knot values. OCCT mirrors about FirstParameter and
        /// LastParameter instead, and these differ from the end knots when the flat knot vector is
        /// not clamped.
        /// </summary>
        public override double ReversedParameter(double u) => s.knots[0] + s.knots[s.knots.Length - 1] - u;
        internal override void StandIn_CloneData() => s = s.Clone();
        public override void Transform(gp_Trsf t) => s.poles = s.poles.Select(p => StandIn_Geom.P(t.Apply(StandIn_Geom.X(p)))).ToArray();
    }

    public partial class Geom_BezierCurve : Geom_BoundedCurve
    {
        double[][] poles;
        /// <summary>
        /// Any number of poles is accepted, and a single pole gives a constant curve. OCCT raises
        /// Standard_ConstructionError for fewer than two poles or more than its maximum degree
        /// allows.
        /// </summary>
        public Geom_BezierCurve(TColgp_Array1OfPnt p) { poles = StandIn_Spline.Poles(p); }
        public int NbPoles() => poles.Length;
        public int Degree() => poles.Length - 1;
        public gp_Pnt Pole(int i) => StandIn_Geom.Pnt(poles[i - 1]);
        public void SetPole(int i, gp_Pnt p) => poles[i - 1] = StandIn_Geom.P(p);
        internal StandIn_Spline StandIn_Data() => new StandIn_Spline { poles = poles.Select(p => (double[])p.Clone()).ToArray(), knots = new double[] { 0, 1 }, mults = new[] { poles.Length, poles.Length }, degree = poles.Length - 1 };
        public void Segment(double u1, double u2) { var d = StandIn_Data(); d.Segment(u1, u2); poles = d.poles; }
        public override double FirstParameter() => 0;
        public override double LastParameter() => 1;
        internal override gp_XYZ StandIn_Eval(double u) => StandIn_Geom.X(StandIn_Geom.Polyline(poles, StandIn_Geom.Uniform(0, 1, poles.Length), u));
        public override void Reverse() => Array.Reverse(poles);
        public override double ReversedParameter(double u) => 1 - u;
        internal override void StandIn_CloneData() => poles = poles.Select(p => (double[])p.Clone()).ToArray();
        public override void Transform(gp_Trsf t) => poles = poles.Select(p => StandIn_Geom.P(t.Apply(StandIn_Geom.X(p)))).ToArray();
    }

    // ---------------------------------------------------------------- surfaces

    public partial class Geom_Surface : Geom_Geometry
    {
        public static Geom_Surface DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_Surface>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_Surface));
        public virtual void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = u2 = v1 = v2 = 0; }
        internal virtual gp_XYZ StandIn_Eval(double u, double v) => new gp_XYZ();
        public gp_Pnt Value(double u, double v) => new gp_Pnt(StandIn_Eval(u, v));
        public virtual bool IsUPeriodic() => false;
        public virtual bool IsVPeriodic() => false;
        public virtual GeomAbs_Shape Continuity() => GeomAbs_Shape.GeomAbs_CN;
        /// <summary>Iso curves: the held data where the subclass gives them, else a B-spline through samples.</summary>
        public virtual Geom_Curve UIso(double u) => StandIn_Iso(v => StandIn_Eval(u, v), false);
        public virtual Geom_Curve VIso(double v) => StandIn_Iso(u => StandIn_Eval(u, v), true);
        internal Geom_Curve StandIn_Iso(Func<double, gp_XYZ> f, bool alongU)
        {
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0; Bounds(ref u1, ref u2, ref v1, ref v2);
            double a = alongU ? u1 : v1, b = alongU ? u2 : v2;
            if (Math.Abs(a) >= StandIn_Geom.Inf || Math.Abs(b) >= StandIn_Geom.Inf) return new Geom_Line(new gp_Pnt(f(0)), new gp_Dir(f(1).Subtracted(f(0))));
            return new Geom_BSplineCurve(StandIn_Spline.Sampled(x => StandIn_Geom.P(f(x)), StandIn_Geom.Uniform(a, b, 33)));
        }
        /// <summary>Parameters of the point of the surface nearest to p (exact where overridden).</summary>
        internal virtual void StandIn_Project(gp_XYZ p, out double u, out double v)
        {
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0; Bounds(ref u1, ref u2, ref v1, ref v2);
            Func<double, double> c = x => Math.Max(-1e6, Math.Min(1e6, x));
            StandIn_Geom.Nearest((a, b) => StandIn_Geom.P(StandIn_Eval(a, b)), StandIn_Geom.P(p), c(u1), c(u2), c(v1), c(v2), out u, out v);
        }
        /// <summary>
        /// Only Geom_BSplineSurface overrides these. Every other surface comes back as an
        /// unreversed copy, whereas OCCT reverses the u (or v) parametrization of each surface
        /// kind.
        /// </summary>
        public virtual Geom_Surface UReversed() => (Geom_Surface)Copy();
        public virtual Geom_Surface VReversed() => (Geom_Surface)Copy();
    }

    /// <summary>Common part of the elementary surfaces: a placement (origin and axes).</summary>
    public partial class Geom_ElementarySurface : Geom_Surface
    {
        internal gp_XYZ o, x, y, z;
        internal void StandIn_Set(gp_Ax3 a) { o = a.Location().XYZ(); x = a.XDirection().XYZ(); y = a.YDirection().XYZ(); z = a.Direction().XYZ(); }
        public gp_Ax3 Position() => new gp_Ax3(new gp_Pnt(o), new gp_Dir(z), new gp_Dir(x));
        public gp_Ax1 Axis() => new gp_Ax1(new gp_Pnt(o), new gp_Dir(z));
        public gp_Pnt Location() => new gp_Pnt(o);
        /// <summary>
        /// The radii held by the cylinder, cone, sphere and torus are not scaled here, unlike
        /// Geom_Circle.Transform. Under a scaling transformation, OCCT multiplies these radii by
        /// the absolute scale factor.
        /// </summary>
        public override void Transform(gp_Trsf t) { var p = t.Apply(o); x = StandIn_Dir(t, x); y = StandIn_Dir(t, y); z = StandIn_Dir(t, z); o = p; }
        internal gp_XYZ StandIn_Radial(double u) => x.Multiplied(Math.Cos(u)).Added(y.Multiplied(Math.Sin(u)));
        internal double StandIn_Angle(gp_XYZ d) { double a = Math.Atan2(d.Dot(y), d.Dot(x)); return a < 0 ? a + 2 * Math.PI : a; }
    }

    public partial class Geom_Plane : Geom_ElementarySurface
    {
        public Geom_Plane(gp_Pnt p, gp_Dir n) => StandIn_Set(new gp_Ax3(p, n));
        public Geom_Plane(gp_Pln pl) => StandIn_Set(pl.Position());
        public Geom_Plane(gp_Ax3 a) => StandIn_Set(a);
        public static new Geom_Plane DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_Plane>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_Plane));
        public gp_Pln Pln() => new gp_Pln(Position());
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = v1 = -StandIn_Geom.Inf; u2 = v2 = StandIn_Geom.Inf; }
        internal override gp_XYZ StandIn_Eval(double u, double v) => o.Added(x.Multiplied(u)).Added(y.Multiplied(v));
        internal override void StandIn_Project(gp_XYZ p, out double u, out double v) { var d = p.Subtracted(o); u = d.Dot(x); v = d.Dot(y); }
        public override Geom_Curve UIso(double u) => new Geom_Line(Value(u, 0), new gp_Dir(y));
        public override Geom_Curve VIso(double v) => new Geom_Line(Value(0, v), new gp_Dir(x));
    }

    public partial class Geom_CylindricalSurface : Geom_ElementarySurface
    {
        double r;
        public Geom_CylindricalSurface(gp_Ax3 a, double radius) { StandIn_Set(a); r = radius; }
        public Geom_CylindricalSurface(gp_Cylinder c) : this(c.Position(), c.Radius()) { }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_CylindricalSurface));
        public double Radius() => r;
        public gp_Cylinder Cylinder() => new gp_Cylinder(Position(), r);
        public override bool IsUPeriodic() => true;
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = 0; u2 = 2 * Math.PI; v1 = -StandIn_Geom.Inf; v2 = StandIn_Geom.Inf; }
        internal override gp_XYZ StandIn_Eval(double u, double v) => o.Added(StandIn_Radial(u).Multiplied(r)).Added(z.Multiplied(v));
        internal override void StandIn_Project(gp_XYZ p, out double u, out double v) { var d = p.Subtracted(o); u = StandIn_Angle(d); v = d.Dot(z); }
        public override Geom_Curve UIso(double u) => new Geom_Line(Value(u, 0), new gp_Dir(z));
        public override Geom_Curve VIso(double v) => new Geom_Circle(new gp_Ax2(new gp_Pnt(o.Added(z.Multiplied(v))), new gp_Dir(z), new gp_Dir(x)), r);
    }

    public partial class Geom_ConicalSurface : Geom_ElementarySurface
    {
        double ang, r;
        public Geom_ConicalSurface(gp_Ax3 a, double semiAngle, double radius) { StandIn_Set(a); ang = semiAngle; r = radius; }
        public Geom_ConicalSurface(gp_Cone c) : this(c.Position(), c.SemiAngle(), c.RefRadius()) { }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_ConicalSurface));
        public gp_Cone Cone() => new gp_Cone(Position(), ang, r);
        public override bool IsUPeriodic() => true;
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = 0; u2 = 2 * Math.PI; v1 = -StandIn_Geom.Inf; v2 = StandIn_Geom.Inf; }
        internal override gp_XYZ StandIn_Eval(double u, double v) => o.Added(StandIn_Radial(u).Multiplied(r + v * Math.Sin(ang))).Added(z.Multiplied(v * Math.Cos(ang)));
        /// <summary>
        /// VIso is not overridden, so the base class gives a B-spline through 33 samples over 0 to
        /// 2π. OCCT returns a Geom_Circle there.
        /// </summary>
        public override Geom_Curve UIso(double u) => new Geom_Line(Value(u, 0), new gp_Dir(StandIn_Radial(u).Multiplied(Math.Sin(ang)).Added(z.Multiplied(Math.Cos(ang)))));
    }

    public partial class Geom_SphericalSurface : Geom_ElementarySurface
    {
        double r;
        public Geom_SphericalSurface(gp_Ax3 a, double radius) { StandIn_Set(a); r = radius; }
        public Geom_SphericalSurface(gp_Sphere s) : this(s.Position(), s.Radius()) { }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_SphericalSurface));
        public double Radius() => r;
        public gp_Sphere Sphere() => new gp_Sphere(Position(), r);
        public override bool IsUPeriodic() => true;
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = 0; u2 = 2 * Math.PI; v1 = -Math.PI / 2; v2 = Math.PI / 2; }
        /// <summary>
        /// Neither UIso nor VIso is overridden, so both are B-splines through 33 samples over the
        /// finite bounds. OCCT returns circles for both: meridians and parallels.
        /// </summary>
        internal override gp_XYZ StandIn_Eval(double u, double v) => o.Added(StandIn_Radial(u).Multiplied(r * Math.Cos(v))).Added(z.Multiplied(r * Math.Sin(v)));
        internal override void StandIn_Project(gp_XYZ p, out double u, out double v)
        { var d = p.Subtracted(o); u = StandIn_Angle(d); double m = d.Modulus(); v = m > 0 ? Math.Asin(Math.Max(-1, Math.Min(1, d.Dot(z) / m))) : 0; }
    }

    public partial class Geom_ToroidalSurface : Geom_ElementarySurface
    {
        double r1, r2;
        public Geom_ToroidalSurface(gp_Ax3 a, double major, double minor) { StandIn_Set(a); r1 = major; r2 = minor; }
        public Geom_ToroidalSurface(gp_Torus t) : this(t.Position(), t.MajorRadius(), t.MinorRadius()) { }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_ToroidalSurface));
        public gp_Torus Torus() => new gp_Torus(Position(), r1, r2);
        public override bool IsUPeriodic() => true;
        public override bool IsVPeriodic() => true;
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = v1 = 0; u2 = v2 = 2 * Math.PI; }
        /// <summary>
        /// Neither UIso nor VIso is overridden, so both are B-splines through 33 samples over 0 to
        /// 2π. OCCT returns circles for both.
        /// </summary>
        internal override gp_XYZ StandIn_Eval(double u, double v) => o.Added(StandIn_Radial(u).Multiplied(r1 + r2 * Math.Cos(v))).Added(z.Multiplied(r2 * Math.Sin(v)));
    }

    public partial class Geom_SweptSurface : Geom_Surface
    {
        internal Geom_Curve basis;
        public Geom_Curve BasisCurve() => basis;
        internal override void StandIn_CloneData() => basis = (Geom_Curve)basis.Copy();
    }

    /// <summary>The basis curve turned about an axis: (u, v) = (angle, curve parameter).</summary>
    public partial class Geom_SurfaceOfRevolution : Geom_SweptSurface
    {
        gp_Ax1 axis;
        public Geom_SurfaceOfRevolution(Geom_Curve c, gp_Ax1 a) { basis = (Geom_Curve)c.Copy(); axis = a; }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_SurfaceOfRevolution));
        public gp_Ax1 Axis() => axis;
        public override bool IsUPeriodic() => true;
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = 0; u2 = 2 * Math.PI; v1 = basis.FirstParameter(); v2 = basis.LastParameter(); }
        internal override gp_XYZ StandIn_Eval(double u, double v) { var t = new gp_Trsf(); t.SetRotation(axis, u); return t.Apply(basis.StandIn_Eval(v)); }
        /// <summary>
        /// Only UIso is exact. VIso falls back to a B-spline through 33 samples of the turned point
        /// over 0 to 2π, whereas OCCT gives a circle about the axis.
        /// </summary>
        public override Geom_Curve UIso(double u) { var t = new gp_Trsf(); t.SetRotation(axis, u); return (Geom_Curve)basis.Transformed(t); }
        public override void Transform(gp_Trsf t) { basis.Transform(t); axis = new gp_Ax1(axis.Location().Transformed(t), axis.Direction().Transformed(t)); }
    }

    /// <summary>The basis curve swept along a direction: (u, v) = (curve parameter, distance).</summary>
    public partial class Geom_SurfaceOfLinearExtrusion : Geom_SweptSurface
    {
        gp_XYZ dir;
        public Geom_SurfaceOfLinearExtrusion(Geom_Curve c, gp_Dir d) { basis = (Geom_Curve)c.Copy(); dir = d.XYZ(); }
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_SurfaceOfLinearExtrusion));
        public gp_Dir Direction() => new gp_Dir(dir);
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = basis.FirstParameter(); u2 = basis.LastParameter(); v1 = -StandIn_Geom.Inf; v2 = StandIn_Geom.Inf; }
        internal override gp_XYZ StandIn_Eval(double u, double v) => basis.StandIn_Eval(u).Added(dir.Multiplied(v));
        public override Geom_Curve UIso(double u) => new Geom_Line(Value(u, 0), new gp_Dir(dir));
        public override Geom_Curve VIso(double v) { var t = new gp_Trsf(); t.SetTranslation(new gp_Vec(dir.Multiplied(v))); return (Geom_Curve)basis.Transformed(t); }
        public override void Transform(gp_Trsf t) { basis.Transform(t); dir = StandIn_Dir(t, dir); }
    }

    public partial class Geom_BoundedSurface : Geom_Surface
    {
        public static new Geom_BoundedSurface DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_BoundedSurface>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_BoundedSurface));
    }

    public partial class Geom_RectangularTrimmedSurface : Geom_BoundedSurface
    {
        Geom_Surface basis; double u1, u2, v1, v2;
        public Geom_RectangularTrimmedSurface(Geom_Surface s, double a1, double a2, double b1, double b2)
        { basis = (Geom_Surface)s.Copy(); u1 = Math.Min(a1, a2); u2 = Math.Max(a1, a2); v1 = Math.Min(b1, b2); v2 = Math.Max(b1, b2); }
        public static new Geom_RectangularTrimmedSurface DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_RectangularTrimmedSurface>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_RectangularTrimmedSurface));
        public Geom_Surface BasisSurface() => basis;
        public override void Bounds(ref double a1, ref double a2, ref double b1, ref double b2) { a1 = u1; a2 = u2; b1 = v1; b2 = v2; }
        internal override gp_XYZ StandIn_Eval(double u, double v) => basis.StandIn_Eval(u, v);
        internal override void StandIn_CloneData() => basis = (Geom_Surface)basis.Copy();
        public override void Transform(gp_Trsf t) => basis.Transform(t);
        public override Geom_Curve UIso(double u) => new Geom_TrimmedCurve(basis.UIso(u), v1, v2);
        public override Geom_Curve VIso(double v) => new Geom_TrimmedCurve(basis.VIso(v), u1, u2);
    }

    public partial class Geom_BSplineSurface : Geom_BoundedSurface
    {
        internal double[,][] poles; internal double[,] weights;
        internal double[] uk, vk; internal int[] um, vm; internal int ud, vd; internal bool up, vp;
        internal Geom_BSplineSurface() { }
        public Geom_BSplineSurface(TColgp_Array2OfPnt p, TColStd_Array1OfReal uKnots, TColStd_Array1OfReal vKnots, TColStd_Array1OfInteger uMults, TColStd_Array1OfInteger vMults, int uDeg, int vDeg)
            : this(p, uKnots, vKnots, uMults, vMults, uDeg, vDeg, false, false) { }
        /// <summary>
        /// Grid, knots, multiplicities and degrees are taken as given, with no consistency check
        /// and no weights. OCCT raises Standard_ConstructionError when they do not fit together.
        /// </summary>
        public Geom_BSplineSurface(TColgp_Array2OfPnt p, TColStd_Array1OfReal uKnots, TColStd_Array1OfReal vKnots, TColStd_Array1OfInteger uMults, TColStd_Array1OfInteger vMults, int uDeg, int vDeg, bool uPer, bool vPer)
        {
            poles = StandIn_Grid(p);
            uk = StandIn_Spline.Reals(uKnots); vk = StandIn_Spline.Reals(vKnots);
            um = StandIn_Spline.Ints(uMults, uk.Length); vm = StandIn_Spline.Ints(vMults, vk.Length);
            ud = uDeg; vd = vDeg; up = uPer; vp = vPer;
        }
        internal static double[,][] StandIn_Grid(TColgp_Array2OfPnt p)
        {
            int r0 = p.LowerRow(), c0 = p.LowerCol(), nu = p.UpperRow() - r0 + 1, nv = p.UpperCol() - c0 + 1;
            var g = new double[nu, nv][];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) g[i, j] = StandIn_Geom.P(p.Value(r0 + i, c0 + j));
            return g;
        }
        /// <summary>Degree-1 surface whose poles are the given grid at the given parameters.</summary>
        internal static Geom_BSplineSurface StandIn_Linear(double[,][] g, double[] u, double[] v) => new Geom_BSplineSurface
        { poles = g, uk = u, vk = v, um = StandIn_Geom.Mults1(u.Length, false), vm = StandIn_Geom.Mults1(v.Length, false), ud = 1, vd = 1 };
        public static new Geom_BSplineSurface DownCast(Geom_Geometry g) => StandIn_Geom.Cast<Geom_BSplineSurface>(g);
        public static new Standard_Type TypeOf() => StandIn_Geom.TypeOf(typeof(Geom_BSplineSurface));

        public int NbUPoles() => poles.GetLength(0);
        public int NbVPoles() => poles.GetLength(1);
        public int NbUKnots() => uk.Length;
        public int NbVKnots() => vk.Length;
        public int UDegree() => ud;
        public int VDegree() => vd;
        public double UKnot(int i) => uk[i - 1];
        public double VKnot(int i) => vk[i - 1];
        public TColStd_Array1OfReal UKnots() => StandIn_Spline.Reals(uk);
        public TColStd_Array1OfReal VKnots() => StandIn_Spline.Reals(vk);
        public TColStd_Array1OfInteger UMultiplicities() => StandIn_Spline.Ints(um);
        public TColStd_Array1OfInteger VMultiplicities() => StandIn_Spline.Ints(vm);
        public gp_Pnt Pole(int i, int j) => StandIn_Geom.Pnt(poles[i - 1, j - 1]);
        public void SetPole(int i, int j, gp_Pnt p) => poles[i - 1, j - 1] = StandIn_Geom.P(p);
        public TColgp_Array2OfPnt Poles()
        {
            var a = new TColgp_Array2OfPnt(1, NbUPoles(), 1, NbVPoles());
            for (int i = 1; i <= NbUPoles(); i++) for (int j = 1; j <= NbVPoles(); j++) a.SetValue(i, j, Pole(i, j));
            return a;
        }
        public double Weight(int i, int j) => weights?[i - 1, j - 1] ?? 1.0;
        public override bool IsUPeriodic() => up;
        public override bool IsVPeriodic() => vp;
        /// <summary>
        /// Nothing is inserted on a u-periodic surface. On a rational surface the poles are cut,
        /// but StandIn_SetURows drops the weights once the row count changes, so the surface turns
        /// non-rational. OCCT inserts in both cases and keeps the weights.
        /// </summary>
        public void InsertUKnot(double u, int m, double tol) { var s = StandIn_URows(); s.InsertKnot(u, m, tol); StandIn_SetURows(s); }
        public void InsertVKnot(double v, int m, double tol) { ExchangeUV(); InsertUKnot(v, m, tol); ExchangeUV(); }
        /// <summary>Not rebuilt: knot removal leaves the held data as they are.</summary>
        public bool RemoveUKnot(int i, int m, double tol) => false;
        public bool RemoveVKnot(int i, int m, double tol) => false;

        /// <summary>The pole rows along u as one spline whose poles are the rows' coordinates end to end.</summary>
        internal StandIn_Spline StandIn_URows() => new StandIn_Spline
        { poles = Enumerable.Range(0, NbUPoles()).Select(i => Enumerable.Range(0, NbVPoles()).SelectMany(j => poles[i, j]).ToArray()).ToArray(), knots = uk, mults = um, degree = ud, periodic = up };
        internal void StandIn_SetURows(StandIn_Spline s)
        {
            int nu = s.poles.Length, nv = NbVPoles(); var g = new double[nu, nv][];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) g[i, j] = s.poles[i].Skip(3 * j).Take(3).ToArray();
            if (nu != NbUPoles()) weights = null;
            poles = g; uk = s.knots; um = s.mults; ud = s.degree; up = s.periodic;
        }
        /// <summary>Adds a pole row beyond the last u row (first when !after; v when !inU): each pole of the end row moved by length along its last leg.</summary>
        internal void StandIn_Extend(double length, bool inU, bool after)
        {
            if (!inU) ExchangeUV();
            if (!after) UReverse();
            var s = StandIn_URows(); int n = s.poles.Length;
            if (n > 1)
            {
                double[] a = s.poles[n - 2], b = s.poles[n - 1], p = (double[])b.Clone();
                for (int j = 0; j < p.Length; j += 3)
                {
                    double[] pa = a.Skip(j).Take(3).ToArray(), pb = b.Skip(j).Take(3).ToArray(); double l = StandIn_Geom.Dist(pa, pb);
                    for (int c = 0; l > 0 && c < 3; c++) p[j + c] += (pb[c] - pa[c]) / l * length;
                }
                s.Extend(p, true); StandIn_SetURows(s);
            }
            if (!after) UReverse();
            if (!inU) ExchangeUV();
        }
        internal double[] StandIn_UNodes() => StandIn_Geom.Nodes(uk, um, ud, NbUPoles(), up);
        internal double[] StandIn_VNodes() => StandIn_Geom.Nodes(vk, vm, vd, NbVPoles(), vp);
        static double[] Range(double[] k, int[] m, int d, int n, bool per) { var s = new StandIn_Spline { poles = new double[n][], knots = k, mults = m, degree = d, periodic = per }; return new[] { s.First(), s.Last() }; }
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2)
        {
            var a = Range(uk, um, ud, NbUPoles(), up); var b = Range(vk, vm, vd, NbVPoles(), vp);
            u1 = a[0]; u2 = a[1]; v1 = b[0]; v2 = b[1];
        }
        public override GeomAbs_Shape Continuity()
        {
            var a = StandIn_Geom.Continuity(ud, um, up); var b = StandIn_Geom.Continuity(vd, vm, vp);
            return a < b ? a : b;
        }
        internal override gp_XYZ StandIn_Eval(double u, double v)
        {
            int nu = NbUPoles(), nv = NbVPoles();
            var rows = Enumerable.Range(0, up ? nu + 1 : nu).Select(i =>
                StandIn_Geom.Polyline(Enumerable.Range(0, vp ? nv + 1 : nv).Select(j => poles[i % nu, j % nv]).ToArray(), StandIn_VNodes(), v)).ToArray();
            return StandIn_Geom.X(StandIn_Geom.Polyline(rows, StandIn_UNodes(), u));
        }
        public override Geom_Curve UIso(double u) => StandIn_IsoCurve(true, u);
        public override Geom_Curve VIso(double v) => StandIn_IsoCurve(false, v);
        /// <summary>Iso curve of the pole grid: the interpolated row of poles with the other direction's knots.</summary>
        Geom_Curve StandIn_IsoCurve(bool fixU, double w)
        {
            int n = fixU ? NbVPoles() : NbUPoles(), m = fixU ? NbUPoles() : NbVPoles();
            var nodes = fixU ? StandIn_UNodes() : StandIn_VNodes(); bool per = fixU ? up : vp;
            var p = Enumerable.Range(0, n).Select(k => StandIn_Geom.Polyline(Enumerable.Range(0, per ? m + 1 : m).Select(i => fixU ? poles[i % m, k] : poles[k, i % m]).ToArray(), nodes, w)).ToArray();
            return new Geom_BSplineCurve(new StandIn_Spline { poles = p, knots = (double[])(fixU ? vk : uk).Clone(), mults = (int[])(fixU ? vm : um).Clone(), degree = fixU ? vd : ud, periodic = fixU ? vp : up });
        }
        internal override void StandIn_CloneData()
        {
            poles = (double[,][])poles.Clone(); weights = (double[,])weights?.Clone();
            uk = (double[])uk.Clone(); vk = (double[])vk.Clone(); um = (int[])um.Clone(); vm = (int[])vm.Clone();
        }
        public override void Transform(gp_Trsf t)
        {
            var g = (double[,][])poles.Clone();
            for (int i = 0; i < NbUPoles(); i++) for (int j = 0; j < NbVPoles(); j++) g[i, j] = StandIn_Geom.P(t.Apply(StandIn_Geom.X(g[i, j])));
            poles = g;
        }
        public void UReverse()
        {
            int nu = NbUPoles(), nv = NbVPoles(); var g = new double[nu, nv][]; var w = weights == null ? null : new double[nu, nv];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) { int r = up ? (nu - i) % nu : nu - 1 - i; g[i, j] = poles[r, j]; if (w != null) w[i, j] = weights[r, j]; }
            double a = uk[0], b = uk[uk.Length - 1];
            poles = g; weights = w; uk = uk.Select(k => a + b - k).Reverse().ToArray(); Array.Reverse(um);
        }
        public void VReverse() { ExchangeUV(); UReverse(); ExchangeUV(); }
        public override Geom_Surface UReversed() { var c = (Geom_BSplineSurface)Copy(); c.UReverse(); return c; }
        public override Geom_Surface VReversed() { var c = (Geom_BSplineSurface)Copy(); c.VReverse(); return c; }
        public void ExchangeUV()
        {
            int nu = NbUPoles(), nv = NbVPoles(); var g = new double[nv, nu][]; var w = weights == null ? null : new double[nv, nu];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) { g[j, i] = poles[i, j]; if (w != null) w[j, i] = weights[i, j]; }
            poles = g; weights = w;
            (uk, vk) = (vk, uk); (um, vm) = (vm, um); (ud, vd) = (vd, ud); (up, vp) = (vp, up);
        }
    }

    public partial class Geom_BezierSurface : Geom_BoundedSurface
    {
        double[,][] poles;
        public Geom_BezierSurface(TColgp_Array2OfPnt p) { poles = Geom_BSplineSurface.StandIn_Grid(p); }
        public int NbUPoles() => poles.GetLength(0);
        public int NbVPoles() => poles.GetLength(1);
        public gp_Pnt Pole(int i, int j) => StandIn_Geom.Pnt(poles[i - 1, j - 1]);
        public TColgp_Array2OfPnt Poles() => StandIn_BSpline().Poles();
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) { u1 = v1 = 0; u2 = v2 = 1; }
        internal Geom_BSplineSurface StandIn_BSpline()
        {
            int nu = NbUPoles(), nv = NbVPoles();
            return new Geom_BSplineSurface { poles = (double[,][])poles.Clone(), uk = new double[] { 0, 1 }, vk = new double[] { 0, 1 }, um = new[] { nu, nu }, vm = new[] { nv, nv }, ud = nu - 1, vd = nv - 1 };
        }
        internal override gp_XYZ StandIn_Eval(double u, double v) => StandIn_BSpline().StandIn_Eval(u, v);
        public override Geom_Curve UIso(double u) => StandIn_BSpline().UIso(u);
        public override Geom_Curve VIso(double v) => StandIn_BSpline().VIso(v);
        internal override void StandIn_CloneData() => poles = (double[,][])poles.Clone();
        public override void Transform(gp_Trsf t) { var s = StandIn_BSpline(); s.Transform(t); poles = s.poles; }
    }
}
