using System;
using TelneVex;

namespace TelneVex.Filter
{
    /// <summary>
    /// Traverses all components recursive and includes only the Obj3D that match the geom type. When a geom type is set, the component structure will be traversed furthermore from there.
    /// </summary>
    public abstract class GeomInFilter : IncludeFilter
    {
        public GeomInFilter(params Type[] types)
            : base()
        {
            foreach (var t in types)
                AddType(t);
        }
    }

    public class PointsInFilter : GeomInFilter
    {
        public PointsInFilter()
            : base(typeof(Obj3D_PointArray), typeof(Obj3D_Point))
        { }
    }

    public class CurvesInFilter : GeomInFilter
    {
        public CurvesInFilter()
            : base(typeof(Obj3D_Curves), typeof(Obj3D_Curve))
        { }
    }

    public class SurfacesInFilter : GeomInFilter
    {
        public SurfacesInFilter()
            : base(typeof(ISurface))
        { }
    }

    public class SolidsInFilter : GeomInFilter
    {
        public SolidsInFilter()
            : base(typeof(Obj3D_Solid))
        { }
    }
}
