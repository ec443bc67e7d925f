// Stand-in for OpenCASCADE's GeomAbs package (.NET binding): the enumerations, in OCCT's order.
// GeomAbs_Shape lines up with TelneVex's Continuity (C0, G1, C1, G2, C2, C3, CN).
namespace GeomAbs
{
    public enum GeomAbs_Shape { GeomAbs_C0, GeomAbs_G1, GeomAbs_C1, GeomAbs_G2, GeomAbs_C2, GeomAbs_C3, GeomAbs_CN }
    public enum GeomAbs_CurveType { GeomAbs_Line, GeomAbs_Circle, GeomAbs_Ellipse, GeomAbs_Hyperbola, GeomAbs_Parabola, GeomAbs_BezierCurve, GeomAbs_BSplineCurve, GeomAbs_OffsetCurve, GeomAbs_OtherCurve }
    public enum GeomAbs_SurfaceType { GeomAbs_Plane, GeomAbs_Cylinder, GeomAbs_Cone, GeomAbs_Sphere, GeomAbs_Torus, GeomAbs_BezierSurface, GeomAbs_BSplineSurface, GeomAbs_SurfaceOfRevolution, GeomAbs_SurfaceOfExtrusion, GeomAbs_OffsetSurface, GeomAbs_OtherSurface }
    public enum GeomAbs_JoinType { GeomAbs_Arc, GeomAbs_Tangent, GeomAbs_Intersection }
}
