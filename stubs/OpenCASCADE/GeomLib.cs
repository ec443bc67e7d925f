// Stand-in for OpenCASCADE's GeomLib package (.NET binding): extensions keep the held data and add to
// it (a new end pole, or a new pole row of a B-spline surface); point parameters on a surface come
// from the projection of the held data.
using Geom;
using gp;

namespace GeomLib
{
    public static partial class GeomLib
    {
        /// <summary>The curve is replaced by a copy that gets p as a new end pole (as a B-spline, see Geom_TrimmedCurve); the continuity is not used.</summary>
        public static void ExtendCurveToPoint(ref Geom_BoundedCurve curve, gp_Pnt p, int cont, bool after) { var c = (Geom_BoundedCurve)curve.Copy(); c.StandIn_Extend(StandIn_Geom.P(p), after); curve = c; }
        /// <summary>A B-spline surface is replaced by a copy that gets a pole row length beyond its end row; other surfaces stay as they are.</summary>
        public static void ExtendSurfByLength(ref Geom_BoundedSurface surf, double length, int cont, bool inU, bool after)
        {
            if (!(surf is Geom_BSplineSurface)) return;
            var s = (Geom_BSplineSurface)surf.Copy(); s.StandIn_Extend(length, inU, after); surf = s;
        }
    }

    public static partial class GeomLib_Tool
    {
        /// <summary>Parameters of the nearest point; false when it is farther than maxDist.</summary>
        public static bool Parameters(Geom_Surface s, gp_Pnt p, double maxDist, ref double u, ref double v)
        {
            s.StandIn_Project(p.XYZ(), out double a, out double b);
            if (s.Value(a, b).Distance(p) > maxDist) return false;
            u = a; v = b; return true;
        }
    }
}
