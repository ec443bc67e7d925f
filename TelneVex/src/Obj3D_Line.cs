using gp;
using TelneVex.Operations;

namespace TelneVex
{
    /// <summary>
    /// Straight edge between two points; the shape stays unset until SetData is given two points
    /// that are farther apart than gp.Resolution().
    /// </summary>
    public class Obj3D_Line : Obj3D_Edge
    {
        public Obj3D_Line()
        {
        }

        /// <summary>
        /// sets the line from two points
        /// </summary>
        /// <param name="p1">first point</param>
        /// <param name="p2">second point</param>
        public void SetData(Obj3D_Point p1, Obj3D_Point p2)
        {
            gp_Pnt aPoint1 = p1.Gp_Pnt;
            gp_Pnt aPoint2 = p2.Gp_Pnt;
            double limit = gp.gp.Resolution();
            // Coincident points leave the previous edge untouched rather than building a
            // degenerate segment.
            if (aPoint1.SquareDistance(aPoint2) > limit * limit)
            {
                Shape = Topology.MakeEdge(aPoint1, aPoint2);
            }
        }
    }
}
