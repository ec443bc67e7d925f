// Stand-in for OpenCASCADE's GeomConvert package (.NET binding): conversions are not rebuilt; they
// hand back a B-spline holding the input's poles or sampled points (degree 1 where sampled), in the
// input's parameter range, or the input itself.
using System;
using System.Linq;
using gp;
using Geom;

namespace GeomConvert
{
    public static partial class GeomConvert
    {
        static double[] Finite(double[] prm) =>
            prm.Any(x => Math.Abs(x) >= StandIn_Geom.Inf) ? throw new InvalidOperationException("Standard_DomainError: infinite curve or surface") : prm;
        internal static Geom_BSplineCurve StandIn_Sampled(Geom_Curve c, double[] prm) =>
            new Geom_BSplineCurve(StandIn_Spline.Sampled(u => StandIn_Geom.P(c.StandIn_Eval(u)), Finite(prm)));

        public static Geom_BSplineCurve CurveToBSplineCurve(Geom_Curve c)
        {
            if (c is Geom_BSplineCurve b) return (Geom_BSplineCurve)b.Copy();
            if (c is Geom_BezierCurve z) return new Geom_BSplineCurve(z.StandIn_Data());
            return StandIn_Sampled(c, c.StandIn_Samples());
        }
        public static Geom_BSplineCurve SplitBSplineCurve(Geom_BSplineCurve c, double u1, double u2, double tol) =>
            StandIn_Sampled(c, StandIn_Geom.Restrict(c.s.Nodes(), Math.Min(u1, u2), Math.Max(u1, u2)));
        public static Geom_BSplineCurve SplitBSplineCurve(Geom_BSplineCurve c, int i1, int i2) => SplitBSplineCurve(c, c.Knot(i1), c.Knot(i2), 0);
        public static Geom_BSplineCurve SplitBSplineCurve(Geom_BSplineCurve c, int i1, int i2, bool sameOrientation) => SplitBSplineCurve(c, i1, i2);

        /// <summary>The part between u1 and u2 (v1 and v2): poles at the held pole parameters inside, plus the cut rows.</summary>
        public static Geom_BSplineSurface SplitBSplineSurface(Geom_BSplineSurface s, double p1, double p2, bool uSplit, double tol)
        {
            double a = Math.Min(p1, p2), b = Math.Max(p1, p2);
            var u = uSplit ? StandIn_Geom.Restrict(s.StandIn_UNodes(), a, b) : s.StandIn_UNodes();
            var v = uSplit ? s.StandIn_VNodes() : StandIn_Geom.Restrict(s.StandIn_VNodes(), a, b);
            var r = (Geom_BSplineSurface)s.Copy();
            r.poles = StandIn_Grid(s, u, v); r.weights = null;
            // The split direction is rebuilt at degree 1 with single knots and no weights, so a
            // rational or higher-degree surface loses its weights and degree here, unlike the
            // library, which keeps both when it segments.
            if (uSplit) { r.uk = u; r.um = StandIn_Geom.Mults1(u.Length, false); r.ud = 1; r.up = false; }
            else { r.vk = v; r.vm = StandIn_Geom.Mults1(v.Length, false); r.vd = 1; r.vp = false; }
            return r;
        }
        public static Geom_BSplineSurface SplitBSplineSurface(Geom_BSplineSurface s, int i1, int i2, bool uSplit) =>
            SplitBSplineSurface(s, uSplit ? s.UKnot(i1) : s.VKnot(i1), uSplit ? s.UKnot(i2) : s.VKnot(i2), uSplit, 0);
        static double[,][] StandIn_Grid(Geom_Surface s, double[] u, double[] v)
        {
            var g = new double[u.Length, v.Length][];
            for (int i = 0; i < u.Length; i++) for (int j = 0; j < v.Length; j++) g[i, j] = StandIn_Geom.P(s.StandIn_Eval(u[i], v[j]));
            return g;
        }

        public static Geom_BSplineSurface SurfaceToBSplineSurface(Geom_Surface s)
        {
            if (s is Geom_BSplineSurface b) return (Geom_BSplineSurface)b.Copy();
            if (s is Geom_BezierSurface z) return z.StandIn_BSpline();
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0; s.Bounds(ref u1, ref u2, ref v1, ref v2);
            var basis = s is Geom_RectangularTrimmedSurface t ? t.BasisSurface() : s;
            if (basis is Geom_BSplineSurface bs) return SplitBSplineSurface(SplitBSplineSurface(bs, u1, u2, true, 0), v1, v2, false, 0);
            // A non-B-spline surface is sampled on a uniform 17 by 17 grid (2 by 2 for a plane)
            // and joined linearly, so curved surfaces such as cylinders are only approximated,
            // unlike the library's exact conversion.
            int n = basis is Geom_Plane ? 2 : 17;
            double[] u = Finite(StandIn_Geom.Uniform(u1, u2, n)), v = Finite(StandIn_Geom.Uniform(v1, v2, n));
            return Geom_BSplineSurface.StandIn_Linear(StandIn_Grid(s, u, v), u, v);
        }

        /// <summary>Not rebuilt: the curve handed back is the curve given.</summary>
        public static void C0BSplineToC1BSplineCurve(ref Geom_BSplineCurve c, double tol) { }
    }
}
