/*
 * Wraps a two-dimensional Geom2d_Curve and offers sampling, projection, splitting, tangent and
 * intersection queries on it. Most queries accept either a raw curve parameter or a normalized
 * one. A normalized value is first mapped by MathFunctions.LinPol onto the curve's
 * FirstParameter..LastParameter interval, either directly or through GetIsoParam, and only then is
 * the curve evaluated. Results come back as new Obj2D_Point, Obj2D_PointAr1, Obj2D_Edge or
 * Obj2D_Spline objects. Splitting returns an Obj2D_Spline whenever the underlying curve is a
 * B-spline. The curve property is virtual so that Obj2D_Spline can back it with its own B-spline.
 */
using System.Linq;
using GCE2d;
using Standard;
using Geom;
using Geom2d;
using Geom2dAPI;
using Geom2dConvert;
using gp;
using LogThis;

namespace TelneVex
{
    public class Obj2D_Edge : Obj2D
    {
        /// <summary>
        /// Virtual so Obj2D_Spline can redirect it to its B-spline storage. GetPoint,
        /// GetPointNormalized and SplittedParametric return null while it is unset; the other
        /// methods expect it to be set.
        /// </summary>
        internal virtual Geom2d_Curve Geom2d_Curve {get;set;}

        public Obj2D_Edge() : base() { }
        
        public Obj2D_PointAr1 GetPoints(int count)
        {
            Obj2D_PointAr1 result = new Obj2D_PointAr1();
            // Samples count points evenly in normalized parameter. A count of 5 gives a step of
            // 0.25 and points at 0, 0.25, 0.5, 0.75 and 1. With a count of 1 the step stays 0, so
            // the single point is the curve start; a count of 0 or less returns an empty array.
            double stepper = 0.0;
            
            // Guards against the division by zero that a count of 1 would cause.
            if(count!=1.0)
                stepper=1.0/(count-1.0);
            
            // Entries are null when no curve is set, because GetPointNormalized returns null then.
            for(int i=0;i<count;i++)
                result.AddPoint(GetPointNormalized(i*stepper));
            
            return result;
        }
        
        /// <summary>
        /// Returns a new Obj2D_Point that is at the given parameter on the curve.
        /// </summary>
        public Obj2D_Point GetPoint(double u)
        {
            Obj2D_Point result = null;
            Geom2d_Curve cur_curve = this.Geom2d_Curve;
            if(cur_curve != null) result = new Obj2D_Point(){Gp_Pnt2d = cur_curve.Value(u)};
            return result;
        }
        public Obj2D_Point GetPointNormalized(double u)
        {
            Obj2D_Point result = null;
            Geom2d_Curve cur_curve = this.Geom2d_Curve;
            if(cur_curve != null)
            {
                // Maps u from the normalized range onto FirstParameter..LastParameter with the
                // same mapping GetIsoParam uses, but skips evaluation when no curve is set.
                double parameter = MathFunctions.LinPol(u, cur_curve.FirstParameter(), cur_curve.LastParameter());
                result = new Obj2D_Point(){Gp_Pnt2d = cur_curve.Value(parameter)};
            }
            return result;
        }
        
        /// <summary>
        /// calculates the iso parameter in definition interval corresponding to the given normalized parameter
        /// </summary>
        /// <param name="uNormalized">normalized parameter, can lie between 0.0 and 1.0 for this curvey type baesd on trimming a curve</param>
        /// <returns>value of parameter which lies in the definition interval of the underlying geometry representing this curve</returns>
        public double GetIsoParam(double uNormalized)
        {
            return MathFunctions.LinPol(uNormalized, Geom2d_Curve.FirstParameter(), Geom2d_Curve.LastParameter());
        }
        
        public double GetProjectedPointParam(Obj2D_Point p)
        {
            // Projects the point onto the whole curve and returns the parameter of the nearest
            // projection found; the overload below limits the search to uMin..uMax.
            return new Geom2dAPI_ProjectPointOnCurve(p.Gp_Pnt2d, Geom2d_Curve).LowerDistanceParameter();
        }
        public double GetProjectedPointParam(Obj2D_Point p, double uMin, double uMax)
        {
            return new Geom2dAPI_ProjectPointOnCurve(p.Gp_Pnt2d, Geom2d_Curve, uMin, uMax).LowerDistanceParameter();
        }

        /// <summary>
        /// Returns a new Obj2D_Edge which has the same geomentry as this edge, restricted to the parameter interval from u1 to u2
        /// </summary>
        public Obj2D_Edge SplittedParametric(double u1, double u2) { return SplittedParametric(u1, u2, false); }
        public Obj2D_Edge SplittedParametricNormalized(double u1, double u2) { return SplittedParametric(u1, u2, true); }
        
        /// <summary>
        /// Shared worker. normalized is true only when called from SplittedParametricNormalized,
        /// and in that case both bounds are first mapped to curve parameters.
        /// </summary>
        private Obj2D_Edge SplittedParametric(double u1, double u2, bool normalized)
        {
            Obj2D_Edge result = null;
            Geom2d_Curve curve = this.Geom2d_Curve;
            if(curve==null) return result;
            
            if(normalized)
            {
                u1 = GetIsoParam(u1);
                u2 = GetIsoParam(u2);
            }
            
            // A B-spline, including the curve of an Obj2D_Spline, is split into a new B-spline and
            // returned as an Obj2D_Spline. Any other curve is wrapped in a Geom2d_TrimmedCurve and
            // returned as a plain edge. gp Resolution serves as the parametric tolerance for the
            // split.
            Geom2d_BSplineCurve bSpline = Geom2d_BSplineCurve.DownCast(curve);
            if(bSpline.IsNull())
            {
                result = new Obj2D_Edge(){Geom2d_Curve = new Geom2d_TrimmedCurve(curve, u1, u2)};
            }
            else
            {
                result = new Obj2D_Spline(){Geom2d_BSplineCurve = Geom2dConvert.Geom2dConvert.SplitBSplineCurve(bSpline, u1, u2, gp.gp.Resolution())};
            }
            
            return result;
        }
        
        /// <summary>
        /// read the tangent at the given parameter
        /// </summary>
        public Obj2D_Point GetTangent(double u)
        {
            gp_Pnt2d P = new gp_Pnt2d();
            gp_Vec2d  V  = new gp_Vec2d();
            // D1 fills both the point and the first derivative at u. Only the derivative is
            // returned, and it is not scaled to unit length, so its magnitude follows the curve's
            // parametrization.
            Geom2d_Curve.D1(u,ref P,ref V);
            return new Obj2D_Point(V.XY());
        }
        /// <summary>
        /// "Normalized" refers to the input parameter, not to the returned vector.
        /// </summary>
        public Obj2D_Point GetTangentNormalized(double u) { return GetTangent(GetIsoParam(u)); }
        
        public bool Intersection(Obj2D_Edge otherEdge, out Obj2D_PointAr1 intersectionPoints, double tolerance)
        {
            Geom2dAPI_InterCurveCurve intersector = new Geom2dAPI_InterCurveCurve(Geom2d_Curve,otherEdge.Geom2d_Curve,tolerance);
            // Overlapping stretches, which the intersector reports as segments, are ignored here;
            // IntersectionAndTangentialSegments returns them as well.
            double numberOfIntersections = intersector.NbPoints();
            
            intersectionPoints = new Obj2D_PointAr1();
            
            // The intersector's indices run from 1 to NbPoints.
            for(int i=1;i<=numberOfIntersections;i++)
                intersectionPoints.AddPoint(new Obj2D_Point(intersector.Point(i)));
            
            if(numberOfIntersections>0)
                return true;
            else
                return false;
        }
        
        public bool IntersectionAndTangentialSegments(Obj2D_Edge otherEdge, out Obj2D_PointAr1 intersectionPoints, out Obj2D_EdgeAr1 tangentialSegmentsOnThis, out Obj2D_EdgeAr1 tangentialSegmentsOnOther, double tolerance)
        {
            Geom2dAPI_InterCurveCurve intersector = new Geom2dAPI_InterCurveCurve(Geom2d_Curve,otherEdge.Geom2d_Curve, tolerance);
            double numberOfIntersections = intersector.NbPoints();
            double numberOfSegments = intersector.NbSegments();
            
            intersectionPoints = new Obj2D_PointAr1();
            for(int i=1;i<=numberOfIntersections;i++)
                intersectionPoints.AddPoint(new Obj2D_Point(intersector.Point(i)));
            
            tangentialSegmentsOnThis = new Obj2D_EdgeAr1();
            tangentialSegmentsOnOther = new Obj2D_EdgeAr1();
            for(int i=1;i<=numberOfSegments;i++)
            {
                Geom2d_Curve curveThis = null;
                Geom2d_Curve curveOther = null;
                // Segment i yields the matching piece on each curve, so entry k of both output
                // arrays describes the same overlap.
                intersector.Segment(i, ref curveThis, ref curveOther);
                
                // Plain Obj2D_Edge wrappers are used even when the pieces are B-splines.
                Obj2D_Edge thisSegment = new Obj2D_Edge();
                Obj2D_Edge otherSegment = new Obj2D_Edge();
                
                thisSegment.Geom2d_Curve = curveThis;
                otherSegment.Geom2d_Curve = curveOther;
                
                tangentialSegmentsOnThis.AddEdge(thisSegment);
                tangentialSegmentsOnOther.AddEdge(otherSegment);
            }
            
            // True when isolated points, overlapping segments, or both were found.
            if(numberOfIntersections>0 || numberOfSegments>0)
                return true;
            else
                return false;
        }
        
        public Obj2D_Spline ConvertToBSpline()
        {
            return new Obj2D_Spline(){Geom2d_BSplineCurve = Geom2dConvert.Geom2dConvert.CurveToBSplineCurve(Geom2d_Curve)};
        }
        
        public Obj3D_Edge ConvertToObj3D()
        {
            // Uses the XY plane through the origin, so each 2D point (x, y) becomes (x, y, 0),
            // matching Obj2D_Point.ConvertToObj3D.
            Geom_Plane plane = new Geom_Plane(new gp_Pnt(0.0, 0.0, 0.0), new gp_Dir(0.0, 0.0, 1.0));
            return new Obj3D_Edge(){Geom_Curve = GeomAPI.GeomAPI.To3d(Geom2d_Curve,plane.Pln())};
        }
    }
}
