/*
 * Builds a surface of revolution by sweeping a curve about an axis. The curve and the swept result
 * are both kept as components.
 */
using BRepBuilderAPI;
using BRepOffsetAPI;
using TelneVex.Operations;
using gp; //Needed for write access

namespace TelneVex
{
    public class Obj3D_RevSurf : Obj3D
    {
        public Obj3D_Curve Curve { get; private set; }

        public Obj3D Surface { get; private set; }

        public Obj3D_RevSurf()
		{

		}

        public void SetDataCurve(Obj3D_Curve curve)
        {
            // The default axis is the Z axis through the origin.
            SetDataCurve(curve, 0, 0, 0, 0, 0, 1);
        }

        public void SetDataCurve(Obj3D_Curve curve, double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Curve = curve;
            AddComponent(Curve);
            // The direction is the second point minus the first, so (0,0,0) to (0,0,1) gives +Z.
            gp_Ax1 axis = new gp_Ax1(new gp_Pnt(x1, y1, z1), new gp_Dir(x2 - x1, y2 - y1, z2 - z1));
            var surface = Topology.CreateObj3D(Revolution.Perform(Curve.Shape, axis), true);
            AddComponent(surface);

            // Otherwise Surface keeps its earlier value, though the result is still added as a
            // component.
            if (surface is ISurface)
                Surface = surface;
        }
    }
}
