// Stand-in for OpenCASCADE's BRepLib package (.NET binding): BuildCurve3d gives an edge lying on a
// surface a 3D curve through points of its 2D curve mapped onto the surface (a degree-1 B-spline);
// tolerance updates keep the held tolerances.
using System;
using System.Linq;
using Geom;
using GeomAbs;
using TopoDS;

namespace BRepLib
{
    public static partial class BRepLib
    {
        public static bool BuildCurve3d(TopoDS_Edge e, double tolerance = 1e-5, GeomAbs_Shape continuity = GeomAbs_Shape.GeomAbs_C1, int maxDegree = 14, int maxSegment = 0)
        {
            var n = e?.Node;
            if (n == null) return false;
            if (n.Curve != null) return true;
            if (n.PCurves.Count == 0 || n.PCurves[0].Key == null) return false;
            var s = n.PCurves[0].Key; var c = n.PCurves[0].Value;
            double f = n.First, l = n.Last;
            if (!(l > f)) return false;
            n.Curve = new Geom_BSplineCurve(StandIn_Spline.Sampled(u => { var p = c.Value(u); return StandIn_Geom.P(s.Value(p.X(), p.Y())); }, StandIn_Geom.Uniform(f, l, 33)));
            return true;
        }

        public static void UpdateTolerances(TopoDS_Shape s, bool verifyFaceTolerance = false) { }
    }
}
