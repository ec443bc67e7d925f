// Stand-in for OpenCASCADE's Geom2dConvert package (.NET binding): conversions hand back a B-spline
// holding the input's poles or sampled points (degree 1 where sampled), in the input's parameter range.
using System;
using System.Linq;
using Geom;
using Geom2d;

namespace Geom2dConvert
{
    public static partial class Geom2dConvert
    {
        static Geom2d_BSplineCurve Sampled(Geom2d_Curve c, double[] prm) =>
            prm.Any(x => Math.Abs(x) >= StandIn_Geom.Inf) ? throw new InvalidOperationException("Standard_DomainError: infinite curve")
            : new Geom2d_BSplineCurve(StandIn_Spline.Sampled(c.StandIn_Eval, prm));
        public static Geom2d_BSplineCurve CurveToBSplineCurve(Geom2d_Curve c) =>
            c is Geom2d_BSplineCurve b ? (Geom2d_BSplineCurve)b.Copy() : Sampled(c, c.StandIn_Samples());
        public static Geom2d_BSplineCurve SplitBSplineCurve(Geom2d_BSplineCurve c, double u1, double u2, double tol) =>
            Sampled(c, StandIn_Geom.Restrict(c.s.Nodes(), Math.Min(u1, u2), Math.Max(u1, u2)));
        public static Geom2d_BSplineCurve SplitBSplineCurve(Geom2d_BSplineCurve c, int i1, int i2, bool sameOrientation) =>
            SplitBSplineCurve(c, c.Knot(i1), c.Knot(i2), 0);
    }
}
