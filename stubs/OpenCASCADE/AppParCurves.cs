// Stand-in for OpenCASCADE's AppParCurves package (.NET binding): a set of B-spline curves sharing
// degree, knots and multiplicities, holding the poles handed to it.
using System.Linq;
using Standard;
using gp;
using Geom;
using TColgp;
using TColStd;

namespace AppParCurves
{
    public partial class AppParCurves_MultiBSpCurve : Standard_Transient
    {
        readonly gp_Pnt[][] curves; readonly double[] knots; readonly int[] mults; readonly int degree;
        internal AppParCurves_MultiBSpCurve(gp_Pnt[][] curves, double[] knots, int[] mults, int degree) { this.curves = curves; this.knots = knots; this.mults = mults; this.degree = degree; }
        public int NbCurves() => curves.Length;
        public int NbPoles() => curves.Length == 0 ? 0 : curves[0].Length;
        public int Degree() => degree;
        public TColStd_Array1OfReal Knots() => StandIn_Spline.Reals(knots);
        public TColStd_Array1OfInteger Multiplicities() => StandIn_Spline.Ints(mults);
        public void Curve(int index, ref TColgp_Array1OfPnt poles)
        {
            for (int i = 0; i < NbPoles(); i++) poles.SetValue(poles.Lower() + i, curves[index - 1][i]);
        }
    }
}
