/*
 * Defines the common base for shape-modifying operations: subclasses implement TransformShape on a
 * TopoDS_Shape. _operation is protected so a subclass can store the BRepBuilderAPI_ModifyShape it
 * uses, and Operation exposes it. The static helpers build an axis or direction running from a
 * first point toward a second.
 */
using BRepAdaptor;
using BRepBuilderAPI;
using gp;
using BRep;
using TopoDS;
using Standard;
using Precision;
using Geom;
using Geom2d;
using TopLoc;
using TopExp;
using ShapeFix;
using GProp;

namespace TelneVex
{
    public abstract class Transformation
    {
        protected BRepBuilderAPI_ModifyShape _operation;

        internal BRepBuilderAPI_ModifyShape Operation { get { return _operation; } }

        internal abstract bool TransformShape(TopoDS_Shape s);

        protected static gp_Ax1 GetAx1(Obj3D_Point p1, Obj3D_Point p2)
        {
            return new gp_Ax1(p1.Gp_Pnt, GetDir(p1, p2));
        }

        protected static gp_Ax1 GetAx1(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z)
        {
            return new gp_Ax1(new gp_Pnt(p1_x, p1_y, p1_z), GetDir(p1_x, p1_y, p1_z, p2_x, p2_y, p2_z));
        }
        
        protected static gp_Dir GetDir(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z)
        {
            // gp_Dir normalizes the difference, so (0,0,0) to (0,0,5) gives (0,0,1). Coincident
            // points cannot form a direction, and the constructor throws.
            return new gp_Dir(p2_x - p1_x, p2_y - p1_y, p2_z - p1_z);
        }
        
        protected static gp_Dir GetDir(Obj3D_Point p1, Obj3D_Point p2)
        {
            return new gp_Dir(p2.Gp_Pnt.XYZ().Subtracted(p1.Gp_Pnt.XYZ()));
        }
    }
}
