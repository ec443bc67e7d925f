// Stand-in for OpenCASCADE's Geom2dAPI package (.NET binding): fits give degree-1 B-splines whose
// poles are the given points; projection and intersection (crossing points and overlapping stretches)
// are computed from the held data (lines exactly, other curves as the polyline of their poles or samples).
using System;
using System.Collections.Generic;
using System.Linq;
using Standard;
using gp;
using Geom;
using Geom2d;
using GeomAbs;
using Approx;
using TColgp;
using TColStd;

namespace Geom2dAPI
{
    public partial class Geom2dAPI_Interpolate : Standard_Transient
    {
        readonly double[][] pts; readonly double[] prm; readonly bool periodic; Geom2d_BSplineCurve curve;
        gp_Vec2d t1, t2;
        public Geom2dAPI_Interpolate(TColgp_HArray1OfPnt2d points, bool periodic, double tol) : this(points, null, periodic, tol) { }
        public Geom2dAPI_Interpolate(TColgp_HArray1OfPnt2d points, TColStd_HArray1OfReal parameters, bool periodic, double tol)
        {
            pts = StandIn_Spline.Poles(points.Array1()); this.periodic = periodic;
            prm = parameters == null ? null : StandIn_Spline.Reals(parameters.Array1());
            StandIn_Spline.Fit(pts, prm, periodic, 0);
        }
        /// <summary>End tangents are kept; the straight fit does not use them.</summary>
        public void Load(gp_Vec2d initial, gp_Vec2d final) { t1 = initial; t2 = final; }
        public void Perform() => curve = new Geom2d_BSplineCurve(StandIn_Spline.Fit(pts, prm, periodic, 0));
        public bool IsDone() => curve != null;
        public Geom2d_BSplineCurve Curve() => curve ?? throw new InvalidOperationException("StdFail_NotDone: Geom2dAPI_Interpolate");
    }

    public partial class Geom2dAPI_PointsToBSpline : Standard_Transient
    {
        readonly Geom2d_BSplineCurve curve;
        public Geom2dAPI_PointsToBSpline(TColgp_Array1OfPnt2d points, Approx_ParametrizationType type, int degMin, int degMax, GeomAbs_Shape cont, double tol)
        {
            var p = StandIn_Spline.Poles(points);
            curve = new Geom2d_BSplineCurve(StandIn_Spline.Fit(p, StandIn_Geom.Normalized(StandIn_Geom.Params(p, (int)type)), false, 0));
        }
        /// <summary>
        /// degMin, degMax, cont and tol are ignored in this stub, and the result is always degree 1
        /// through the points, whereas the library approximates within the degree range, continuity
        /// and tolerance asked for.
        /// </summary>
        public Geom2dAPI_PointsToBSpline(TColgp_Array1OfPnt2d points, TColStd_Array1OfReal parameters, int degMin, int degMax, GeomAbs_Shape cont, double tol)
        { curve = new Geom2d_BSplineCurve(StandIn_Spline.Fit(StandIn_Spline.Poles(points), StandIn_Spline.Reals(parameters), false, 0)); }
        public bool IsDone() => true;
        public Geom2d_BSplineCurve Curve() => curve;
    }

    public partial class Geom2dAPI_ProjectPointOnCurve : Standard_Transient
    {
        readonly double u; readonly gp_Pnt2d p, near;
        public Geom2dAPI_ProjectPointOnCurve(gp_Pnt2d p, Geom2d_Curve c) : this(p, c, c.FirstParameter(), c.LastParameter()) { }
        public Geom2dAPI_ProjectPointOnCurve(gp_Pnt2d p, Geom2d_Curve c, double u1, double u2)
        { this.p = p; u = c.StandIn_Nearest(p, Math.Min(u1, u2), Math.Max(u1, u2)); near = c.Value(u); }
        /// <summary>
        /// This stub always reports one point, whereas the library counts every projection it finds
        /// in the range, which can be none or several.
        /// </summary>
        public int NbPoints() => 1;
        public double LowerDistanceParameter() => u;
        public double LowerDistance() => p.Distance(near);
        public gp_Pnt2d NearestPoint() => new gp_Pnt2d(near.X(), near.Y());
    }

    public partial class Geom2dAPI_InterCurveCurve : Standard_Transient
    {
        readonly List<gp_Pnt2d> points = new List<gp_Pnt2d>();
        readonly List<Geom2d_Curve[]> segments = new List<Geom2d_Curve[]>();
        /// <summary>Crossings of the two curves drawn as polylines through their poles or samples (an unbounded
        /// line taken within 1e7 of its origin), and the stretches where the polylines lie on each other (each
        /// curve trimmed to the stretch).</summary>
        public Geom2dAPI_InterCurveCurve(Geom2d_Curve c1, Geom2d_Curve c2, double tol)
        {
            Func<Geom2d_Curve, double[][]> poly = c => c.StandIn_Samples().Select(u => c.StandIn_Eval(Math.Max(-1e7, Math.Min(1e7, u)))).ToArray();
            Func<Geom2d_Curve, gp_Pnt2d, gp_Pnt2d, Geom2d_Curve> trim = (c, x, y) =>
                new Geom2d_TrimmedCurve(c, c.StandIn_Nearest(x, c.FirstParameter(), c.LastParameter()), c.StandIn_Nearest(y, c.FirstParameter(), c.LastParameter()));
            var a = poly(c1); var b = poly(c2);
            for (int i = 0; i + 1 < a.Length; i++)
                for (int j = 0; j + 1 < b.Length; j++)
                {
                    double[] p = a[i], r = { a[i + 1][0] - p[0], a[i + 1][1] - p[1] }, q = b[j], s = { b[j + 1][0] - q[0], b[j + 1][1] - q[1] };
                    double den = r[0] * s[1] - r[1] * s[0], qx = q[0] - p[0], qy = q[1] - p[1], rr = r[0] * r[0] + r[1] * r[1];
                    if (Math.Abs(den) <= 1e-12 * Math.Sqrt(rr * (s[0] * s[0] + s[1] * s[1])))
                    {   // parallel pieces: the stretch where they lie on each other
                        if (rr <= 0 || Math.Abs(qx * r[1] - qy * r[0]) > tol * Math.Sqrt(rr)) continue;
                        double t0 = (qx * r[0] + qy * r[1]) / rr, t1 = t0 + (s[0] * r[0] + s[1] * r[1]) / rr;
                        double lo = Math.Max(0, Math.Min(t0, t1)), hi = Math.Min(1, Math.Max(t0, t1));
                        if ((hi - lo) * Math.Sqrt(rr) <= tol) continue;
                        gp_Pnt2d x = new gp_Pnt2d(p[0] + lo * r[0], p[1] + lo * r[1]), y = new gp_Pnt2d(p[0] + hi * r[0], p[1] + hi * r[1]);
                        segments.Add(new[] { trim(c1, x, y), trim(c2, x, y) });
                        continue;
                    }
                    double t = (qx * s[1] - qy * s[0]) / den, w = (qx * r[1] - qy * r[0]) / den;
                    if (t < -1e-12 || t > 1 + 1e-12 || w < -1e-12 || w > 1 + 1e-12) continue;
                    var z = new gp_Pnt2d(p[0] + t * r[0], p[1] + t * r[1]);
                    if (!points.Any(o => o.Distance(z) <= tol)) points.Add(z);
                }
        }
        public int NbPoints() => points.Count;
        public gp_Pnt2d Point(int i) => points[i - 1];
        public int NbSegments() => segments.Count;
        public void Segment(int i, ref Geom2d_Curve c1, ref Geom2d_Curve c2) { c1 = segments[i - 1][0]; c2 = segments[i - 1][1]; }
    }
}
