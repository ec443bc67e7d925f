// Stand-in for OpenCASCADE's Adaptor3d package (.NET binding): curve and surface adaptor bases that
// evaluate the geometry they hold; a curve on surface maps its 2D curve onto the surface.
using BRepAdaptor;
using GeomAbs;
using gp;
using Standard;

namespace Adaptor3d
{
    public partial class Adaptor3d_Curve : Standard_Transient
    {
        /// <summary>
        /// These base defaults give 0, the origin and OtherCurve (the same in Adaptor3d_Surface),
        /// whereas OCCT's base adaptors raise Standard_NotImplemented.
        /// </summary>
        public virtual double FirstParameter() => 0;
        public virtual double LastParameter() => 0;
        public virtual gp_Pnt Value(double u) => new gp_Pnt();
        public virtual GeomAbs_CurveType GetCurveType() => GeomAbs_CurveType.GeomAbs_OtherCurve;
    }

    public partial class Adaptor3d_Surface : Standard_Transient
    {
        public virtual double FirstUParameter() => 0;
        public virtual double LastUParameter() => 0;
        public virtual double FirstVParameter() => 0;
        public virtual double LastVParameter() => 0;
        public virtual gp_Pnt Value(double u, double v) => new gp_Pnt();
        public virtual GeomAbs_SurfaceType GetSurfaceType() => GeomAbs_SurfaceType.GeomAbs_OtherSurface;
    }

    public partial class Adaptor3d_CurveOnSurface : Adaptor3d_Curve
    {
        readonly BRepAdaptor_Curve2d curve;
        readonly BRepAdaptor_Surface surface;
        public Adaptor3d_CurveOnSurface(BRepAdaptor_Curve2d c, BRepAdaptor_Surface s) { curve = c; surface = s; }
        public BRepAdaptor_Curve2d GetCurve() => curve;
        public BRepAdaptor_Surface GetSurface() => surface;
        public override double FirstParameter() => curve.FirstParameter();
        public override double LastParameter() => curve.LastParameter();
        public override gp_Pnt Value(double u) { var p = curve.Value(u); return surface.Value(p.X(), p.Y()); }
    }
}
