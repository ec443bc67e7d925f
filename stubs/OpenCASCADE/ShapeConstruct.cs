// Stand-in for OpenCASCADE's ShapeConstruct package (.NET binding): curves are never joined.
using Geom;
using TopAbs;

namespace ShapeConstruct
{
    public static partial class ShapeConstruct
    {
        public static bool JoinCurves(Geom_Curve c3d1, Geom_Curve c3d2, TopAbs_Orientation orient1, TopAbs_Orientation orient2,
            ref double first1, ref double last1, ref double first2, ref double last2, Geom_Curve c3dOut, ref bool isRev1, ref bool isRev2) => false;
    }
}
