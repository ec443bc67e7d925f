/*
 * Holds a 2D B-spline and builds it in one of three ways: interpolation through points,
 * approximation of points within a tolerance, or direct construction from poles, knots,
 * multiplicities and optional weights. Interpolation and approximation share ComputeSpline. It
 * checks the point and parameter counts, clamps the tolerance and runs a delegate that drives the
 * kernel algorithm. Tangents from LoadTangents, parameters from LoadParameters and the Periodic
 * flag must be set before that call. Knot indices are zero-based here and are shifted to the
 * kernel's 1-based ones.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Approx;
using Geom2d;
using Geom2dAPI;
using Geom2dConvert;
using GeomAbs;
using GeomAdaptor;
using gp;
using LogThis;
using TColgp;
using TColStd;

namespace TelneVex
{

    public class Obj2D_Spline : Obj2D_Edge
    {
        // internal data
        internal Geom2d_BSplineCurve Geom2d_BSplineCurve {get; set;} 

        /// <summary>
        /// Lets the inherited Obj2D_Edge methods work on the B-spline. Assigning anything else,
        /// null included, throws, because the as-cast yields null.
        /// </summary>
        internal override Geom2d_Curve Geom2d_Curve { get { return Geom2d_BSplineCurve; } 
            set {
                var transBSpline = value as Geom2d_BSplineCurve;
                if(transBSpline != null)
                    Geom2d_BSplineCurve = transBSpline;
                    else throw new Exception("Tried to create an Obj2D_Spline from a Geom2d_Curve. Only Geom2d_BSplineCurve is supported!");
                }
        }
        
        // definitive properties of a Curve
        public bool     Periodic    {get;set;}
        public Obj2D_PointAr1 Poles {
            get
            {
                if(Geom2d_BSplineCurve == null) return null;
                Obj2D_PointAr1 res = new Obj2D_PointAr1();
                // The kernel array is 1-based with one slot per pole. The result holds new points,
                // so editing them does not change the curve.
                TColgp_Array1OfPnt2d poles = new TColgp_Array1OfPnt2d(1, Geom2d_BSplineCurve.NbPoles());
                Geom2d_BSplineCurve.Poles(ref poles);
                res.TColgp_Array1OfPnt2d = poles;
                return res;
            }
        }

        // data from loads
        private gp_Vec2d    initialTang;
        /// <summary>
        /// A null tangent means that end of the curve is free.
        /// </summary>
        private gp_Vec2d    finalTang;
        /// <summary>
        /// Kept from LoadParameters for every later interpolation or approximation until replaced;
        /// the count is checked only in ComputeSpline.
        /// </summary>
        private TColStd_HArray1OfReal    paras;
        
        public Obj2D_Spline() { }
        
        /// <summary>
        /// Steuert Endtangenten für den Spline.
        /// Anfangs- oder Endtangenten auf Null setzen, wenn sie frei werden soll.
        /// </summary>
        /// <param name="initialTangent">Anfangstangente</param>
        /// <param name="finalTangent">Endtangente</param>
        public void LoadTangents(Obj2D_Point initialTangent, Obj2D_Point finalTangent)
        {
            // A null argument clears the stored tangent, so that end is free again.
            this.initialTang = initialTangent != null ? new gp_Vec2d(initialTangent.Gp_Pnt2d.XY()) : null;
            this.finalTang = finalTangent != null ? new gp_Vec2d(finalTangent.Gp_Pnt2d.XY()) : null;
        }
         
        /// <summary>
        /// Der Parameter ist die Position, in der der Kurven-Algorithmus einen Kurvenpunkt haben soll
        /// entweder gewichtet oder nicht
        /// </summary>
        public void LoadParameters(DoubleArray parameters)
        {
            paras = parameters.TColStd_HArray1OfReal;
	    }
        
        public void SetDataInterpolation(Obj2D_PointAr1 points)
        {
            // Interpolation uses the approximation precision as its tolerance.
            ComputeSpline(points, Precision.Precision.Approximation(), delegate(Obj2D_PointAr1 aPts, double aTol)
            {
                Geom2dAPI_Interpolate interpolator = null;
                try
                {
                    interpolator = paras == null ? new Geom2dAPI_Interpolate(aPts.TColgp_HArray1OfPnt2d, Periodic, aTol)
                                         : new Geom2dAPI_Interpolate(aPts.TColgp_HArray1OfPnt2d, paras, Periodic, aTol);
                }
                catch (Exception) 
                {
                   // Returning null makes ComputeSpline throw its own "Computation of curve
                   // failed" exception instead of the kernel's.
                   return null;
                }

                gp_Vec2d initial = initialTang, final = finalTang;
                if (initial != null || final != null)
                {
                    // With only one end fixed, a first solve without tangents supplies the missing
                    // one. The derivative is taken at the free end, and then both tangents are
                    // loaded together.
                    if (initial == null || final == null)
                    {
                        //Geometrie muss nochmal erstellt werden, falls nur die Tangente am anfang oder ende vorgegeben wurde
                        interpolator.Perform();
                        Geom2d_BSplineCurve curve = interpolator.Curve();
                        gp_Pnt2d pnt = new gp_Pnt2d();
                        //freies anfnag
                        if (initial == null)
                        {
                            // The derived tangent stays local, so the end remains free for later
                            // computations.
                            initial = new gp_Vec2d();
                            curve.D1(curve.FirstParameter(), ref pnt, ref initial);
                        }
                        else if (final == null)
                        {
                            //freies ende
                            final = new gp_Vec2d();
                            curve.D1(curve.LastParameter(), ref pnt, ref final);
                        }
                    }
                    // This overload takes both end tangents at once, which is why the free end
                    // needs a derived value.
                    interpolator.Load(initial, final);
                }

                // Solves again with the tangents in place; IsDone decides between returning the
                // curve and returning null.
                interpolator.Perform();

                if (!interpolator.IsDone()) return null;
                return interpolator.Curve();
            });
        }
        
        public void SetDataApproximation(Obj2D_PointAr1 points, double tol = 1.0e-6)
        {
            // Rejected because the approximation below takes no periodic or end-tangent input.
            if(Periodic) throw new Exception("This approximation method cannot be used if the Periodic-flag is true!");
            if(initialTang != null || finalTang != null) throw new Exception("This approximation method cannot be used if a tangent is defined!");
            
            ComputeSpline(points, tol, delegate(Obj2D_PointAr1 aPts, double aTol)
            {
                // Without loaded parameters the points are spaced by chord length. The degree runs
                // from 1 to 3, and C2 continuity is requested.
                Geom2dAPI_PointsToBSpline bsplineAPI = paras == null ? new Geom2dAPI_PointsToBSpline(aPts.TColgp_HArray1OfPnt2d.Array1(), Approx_ParametrizationType.Approx_ChordLength, 1, 3, GeomAbs_Shape.GeomAbs_C2, aTol)
                                         : new Geom2dAPI_PointsToBSpline(aPts.TColgp_HArray1OfPnt2d.Array1(), paras.Array1(), 1, 3, GeomAbs_Shape.GeomAbs_C2, aTol);
                if(!bsplineAPI.IsDone()) return null;            
                return bsplineAPI.Curve();
            });
        }
        
        private void ComputeSpline(Obj2D_PointAr1 points, double tol, Func<Obj2D_PointAr1, double, Geom2d_BSplineCurve> computeFunc)
        {
            // Cleared first, so any exception below leaves the spline without a curve.
            Geom2d_BSplineCurve = null;

            if (points.PointCount < 2)
                throw new Exception("Too less points for computation of curve!");
            // A periodic curve needs one parameter more than it has points. For 4 points that
            // means 5 parameters when periodic and 4 otherwise.
            int size = Periodic ? 1 : 0;
            if (paras != null && paras.Length() != points.PointCount + size)
                throw new Exception("Number of points does not fit with number of parameters!");
            
            // Tolerances below the approximation precision are raised to it.
            if (tol < Precision.Precision.Approximation())
                tol = Precision.Precision.Approximation();

            Geom2d_BSplineCurve = computeFunc(points, tol);

            if (Geom2d_BSplineCurve == null)
                throw new Exception("Computation of curve failed!");
        }
        
        public void SetDataDirect(Obj2D_PointAr1 poles, DoubleArray weights, DoubleArray knots, IntegerArray multiplicities, int degree)
        {
            // Without weights the curve is non-rational; with them, each pole takes the weight at
            // its index.
            if (weights == null)
            {
                Geom2d_BSplineCurve = new Geom2d_BSplineCurve(poles.TColgp_Array1OfPnt2d, knots.TColStd_Array1OfReal,
                                                    multiplicities.TColStd_Array1OfInteger, degree, Periodic);
            }
            else
            {
                Geom2d_BSplineCurve = new Geom2d_BSplineCurve(poles.TColgp_Array1OfPnt2d, weights.TColStd_Array1OfReal, knots.TColStd_Array1OfReal, 
                    multiplicities.TColStd_Array1OfInteger, degree, Periodic);
            }
        }
        
        public int KnotCt {get{return Geom2d_BSplineCurve.NbKnots();}}
        
        // simply passes on the value of the underlying geometry
        public double   Knot(int index) { return Geom2d_BSplineCurve.Knot(index+1);}
        
        public Obj2D_Spline SplittedByKnots(int knot1, int knot2)
        {
            // Converts zero-based indices to the kernel's 1-based ones. Only the upper end is
            // checked: with 5 knots, knot2 = 5 maps to 6 and throws.
            int occt_i1 = knot1+1;
            int occt_i2 = knot2+1;
            Geom2d_BSplineCurve spline = Geom2d_BSplineCurve;
            if(spline.NbKnots()<occt_i1 || spline.NbKnots()<occt_i2)
                throw new Exception("Tried to split a spline at invalid knot index. Spline has only "+spline.NbKnots()+" knots.");
            // Splits between the two knot indices and keeps the original orientation.
            return new Obj2D_Spline(){Geom2d_BSplineCurve = Geom2dConvert.Geom2dConvert.SplitBSplineCurve(Geom2d_BSplineCurve, occt_i1, occt_i2, true)};
        }
        
        public override string ToString() 
        {
            string result = base.ToString();
            if(Geom2d_BSplineCurve != null && !Geom2d_BSplineCurve.IsNull()) 
            {
                result = result+", "+Geom2d_BSplineCurve.Continuity()
                    +", Deg="+Geom2d_BSplineCurve.Degree()
                    +", Poles="+Geom2d_BSplineCurve.NbPoles()
                    +", Knots="+Geom2d_BSplineCurve.NbKnots();
            }
            return result;
        }        
    }
}
