// Stand-in for OpenCASCADE's BRepClass3d package (.NET binding): a point is classified against the
// shape's bounding box (outside, on its boundary within the tolerance, or inside).
using System;
using Bnd;
using gp;
using Standard;
using TopAbs;
using TopoDS;

namespace BRepClass3d
{
    public partial class BRepClass3d_SClassifier : Standard_Transient
    {
        protected TopAbs_State state = TopAbs_State.TopAbs_UNKNOWN;
        public TopAbs_State State() => state;
    }

    public partial class BRepClass3d_SolidClassifier : BRepClass3d_SClassifier
    {
        public BRepClass3d_SolidClassifier() { }
        public BRepClass3d_SolidClassifier(TopoDS_Shape s, gp_Pnt p, double tol) { Perform(s, p, tol); }

        public void Perform(TopoDS_Shape s, gp_Pnt p, double tol)
        {
            var box = new Bnd_Box();
            BRepBndLib.BRepBndLib.Add(s, ref box);
            if (box.IsVoid()) { state = TopAbs_State.TopAbs_OUT; return; }
            gp_Pnt lo = box.CornerMin(), hi = box.CornerMax();
            double[] c = { p.X(), p.Y(), p.Z() }, a = { lo.X(), lo.Y(), lo.Z() }, b = { hi.X(), hi.Y(), hi.Z() };
            double inside = double.MaxValue; // distance to the nearest face of the box, negative when outside
            for (int i = 0; i < 3; i++) inside = Math.Min(inside, Math.Min(c[i] - a[i], b[i] - c[i]));
            state = inside < -tol ? TopAbs_State.TopAbs_OUT : inside <= tol ? TopAbs_State.TopAbs_ON : TopAbs_State.TopAbs_IN;
        }
    }
}
