// Stand-in for OpenCASCADE's Plate package (.NET binding): the thin-plate solve is not rebuilt. The
// plate keeps its constraints, reports done after solving, and evaluates to zero; UVBox spans the constraints.
using System.Collections.Generic;
using System.Linq;
using Standard;
using gp;

namespace Plate
{
    public partial class Plate_PinpointConstraint : Standard_Transient
    {
        internal readonly gp_XY uv; internal readonly gp_XYZ value; internal readonly int iu, iv;
        public Plate_PinpointConstraint(gp_XY point2d, gp_XYZ imposedValue, int iu, int iv) { uv = point2d; value = imposedValue; this.iu = iu; this.iv = iv; }
        public gp_XY Pnt2d() => uv;
        public gp_XYZ Value() => value;
        public int Idu() => iu;
        public int Idv() => iv;
    }

    public partial class Plate_Plate : Standard_Transient
    {
        readonly List<Plate_PinpointConstraint> constraints = new List<Plate_PinpointConstraint>();
        bool done;
        public Plate_Plate() { }
        public void Load(Plate_PinpointConstraint c) { constraints.Add(c); done = false; }
        public void SolveTI(int order, double anisotropy) => done = true;
        public bool IsDone() => done;
        public gp_XYZ EvaluateDerivative(gp_XY uv, int iu, int iv) => new gp_XYZ();
        public gp_XYZ Evaluate(gp_XY uv) => new gp_XYZ();
        public void UVBox(ref double umin, ref double umax, ref double vmin, ref double vmax)
        {
            if (constraints.Count == 0) return;
            umin = constraints.Min(c => c.uv.X()); umax = constraints.Max(c => c.uv.X());
            vmin = constraints.Min(c => c.uv.Y()); vmax = constraints.Max(c => c.uv.Y());
        }
    }
}
