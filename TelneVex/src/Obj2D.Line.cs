using System;
using GCE2d;
using gp;

namespace TelneVex
{
    /// <summary>
    /// Straight segment between two points; the curve stays null until SetData is given two points
    /// that are farther apart than gp.Resolution().
    /// </summary>
    public class Obj2D_Line : Obj2D_Edge
    {
        public Obj2D_Line(){}

        /// <summary>
        /// sets the line from two points
        /// </summary>
        /// <param name="points">2 points which define the line, if array does not contain exactly 2 points, a exception is thrown</param>
        public void SetData(Obj2D_PointAr1 points)
        {
            // set edge with 2 points if points are given
            if(points.PointCount==2)
                SetData(points[0],points[1]);
            
            else
            {
                // The message carries the actual point count, and it is logged only when debugging
                // is on, before the throw.
                string s_error = "Obj2D_Line.SetData: The given array does not contain exactly 2, but " + points.PointCount.ToString() + " points!";
                if(TelneVex_State.DEBUG)
                    LogThis.Log.LogThis(s_error, LogThis.eloglevel.error);
                throw new System.ArgumentException(s_error);
            }
        }
        
        /// <summary>
        /// sets the line from two points
        /// </summary>
        /// <param name="p1">first point</param>
        /// <param name="p2">second point</param>
        public void SetData(Obj2D_Point p1, Obj2D_Point p2)
        {
            gp_Pnt2d aPoint1 = p1.Gp_Pnt2d;
            gp_Pnt2d aPoint2 = p2.Gp_Pnt2d;
            double limit = gp.gp.Resolution();
            // Squared distances are compared to avoid a square root. Coincident points leave the
            // previous curve untouched rather than building a degenerate segment.
            if (aPoint1.SquareDistance(aPoint2) > limit*limit)
            {
                Geom2d_Curve=new GCE2d_MakeSegment(aPoint1,aPoint2).Value();
            }
        }
    }
}
