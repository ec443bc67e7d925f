// Stand-in for OpenCASCADE's BRepAdaptor package (.NET binding): adaptors over the curve, 2D curve
// and surface held by an edge or face, placed by the shape's location.
using System;
using Adaptor3d;
using BRep;
using Geom;
using Geom2d;
using GeomAbs;
using GeomAdaptor;
using gp;
using Standard;
using TopoDS;

namespace BRepAdaptor
{
    public partial class BRepAdaptor_Curve : Adaptor3d_Curve
    {
        readonly TopoDS_Edge edge;
        readonly Geom_Curve curve;
        readonly double first, last;
        public BRepAdaptor_Curve(TopoDS_Edge e)
        {
            edge = e;
            curve = BRep_Tool.Curve(e, ref first, ref last);
            if (curve == null) BRep_Tool.Range(e, ref first, ref last);
        }
        public TopoDS_Edge Edge() => edge;
        public bool Is3DCurve() => curve != null;
        public GeomAdaptor_Curve Curve() => new GeomAdaptor_Curve(curve, first, last);
        public override double FirstParameter() => first;
        public override double LastParameter() => last;
        /// <summary>
        /// An edge without a 3D curve throws here, while OCCT's adaptor evaluates such an edge
        /// through its curve on a face.
        /// </summary>
        public override gp_Pnt Value(double u) => curve != null ? curve.Value(u) : throw new InvalidOperationException("Standard_NullObject: edge without 3D curve");
        public override GeomAbs_CurveType GetCurveType() => curve == null ? GeomAbs_CurveType.GeomAbs_OtherCurve : GeomAdaptor_Curve.StandIn_CurveType(curve);
    }

    public partial class BRepAdaptor_Curve2d : Standard_Transient
    {
        readonly Geom2d_Curve curve;
        readonly double first, last;
        public BRepAdaptor_Curve2d(TopoDS_Edge e, TopoDS_Face f) { curve = BRep_Tool.CurveOnSurface(e, f, ref first, ref last); }
        public Geom2d_Curve Curve() => curve;
        public double FirstParameter() => first;
        public double LastParameter() => last;
        public gp_Pnt2d Value(double u) => curve != null ? curve.Value(u) : throw new InvalidOperationException("Standard_NullObject: edge without 2D curve on the face");
    }

    public partial class BRepAdaptor_Surface : Adaptor3d_Surface
    {
        readonly TopoDS_Face face;
        readonly GeomAdaptor_Surface adaptor;
        /// <summary>
        /// The restriction flag is ignored, so the parameter bounds are the whole surface's, while
        /// OCCT with restriction true bounds them by the face's UV box.
        /// </summary>
        public BRepAdaptor_Surface(TopoDS_Face f, bool restriction = true) { face = f; adaptor = new GeomAdaptor_Surface(BRep_Tool.Surface(f)); }

        public TopoDS_Face Face() => face;
        public GeomAdaptor_Surface Surface() => adaptor;
        public override double FirstUParameter() => adaptor.FirstUParameter();
        public override double LastUParameter() => adaptor.LastUParameter();
        public override double FirstVParameter() => adaptor.FirstVParameter();
        public override double LastVParameter() => adaptor.LastVParameter();
        public override gp_Pnt Value(double u, double v) => adaptor.Value(u, v);
        public override GeomAbs_SurfaceType GetSurfaceType() => adaptor.GetSurfaceType();

        T As<T>() where T : Geom_Surface => adaptor.Surface() as T ?? throw new InvalidOperationException("Standard_NoSuchObject: surface is not a " + typeof(T).Name);
        public gp_Pln Plane() => As<Geom_Plane>().Pln();
        public gp_Cylinder Cylinder() => As<Geom_CylindricalSurface>().Cylinder();
        public gp_Cone Cone() => As<Geom_ConicalSurface>().Cone();
        public gp_Sphere Sphere() => As<Geom_SphericalSurface>().Sphere();
        public gp_Torus Torus() => As<Geom_ToroidalSurface>().Torus();
        public Geom_BSplineSurface BSpline() => As<Geom_BSplineSurface>();
        public Geom_BezierSurface Bezier() => As<Geom_BezierSurface>();
        public gp_Ax1 AxeOfRevolution() => As<Geom_SurfaceOfRevolution>().Axis();
    }
}
