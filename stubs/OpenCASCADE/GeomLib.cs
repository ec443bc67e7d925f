// Stand-in for OpenCASCADE's GeomLib package (.NET binding): extensions are not rebuilt (the input
// stays as it is); point parameters on a surface come from the projection of the held data.
using Geom;
using gp;

namespace GeomLib
{
    public static partial class GeomLib
    {
        public static void ExtendCurveToPoint(Geom_BoundedCurve curve, gp_Pnt p, int cont, bool after) { }
        public static void ExtendSurfByLength(Geom_BoundedSurface surf, double length, int cont, bool inU, bool after) { }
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
