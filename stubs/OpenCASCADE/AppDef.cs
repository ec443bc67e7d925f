// Stand-in for OpenCASCADE's AppDef package (.NET binding): the approximation is not rebuilt; it
// gives degree-1 B-splines whose poles are the given points, at parameters of the chosen type.
using System;
using System.Collections.Generic;
using System.Linq;
using Standard;
using gp;
using Geom;
using Approx;
using AppParCurves;

namespace AppDef
{
    public partial class AppDef_MultiPointConstraint : Standard_Transient
    {
        internal readonly SortedDictionary<int, gp_Pnt> pts = new SortedDictionary<int, gp_Pnt>();
        public AppDef_MultiPointConstraint(int nbPoints) { }
        public void SetPoint(int index, gp_Pnt p) => pts[index] = new gp_Pnt(p.XYZ());
        public gp_Pnt Point(int index) => pts[index];
        public int NbPoints() => pts.Count;
    }

    public partial class AppDef_MultiLine : Standard_Transient
    {
        internal readonly SortedDictionary<int, AppDef_MultiPointConstraint> lines = new SortedDictionary<int, AppDef_MultiPointConstraint>();
        public AppDef_MultiLine(int nbMultiPoints) { }
        public void SetValue(int index, AppDef_MultiPointConstraint mp) => lines[index] = mp;
        public AppDef_MultiPointConstraint Value(int index) => lines[index];
        public int NbMultiPoints() => lines.Count;
    }

    public partial class AppDef_BSplineCompute : Standard_Transient
    {
        readonly Approx_ParametrizationType type; int continuity; AppParCurves_MultiBSpCurve result;
        /// <summary>
        /// Only the parametrization type is kept, and the degrees, tolerances, iteration count,
        /// cutting and squares flag are ignored, while OCCT's solver uses them to fit the curve.
        /// </summary>
        public AppDef_BSplineCompute(int degMin, int degMax, double tol3d, double tol2d, int nbIterations, bool cutting, Approx_ParametrizationType parType, bool squares) { type = parType; }
        /// <summary>
        /// The stored continuity has no effect on Perform here.
        /// </summary>
        public void SetContinuity(int c) => continuity = c;
        public void Interpol(AppDef_MultiLine line) => Perform(line);
        public void Perform(AppDef_MultiLine line)
        {
            // curve j holds the j-th point of every multi-point, in order
            var mps = line.lines.Values.Select(m => m.pts.Values.ToArray()).ToArray();
            int nCurves = mps.Length == 0 ? 0 : mps.Min(m => m.Length);
            var curves = Enumerable.Range(0, nCurves).Select(j => mps.Select(m => m[j]).ToArray()).ToArray();
            var rows = mps.Select(m => m.Take(nCurves).SelectMany(StandIn_Geom.P).ToArray()).ToArray();
            var prm = StandIn_Geom.Normalized(StandIn_Geom.Params(rows, (int)type));
            result = new AppParCurves_MultiBSpCurve(curves, prm, StandIn_Geom.Mults1(prm.Length, false), 1);
        }
        public bool IsAllApproximated() => result != null;
        public AppParCurves_MultiBSpCurve Value() => result ?? throw new InvalidOperationException("StdFail_NotDone: AppDef_BSplineCompute");
    }
}
