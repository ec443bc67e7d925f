/*
 * Builds and edits a B-spline edge in four ways: interpolation through points, approximation of
 * points, direct poles and knots, or joining two splines. Periodic, the loaded tangents and the
 * loaded parameters are state set beforehand. The interpolation and approximation paths read that
 * state and each hand a curve-building delegate to ComputeSpline, which validates the input and
 * assigns Geom_Curve. Public pole and knot indices are 0-based and are shifted by one to the
 * kernel's 1-based numbering, and editing methods reassign Geom_Curve after changing the curve.
 */
using Standard;
using System;
using System.Linq;
using Geom;
using GeomAPI;
using GeomAbs;
using Approx;
using TColStd;
using TColgp;
using BRepBuilderAPI;
using Precision;
using BRepTools;
using OCCExt;
using TelneVex.Operations;
// ReSharper disable UseObjectOrCollectionInitializer

using gp; //Needed for write access

namespace TelneVex
{
    public class Obj3D_Spline : Obj3D_Edge
	{
        public bool Periodic { get; set; }
        private bool ScaleTangents = true;

		public Obj3D_Spline()
		{

		}

		public Obj3D_PointAr1 Poles
		{
			get
			{
			    // Returns null when there is no B-spline. The array is 1-based to match the
			    // curve's pole numbering.
			    if (Geom_BSplineCurve==null) return null;
                TColgp_Array1OfPnt aPoleArray = new TColgp_Array1OfPnt(1, Geom_BSplineCurve.NbPoles());
				Geom_BSplineCurve.Poles(ref aPoleArray);
			    return new Obj3D_PointAr1() { TColgp_Array1OfPnt = aPoleArray };
			}
		}

        internal Geom_BSplineCurve Geom_BSplineCurve
        {
            get
            {
                // This is null both when no curve is set and when the curve is of another type.
                var aCurve = Geom_BSplineCurve.DownCast(Geom_Curve);
                if (aCurve == null || aCurve.IsNull())
                    return null;
                return aCurve;
            }
        }

        private gp_Vec initialTang;
        private gp_Vec finalTang;
        private TColStd_HArray1OfReal paras;

        public void LoadTangents(Obj3D_Point initialTangent, Obj3D_Point finalTangent, bool Scale)
        {
            // A null argument leaves a previously loaded tangent in place rather than clearing it.
            // The point's coordinates are used as the tangent vector.
            if (initialTangent != null)
                initialTang = new gp_Vec(initialTangent.Gp_Pnt.XYZ());
            if (finalTangent != null)
                finalTang = new gp_Vec(finalTangent.Gp_Pnt.XYZ());
		    ScaleTangents = Scale;
		}

		public void LoadParameters(DoubleArray parameters)
		{
			// Kept until replaced. ComputeSpline requires one value per point, plus one more when
			// Periodic is set.
			paras = parameters.TColStd_HArray1OfReal;
		}

        public void SetDataInterpolation(Obj3D_PointAr1 points)
        {
            // A single point yields a degenerate edge at that vertex, which skips curve
            // computation and the parameter checks.
            if (points.PointCount == 1)
                Shape = Topology.CreateDegeneratedEdge(points[0].TopoDS_Vertex);
            else
            {
                // For periodic input, a last point equal to the first is removed from the caller's
                // array, since periodic interpolation closes the curve itself. For example, five
                // points whose last equals the first become four, and the loaded parameters must
                // then number five.
                if (Periodic)
                    if (points[0].IsEqual(points[points.PointCount - 1]))
                        points.RemovePointAt(points.PointCount - 1);
                ComputeSpline(points, Precision.Precision.Approximation(), delegate(Obj3D_PointAr1 aPts, double aTol)
                {
                    GeomAPI_Interpolate anInterpolation = null;
                    // If the interpolator's constructor fails, the delegate returns null, which
                    // ComputeSpline reports as a failed computation.
                    try
                    {
                        if (paras == null)
                            anInterpolation = new GeomAPI_Interpolate(aPts.TColgp_HArray1OfPnt, Periodic, 
                                aTol);
                        else
                            anInterpolation = new GeomAPI_Interpolate(aPts.TColgp_HArray1OfPnt, paras, Periodic, 
                                aTol);
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                    gp_Vec anInitial = initialTang, aFinal = finalTang;
                    if (anInitial != null || aFinal != null)
                    {
                        // With only one tangent loaded, the curve is first interpolated without
                        // tangents. The missing end tangent is taken as its first derivative at
                        // that end, then both tangents are loaded and the curve is computed again.
                        if (anInitial == null || aFinal == null)
                        {
                            anInterpolation.Perform();
                            Geom_BSplineCurve aCurve = anInterpolation.Curve();
                            gp_Pnt aDummy = new gp_Pnt();
                            if (anInitial == null)
                            {
                                anInitial = new gp_Vec();
                                // The derived tangent stays local, so it is not loaded for later
                                // calls.
                                aCurve.D1(aCurve.FirstParameter(), ref aDummy, ref anInitial);
                            }
                            else if (aFinal == null)
                            {
                                aFinal = new gp_Vec();
                                aCurve.D1(aCurve.LastParameter(), ref aDummy, ref aFinal);
                            }
                        }
                        anInterpolation.Load(anInitial, aFinal, ScaleTangents);
                    }
                    anInterpolation.Perform();
                    return !anInterpolation.IsDone() ? null : anInterpolation.Curve();
                });
            }
        }

        public void SetDataApproximation(Obj3D_PointAr1 points, double tol = 1.0e-6)
        {
            if (points.PointCount == 1)
                Shape = Topology.CreateDegeneratedEdge(points[0].TopoDS_Vertex);
            else
            {
                // Periodic input and end tangents are rejected because the approximation call
                // below takes neither.
                if (Periodic)
                    throw new System.Exception("Obj3D_Spline: This interpolation method cannot be used if the Periodic-flag is true!");
                if (initialTang != null || finalTang != null)
                    throw new System.Exception("Obj3D_Spline: This interpolation method cannot be used if a tangent is defined!");
                ComputeSpline(points, tol, delegate(Obj3D_PointAr1 aPts, double aTol)
                {
                    GeomAPI_PointsToBSpline anApproximation;
                    // Without loaded parameters, points are parametrized by chord length, and the
                    // degree may range from 1 to 3.
                    if (paras == null)
                        anApproximation = new GeomAPI_PointsToBSpline(aPts.TColgp_HArray1OfPnt.Array1(),
                            Approx_ParametrizationType.Approx_ChordLength, 1, 3, GeomAbs_Shape.GeomAbs_C2, aTol);
                    else
                        anApproximation = new GeomAPI_PointsToBSpline(aPts.TColgp_HArray1OfPnt.Array1(), paras.Array1(),
                            1, 3, GeomAbs_Shape.GeomAbs_C2, aTol);
                                    //3rd order polynomial segments, C2 Continous
                    return !anApproximation.IsDone() ? null : anApproximation.Curve();
                });
            }
        }

        private void ComputeSpline(Obj3D_PointAr1 points, double tol, Func<Obj3D_PointAr1, double, Geom_BSplineCurve> computeFunc)
        {
            // Geom_Curve is set to null before any check here can throw.
            Geom_Curve = null;
            if (points.PointCount < 2)
                throw new System.Exception("Too less points for computation of curve!");
            // Periodic interpolation takes one parameter more than there are points, for the
            // closing span. For example, 4 points need 5 parameters, or 4 when not periodic.
            int periodicExtCt = Periodic ? 1 : 0;
            if (paras != null && paras.Length() != points.PointCount + periodicExtCt)
                throw new System.Exception("Number of points does not fit with number of parameters!");
            // Tolerances below the kernel's approximation precision are raised to it, so the
            // 1.0e-6 default of SetDataApproximation may be replaced.
            if (tol < Precision.Precision.Approximation())
                tol = Precision.Precision.Approximation();
            Geom_Curve = computeFunc(points, tol);
            if (Geom_Curve == null)
                throw new System.Exception("Computation of curve failed!");
        }

        public void SetDataDirect(Obj3D_PointAr1 poles, DoubleArray weights,
            DoubleArray knots, IntegerArray multiplicities, int degree)
        {
            // Without weights the curve is non-rational. The Periodic flag is passed to the kernel
            // constructor in both cases.
            if (weights == null)
                Geom_Curve = new Geom_BSplineCurve(poles.TColgp_Array1OfPnt,
                        knots.TColStd_Array1OfReal,
                        multiplicities.TColStd_Array1OfInteger, degree, Periodic);
            else
                Geom_Curve = new Geom_BSplineCurve(poles.TColgp_Array1OfPnt,
                    weights.TColStd_Array1OfReal,
                    knots.TColStd_Array1OfReal,
                    multiplicities.TColStd_Array1OfInteger, degree, Periodic);
        }

        public void SetDataComposed(Obj3D_Spline spline1, Obj3D_Spline spline2)
        {
            // Returns without changing the curve when either input is missing, is not a B-spline,
            // or is periodic.
            if(spline1 == null || spline1.Geom_BSplineCurve == null || spline1.Geom_BSplineCurve.IsNull()
                || spline1.Periodic 
                || spline2 == null || spline2.Geom_BSplineCurve == null || spline2.Geom_BSplineCurve.IsNull()
                || spline2.Periodic)
                return;

            Geom_BSplineCurve spl_1 = spline1.Geom_BSplineCurve;
            Geom_BSplineCurve spl_2 = spline2.Geom_BSplineCurve;

            // Both curves are raised to the higher degree so their poles and knots can share one
            // definition.
            int  degree = Math.Max(spl_1.Degree(), spl_2.Degree());
            spl_1.IncreaseDegree(degree);
            spl_2.IncreaseDegree(degree);

            // The last pole of the first curve is dropped, and the first pole of the second takes
            // its place at the joint. For example, 4 and 5 poles give 8.
            TColgp_Array1OfPnt poles = new TColgp_Array1OfPnt(1, spl_1.NbPoles() - 1 + spl_2.NbPoles());
            TColStd_Array1OfReal weights = new TColStd_Array1OfReal(1, spl_1.NbPoles() - 1 + spl_2.NbPoles());
            for (int i = 1; i <= spl_1.NbPoles() - 1; i++)
            {
                poles.SetValue(i, spl_1.Pole(i));
                weights.SetValue(i, spl_1.Weight(i));
            }
            int shift = spl_1.NbPoles() - 1;
            for (int i = 1; i <= spl_2.NbPoles(); i++)
            {
                poles.SetValue(shift + i, spl_2.Pole(i));
                weights.SetValue(shift + i, spl_2.Weight(i));
            }

            // One knot is shared at the joint, so 3 and 3 knots give 5.
            TColStd_Array1OfReal knots = new TColStd_Array1OfReal(1, spl_1.NbKnots() + spl_2.NbKnots() - 1);
            TColStd_Array1OfInteger mults = new TColStd_Array1OfInteger(1, spl_1.NbKnots() + spl_2.NbKnots() - 1);
            for (int i = 1; i <= spl_1.NbKnots(); i++)
            {
                knots.SetValue(i, spl_1.Knot(i));
                mults.SetValue(i, spl_1.Multiplicity(i));
            }
            shift = spl_1.NbKnots();
            // The joint knot gets multiplicity equal to the degree. If both curves have clamped
            // ends of multiplicity degree+1, this keeps the knot multiplicities consistent with
            // the single shared pole.
            mults.SetValue(shift, degree);
            for (int i = 2; i <= spl_2.NbKnots(); i++)
            {
                // Knots of the second curve are shifted so its first knot lands on the first
                // curve's last knot. For example, knots 0,1,2 and 0,0.5,1 combine to 0,1,2,2.5,3.
                knots.SetValue(shift + i - 1, knots.Value(shift) - spl_2.Knot(1) + spl_2.Knot(i));

                mults.SetValue(shift + i - 1, spl_2.Multiplicity(i));
            }
            // The result is rational with the merged weights and is non-periodic.
            Geom_Curve = new Geom_BSplineCurve(poles, weights, knots, mults, degree);
        }

		public int KnotCt   {   get { return Geom_BSplineCurve.NbKnots(); }  }

        public DoubleArray Knots() { return new DoubleArray(Geom_BSplineCurve.Knots()); }

        public bool RemoveKnot(int Index, int M, double Tolerance)
		{ 
            // Index is 0-based and converted to the kernel's 1-based numbering. M and Tolerance
            // are passed unchanged, and the kernel's result is returned.
            return Geom_BSplineCurve.RemoveKnot(Index + 1, M, Tolerance);
		}

        public Obj3D_CurveAr1 SplittedByKnots(IntegerArray knotIndices)
        {
            Func<int, int, Obj3D_Spline> DoSplit = delegate(int knot1, int knot2)
            {
                // Converts the 0-based knot indices to 1-based, and the range check compares the
                // converted values against the knot count.
                int n1 = knot1 + 1;
                int n2 = knot2 + 1;
                Geom_BSplineCurve spline_gs = Geom_BSplineCurve;
                if (spline_gs.NbKnots() < n1 || spline_gs.NbKnots() < n2)
                    throw new System.Exception("Tried to split a spline at invalid knot index. Spline has only " + spline_gs.NbKnots() + " knots.");
                // Each piece is a new spline with default settings, so Periodic is false on the
                // pieces.
                return new Obj3D_Spline() { Geom_Curve = GeomConvert.GeomConvert.SplitBSplineCurve(spline_gs, n1, n2) };
            };
            Obj3D_CurveAr1 result = new Obj3D_CurveAr1();
            // One piece is made per consecutive pair of indices. For example, [0,2,4] gives pieces
            // between 1-based knots 1–3 and 3–5, and fewer than two indices give an empty result.
            for (int i = 1; i < knotIndices.Length; i++)
                result.AddCurve(DoSplit(knotIndices[i - 1], knotIndices[i]));
            return result;
        }

        /// <summary>
        /// Knot indices are 0-based; one piece per consecutive pair, as SplittedByKnots.
        /// </summary>
        public System.Collections.Generic.List<Obj3D_Spline> Split(System.Collections.Generic.List<int> knotIndices)
        {
            // The cast holds because DoSplit creates only Obj3D_Spline pieces.
            return SplittedByKnots(new IntegerArray() { Values = knotIndices.ToArray() }).Components.Cast<Obj3D_Spline>().ToList();
        }
        
		//Remapping from uStart to uEnd while keeping local distances (delta(t))/delta(u)==const. 
        public void Reparametrize(double uStart, double uEnd)   
		{
            var scaledKnots = new DoubleArray(Geom_BSplineCurve.NbKnots());
            var oldStart = Geom_BSplineCurve.Knot(1);
            var oldRange = Geom_BSplineCurve.Knot(Geom_BSplineCurve.NbKnots()) - oldStart;
            var newRange = uEnd - uStart;
            // Each knot keeps its relative position in the range. For example, knots 0,2,10 mapped
            // to [5,6] become 5, 5.2, 6.
            for (int i = 0; i < Geom_BSplineCurve.NbKnots(); i++)
            {
                double relativePos = (Geom_BSplineCurve.Knot(i + 1) - oldStart) / oldRange;
                scaledKnots[i] = uStart + relativePos * newRange;
            }
            Geom_BSplineCurve.SetKnots(scaledKnots.TColStd_Array1OfReal);
            // Reassigned so the edge is rebuilt over the new parameter range.
            Geom_Curve = Geom_BSplineCurve;
		}

		public void SetPole(int index, Obj3D_Point p)
		{
            var bc = Geom_BSplineCurve;

            // A null point, a missing B-spline or an index outside 0 to NbPoles-1 is ignored
            // without error.
            if (p == null || bc == null || index < 0 || index >= bc.NbPoles())
				return;

            // The index is converted from 0-based to the kernel's 1-based numbering, and
            // Geom_Curve is then reassigned as in Reparametrize.
            bc.SetPole(index + 1, p.Gp_Pnt);

            Geom_Curve = bc;
		}
        // -------------------------------- misc methods ---------------------------------
        public override string ToString()
        {
            var result = base.ToString();
            // Continuity, degree, pole count and knot count are appended only when a B-spline
            // exists.
            if (HasShape && Geom_BSplineCurve != null && !Geom_BSplineCurve.IsNull())
                result += ", " + Geom_Curve.Continuity() + ", Deg=" + Geom_BSplineCurve.Degree()
                                    + ", Poles=" + Geom_BSplineCurve.NbPoles() + ", Knots=" + Geom_BSplineCurve.NbKnots();
            return result;
        }
    }
}
