// Stand-in for OpenCASCADE's GeomAPI package (.NET binding): fits are not rebuilt; they give
// degree-1 B-splines whose poles are the given points. Projections and line extrema are computed
// from the held data (exact for planes, cylinders, spheres and lines; elsewhere nearest sample, refined).
using System;
using System.Linq;
using Standard;
using gp;
using Geom;
using Geom2d;
using GeomAbs;
using Approx;
using Extrema;
using TColgp;
using TColStd;

namespace GeomAPI
{
    public static partial class GeomAPI
    {
        /// <summary>The 2D curve placed in the plane: x along its X direction, y along its Y direction.</summary>
        public static Geom_Curve To3d(Geom2d_Curve c, gp_Pln pln)
        {
            var a = pln.Position(); gp_XYZ o = a.Location().XYZ(), x = a.XDirection().XYZ(), y = a.YDirection().XYZ();
            Func<double[], double[]> map = p => StandIn_Geom.P(o.Added(x.Multiplied(p[0])).Added(y.Multiplied(p[1])));
            switch (c)
            {
                case Geom2d_Line l: return new Geom_Line(StandIn_Geom.Pnt(map(l.loc)), new gp_Dir(x.Multiplied(l.dir[0]).Added(y.Multiplied(l.dir[1]))));
                case Geom2d_TrimmedCurve t: return new Geom_TrimmedCurve(To3d(t.BasisCurve(), pln), t.FirstParameter(), t.LastParameter());
                case Geom2d_BSplineCurve b: { var s = b.s.Clone(); s.poles = s.poles.Select(map).ToArray(); return new Geom_BSplineCurve(s); }
                default: return new Geom_BSplineCurve(StandIn_Spline.Sampled(u => map(c.StandIn_Eval(u)), c.StandIn_Samples()));
            }
        }
    }

    public partial class GeomAPI_ExtremaCurveCurve : Standard_Transient
    {
        readonly gp_Pnt p1, p2;
        /// <summary>The common perpendicular of two lines; none when they are parallel.</summary>
        public GeomAPI_ExtremaCurveCurve(Geom_Line l1, Geom_Line l2)
        {
            gp_XYZ o1 = l1.Position().Location().XYZ(), d1 = l1.Position().Direction().XYZ(), o2 = l2.Position().Location().XYZ(), d2 = l2.Position().Direction().XYZ();
            gp_XYZ w = o1.Subtracted(o2); double b = d1.Dot(d2), d = d1.Dot(w), e = d2.Dot(w), den = 1 - b * b;
            if (den <= 1e-12) return;
            double s = (b * e - d) / den, t = (e - b * d) / den;
            p1 = new gp_Pnt(o1.Added(d1.Multiplied(s))); p2 = new gp_Pnt(o2.Added(d2.Multiplied(t)));
        }
        public int NbExtrema() => p1 == null ? 0 : 1;
        public void NearestPoints(ref gp_Pnt a, ref gp_Pnt b)
        {
            if (p1 == null) throw new InvalidOperationException("StdFail_NotDone: no extremum");
            a = new gp_Pnt(p1.XYZ()); b = new gp_Pnt(p2.XYZ());
        }
        public double LowerDistance() => p1 == null ? throw new InvalidOperationException("StdFail_NotDone: no extremum") : p1.Distance(p2);
    }

    public partial class GeomAPI_Interpolate : Standard_Transient
    {
        readonly double[][] pts; readonly double[] prm; readonly bool periodic; Geom_BSplineCurve curve;
        gp_Vec t1, t2;
        public GeomAPI_Interpolate(TColgp_HArray1OfPnt points, bool periodic, double tol) : this(points, null, periodic, tol) { }
        public GeomAPI_Interpolate(TColgp_HArray1OfPnt points, TColStd_HArray1OfReal parameters, bool periodic, double tol)
        {
            pts = StandIn_Spline.Poles(points.Array1()); this.periodic = periodic;
            prm = parameters == null ? null : StandIn_Spline.Reals(parameters.Array1());
            StandIn_Spline.Fit(pts, prm, periodic, 0);
        }
        /// <summary>End tangents are kept; the straight fit does not use them.</summary>
        public void Load(gp_Vec initial, gp_Vec final, bool scale) { t1 = initial; t2 = final; }
        public void Perform() => curve = new Geom_BSplineCurve(StandIn_Spline.Fit(pts, prm, periodic, 0));
        public bool IsDone() => curve != null;
        public Geom_BSplineCurve Curve() => curve ?? throw new InvalidOperationException("StdFail_NotDone: GeomAPI_Interpolate");
    }

    public partial class GeomAPI_PointsToBSpline : Standard_Transient
    {
        readonly Geom_BSplineCurve curve;
        public GeomAPI_PointsToBSpline(TColgp_Array1OfPnt points, Approx_ParametrizationType type, int degMin, int degMax, GeomAbs_Shape cont, double tol)
        {
            var p = StandIn_Spline.Poles(points);
            curve = new Geom_BSplineCurve(StandIn_Spline.Fit(p, StandIn_Geom.Normalized(StandIn_Geom.Params(p, (int)type)), false, 0));
        }
        /// <summary>
        /// As in the 2D stub, degMin, degMax, cont and tol are ignored here and the curve is always
        /// degree 1, while the library approximates with the requested degrees, continuity and
        /// tolerance.
        /// </summary>
        public GeomAPI_PointsToBSpline(TColgp_Array1OfPnt points, TColStd_Array1OfReal parameters, int degMin, int degMax, GeomAbs_Shape cont, double tol)
        { curve = new Geom_BSplineCurve(StandIn_Spline.Fit(StandIn_Spline.Poles(points), StandIn_Spline.Reals(parameters), false, 0)); }
        public bool IsDone() => true;
        public Geom_BSplineCurve Curve() => curve;
    }

    public partial class GeomAPI_PointsToBSplineSurface : Standard_Transient
    {
        Geom_BSplineSurface surface;
        public GeomAPI_PointsToBSplineSurface() { }
        /// <summary>
        /// degMin, degMax, cont and tol are dropped, and chord-length parameters are always used,
        /// so Init gives the same degree-1 surface as Interpolate, unlike the library, which
        /// approximates with those settings.
        /// </summary>
        public void Init(TColgp_Array2OfPnt points, int degMin, int degMax, GeomAbs_Shape cont, double tol) => Interpolate(points, Approx_ParametrizationType.Approx_ChordLength);
        public void Interpolate(TColgp_Array2OfPnt points) => Interpolate(points, Approx_ParametrizationType.Approx_ChordLength);
        /// <summary>Degree 1 both ways, poles = the points; parameters from the rows (u) and columns (v) taken as wholes.</summary>
        public void Interpolate(TColgp_Array2OfPnt points, Approx_ParametrizationType type)
        {
            var g = Geom_BSplineSurface.StandIn_Grid(points); int nu = g.GetLength(0), nv = g.GetLength(1);
            if (nu < 2 || nv < 2) throw new InvalidOperationException("Standard_ConstructionError: too few points");
            var rows = Enumerable.Range(0, nu).Select(i => Enumerable.Range(0, nv).SelectMany(j => g[i, j]).ToArray()).ToArray();
            var cols = Enumerable.Range(0, nv).Select(j => Enumerable.Range(0, nu).SelectMany(i => g[i, j]).ToArray()).ToArray();
            surface = Geom_BSplineSurface.StandIn_Linear(g, StandIn_Geom.Normalized(StandIn_Geom.Params(rows, (int)type)), StandIn_Geom.Normalized(StandIn_Geom.Params(cols, (int)type)));
        }
        public bool IsDone() => surface != null;
        public Geom_BSplineSurface Surface() => surface ?? throw new InvalidOperationException("StdFail_NotDone: GeomAPI_PointsToBSplineSurface");
    }

    public partial class GeomAPI_ProjectPointOnSurf : Standard_Transient
    {
        double u, v; gp_Pnt p, near; bool done;
        public GeomAPI_ProjectPointOnSurf() { }
        public GeomAPI_ProjectPointOnSurf(gp_Pnt p, Geom_Surface s) => Init(p, s);
        /// <summary>
        /// The algorithm choice is ignored in this stub.
        /// </summary>
        public void Init(gp_Pnt p, Geom_Surface s, Extrema_ExtAlgo algo) => Init(p, s);
        public void Init(gp_Pnt pnt, Geom_Surface s)
        {
            p = pnt; s.StandIn_Project(pnt.XYZ(), out u, out v); near = s.Value(u, v); done = true;
        }
        public bool IsDone() => done;
        /// <summary>
        /// This stub gives at most one point, whereas the library reports every extremum found, so
        /// callers looping over NbPoints see one candidate here.
        /// </summary>
        public int NbPoints() => done ? 1 : 0;
        public void LowerDistanceParameters(ref double U, ref double V) { U = u; V = v; }
        public double LowerDistance() => p.Distance(near);
        public gp_Pnt NearestPoint() => new gp_Pnt(near.XYZ());
    }
}
