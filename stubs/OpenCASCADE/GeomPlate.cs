// Stand-in for OpenCASCADE's GeomPlate package (.NET binding): the plate surface is not rebuilt. The
// builder keeps its point constraints; the approximation gives a B-spline whose poles are those points
// (one row: degree 0 across, degree 1 along, at chord-length parameters).
using System;
using System.Collections.Generic;
using System.Linq;
using Standard;
using gp;
using Geom;

namespace GeomPlate
{
    public partial class GeomPlate_PointConstraint : Standard_Transient
    {
        internal readonly gp_Pnt p;
        /// <summary>
        /// The order argument is ignored, so every constraint holds only its point.
        /// </summary>
        public GeomPlate_PointConstraint(gp_Pnt p, int order) { this.p = new gp_Pnt(p.XYZ()); }
    }

    public partial class GeomPlate_Surface : Geom_Surface
    {
        internal readonly Geom_BSplineSurface held;
        internal GeomPlate_Surface(Geom_BSplineSurface s) { held = s; }
        public override void Bounds(ref double u1, ref double u2, ref double v1, ref double v2) => held.Bounds(ref u1, ref u2, ref v1, ref v2);
        internal override gp_XYZ StandIn_Eval(double u, double v) => held.StandIn_Eval(u, v);
    }

    public partial class GeomPlate_BuildPlateSurface : Standard_Transient
    {
        readonly List<gp_Pnt> pts = new List<gp_Pnt>(); GeomPlate_Surface surface;
        public GeomPlate_BuildPlateSurface() { }
        public void Init() { pts.Clear(); surface = null; }
        public void Add(GeomPlate_PointConstraint c) => pts.Add(c.p);
        public void Perform()
        {
            var g = new double[1, pts.Count][];
            for (int j = 0; j < pts.Count; j++) g[0, j] = StandIn_Geom.P(pts[j]);
            var v = StandIn_Geom.Normalized(StandIn_Geom.Params(pts.Select(StandIn_Geom.P).ToArray(), 0));
            var s = Geom_BSplineSurface.StandIn_Linear(g, new double[] { 0, 1 }, v);
            s.um = new[] { 1, 1 }; s.ud = 0;
            surface = new GeomPlate_Surface(s);
        }
        public bool IsDone() => surface != null;
        public GeomPlate_Surface Surface() => surface ?? throw new InvalidOperationException("StdFail_NotDone: GeomPlate_BuildPlateSurface");
    }

    public partial class GeomPlate_MakeApprox : Standard_Transient
    {
        readonly Geom_BSplineSurface s;
        /// <summary>
        /// The tolerance, segment and degree limits are ignored, and the approximation is a plain
        /// copy of the held surface.
        /// </summary>
        public GeomPlate_MakeApprox(GeomPlate_Surface surf, double tol3d, int nbMaxSeg, int maxDeg, double dmax) { s = (Geom_BSplineSurface)surf.held.Copy(); }
        public Geom_BSplineSurface Surface() => s;
    }
}
