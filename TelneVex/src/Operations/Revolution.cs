using System;

using BRepPrimAPI;
using BRepBuilderAPI;
using gp;
using OCCExt;
using TopoDS;
using TopAbs;
using BRep;



namespace TelneVex.Operations
{

    /// <summary> Transforms an open wire or a face into a solid/shell, that results from the revolution of the wire/face. </summary>
    public class Revolution
    {

        /// <summary> Performs revolution of the passed object. </summary>
        /// <param name="obj"> Object to revolve. </param>
        /// <returns> Solid that results from revolution of the wire or face. Alternatively, no object if operation failed. </returns>
        public Obj3D Perform(Obj3D obj)
        {
            return Perform(obj, Math.PI * 2);
        }


        /// <summary> Performs revolution of the passed object around the z axis (default). </summary>
        /// <param name="obj"> Object to revolve. </param>
        /// <param name="angle"> Angle of revolution in radians. FULL = 2π, HALF = π. </param>
        /// <returns> Solid that results from revolution of the wire or face. Alternatively, no object if operation failed. </returns>
        public Obj3D Perform(Obj3D obj, double angle)
        {
            return Perform(obj, 0, 0, 0, 0, 0, 1, angle);
        }


        /// <summary> Performs revolution of the passed object around axis defined by its two points. </summary>
        /// <param name="obj"> Object to revolve. </param>
        /// <param name="x1"> X coordinate of the first point of revolution axis. </param>
        /// <param name="y1"> Y coordinate of the first point of revolution axis. </param>
        /// <param name="z1"> Z coordinate of the first point of revolution axis. </param>
        /// <param name="x2"> X coordinate of the second point of revolution axis. </param>
        /// <param name="y2"> Y coordinate of the second point of revolution axis. </param>
        /// <param name="z2"> Z coordinate of the second point of revolution axis. </param>
        /// <param name="angle"> Angle of revolution in radians. </param>
        /// <returns> Solid that results from revolution of the wire or face. Alternatively, no object if operation failed. </returns>
        public Obj3D Perform(Obj3D obj, double x1, double y1, double z1, double x2, double y2, double z2, double angle)
        {
            Obj3D result = null;

            if (obj != null)
            {
                // create axis for revolution:
                var axis = new gp_Ax1(new gp_Pnt(x1, y1, z1), new gp_Dir(x2 - x1, y2 - y1, z2 - z1));
                TopoDS_Shape sol = Perform(obj.Shape, axis, angle);
                if (Topology.NotNull(sol))
                {
                    result = Topology.CreateObj3D(sol, true, false, false, false);
                }
            }

            return result;
        }



        internal static TopoDS_Shape Perform(TopoDS_Shape s, gp_Ax1 axis)
        {
            return Perform(s, axis, Math.PI * 2);
        }


        /// <summary>
        /// Returns null for a null input shape, a degenerated edge, or a failed or throwing
        /// revolution.
        /// </summary>
        internal static TopoDS_Shape Perform(TopoDS_Shape s, gp_Ax1 axis, double angle)
        {
            TopoDS_Shape result = null;
            bool ok = true;

            if (Topology.NotNull(s))
            {
                // degenerated edges cannot be revolved
                if (s.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE && BRep_Tool.Degenerated(OCCExt_TopoDSCast.ToEdge(s)))
                {
                    ok = false;
                }

                if (ok)
                {
                    try
                    {
                        var revol = new BRepPrimAPI_MakeRevol(s, axis, angle);
                        revol.Build();
                        if (revol.IsDone())
                        {
                            result = revol.Shape();
                        }
                    }
                    catch (Exception) { }
                }

            }

            return result;
        }
    }
}
