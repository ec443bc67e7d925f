// Stand-in for OpenCASCADE's GeomAdaptor package (.NET binding): adaptors over held Geom curves and
// surfaces; the type is read from the geometry's class.
using Adaptor3d;
using Geom;
using GeomAbs;
using gp;

namespace GeomAdaptor
{
    public partial class GeomAdaptor_Curve : Adaptor3d_Curve
    {
        Geom_Curve curve; double first, last;
        public GeomAdaptor_Curve() { }
        public GeomAdaptor_Curve(Geom_Curve c) : this(c, c.FirstParameter(), c.LastParameter()) { }
        public GeomAdaptor_Curve(Geom_Curve c, double f, double l) { Load(c, f, l); }
        public void Load(Geom_Curve c, double f, double l) { curve = c; first = f; last = l; }
        public Geom_Curve Curve() => curve;
        public override double FirstParameter() => first;
        public override double LastParameter() => last;
        public override gp_Pnt Value(double u) => curve.Value(u);
        public override GeomAbs_CurveType GetCurveType() => StandIn_CurveType(curve);

        internal static GeomAbs_CurveType StandIn_CurveType(Geom_Curve c)
        {
            while (c is Geom_TrimmedCurve t) c = t.BasisCurve();
            // Ellipse, hyperbola, parabola and offset curves fall through to GeomAbs_OtherCurve in
            // this stub, while the library gives each of them its own curve type.
            return c is Geom_Line ? GeomAbs_CurveType.GeomAbs_Line
                 : c is Geom_Circle ? GeomAbs_CurveType.GeomAbs_Circle
                 : c is Geom_BezierCurve ? GeomAbs_CurveType.GeomAbs_BezierCurve
                 : c is Geom_BSplineCurve ? GeomAbs_CurveType.GeomAbs_BSplineCurve
                 : GeomAbs_CurveType.GeomAbs_OtherCurve;
        }
    }

    public partial class GeomAdaptor_Surface : Adaptor3d_Surface
    {
        Geom_Surface surface; double u1, u2, v1, v2;
        public GeomAdaptor_Surface() { }
        public GeomAdaptor_Surface(Geom_Surface s) { Load(s); }
        public void Load(Geom_Surface s)
        {
            s?.Bounds(ref u1, ref u2, ref v1, ref v2);
            while (s is Geom_RectangularTrimmedSurface t) s = t.BasisSurface();
            surface = s;
        }
        public Geom_Surface Surface() => surface;
        public override double FirstUParameter() => u1;
        public override double LastUParameter() => u2;
        public override double FirstVParameter() => v1;
        public override double LastVParameter() => v2;
        public override gp_Pnt Value(double u, double v) => surface.Value(u, v);
        public override GeomAbs_SurfaceType GetSurfaceType() => StandIn_SurfaceType(surface);

        internal static GeomAbs_SurfaceType StandIn_SurfaceType(Geom_Surface s)
        {
            while (s is Geom_RectangularTrimmedSurface t) s = t.BasisSurface();
            // Offset surfaces come out as GeomAbs_OtherSurface here, while the library reports
            // GeomAbs_OffsetSurface for them.
            return s is Geom_Plane ? GeomAbs_SurfaceType.GeomAbs_Plane
                 : s is Geom_CylindricalSurface ? GeomAbs_SurfaceType.GeomAbs_Cylinder
                 : s is Geom_ConicalSurface ? GeomAbs_SurfaceType.GeomAbs_Cone
                 : s is Geom_SphericalSurface ? GeomAbs_SurfaceType.GeomAbs_Sphere
                 : s is Geom_ToroidalSurface ? GeomAbs_SurfaceType.GeomAbs_Torus
                 : s is Geom_BezierSurface ? GeomAbs_SurfaceType.GeomAbs_BezierSurface
                 : s is Geom_BSplineSurface ? GeomAbs_SurfaceType.GeomAbs_BSplineSurface
                 : s is Geom_SurfaceOfRevolution ? GeomAbs_SurfaceType.GeomAbs_SurfaceOfRevolution
                 : s is Geom_SurfaceOfLinearExtrusion ? GeomAbs_SurfaceType.GeomAbs_SurfaceOfExtrusion
                 : GeomAbs_SurfaceType.GeomAbs_OtherSurface;
        }
    }
}
