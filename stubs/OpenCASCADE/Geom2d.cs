// Stand-in for OpenCASCADE's Geom2d package (.NET binding): 2D points and curves hold the data they
// were built from; lines evaluate exactly, B-splines interpolate straight between their poles.
using System;
using System.Linq;
using Standard;
using gp;
using Geom;
using GeomAbs;
using TColgp;
using TColStd;

namespace Geom2d
{
    public partial class Geom2d_Geometry : Standard_Transient
    {
        internal bool StandIn_null;
        public override bool IsNull() => StandIn_null;
        internal virtual void StandIn_CloneData() { }
        public Geom2d_Geometry Copy() { var c = (Geom2d_Geometry)MemberwiseClone(); c.StandIn_CloneData(); return c; }
        public static Standard_Type TypeOf() => Standard_Type.Of<Geom2d_Geometry>();
    }

    public partial class Geom2d_Point : Geom2d_Geometry { }

    public partial class Geom2d_CartesianPoint : Geom2d_Point
    {
        double x, y;
        public Geom2d_CartesianPoint(double x, double y) { this.x = x; this.y = y; }
        public Geom2d_CartesianPoint(gp_Pnt2d p) : this(p.X(), p.Y()) { }
        public static Geom2d_CartesianPoint DownCast(Geom2d_Geometry g) => StandIn_Geom.Cast<Geom2d_CartesianPoint>(g);
        public double X() => x;
        public double Y() => y;
        public gp_Pnt2d Pnt2d() => new gp_Pnt2d(x, y);
        public void SetCoord(double x, double y) { this.x = x; this.y = y; }
        public void SetX(double v) => x = v;
        public void SetY(double v) => y = v;
    }

    public partial class Geom2d_Curve : Geom2d_Geometry
    {
        public static Geom2d_Curve DownCast(Geom2d_Geometry g) => StandIn_Geom.Cast<Geom2d_Curve>(g);
        public virtual double FirstParameter() => 0;
        public virtual double LastParameter() => 0;
        public virtual bool IsPeriodic() => false;
        public virtual GeomAbs_Shape Continuity() => GeomAbs_Shape.GeomAbs_CN;
        internal virtual double[] StandIn_Eval(double u) => new double[2];
        internal virtual double[] StandIn_D1(double u)
        {
            // Unlike OpenCASCADE, which computes derivatives analytically, this stub estimates the
            // first derivative by a finite difference over a step of 1e-7 of the parameter range,
            // kept inside [first, last]. D1 is therefore approximate for every curve type here
            // except lines and curves trimmed from lines.
            double a = FirstParameter(), b = LastParameter(), h = Math.Max(Math.Abs(b - a), 1e-9) * 1e-7;
            double u0 = Math.Max(a, u - h), u1 = Math.Min(b, u + h);
            if (u1 <= u0) { u0 = u - h; u1 = u + h; }
            double[] p0 = StandIn_Eval(u0), p1 = StandIn_Eval(u1);
            return new[] { (p1[0] - p0[0]) / (u1 - u0), (p1[1] - p0[1]) / (u1 - u0) };
        }
        public gp_Pnt2d Value(double u) => StandIn_Geom.Pnt2d(StandIn_Eval(u));
        public void D1(double u, ref gp_Pnt2d p, ref gp_Vec2d v) { p = Value(u); var d = StandIn_D1(u); v = new gp_Vec2d(d[0], d[1]); }
        public virtual void Reverse() { }
        public virtual double ReversedParameter(double u) => u;
        public Geom2d_Curve Reversed() { var c = (Geom2d_Curve)Copy(); c.Reverse(); return c; }
        /// <summary>Parameter of the point nearest to p within [a, b] (exact where overridden).</summary>
        internal virtual double StandIn_Nearest(gp_Pnt2d p, double a, double b)
        {
            StandIn_Geom.Nearest((u, v) => StandIn_Eval(u), StandIn_Geom.P(p), a, b, 0, 0, out double r, out _);
            return r;
        }
        /// <summary>Parameters at which the curve is drawn as a polyline (for intersections).</summary>
        internal virtual double[] StandIn_Samples() => StandIn_Geom.Uniform(FirstParameter(), LastParameter(), 65);
    }

    public partial class Geom2d_Line : Geom2d_Curve
    {
        internal double[] loc, dir;
        internal Geom2d_Line(double x, double y, double dx, double dy) { double m = Math.Sqrt(dx * dx + dy * dy); loc = new[] { x, y }; dir = new[] { dx / m, dy / m }; }
        public override double FirstParameter() => -StandIn_Geom.Inf;
        public override double LastParameter() => StandIn_Geom.Inf;
        internal override double[] StandIn_Eval(double u) => new[] { loc[0] + u * dir[0], loc[1] + u * dir[1] };
        internal override double[] StandIn_D1(double u) => (double[])dir.Clone();
        public override void Reverse() => dir = new[] { -dir[0], -dir[1] };
        public override double ReversedParameter(double u) => -u;
        internal override double StandIn_Nearest(gp_Pnt2d p, double a, double b) => Math.Max(a, Math.Min(b, (p.X() - loc[0]) * dir[0] + (p.Y() - loc[1]) * dir[1]));
        internal override double[] StandIn_Samples() => new[] { -StandIn_Geom.Inf, StandIn_Geom.Inf };
    }

    public partial class Geom2d_BoundedCurve : Geom2d_Curve
    {
        public gp_Pnt2d StartPoint() => Value(FirstParameter());
        public gp_Pnt2d EndPoint() => Value(LastParameter());
    }

    public partial class Geom2d_TrimmedCurve : Geom2d_BoundedCurve
    {
        Geom2d_Curve basis; double u1, u2;
        public Geom2d_TrimmedCurve(Geom2d_Curve c, double a, double b) : this(c, a, b, true) { }
        public Geom2d_TrimmedCurve(Geom2d_Curve c, double a, double b, bool sense)
        {
            basis = (Geom2d_Curve)(c is Geom2d_TrimmedCurve t ? t.basis : c).Copy();
            if (!sense) { basis.Reverse(); a = basis.ReversedParameter(a); b = basis.ReversedParameter(b); }
            // Unlike OpenCASCADE, which throws Standard_ConstructionError when the two parameters
            // are equal or lie outside the basis curve's range, this stub accepts any pair and
            // only puts them in order.
            u1 = Math.Min(a, b); u2 = Math.Max(a, b);
        }
        public static new Geom2d_TrimmedCurve DownCast(Geom2d_Geometry g) => StandIn_Geom.Cast<Geom2d_TrimmedCurve>(g);
        public Geom2d_Curve BasisCurve() => basis;
        public override double FirstParameter() => u1;
        public override double LastParameter() => u2;
        public override GeomAbs_Shape Continuity() => basis.Continuity();
        internal override double[] StandIn_Eval(double u) => basis.StandIn_Eval(u);
        internal override double[] StandIn_D1(double u) => basis.StandIn_D1(u);
        public override void Reverse() { basis.Reverse(); double a = basis.ReversedParameter(u2), b = basis.ReversedParameter(u1); u1 = a; u2 = b; }
        public override double ReversedParameter(double u) => basis.ReversedParameter(u);
        internal override double StandIn_Nearest(gp_Pnt2d p, double a, double b) => basis.StandIn_Nearest(p, Math.Max(a, u1), Math.Min(b, u2));
        internal override double[] StandIn_Samples() => StandIn_Geom.Restrict(basis.StandIn_Samples(), u1, u2);
        internal override void StandIn_CloneData() => basis = (Geom2d_Curve)basis.Copy();
    }

    public partial class Geom2d_BSplineCurve : Geom2d_BoundedCurve
    {
        internal StandIn_Spline s;
        internal Geom2d_BSplineCurve(StandIn_Spline data) { s = data; }
        public Geom2d_BSplineCurve(TColgp_Array1OfPnt2d poles, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree) : this(poles, null, knots, mults, degree, false) { }
        public Geom2d_BSplineCurve(TColgp_Array1OfPnt2d poles, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree, bool periodic) : this(poles, null, knots, mults, degree, periodic) { }
        public Geom2d_BSplineCurve(TColgp_Array1OfPnt2d poles, TColStd_Array1OfReal weights, TColStd_Array1OfReal knots, TColStd_Array1OfInteger mults, int degree, bool periodic)
        { s = StandIn_Spline.Make(StandIn_Spline.Poles(poles), weights, knots, mults, degree, periodic); }
        public static new Geom2d_BSplineCurve DownCast(Geom2d_Geometry g) => StandIn_Geom.Cast<Geom2d_BSplineCurve>(g);
        public int Degree() => s.degree;
        public int NbPoles() => s.poles.Length;
        public int NbKnots() => s.knots.Length;
        public override bool IsPeriodic() => s.periodic;
        public gp_Pnt2d Pole(int i) => StandIn_Geom.Pnt2d(s.poles[i - 1]);
        public double Weight(int i) => s.weights?[i - 1] ?? 1.0;
        public double Knot(int i) => s.knots[i - 1];
        public int Multiplicity(int i) => s.mults[i - 1];
        public TColStd_Array1OfReal Knots() => StandIn_Spline.Reals(s.knots);
        public TColStd_Array1OfInteger Multiplicities() => StandIn_Spline.Ints(s.mults);
        /// <summary>
        /// Unlike OpenCASCADE, which raises Standard_DimensionError when the array length differs
        /// from NbPoles, this stub does no length check and writes NbPoles values starting at the
        /// array's lower bound.
        /// </summary>
        public void Poles(ref TColgp_Array1OfPnt2d a) { for (int i = 0; i < NbPoles(); i++) a.SetValue(a.Lower() + i, Pole(i + 1)); }
        public override double FirstParameter() => s.First();
        public override double LastParameter() => s.Last();
        public override GeomAbs_Shape Continuity() => StandIn_Geom.Continuity(s.degree, s.mults, s.periodic);
        internal override double[] StandIn_Eval(double u) => s.Eval(u);
        public override void Reverse() => s.Reverse();
        public override double ReversedParameter(double u) => s.knots[0] + s.knots[s.knots.Length - 1] - u;
        internal override double[] StandIn_Samples() => StandIn_Geom.Restrict(s.Nodes(), FirstParameter(), LastParameter());
        internal override void StandIn_CloneData() => s = s.Clone();
    }
}
