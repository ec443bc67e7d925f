/*
 * A face whose geometry is a B-spline surface built from a 2D point grid by approximation or
 * interpolation, both through one shared builder path. Pole and knot edits change the surface in
 * place and then reassign that same surface to Geom_Surface. The reversals instead store a new
 * reversed surface. Public pole and knot indices are 0-based and become the library's 1-based
 * indices by adding one. GetBSplineParametric builds a separate display tree of poles, control
 * polygons and knot iso-curves.
 */
using Geom;
using GeomAbs;
using gp;
using Graphic3d;
using GeomAPI;
using System;
using TColStd;

namespace TelneVex
{
	public class Obj3D_BSplineSurface : Obj3D_Face
	{
		#region properties

		/// <summary>
		/// Downcasts the current Geom_Surface on every access, so it always follows the surface
		/// assigned last.
		/// </summary>
		private Geom_BSplineSurface BSplineSurface { get { return Geom_BSplineSurface.DownCast(Geom_Surface); } }

		#endregion

		#region constructor

		public Obj3D_BSplineSurface()
			: base()
		{ }

		#endregion

		#region public methods

		/// <summary>
		/// Approximates with degrees between minDeg and maxDeg, G2 continuity and tolerance tol.
		/// </summary>
		public void SetDataApprox(Obj3D_PointAr2 pointAr2, int minDeg, int maxDeg, double tol)
		{
			ComputeSurface(op =>
				op.Init(pointAr2.TColgp_Array2OfPnt, minDeg, maxDeg, GeomAbs_Shape.GeomAbs_G2, tol));
		}

		/// <summary>
		/// The enum value is cast straight to the library's parametrization type, so both enums
		/// must share their numbering.
		/// </summary>
		public void SetDataInterpolate(Obj3D_PointAr2 pointAr2, ParametrizationType parametrization)
		{
			ComputeSurface(op =>
				op.Interpolate(pointAr2.TColgp_Array2OfPnt, (Approx.Approx_ParametrizationType)parametrization));
		}

		/// <summary>
		/// Runs the given setup on a new builder and stores the resulting surface. Both SetData
		/// methods go through here.
		/// </summary>
		private void ComputeSurface(Action<GeomAPI_PointsToBSplineSurface> surfaceFromPointsFunc)
		{
			GeomAPI_PointsToBSplineSurface builder = new GeomAPI_PointsToBSplineSurface();
			surfaceFromPointsFunc(builder);

			Geom_Surface = builder.Surface();
		}

		public int NbUPoles { get { return BSplineSurface.NbUPoles(); } }

		public int NbVPoles { get { return BSplineSurface.NbVPoles(); } }

		/// <summary>
		/// Copies the current knots into a new array and replaces the default 20-slot array.
		/// </summary>
		public DoubleArray UKnots { get { return new DoubleArray() { Values = GetKnots(BSplineSurface.UKnots) }; } }

		public DoubleArray VKnots { get { return new DoubleArray() { Values = GetKnots(BSplineSurface.VKnots) }; } }


		/// <summary>
		/// Uses gp::Resolution as the parametric tolerance. It returns false if the library throws.
		/// </summary>
		public bool InsertUKnotAt(double u, int multiplicity)
		{
			return InsertKnot(u, multiplicity, BSplineSurface.InsertUKnot);
		}

		public bool InsertVKnotAt(double v, int multiplicity)
		{
			return InsertKnot(v, multiplicity, BSplineSurface.InsertVKnot);
		}

		/// <summary>
		/// index is 0-based, and the pre-increment turns 0 into the library's first knot index, 1.
		/// </summary>
		public bool RemoveUKnotAt(int index, int multiplicity, double tolerance)
		{
			return RemoveKnot(++index, multiplicity, tolerance, BSplineSurface.RemoveUKnot);
		}

		public bool RemoveVKnotAt(int index, int multiplicity, double tolerance)
		{
			return RemoveKnot(++index, multiplicity, tolerance, BSplineSurface.RemoveVKnot);
		}


		/// <summary>
		/// Shifts u and v to 1-based, so GetPole(0, 0) reads Pole(1, 1). It returns null when the
		/// indices are out of range.
		/// </summary>
		public Obj3D_Point GetPole(int u, int v)
		{
			++u; ++v;
			Obj3D_Point result = null;
			if      (PoleIndicesValid(u, v))
				result = new Obj3D_Point(BSplineSurface.Pole(u, v));
			return result;
		}

		/// <summary>
		/// Returns false and leaves the surface unchanged when the indices are out of range.
		/// </summary>
		public bool SetPole(int u, int v, Obj3D_Point pole)
		{
			++u; ++v;
			bool result = false;
			if      (PoleIndicesValid(u, v))
			{
				BSplineSurface.SetPole(u, v, pole.Gp_Pnt);
				UpdateShape();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Swaps the U and V directions in place, so the U and V pole and knot counts trade places.
		/// </summary>
		public void ExchangeUV()
		{
			BSplineSurface.ExchangeUV();
			UpdateShape();
		}

		/// <summary>
		/// Replaces the surface with a reversed one instead of editing it in place.
		/// </summary>
		public void ReverseU()
		{
			Geom_Surface = BSplineSurface.UReversed();
		}

		public void ReverseV()
		{
			Geom_Surface = BSplineSurface.VReversed();
		}

		/// <summary>
		/// Expects 1-based indices: u in 1..NbUPoles and v in 1..NbVPoles.
		/// </summary>
		private bool PoleIndicesValid(int u, int v)
		{
			if      (u > 0 && u <= NbUPoles && v > 0 && v <= NbVPoles)
				return true;
			return false;
		}

		/// <summary>
		/// Any library exception becomes false, and then UpdateShape is skipped.
		/// </summary>
		private bool InsertKnot(double value, int multiplicity, Action<double, int, double> insertKnotFunc)
		{
			try
			{
				insertKnotFunc(value, multiplicity, gp.gp.Resolution());

				UpdateShape();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the library's own success flag. UpdateShape runs even when the removal reports
		/// false.
		/// </summary>
		private bool RemoveKnot(int index, int multiplicity, double tolerance, Func<int, int, double, bool> removeKnotFunc)
		{
			bool result;
			try
			{
				result = removeKnotFunc(index, multiplicity, tolerance);

				UpdateShape();
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Copies the 1-based knot array into a 0-based double array.
		/// </summary>
		private double[] GetKnots(Func<TColStd_Array1OfReal> getKnotsFunc)
		{
			TColStd_Array1OfReal knots = getKnotsFunc();
			double[] result = new double[knots.Length()];
			for (int i = 0; i < knots.Length(); i++)
				result[i] = knots.Value(i+1);
			return result;
		}

		/// <summary>
		/// Reassigns the edited surface to Geom_Surface so that the setter runs again after an
		/// in-place change.
		/// </summary>
		private void UpdateShape()
		{
			Geom_Surface = BSplineSurface;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Builds a new tree and leaves the surface unchanged. The tree holds a pole grid with one
		/// row per v index, U-polygons through the poles of each v row, and V-polygons through the
		/// poles of each u column. It also holds one iso-curve per knot in each direction.
		/// </summary>
		public Obj3D GetBSplineParametric()
		{
			#region inner methods

			// For each 1-based knot it takes the iso-curve at that knot value and labels it with
			// the value and multiplicity, for example "U=0.5, multiplicity=2".
			Func<TColStd_Array1OfReal, TColStd_Array1OfInteger, Func<double, Obj3D_Edge>, string, Obj3D_CurveAr1> getKnotsFunc =
				(aKnots, aMults, aGetIsoCurve, aName) =>
				{
					Obj3D_CurveAr1 curveAr = new Obj3D_CurveAr1() { Name = aName + "-knots" };
					for (int i = 1; i <= aKnots.Length(); i++)
					{
						double u = aKnots.Value(i);
						Obj3D_Edge edge = aGetIsoCurve(u);
						edge.Name = String.Format(aName + "={0}, multiplicity={1}", u, aMults.Value(i));
						curveAr.AddCurve(edge);
					}
					return curveAr;
				};

			#endregion

			string nm = String.Format("BSpline: u-deg={0}, v-deg={1}, u-poles={2}, v-poles={3}, u-knots={4}, v-knots={5}",
				BSplineSurface.UDegree(), BSplineSurface.VDegree(), NbUPoles, NbVPoles, BSplineSurface.NbUKnots(), BSplineSurface.NbVKnots());
			Obj3D result = new Obj3D() { Name = nm };

			Obj3D_PointAr2 pointAr2 = new Obj3D_PointAr2() { Name = "Poles" };
			result.AddComponent(pointAr2);

			// Row j holds the poles (0..NbUPoles-1, j). GetPole adds the 1-based offset itself.
			for (int j = 0; j < NbVPoles; j++)
			{
				pointAr2.AddPointAr1(new Obj3D_PointAr1() { Name = String.Format("v={0}", j) });
				for (int i = 0; i < NbUPoles; i++)
					pointAr2.GetPointAr1(j).AddPoint(GetPole(i, j));
			}

			Obj3D_CurveAr1 curveAr = new Obj3D_CurveAr1() { Name = "U-polygons" };
			result.AddComponent(curveAr);
			for (int j = 0; j < NbVPoles; j++)
			{
				Obj3D_PointAr1 pointAr = new Obj3D_PointAr1();
				for (int i = 0; i < NbUPoles; i++)
					pointAr.AddPoint(GetPole(i, j));
				Obj3D_Polyline poly = new Obj3D_Polyline() { Name = String.Format("v={0}", j) };
				poly.SetData(pointAr);
				curveAr.AddCurve(poly);
			}

			curveAr = new Obj3D_CurveAr1() { Name = "V-polygons" };
			result.AddComponent(curveAr);
			for (int i = 0; i < NbUPoles; i++)
			{
				Obj3D_PointAr1 pointAr = new Obj3D_PointAr1();
				for (int j = 0; j < NbVPoles; j++)
					pointAr.AddPoint(GetPole(i, j));
				Obj3D_Polyline poly = new Obj3D_Polyline() { Name = String.Format("u={0}", i) };
				poly.SetData(pointAr);
				curveAr.AddCurve(poly);
			}

			result.AddComponent(getKnotsFunc(BSplineSurface.UKnots(), BSplineSurface.UMultiplicities(), GetUIso, "U"));

			result.AddComponent(getKnotsFunc(BSplineSurface.VKnots(), BSplineSurface.VMultiplicities(), GetVIso, "V"));

			return result;
		}

		#endregion
	}
}
