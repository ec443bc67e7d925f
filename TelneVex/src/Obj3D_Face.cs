/*
 * Wraps one topological face and exposes its underlying surface for work in parameter space. It
 * projects 3D points to (u,v), evaluates points and iso-curves, trims, splits and extends B-spline
 * surfaces, finds shared edges and intersections, and extends the face's mesh. Geom_Surface and
 * TopoDS_Face both read the inherited Shape and return null unless it is a face. Every setter and
 * builder replaces Shape with a freshly built face. Point evaluation goes through GetAdaptor, and
 * projection first moves the surface by the face's location, so (u,v) values from one can be fed
 * to the other. All B-spline operations go through GetBSplineSurf, which fails for any other
 * surface type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Geom;
using IntCurvesFace;
using GeomConvert;
using BRep;
using BRepAdaptor;
using BRepBuilderAPI;
using Extrema;
using GeomAbs;
using GeomAPI;
using gp;
using OCCExt;
using Poly;
using ShapeFix;
using TColgp;
using TColStd;
using TopAbs;
using TopExp;
using TopLoc;
using TopoDS;
using TelneVex.Operations;

namespace TelneVex
{
	public class Obj3D_Face : Obj3D_Triangulated, ISurface
	{
		internal Geom_Surface Geom_Surface
		{
			get
			{
				if (HasShape && Shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_FACE){return BRep_Tool.Surface(TopoDS_Face);}
				else{return null;}
			}

			// Building from the bare surface gives a face over the surface's own parameter bounds,
			// so assigning this property drops any earlier boundary wires; a failed build throws
			// through MakeFace.
			set{Shape = MakeFace(new BRepBuilderAPI_MakeFace(value, 1e-05));}
		}

		internal TopoDS_Face TopoDS_Face
		{
			get
			{
				if (HasShape && Shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_FACE){return OCCExt_TopoDSCast.ToFace(Shape);}
				else{return null;}
			}
		}
		
		protected override bool SupportsShapeType(TopAbs_ShapeEnum shapeType)
		{
            return shapeType == TopAbs_ShapeEnum.TopAbs_FACE;
		}
		
		public Obj3D_Face() : base()
		{
		}

		protected override string DefaultName() {return "Surface";}

		public void SetDataUnboundedPlane(double a, double b, double c, double d)
		{
			// The four numbers are the coefficients of the plane equation a·x + b·y + c·z + d = 0,
			// and the resulting face has no boundary wire.
			Shape = MakeFace(new BRepBuilderAPI_MakeFace(new gp_Pln(a, b, c, d)));
		}

		public void SetDataBoundedPlane(Obj3D_Wire wire)
		{
			// The second argument asks the builder to accept only a planar surface, so a
			// non-planar wire makes MakeFace throw.
			Shape = MakeFace(new BRepBuilderAPI_MakeFace(wire.TopoDS_Wire, true));
		}
		
		public void SetData(Obj3D_Face originalFace, Obj3D_Wire boundingWire)
		{
			Geom_Surface surf = BRep_Tool.Surface(originalFace.TopoDS_Face);
			// The wire is copied so that fixing its edge curves against the new face below leaves
			// the caller's wire untouched.
			TopoDS_Wire wire = boundingWire.TopoDS_Wire.MakeCopy();
			TopoDS_Face f = MakeFace(new BRepBuilderAPI_MakeFace(surf, wire));

			// This must run after the face exists, because the edge curves are fixed relative to
			// that face and its surface.
			new ShapeFix_Wire(wire, f, Precision.Precision.Confusion()).FixEdgeCurves();
			Shape = f;
		}
		
		private static TopoDS_Face MakeFace(BRepBuilderAPI_MakeFace MF)
		{
			// Every face builder in this class funnels through here, so a failed construction
			// always surfaces as an exception carrying the builder's error code.
			if (!MF.IsDone()){throw new Exception("Creation of face failed. Error: " + MF.Error().ToString());}
			return MF.Face();
		}

		public bool GetProjectedPointParam(Obj3D_Point p, ref double u, ref double v)
		{
			Obj2D_PointAr1 uvCoords = new Obj2D_PointAr1();

			// The single point is wrapped in a one-element array with bounds 1..1 and reuses the
			// batch projection; u and v are written only on success.
			if (GetProjectedPointParams(new Obj3D_PointAr1{TColgp_Array1OfPnt = new TColgp_Array1OfPnt(p.Gp_Pnt, 1, 1)}, ref uvCoords))
			{
				u = uvCoords[0].X;
				v = uvCoords[0].Y;
				return true;
			}

			return false;
		}

		public bool GetProjectedPointParams(Obj3D_PointAr1 pts, ref Obj2D_PointAr1 uvCoords)
		{
			bool success = false;
			TopLoc_Location loc = new TopLoc_Location();
			// The surface is fetched together with the face's location so that it can be placed in
			// the same coordinates as the input points.
			Geom_Surface surf = BRep_Tool.Surface(TopoDS_Face, ref loc);

			if (!loc.IsIdentity())
			{
				// Without this transform, points of a moved face would be projected onto the
				// surface at its unmoved position.
				surf = Geom_Surface.DownCast(surf.Transformed(loc.Transformation()));
			}

			GeomAPI_ProjectPointOnSurf gppos = new GeomAPI_ProjectPointOnSurf();
			TColgp_Array1OfPnt2d paramPnts = new TColgp_Array1OfPnt2d(1, pts.PointCount);

			for (int i = 0; i < pts.Points.Count; i++)
			{
				// The gradient-based extrema algorithm is used; each point is projected separately
				// onto the same surface.
				gppos.Init(pts.Points[i].Gp_Pnt, surf, Extrema_ExtAlgo.Extrema_ExtAlgo_Grad);
				success = gppos.IsDone();
				// The first point that cannot be projected stops the loop and makes the whole call
				// fail. An empty input never enters the loop, so success stays false.
				if (!success){break;}

				double u = -1, v = -1;
				// The parameters of the nearest solution are taken; the -1 initial values are
				// overwritten by the call.
				gppos.LowerDistanceParameters(ref u, ref v);
				// The target array is 1-based while the loop index is 0-based, hence i + 1.
				paramPnts.SetValue(i + 1, new gp_Pnt2d(u, v));
			}

			if (success)
			{
				// uvCoords is replaced only when every point succeeded, so on failure the caller
				// keeps whatever it passed in.
				uvCoords.TColgp_Array1OfPnt2d = paramPnts;
			}

			return success;
		}

		public bool GetProjectedPoints(Obj3D_PointAr1 pts, ref Obj3D_PointAr1 projPnts)
		{
			// The output list is cleared before projecting, so it is empty after a failed call.
			projPnts.Clear();
			bool success;
			Obj2D_PointAr1 uvCoords = new Obj2D_PointAr1();

			if (success = GetProjectedPointParams(pts, ref uvCoords))
			{
				foreach (Obj2D_Point uv in uvCoords.Points)
				{
					// Each (u,v) pair is evaluated back through the adaptor, giving the foot point
					// on the surface rather than the input point.
					projPnts.AddPoint(GetPointIso(uv.X, uv.Y));
				}
			}

			return success;
		}

		public Obj3D_Edge GetUIso(double u)
		{
			return GetEdgeIso(u, true, MathFunctions.Clamp);
		}

		public Obj3D_Edge GetVIso(double v)
		{
			return GetEdgeIso(v, false, MathFunctions.Clamp);
		}

		public Obj3D_Edge GetUIsoNormalized(double u)
		{
			return GetEdgeIso(u, true, MathFunctions.LinPol);
		}

		public Obj3D_Edge GetVIsoNormalized(double v)
		{
			return GetEdgeIso(v, false, MathFunctions.LinPol);
		}

		/// <summary>
		/// The Clamp and LinPol variants differ only in adaptIsoFunc, which receives the requested
		/// value and the surface's bounds in the chosen direction before the iso-curve is taken.
		/// </summary>
		private Obj3D_Edge GetEdgeIso(double isoVal, bool uDir, Func<double, double, double, double> adaptIsoFunc)
		{
			double u1 = 0, u2 = 0, v1 = 0, v2 = 0;
			// The bounds are the surface's own, not the face's trimmed region, and for an
			// unbounded surface such as a plane they are infinite.
			Geom_Surface.Bounds(ref u1, ref u2, ref v1, ref v2);

			isoVal = adaptIsoFunc(isoVal, uDir ? u1 : v1, uDir ? u2 : v2);
			Obj3D_Edge e = new Obj3D_Edge();
			e.Geom_Curve = uDir ? Geom_Surface.UIso(isoVal) : Geom_Surface.VIso(isoVal);
			return e;
		}

		public Obj3D_Edge GetEdgeOnSurface(Obj2D_Edge parametricEdge)
		{
			Obj3D_Edge res = new Obj3D_Edge();
			// The 2D curve is interpreted in the surface's (u,v) space; the 3D curve is then built
			// from it and tolerances updated so the edge is usable as a normal edge.
			TopoDS_Edge eOnSurf = Topology.MakeEdge(parametricEdge.Geom2d_Curve, Geom_Surface);
			BRepLib.BRepLib.BuildCurve3d(eOnSurf);
			BRepLib.BRepLib.UpdateTolerances(eOnSurf);
			res.Shape = eOnSurf;
			return res;
		}
		
		public void GetIsoBounds(ref double u1, ref double u2, ref double v1, ref double v2)
		{
			Geom_Surface.Bounds(ref u1, ref u2, ref v1, ref v2);
		}

		public Obj3D_Point GetPointNormalized(double u, double v)
		{
			double u1 = -1, u2 = -1, v1 = -1, v2 = -1;
			// The face's surface bounds feed the mapping; normalized values are converted with
			// LinPol per direction, then evaluated by GetPointIso.
			GetIsoBounds(ref u1, ref u2, ref v1, ref v2);
			return GetPointIso(MathFunctions.LinPol(u, u1, u2), MathFunctions.LinPol(v, v1, v2));
		}

		public Obj3D_Point GetPointIso(double u, double v)
		{
            BRepAdaptor_Surface adaptor;
            // Returns null when the face is absent. The adaptor includes the face's location, so
            // the point is in world placement.
            return GetAdaptor(out adaptor) ? new Obj3D_Point(adaptor.Value(u, v)) : null;
		}
		
		public Obj3D_PointAr2 GetPointsIso(DoubleArray uVals, DoubleArray vVals)
		{
			Obj3D_PointAr2 pts = new Obj3D_PointAr2();
            BRepAdaptor_Surface adaptor;

            if (GetAdaptor(out adaptor))
            {
                // The result has one row per v value, each holding one point per u value; for
                // example 3 u values and 2 v values give 2 rows of 3 points. With no face the
                // result is empty.
                foreach (double v in vVals.Values)
                {
                    pts.AddPointAr1(new Obj3D_PointAr1());
                    foreach (double u in uVals.Values)
                    {
                        pts.GetPointAr1(pts.ComponentCount - 1).AddPoint(new Obj3D_Point(adaptor.Value(u, v)));
                    }
                }
            }
			return pts;
		}

		public Obj3D_Point GetPointIsoCenter(bool faceBounds)
		{
            // The extreme start values make the first Min/Max comparison always take the first
            // point's coordinates.
            double u1 = double.MaxValue;
            double u2 = double.MinValue;
            double v1 = double.MaxValue;
            double v2 = double.MinValue;

			Geom_Surface surf = Geom_Surface;

			if (surf == null || surf.IsNull()){return null;}

            if (faceBounds)
            {
                Obj2D_PointAr1 tempPoints = new Obj2D_PointAr1();
				// The boundary points are projected into (u,v) and their bounding box is used, so
				// the centre reflects the trimmed face rather than the whole surface.
				if (!GetProjectedPointParams(GetBoundaryPoints(), ref tempPoints)){return null;}

				foreach (Obj2D_Point point in tempPoints.Points)
				{
                    u1 = Math.Min(u1, point.X);
                    u2 = Math.Max(u2, point.X);
                    v1 = Math.Min(v1, point.Y);
                    v2 = Math.Max(v2, point.Y);
				}
            }
            else
			{
				// Trims are unwrapped repeatedly down to the basis surface, whose natural bounds
				// are used instead of the trimmed ones.
				while (surf.IsKind(Geom_RectangularTrimmedSurface.TypeOf()))
				{
					surf = Geom_RectangularTrimmedSurface.DownCast(surf).BasisSurface();
				}

                surf.Bounds(ref u1, ref u2, ref v1, ref v2);
            }

			// For cones and cylinders v is fixed at 1 in both modes, since their basis bounds in v
			// are infinite and the midpoint would be unusable; only u is centred.
			if (surf.IsKind(Geom_ConicalSurface.TypeOf()) || surf.IsKind(Geom_CylindricalSurface.TypeOf()))
            {
				return new Obj3D_Point(surf.Value((u1 + u2) / 2.0, 1));
            }

            return new Obj3D_Point(surf.Value((u1 + u2) / 2.0, (v1 + v2) / 2.0));
		}

		public Obj3D_CurveAr1 GetWires()
		{
			Obj3D_CurveAr1 wires = new Obj3D_CurveAr1();
            // Every wire of the face is returned in explorer order, the outer one and any holes
            // alike.
            TopExp_Explorer exp = new TopExp_Explorer(TopoDS_Face, TopAbs_ShapeEnum.TopAbs_WIRE);

			while (exp.More())
			{
				wires.AddCurve(new Obj3D_Wire{Shape = exp.Current()});
				exp.Next();
			}
			return wires;
		}

		public Obj3D_Wire GetOuterWire(){return new Obj3D_Wire {Shape = BRepTools.BRepTools.OuterWire(TopoDS_Face)};}
		
		public Obj3D_Edge GetEdge(int i)
		{
			// The edge list is rebuilt on each call. An index at or past its count returns null.
			List<TopoDS_Edge> edgeList = Topology.DeriveEdges(TopoDS_Face, false);

			if (edgeList.Count <= i){return null;}

			return new Obj3D_Edge{Shape = edgeList[i]};
		}

		public void ExtendByLength(double length, int continuity, bool inUDir, bool after)
		{
			// Only bounded surfaces can be extended; any other kind returns without changing the
			// face.
			Geom_Surface geomS = Geom_Surface;
			if (!geomS.IsKind(Geom_BoundedSurface.TypeOf())){return;}

			var bSurface = Geom_BoundedSurface.DownCast(geomS);
			GeomLib.GeomLib.ExtendSurfByLength(ref bSurface, length, continuity, inUDir, after);
			// Assigning rebuilds the face from the extended surface alone, so the face afterwards
			// spans the surface's full new bounds.
			Geom_Surface = bSurface;
		}

		/// <summary>
		/// Extends a B-spline surface past one end of its parameter range by deltaParam. The
		/// surface is turned so that the extension always happens at the upper U end, the new U
		/// columns are found by extrapolating the last span of each row as a Bezier, and the turns
		/// are undone at the end. Non-B-spline surfaces are left unchanged.
		/// </summary>
		public void ExtendByParam(double deltaParam, bool inUDir, bool after)
		{
			Geom_Surface geomS = Geom_Surface;
			if (!geomS.IsKind(Geom_BSplineSurface.TypeOf())){return;}

			Geom_BSplineSurface templSurf = Geom_BSplineSurface.DownCast(geomS.Copy());
			// Exchanging UV and reversing U on a copy reduces all four cases to extending at the U
			// end, so the code below handles only that case.
			if (!inUDir){templSurf.ExchangeUV();}
			if (!after){templSurf.UReverse();}

			TColgp_Array2OfPnt poles = templSurf.Poles();
			TColStd_Array1OfReal uKnots = templSurf.UKnots();
			TColStd_Array1OfInteger uMults = templSurf.UMultiplicities();
			int poleUCount = templSurf.NbUPoles();
			int poleVCount = templSurf.NbVPoles();
			int knotUCount = templSurf.NbUKnots();
			int degreeU = templSurf.UDegree();

			//Konversion Poles:
			TColgp_Array2OfPnt newPoles = new TColgp_Array2OfPnt(poles);
			// degreeU new pole columns are appended after the existing ones; the existing poles
			// are kept.
			newPoles.Resize(1, poleUCount + degreeU, 1, poleVCount, true);

			//Konversion Knots:
			TColStd_Array1OfReal newKnots = new TColStd_Array1OfReal(uKnots);
			newKnots.Resize(1, knotUCount + 1, true);
			// One new knot is appended at the old last knot plus deltaParam, for example 1.0 +
			// 0.25 = 1.25.
			newKnots.SetValue(newKnots.Upper(), uKnots.Value(knotUCount) + deltaParam);

			//Konversion Mults:
			TColStd_Array1OfInteger newMults = new TColStd_Array1OfInteger(uMults);
			// The old end knot loses one multiplicity and the new end knot gets degreeU + 1. For
			// degree 3 with an end multiplicity of 4: 4 becomes 3 and the new knot gets 4, so the
			// multiplicity sum grows by 3, matching the 3 added poles.
			newMults.SetValue(knotUCount, newMults.Value(newMults.Upper()) - 1);
			newMults.Resize(1, knotUCount + 1, true);
			newMults.SetValue(newMults.Upper(), degreeU + 1);

			//Konversion Param:
			double newParam = 1 + deltaParam / (uKnots.Value(knotUCount) - uKnots.Value(knotUCount - 1));

			//New Poles at poleU + 1, poleU + 2, ...
			for (int poleVPos = 1; poleVPos <= poleVCount; poleVPos++)
			{
				//BSplineCurve aufbauen:
				TColgp_Array1OfPnt tempPoles = new TColgp_Array1OfPnt(1, poleUCount);
				// Each row of poles at a fixed V index is turned into a B-spline curve with the
				// surface's U knots, multiplicities and degree.
				for (int poleUPos = 1; poleUPos <= poleUCount; poleUPos++)
				{
					tempPoles.SetValue(poleUPos, poles.Value(poleUPos, poleVPos));
				}

				Geom_BSplineCurve bsplineCurve = new Geom_BSplineCurve(tempPoles, uKnots, uMults, degreeU);
				// Only the last knot span is kept; its poles then serve directly as Bezier poles.
				bsplineCurve.Segment(bsplineCurve.Knot(knotUCount - 1), bsplineCurve.Knot(knotUCount));

				//BezierCurve aufbauen:
				Geom_BezierCurve bCurve = new Geom_BezierCurve(bsplineCurve.Poles());
				// newParam is 1 plus deltaParam divided by the last span's length, so going past
				// the Bezier's end at 1 matches the new knot. For a last span of 0.5 to 1.0 and
				// deltaParam 0.25, newParam is 1.5.
				bCurve.Segment(1, newParam);

				//Setze neue Poles:
				for (int poleUPos = 1; poleUPos <= degreeU; poleUPos++)
				{
					// Pole 1 of the extrapolated piece equals the old end pole, so poles
					// 2..degreeU+1 fill the new columns.
					newPoles.SetValue(poleUCount + poleUPos, poleVPos, bCurve.Pole(poleUPos + 1));
				}
			}

			// The V knots, multiplicities and degree are taken unchanged from the turned copy.
			templSurf = new Geom_BSplineSurface(newPoles, newKnots, templSurf.VKnots(),
				newMults, templSurf.VMultiplicities(), degreeU, templSurf.VDegree());

			// The turns are undone in reverse order of how they were applied, restoring the
			// original U/V orientation.
			if (!after){templSurf.UReverse();}
			if (!inUDir){templSurf.ExchangeUV();}

			Geom_Surface = templSurf;
		}

		/// <summary>
		/// The piece of the BSpline-surface between two 0-based knot indices.
		/// </summary>
		public Obj3D_Face Splitted(int knot1, int knot2, bool uSplit)
		{
			Geom_BSplineSurface tempSurf;
			if (!GetBSplineSurf(out tempSurf))
				throw new Exception("Only possible for BSpline-surfaces!");
			// The 0-based knot indices are shifted to 1-based, and the result is a new face on the
			// split surface; this face is not changed.
			return new Obj3D_Face { Geom_Surface = GeomConvert.GeomConvert.SplitBSplineSurface(tempSurf, knot1 + 1, knot2 + 1, uSplit) };
		}

		public Obj3D_Face Trimmed(double param1, double param2, bool uSplit)
		{
			// The new face starts with the same shape, but Trim reassigns only its own
			// Geom_Surface, so the source face keeps its geometry.
			Obj3D_Face trimmedFace = new Obj3D_Face { Shape = Shape };
			trimmedFace.Trim(param1, param2, uSplit);
			return trimmedFace;
		}

		public void Trim(double param1, double param2, bool uSplit)
		{
			Geom_BSplineSurface tempSurf;

			if (GetBSplineSurf(out tempSurf))
			{
				// Here the split is by parameter values, with gp.Resolution as the tolerance for
				// matching existing knots.
				Geom_Surface = GeomConvert.GeomConvert.SplitBSplineSurface(tempSurf, param1, param2, uSplit, gp.gp.Resolution());
			}
			else
			{
				throw new Exception("Only possible for BSpline-surfaces!");
			}
		}

        private bool GetBSplineSurf(out Geom_BSplineSurface bsplineSurf)
        {
            bool success;
            BRepAdaptor_Surface adaptor;
            
            // The adaptor reports the surface type after the face's own wrapping, so a trimmed
            // B-spline still counts as a B-spline.
            success = GetAdaptor(out adaptor) && adaptor.GetSurfaceType() == GeomAbs_SurfaceType.GeomAbs_BSplineSurface;
            bsplineSurf = success ? adaptor.BSpline() : null;
            return success;
        }
		
		public int UKnotCt()
		{
            Geom_BSplineSurface surf;
            // -1 signals a face that is not a B-spline surface.
            return !GetBSplineSurf(out surf) ? -1 : surf.NbUKnots();
		}
		
		public int VKnotCt()
		{
            Geom_BSplineSurface surf;
            return !GetBSplineSurf(out surf) ? -1 : surf.NbVKnots();
		}
		
		public double UKnot(int uIndex)
		{
            Geom_BSplineSurface surf;
            // The index is 0-based and shifted to the 1-based knot array; NaN signals a face that
            // is not a B-spline surface.
            return !GetBSplineSurf(out surf) ? double.NaN : surf.UKnot(uIndex + 1);
		}
	
		public double VKnot(int vIndex)
		{
            Geom_BSplineSurface surf;
            return !GetBSplineSurf(out surf) ? double.NaN : surf.VKnot(vIndex + 1);
		}

		public bool HasCommonEdge(Obj3D_Face f)
		{
			// Edges count as common when their end points match, so two different curves sharing
			// both end points also qualify.
			return CalcCommonEdges(f, Analyses.Equality.EqualEdgesMode.EndPoints).Count > 0;
		}

		public Obj3D_CurveAr1 GetCommonEdges(Obj3D_Face f)
		{
			Obj3D_CurveAr1 curveAr = new Obj3D_CurveAr1();

			foreach (TopoDS_Edge ce in CalcCommonEdges(f, Analyses.Equality.EqualEdgesMode.EndPoints))
			{
				curveAr.AddEdge(new Obj3D_Edge { Shape = ce });
			}

			return curveAr;
		}

		private List<TopoDS_Edge> CalcCommonEdges(Obj3D_Face f, Analyses.Equality.EqualEdgesMode mode)
		{
			List<TopoDS_Edge> commonEdges = new List<TopoDS_Edge>();
			List<TopoDS_Edge> otherEdges = Topology.DeriveEdges(f.Shape, false);

			// Each edge of this face is added at most once, because the inner loop stops at its
			// first match; the count reflects this face's edges only.
			foreach (TopoDS_Edge thisEdge in Topology.DeriveEdges(Shape, false))
			{
				foreach (TopoDS_Edge otherEdge in otherEdges)
				{
					if (Analyses.Equality.CheckEdgesEquality(thisEdge, otherEdge, mode))
					{
						commonEdges.Add(thisEdge);
						break;
					}
				}
			}
			return commonEdges;
		}

		public bool Intersects(Obj3D_Edge edge, double tolerance, out Obj3D_PointAr1 pts)
		{
			IntCurvesFace_Intersector inters = new IntCurvesFace_Intersector(TopoDS_Face, tolerance);
			// The infinite parameter range makes the whole edge curve be tested against the face.
			inters.Perform(new BRepAdaptor_Curve(edge.TopoDS_Edge), double.NegativeInfinity, double.PositiveInfinity);

			int numResults = inters.NbPnt();
            bool success = inters.IsDone() && numResults > 0;

			// pts stays null unless the intersection finished with at least one point; results are
			// read with 1-based indices.
			pts = null;
			if (success)
			{
				pts = new Obj3D_PointAr1();

				for (int i = 1; i <= numResults; i++)
				{
					pts.AddPoint(new Obj3D_Point(inters.Pnt(i)));
				}
			}
			return success;
		}

        private bool GetAdaptor(out BRepAdaptor_Surface adaptor)
        {
			// Every adaptor-based query in this class returns its failure value when the face is
			// null, because this returns false.
			adaptor = Topology.NotNull(TopoDS_Face) ? new BRepAdaptor_Surface(TopoDS_Face) : null;
            return adaptor != null;
        }

		//Supported types (Rotation symmetric surfaces)
		private static readonly GeomAbs_SurfaceType[] rotTypes = new GeomAbs_SurfaceType[]
		{
			GeomAbs_SurfaceType.GeomAbs_Cylinder,
			GeomAbs_SurfaceType.GeomAbs_Cone,
			GeomAbs_SurfaceType.GeomAbs_Sphere,
			GeomAbs_SurfaceType.GeomAbs_Torus,
			GeomAbs_SurfaceType.GeomAbs_SurfaceOfRevolution
		};

		public bool IsRotational()
		{
            BRepAdaptor_Surface adaptor;
            // True for cylinders, cones, spheres, tori and surfaces of revolution.
            return GetAdaptor(out adaptor) && rotTypes.Contains(adaptor.GetSurfaceType());
		}

		internal bool IsPlane()
		{
			BRepAdaptor_Surface adaptor;
			return GetAdaptor(out adaptor) && adaptor.GetSurfaceType() == GeomAbs_SurfaceType.GeomAbs_Plane;
		}
		
		protected override gp_Ax1 RotationAxisOfThis()
		{
			BRepAdaptor_Surface adaptor;

			if (GetAdaptor(out adaptor))
			{
				// Each supported kind reports its own axis. Any other type, including a sphere,
				// returns null.
				switch (adaptor.GetSurfaceType())
				{
					case GeomAbs_SurfaceType.GeomAbs_Cone:
						return adaptor.Cone().Axis();

					case GeomAbs_SurfaceType.GeomAbs_Cylinder:
						return adaptor.Cylinder().Axis();

					case GeomAbs_SurfaceType.GeomAbs_SurfaceOfRevolution:
						return adaptor.AxeOfRevolution();

					case GeomAbs_SurfaceType.GeomAbs_Torus:
						return adaptor.Torus().Axis();
				}
			}
            return null;
		}

		public Obj3D_BSplineSurface ToBSpline_Cast()
		{
            Geom_BSplineSurface bspline;
            // The returned object shares this face's shape rather than a copy of it.
            return !GetBSplineSurf(out bspline) ? null : new Obj3D_BSplineSurface {Shape = TopoDS_Face};
		}

		public double CalcArea()
		{
			double area;
            Analyses.GeomProperties.CalcSurfaceProps(Shape, out area);
			return area;
		}

		public Obj3D GetObj3D() {return this;}
		public Obj3D_Faces GetFaces()
		{
			// The collection holds this face itself.
			return new Obj3D_Faces { Components = {this} };
		}
		
		public void ExtendTriangulation(SceneTransformation trsf, int nbExtend)
		{
			// The original triangulation stays at index 0, and each later copy is moved once more
			// than the previous one.
			Poly_Triangulation tr = Topology.GetTriangulation(TopoDS_Face);
			Poly_Triangulation[] trVec = new Poly_Triangulation[nbExtend];
			trVec[0] = tr;
			gp_Trsf unitTransf = trsf.Gp_Trsf;
			gp_Trsf multTransf = new gp_Trsf();

			for (int i = 1; i < nbExtend; i++)
			{
				Poly_Triangulation extTr = new Poly_Triangulation(tr);
				// multTransf accumulates one more application of trsf per copy, so with nbExtend 3
				// the copies are moved by trsf once and twice.
				multTransf.PreMultiply(unitTransf);

				for (int j = 1; j <= extTr.NbNodes(); j++)
				{
					extTr.SetNode(j, tr.Node(j).Transformed(multTransf));
				}
				trVec[i] = extTr;
			}

			Poly_Triangulation mergedTr = Analyses.MeshProcessing.MergeTriangulations(trVec);
			// The merged triangulation replaces the face's mesh; the face's geometry is unchanged.
			new BRep_Builder().UpdateFace(TopoDS_Face, mergedTr);
		}
	}
}
