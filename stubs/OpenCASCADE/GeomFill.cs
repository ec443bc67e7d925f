// Stand-in for OpenCASCADE's GeomFill package (.NET binding): the filling is not rebuilt. The
// boundaries keep their curves; the surface is the B-spline whose two pole rows are points of the
// first boundary and of the third one (run backwards), i.e. the ruled surface between them.
using System;
using System.Linq;
using Standard;
using gp;
using Geom;
using GeomAdaptor;
using Adaptor3d;

namespace GeomFill
{
    public partial class GeomFill_Boundary : Standard_Transient
    {
        /// <summary>Points along the boundary at n equal parameter steps.</summary>
        internal virtual double[][] StandIn_Points(int n) => null;
    }

    public partial class GeomFill_SimpleBound : GeomFill_Boundary
    {
        readonly GeomAdaptor_Curve curve;
        public GeomFill_SimpleBound(GeomAdaptor_Curve c, double tol3d, double tolAng) { curve = c; }
        internal override double[][] StandIn_Points(int n) => StandIn_GeomFill.Points(curve, n);
    }

    public partial class GeomFill_BoundWithSurf : GeomFill_Boundary
    {
        readonly Adaptor3d_CurveOnSurface curve;
        public GeomFill_BoundWithSurf(Adaptor3d_CurveOnSurface c, double tol3d, double tolAng) { curve = c; }
        internal override double[][] StandIn_Points(int n) => StandIn_GeomFill.Points(curve, n);
    }

    public partial class GeomFill_ConstrainedFilling : Standard_Transient
    {
        GeomFill_Boundary[] bounds = new GeomFill_Boundary[0];
        public GeomFill_ConstrainedFilling(int maxDeg, int maxSeg) { }
        public void Init(GeomFill_Boundary b1, GeomFill_Boundary b2, GeomFill_Boundary b3) => bounds = new[] { b1, b2, b3 };
        public void Init(GeomFill_Boundary b1, GeomFill_Boundary b2, GeomFill_Boundary b3, GeomFill_Boundary b4) => bounds = new[] { b1, b2, b3, b4 };
        public Geom_BSplineSurface Surface()
        {
            const int n = 17;
            var a = bounds.Length > 0 ? bounds[0].StandIn_Points(n) : null; var c = bounds.Length > 2 ? bounds[2].StandIn_Points(n) : null;
            if (a == null || c == null) throw new InvalidOperationException("StdFail_NotDone: GeomFill_ConstrainedFilling without boundaries");
            var g = new double[2, n][];
            for (int j = 0; j < n; j++) { g[0, j] = a[j]; g[1, j] = c[n - 1 - j]; }
            return Geom_BSplineSurface.StandIn_Linear(g, new double[] { 0, 1 }, StandIn_Geom.Uniform(0, 1, n));
        }
    }

    internal static partial class StandIn_GeomFill
    {
        internal static double[][] Points(Adaptor3d_Curve c, int n) =>
            StandIn_Geom.Uniform(c.FirstParameter(), c.LastParameter(), n).Select(u => StandIn_Geom.P(c.Value(u))).ToArray();
    }
}
