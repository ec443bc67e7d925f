/*
 * Wraps a single topological vertex as a scene object. Coordinates live only in Shape and are read
 * back through BRep_Tool on each access. Every constructor first builds a vertex at the origin
 * through the parameterless one, then replaces it.
 */
using gp; //Needed for write access
using System.Linq.Expressions;
using BRep;
using TopoDS;
using OCCExt;

namespace TelneVex
{
    public class Obj3D_Point : Obj3D, INonTriangulated
    {
        /// <summary>
        /// Each read converts Shape again, and X, Y and Z each go through this once per call.
        /// </summary>
        internal TopoDS_Vertex TopoDS_Vertex { get { return Shape.ToVertex(); } }
        internal gp_Pnt Gp_Pnt { get { return BRep_Tool.Pnt(TopoDS_Vertex); } }
        
        public double X { get { return Gp_Pnt.X(); } }
        public double Y { get { return Gp_Pnt.Y(); } }
        public double Z { get { return Gp_Pnt.Z(); } }

        public Obj3D_Point() { SetData(0, 0, 0); }

        protected override string DefaultName()
        {
            return "Point";
        }

        public Obj3D_Point(double x, double y, double z) : this()
        {
            SetData(x, y, z);
        }

        internal Obj3D_Point(TopoDS_Vertex v) : this()
        {
            // The given vertex replaces the origin vertex that this() built.
            Shape = v;
        }

        internal Obj3D_Point(gp_XYZ vector) : this(vector.X(), vector.Y(), vector.Z())
        {
        }

        internal Obj3D_Point(gp_Pnt p) : this(p.X(), p.Y(), p.Z())
        { }

        public void SetData(double x, double y, double z)
        {
            BRepBuilderAPI.BRepBuilderAPI_MakeVertex vertex = new BRepBuilderAPI.BRepBuilderAPI_MakeVertex(new gp_Pnt(x, y, z));
            Shape = vertex.Vertex();
        }

        protected override bool NeedsRetriangulation(TriangulationParameters newParameters) { return false; }

        public bool IsEqual(Obj3D_Point p) { return IsEqual(p, Precision.Precision.Confusion()); }

        /// <summary>
        /// Squared distance is compared with the squared tolerance, which avoids a square root. The
        /// test is strict, so points exactly 0.1 apart with tolerance 0.1 are not equal.
        /// </summary>
        public bool IsEqual(Obj3D_Point p, double tolerance) { return DistanceSqr(p) < tolerance * tolerance; }

        public double Distance(Obj3D_Point p)
        {
            return Gp_Pnt.Distance(p.Gp_Pnt);
        }

        public double DistanceSqr(Obj3D_Point p)
        {
            return Gp_Pnt.SquareDistance(p.Gp_Pnt);
        }

        /// <summary>
        /// The base receives half the requested width, e.g. 4 becomes 2.
        /// </summary>
        protected override void SetPointWidthOfThis(double width) { base.SetPointWidthOfThis(width / 2); }

        internal override double CalcMinDistance(Obj3D o)
        {
            // Distance between two points is computed directly, and any other object type falls
            // back to the base computation.
            var p = o as Obj3D_Point;
            if (p == null)
                return base.CalcMinDistance(o);
            return Distance(p);
        }

        public bool IsValid()
        {
            return X.IsValidDouble() && Y.IsValidDouble() && Z.IsValidDouble();
        }

        public override string ToString()
        {
            // Coordinates are appended only when a shape exists.
            if (!HasShape)
                return base.ToString();
            return base.ToString() + " x: " + X + ", y: " + Y + ", z: " + Z;
        }
    }
}
