using System;
using OCCExt;
using System.Collections.Generic;
using TopoDS;
using TopTools;
using TopAbs;
using TopExp;
using TopLoc;
using Bnd;
using BRepCheck;
using ShapeFix;
using BRep;
using Standard;
using Precision;
using BRepTools;
using ShapeAnalysis;
using Poly;
using gp;
using Geom;
using Geom2d;
using GeomAbs;
using BRepAdaptor;
using BRepBuilderAPI;
using Adaptor3d;
using GeomConvert;
using GeomLib;
using ShapeBuild;

namespace TelneVex.Operations
{
	/// <summary>
	/// Represents Shapes as regions, points, vectors...
	/// </summary>
	internal static class Topology
	{
		/// <summary>
		/// Builds one compound from the given shapes; null or empty shapes are skipped, so an empty
		/// input yields an empty compound.
		/// </summary>
		public static TopoDS_Compound MakeCompound<T>(IEnumerable<T> shapes)
			where T : TopoDS_Shape
		{
			TopoDS_Compound c = new TopoDS_Compound();

			BRep_Builder bb = new BRep_Builder();
			bb.MakeCompound(ref c);
			// The builder adds through a TopoDS_Shape reference, so the compound is passed as its
			// base type while c is still returned.
			TopoDS_Shape sh = c;
			foreach(T ts in shapes)
			{
				TopoDS_Shape s = ts;
				if(NotNull(s))
				{
					bb.Add(ref sh, s);
				}
			}

			return c;
		}

		/// <summary>
		/// Objects without a shape contribute a null entry here, which the generic overload then
		/// skips.
		/// </summary>
		public static TopoDS_Compound MakeCompound(IEnumerable<Obj3D> objects)
		{
			List<TopoDS_Shape> list = new List<TopoDS_Shape>();
			foreach(Obj3D o in objects)
			{
				list.Add(o.Shape);
			}
			return MakeCompound(list);
		}

		/// <summary>
		/// Returns a copy for a single shape, a compound for several, and null for an empty list.
		/// </summary>
		public static TopoDS_Shape CreateShape(TopTools_ListOfShape list)
		{
			if(list.Size() == 1)
			{
				return list.First().AsCopy();
			}

			if(list.Size() > 1)
			{
				return MakeCompound(list.elementsAsList);
			}

			return null;
		}

		public static TopTools_ListOfShape ConvertToShapeList(IEnumerable<Obj3D> list)
		{
			TopTools_ListOfShape res = new TopTools_ListOfShape();
			foreach(Obj3D o in list)
			{
				if(o.HasShape)
				{
					res.Append(o.Shape);
				}
			}
			return res;
		}

		/// <summary>
		/// Shape may become an invalid result.
		/// </summary>
		public static TopoDS_Shape PruneCompound(this TopoDS_Shape shape)
		{
			// A compound holding exactly one sub shape is replaced by that sub shape; otherwise
			// the shape is returned unchanged.
			if(NotNull(shape) && shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_COMPOUND)
			{
				var ssh = GetSingleSubShape(shape);
				if(ssh != null)
				{
					shape = ssh;
				}
			}
			return shape;
		}

		public static TopoDS_Shape PruneShell(this TopoDS_Shape shape)
		{
			// A shell holding exactly one face is replaced by that face, so the result may no
			// longer be a shell.
			if(NotNull(shape) && shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_SHELL)
			{
				var ssh = GetSingleSubShape(shape);
				if(ssh != null)
				{
					shape = ssh;
				}
			}
			return shape;
		}

		/// <summary>
		/// True only when the list holds exactly one shape, which is returned in s; otherwise s is
		/// null.
		/// </summary>
		public static bool IsSingleShape(TopTools_ListOfShape list, out TopoDS_Shape s)
		{
			s = null;

			if(list.Size() == 1)
			{
				for(TopTools_ListOfShape_Iterator ai = new TopTools_ListOfShape_Iterator(list); ai.More();)
				{
					s = ai.Value();
					return true; // We return after first iteration to use ai.Value() without removing it form the list.
				}
			}

			return false;
		}

		public static List<TopoDS_Shape> GetSubShapes(TopoDS_Shape shape)
		{
			var list = new List<TopoDS_Shape>();
			if(NotNull(shape))
			{
				// Lists only the direct children, not the whole sub shape tree.
				for(TopoDS_Iterator subShapeIterator = new TopoDS_Iterator(shape); subShapeIterator.More(); subShapeIterator.Next())
				{
					list.Add(subShapeIterator.Value());
				}
			}
			return list;
		}

		/// <summary>
		/// Returns null when the shape has no children or more than one.
		/// </summary>
		public static TopoDS_Shape GetSingleSubShape(TopoDS_Shape shape)
		{
			var list = GetSubShapes(shape);

			if(list.Count != 1)
			{
				return null;
			}

			return list[0];
		}

		/// <summary>
		/// Creates Obj3D from TopoDS_Shape including all sub shapes.
		/// </summary>
		/// <param name="shape">The object to convert.</param>
		/// <param name="pruneCompound">If true single shapes in a compound will be pruned.</param>
		/// <param name="pruneShell">If true single shapes will be pruned.</param>
		/// <param name="deriveFaces">If true all value of type IFaces (Obj3D_Solid and Obj3D_Shell) will be converted to IFaces.</param>
		/// <param name="typedArrays">If true sub shapes of the same type will be added to an Obj3D_TypedList.</param>
		/// <returns>The created object.</returns>
		public static Obj3D CreateObj3D(TopoDS_Shape shape, bool pruneCompound = true, bool pruneShell = false, bool deriveFaces = false, bool typedArrays = false)
		{
			Obj3D r = null;
			if(NotNull(shape))
			{
				if(pruneCompound)
				{
					shape = PruneCompound(shape);
				}

				if(pruneShell)
				{
					shape = PruneShell(shape);
				}

				// Compounds are converted recursively, so nested compounds become nested Obj3D
				// components with the same options.
				if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_COMPOUND)
				{
					r = new Obj3D() { Name = "Compound" };
					foreach(var sh in GetSubShapes(shape))
					{
						r.AddComponent(CreateObj3D(sh, pruneCompound, pruneShell, deriveFaces, typedArrays));
					}

					if(typedArrays)
					{
						Obj3D_TypedList[] lists = new Obj3D_TypedList[] { new Obj3D_PointAr1(), new Obj3D_CurveAr1(), new Obj3D_Surfaces() };

						// Iterates backwards because matching components are removed from r while
						// the loop runs.
						for(int i = r.ComponentCount - 1; i >= 0; i--)
						{
							Obj3D_TypedList typedList;
							if(r[i] is Obj3D_Point)
							{
								typedList = lists[0];
							}
							else if(r[i] is Obj3D_Curve)
							{
								typedList = lists[1];
							}
							else if(r[i] is ISurface)
							{
								typedList = lists[2];
							}
							else
							{
								continue;
							}
							typedList.AddComponent(r[i]);
							r.Components.RemoveAt(i);
						}

						foreach(var typedList in lists)
						{
							List<Obj3D> list;
							var lsp = typedList as Obj3D_PointAr1; // Points are handled seperately!
							if(lsp != null)
							{
								list = new List<Obj3D>(lsp.Points);
							}
							else
							{
								list = typedList.Components;
							}

							// A list with fewer than two entries is not worth wrapping, so its
							// members go back into r directly.
							if(list.Count < 2)
							{
								foreach(var sub in list)
								{
									r.AddComponent(sub);
								}
							}
							else
							{
								r.AddComponent(typedList);
							}
						}
						// A compound reduced to a single component is replaced by that component.
						if(r.ComponentCount == 1)
						{
							r = r[0];
						}
					}
				}
				else
				{
					// Any other shape type, such as a compsolid, becomes a plain Obj3D.
					if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_SOLID)
					{
						r = new Obj3D_Solid();
					}
					else if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_SHELL)
					{
						r = new Obj3D_Shell();
					}
					else if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_FACE)
					{
						r = new Obj3D_Face();
					}
					else if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE)
					{
						r = new Obj3D_Wire();
					}
					else if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE)
					{
						r = new Obj3D_Edge();
					}
					else if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_VERTEX)
					{
						r = new Obj3D_Point();
					}
					else
					{
						r = new Obj3D();
					}
					r.Shape = shape;

					// Only solids and shells are rewrapped; other IFaces types keep their plain
					// wrapper.
					if(r is IFaces & deriveFaces)
					{
						Obj3D_Solid rs = r as Obj3D_Solid;
						if(rs != null)
						{
							r = new Obj3D_SolidWithFaces(rs);
						}
						else
						{
							Obj3D_Shell rh = r as Obj3D_Shell;
							if(rh != null)
							{
								r = new Obj3D_ShellWithFaces(rh);
							}
						}
					}
				}
			}

			return r;
		}

		public static bool IsValidShape(this TopoDS_Shape s)
		{
			if(IsNull(s))
			{
				return false;
			}

			// The second argument makes the analyzer also check geometry, not only topology.
			BRepCheck_Analyzer bca = new BRepCheck_Analyzer(s, true);
			var r = bca.IsValid();

			// The detailed per sub shape report is built only in debug mode because it walks every
			// sub shape again.
			if(TelneVex_State.DEBUG && !r) // Do some Analytics more expensive!
			{
				GetAnalyserResult(s, bca, true);
			}

			return r;
		}

		/// <summary>
		/// Gets the shape analysing result
		/// </summary>
		/// <returns>A Dictionary of Invalid Shapes as key and a List of BRepCheck_Status of the invalid shape.</returns>
		private static Dictionary<TopoDS_Shape, List<BRepCheck_Status>> GetAnalyserResult(TopoDS_Shape s, BRepCheck_Analyzer analyser, bool onlyInvalids)
		{
			// Try to print sub shapes statuses
			Dictionary<TopoDS_Shape, List<BRepCheck_Status>> res = new Dictionary<TopoDS_Shape, List<BRepCheck_Status>>();

			TopTools_IndexedMapOfShape map = new TopTools_IndexedMapOfShape();
			TopExp.TopExp.MapShapes(s, ref map);

			// Pharse over all sub shapes
			for(var i = new TopTools_IndexedMapOfShape_Iterator(map); i.More(); i.Next())
			{
				var sh = i.Value();

				BRepCheck_Result r = analyser.Result(sh);
				if(!r.IsNull())
				{
					var ls = r.Status();

					// Check for invalidity
					bool invalid = false;
					for(var j = new BRepCheck_ListOfStatus_Iterator(ls); j.More(); j.Next())
					{
						// A sub shape counts as invalid when any of its statuses is something
						// other than BRepCheck_NoError.
						invalid = invalid || j.Value() != BRepCheck_Status.BRepCheck_NoError;
					}

					// Add invalids or all
					if(!onlyInvalids | invalid)
					{
						res.Add(sh, ls.elementsAsList);
					}


				}

			}

			return res;
		}

		/// <summary>
		/// Tries to fix a shape and checks for validity after fixing
		/// </summary>
		/// <param name="s">The Shape</param>
		/// <param name="brepHistory">A history of changes</param>
		/// <returns>True if the Shape is valid</returns>
		public static bool FixAndCheck(ref TopoDS_Shape s, BRepTools_History brepHistory)
		{
			TopoDS_Shape initial = s;

			TopoDS_Shape res = initial;
			TopAbs_ShapeEnum initialType = initial.ShapeType();
			bool valid = IsValidShape(initial);

			if(!valid)
			{
				// use ShapeFix_Shape
				ShapeFix_Shape fixShape = new ShapeFix_Shape(initial);

				// The general ShapeFix_Shape repair runs first; closing wire gaps is tried only if
				// the shape is still invalid.
				if(fixShape.Perform())
				{
					res = fixShape.Shape();
					valid = IsValidShape(res);

					brepHistory.Merge(ConvertToHistory(fixShape, initial));
				}
			}

			if(!valid)
			{
				TopoDS_Shape wireFixInput = res;

				// Wire gap repair is attempted only when the original shape was a solid or a
				// shell.
				switch(initialType)
				{
					case TopAbs_ShapeEnum.TopAbs_SOLID:
					case TopAbs_ShapeEnum.TopAbs_SHELL:
						ShapeFix_Wireframe fixWF = new ShapeFix_Wireframe(wireFixInput);
						if(fixWF.FixWireGaps())
						{
							res = fixWF.Shape();
							valid = IsValidShape(res);

							brepHistory.Merge(ConvertToHistory(fixWF, wireFixInput));
						}
						break;
				}
			}

			TopAbs_ShapeEnum resultType = res.ShapeType();
			// A repair that changed the shape type is not accepted as it stands, because callers
			// expect the original type back.
			if(resultType != initialType)
			{
				if(resultType == TopAbs_ShapeEnum.TopAbs_COMPOUND)
				{
					// When the repair produced a compound, the first sub shape of the original
					// type is taken from it.
					TopExp_Explorer i = new TopExp_Explorer(res, initialType);
					while(i.More())
					{
						res = i.Current();
						break;
					}
				}

				// If no sub shape of the original type was found, every repair is discarded and
				// validity is checked again on the initial shape.
				if(res.ShapeType() != initialType)
				{
					res = initial;
				}

				valid = IsValidShape(res);
			}

			s = res;

			return valid;
		}

		/// <summary>
		/// Records in the history only the faces that the repair context marked as replaced or
		/// modified.
		/// </summary>
		private static BRepTools_History ConvertToHistory(ShapeFix_Root operation, TopoDS_Shape initial)
		{
			BRepTools_History hist = new BRepTools_History();

			ShapeBuild_ReShape rs = operation.Context();

			foreach(var f in DeriveFaces(initial, false))
			{
				if(rs.IsRecorded(f))
				{
					TopoDS_Shape res = new TopoDS_Shape();
					rs.Status(f, ref res, true);
					hist.AddModified(f, res);
				}
			}

			return hist;
		}

		#region Typed Sub Shape Access

		/// <summary>
		/// Derives faces from a shape.
		/// </summary>
		/// <param name="shape">The shape.</param>
		/// <param name="unique">If true all duplicates will be removed.</param>
		/// <returns>The faces in the shape.</returns>
		internal static List<TopoDS_Face> DeriveFaces(TopoDS_Shape shape, bool unique = false)
		{
			List<TopoDS_Face> res = new List<TopoDS_Face>();
			foreach(var f in DeriveTypedSubShapes(shape, TopAbs_ShapeEnum.TopAbs_FACE, unique))
			{
				res.Add(f.ToFace());
			}
			return res;
		}

		/// <summary>
		/// Derives edges from a shape.
		/// </summary>
		/// <param name="shape">The shape.</param>
		/// <param name="unique">If true all duplicates will be removed.</param>
		/// <returns>The edges in the shape.</returns>
		internal static List<TopoDS_Edge> DeriveEdges(this TopoDS_Shape shape, bool unique = false)
		{
			List<TopoDS_Edge> res = new List<TopoDS_Edge>();
			foreach(var e in DeriveTypedSubShapes(shape, TopAbs_ShapeEnum.TopAbs_EDGE, unique))
			{
				res.Add(e.ToEdge());
			}
			return res;
		}

		/// <summary>
		/// Derives vertices from a shape.
		/// </summary>
		/// <param name="shape">The shape.</param>
		/// <param name="unique">If true all duplicates will be removed.</param>
		/// <returns>The vertices in the shape.</returns>
		internal static List<TopoDS_Vertex> DeriveVertices(this TopoDS_Shape shape, bool unique = false)
		{
			List<TopoDS_Vertex> res = new List<TopoDS_Vertex>();
			foreach(var f in DeriveTypedSubShapes(shape, TopAbs_ShapeEnum.TopAbs_VERTEX, unique))
			{
				res.Add(f.ToVertex());
			}
			return res;
		}

		/// <summary>
		/// Wires are walked in connection order rather than by plain exploration; with unique the
		/// map keeps each sub shape once, while the explorer may return shared ones more than once.
		/// </summary>
		private static IEnumerable<TopoDS_Shape> DeriveTypedSubShapes(TopoDS_Shape shape, TopAbs_ShapeEnum shapeType, bool unique)
		{
			if(NotNull(shape))
			{
				if(shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE)
				{
					TopoDS_Wire w = shape.ToWire();

					if(shapeType == TopAbs_ShapeEnum.TopAbs_EDGE)
					{
						for(var i = new BRepTools_WireExplorer(w); i.More(); i.Next())
						{
							yield return i.Current();
						}
					}
					else if(shapeType == TopAbs_ShapeEnum.TopAbs_VERTEX)
					{
						// The wire explorer gives one vertex per edge, so the last vertex of the
						// wire is added separately after the loop.
						for(var i = new BRepTools_WireExplorer(w); i.More(); i.Next())
						{
							yield return i.CurrentVertex();
						}

						// https://dev.opencascade.org/content/iterating-vertices-wire-either-theway
						TopoDS_Vertex v1 = new TopoDS_Vertex();
						TopoDS_Vertex v2 = new TopoDS_Vertex();
						TopExp.TopExp.Vertices(w.ToWire(), ref v1, ref v2);

						yield return v2;
					}
				}
				else if(unique)
				{
					TopTools_IndexedMapOfShape map = new TopTools_IndexedMapOfShape();
					TopExp.TopExp.MapShapes(shape, shapeType, ref map);

					// The indexed map is 1 based.
					for(int i = 1; i <= map.Size(); i++)
					{
						yield return map.FindKey(i);
					}
				}
				else
				{
					for(var explorer = new TopExp_Explorer(shape, shapeType); explorer.More(); explorer.Next())
					{
						yield return explorer.Current();
					}
				}
			}
		}

		#endregion Typed Sub Shape Access

		#region Null Checks
		/// <summary>
		/// Treats both a null reference and an empty OCCT shape as null.
		/// </summary>
		public static bool IsNull(TopoDS_Shape s)
		{
			return s == null || s.IsNull();
		}

		public static bool NotNull(this TopoDS_Shape s)
		{
			return !IsNull(s);
		}
		#endregion Null Checks

		/// <summary>
		/// Gets the max tolerance of a subshape.
		/// </summary>
		public static bool GetToleranceMax(this TopoDS_Shape s, out double result)
		{
			// On a null shape result is double.MaxValue and the method returns false.
			if(NotNull(s))
			{
				ShapeAnalysis_ShapeTolerance st = new ShapeAnalysis_ShapeTolerance();
				st.InitTolerance();
				st.AddTolerance(s);
				result = st.GlobalTolerance(1); // Maximum of All Tolerances of the Shape and its subshapes
				return true;
			}
			result = double.MaxValue;
			return false;
		}

		/// <summary>
		/// Creates a degenerated edge from single vertex.
		/// </summary>
		internal static TopoDS_Edge CreateDegeneratedEdge(TopoDS_Vertex p)
		{
			BRep_Builder bb = new BRep_Builder();
			TopoDS_Edge e = new TopoDS_Edge();
			bb.MakeEdge(ref e);
			TopoDS_Shape eS = e;
			bb.Add(ref eS, p.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
			bb.Add(ref eS, p.Oriented(TopAbs_Orientation.TopAbs_REVERSED));
			bb.Degenerated(e, true);
			bb.UpdateEdge(e, Precision.Precision.Confusion());

			return e;
		}

		internal static void MinimizeTolerance(ref TopoDS_Shape shape)
		{
			if(NotNull(shape))
			{
				var sft = new ShapeFix_ShapeTolerance();
				// Caps every sub shape tolerance at 1e-6 before ShapeFix_Shape runs; the repair
				// may change the shape, so the ref is reassigned.
				sft.LimitTolerance(shape, 1e-6, 1e-6, TopAbs_ShapeEnum.TopAbs_SHAPE);
				var sfs = new ShapeFix_Shape(shape);
				sfs.Perform();
				shape = sfs.Shape();
			}
		}

		#region Triangulation

		/// <summary>
		/// Gets triangulations.
		/// </summary>
		/// <param name="s">The shape</param>
		public static IEnumerable<Poly_Triangulation> GetTriangulations(this TopoDS_Shape s)
		{
			if(NotNull(s))
			{
				foreach(var f in DeriveFaces(s))
				{
					// The location is required by the call but not used, so the mesh is returned
					// in the face's local coordinates.
					TopLoc_Location loc = new TopLoc_Location();
					var pt = BRep_Tool.Triangulation(f, ref loc);
					// Faces that have not been meshed have no triangulation and are skipped, so an
					// unmeshed shape yields nothing.
					if(pt != null && !pt.IsNull())
					{
						yield return pt;
					}
				}
			}
		}
		/// <summary>
		/// Gets a triangulation of the face.
		/// </summary>
		/// <param name="f">The face.</param>
		public static Poly_Triangulation GetTriangulation(TopoDS_Face f)
		{
			// Returns the first triangulation found for the face, or null when it has none.
			var enumerator = GetTriangulations(f).GetEnumerator();

			if(!enumerator.MoveNext())
			{
				return null;
			}

			return enumerator.Current;
		}
		#endregion Triangulation

		#region BoundingBox

		/// <summary>
		/// Checks for a zero bounding box.
		/// </summary>
		public static bool HasZeroBoundingBox(TopoDS_Shape s)
		{
			Bnd_Box box = new Bnd_Box();
			BRepBndLib.BRepBndLib.Add(s, ref box, false);
			// SquareExtent is the squared diagonal, so the threshold of 1e-6 is a diagonal of
			// 1e-3; for example a box of 1e-4 by 1e-4 by 0 has a squared diagonal of 2e-8 and
			// counts as zero.
			return box.SquareExtent() < 1e-6;
		}
		#endregion BoundingBox

		#region Creation
		/// <summary>
		/// Creates a wire from curves.
		/// </summary>
		public static TopoDS_Wire MakeWire(IEnumerable<TopoDS_Shape> curves)
		{
			BRepBuilderAPI_MakeWire mw = new BRepBuilderAPI_MakeWire();
			foreach(TopoDS_Shape s in curves)
			{
				// Shapes that are neither edges nor wires are ignored.
				if(s.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE)
				{
					mw.Add(s.ToEdge());
				}
				else if(s.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE)
				{
					mw.Add(s.ToWire());
				}
			}

			var e = mw.Error();
			if(e == BRepBuilderAPI_WireError.BRepBuilderAPI_WireDone)
			{
				return mw.Wire();
			}
			else
			{
				// Fails when the pieces do not join, for example when edges are disconnected or
				// the input is empty.
				throw new Exception(e.ToString() + " Error when building wire.");
			}
		}

		/// <summary>
		/// Creates an egde from a curve.
		/// </summary>
		public static TopoDS_Edge MakeEdge(Geom_Curve c)
		{
			return MakeEdge(new BRepBuilderAPI_MakeEdge(c));
		}

		/// <summary>
		/// Creates an egde from a curve 2D and a surface it is defined on.
		/// </summary>
		public static TopoDS_Edge MakeEdge(Geom2d_Curve c, Geom_Surface s)
		{
			return MakeEdge(new BRepBuilderAPI_MakeEdge(c, s));
		}

		/// <summary>
		/// Creates a line egde from two points.
		/// </summary>
		public static TopoDS_Edge MakeEdge(gp_Pnt p1, gp_Pnt p2)
		{
			return MakeEdge(new BRepBuilderAPI_MakeEdge(p1, p2));
		}

		/// <summary>
		/// Creates an egde from an analytical circle.
		/// </summary>
		public static TopoDS_Edge MakeEdge(gp_Circ c)
		{
			return MakeEdge(new BRepBuilderAPI_MakeEdge(c));
		}

		/// <summary>
		/// Throws if OCCT could not build the edge, so callers never receive an unfinished edge.
		/// </summary>
		private static TopoDS_Edge MakeEdge(BRepBuilderAPI_MakeEdge ME)
		{
			if(!ME.IsDone())
			{
				throw new Exception("Creating an edge failed. Error: " + ME.Error().ToString());
			}

			return ME.Edge();
		}
		#endregion Creation

		#region Edge
		/// <summary>
		/// Gets the curve of an edge.
		/// </summary>
		/// <param name="e">The edge.</param>
		/// <param name="trimmed">If true The curve will limited by the edges first and last parameter.</param>
		public static Geom_Curve GetCurve(TopoDS_Edge e, bool trimmed)
		{
			if(NotNull(e))
			{
				double first = 0; double last = 0;
				var curve = BRep_Tool.Curve(e, ref first, ref last);

				if(!trimmed)
				{
					return curve;
				}

				// Trimming limits the curve to the edge's parameter range, because the underlying
				// curve may extend beyond the edge.
				return new Geom_TrimmedCurve(curve, first, last);
			}

			return null;
		}

		/// <summary>
		/// Extends a curve to a point
		/// </summary>
		/// <param name="e">The edge.</param>
		/// <param name="p">The point.</param>
		/// <param name="continuity">The continuity to apply.</param>
		/// <param name="after">If true the point is expected to be after the curve.</param>
		public static TopoDS_Edge ExtendToPoint(TopoDS_Edge e, gp_Pnt p, int continuity, bool after)
		{
			if(IsNull(e))
			{
				return null;
			}

			// The curve is always trimmed here, so it can be extended at the chosen end; the
			// kernel hands the extended curve back through the reference, and the new edge is
			// built from that.
			Geom_BoundedCurve tc = Geom_TrimmedCurve.DownCast(GetCurve(e, true));
			GeomLib.GeomLib.ExtendCurveToPoint(ref tc, p, continuity, after);
			return MakeEdge(tc);
		}

		private static bool GetAdaptor(TopoDS_Edge e, out BRepAdaptor_Curve adaptor)
		{
			adaptor = NotNull(e) ? new BRepAdaptor_Curve(e) : null;
			return adaptor != null;
		}

		/// <summary>
		/// Gets the curve type of an edge.
		/// </summary>
		/// <param name="e">The egde.</param>
		/// <param name="ct">(out) the type.</param>
		/// <returns>True if type could be determined</returns>
		public static bool GetCurveType(TopoDS_Edge e, out GeomAbs_CurveType ct)
		{
			bool r = GetAdaptor(e, out BRepAdaptor_Curve adaptor);
			ct = r ? adaptor.GetCurveType() : GeomAbs_CurveType.GeomAbs_OtherCurve;
			return r;
		}

		/// <summary>
		/// Checks for a BSpline curve.
		/// </summary>
		public static bool IsBSpline(TopoDS_Edge e)
		{
			return GetCurveType(e, out GeomAbs_CurveType ct) && ct == GeomAbs_CurveType.GeomAbs_BSplineCurve;
		}

		/// <summary>
		/// Checks for an offset curve.
		/// </summary>
		public static bool IsOffsetCurve(TopoDS_Edge e)
		{
			return GetCurveType(e, out GeomAbs_CurveType ct) && ct == GeomAbs_CurveType.GeomAbs_OffsetCurve;
		}

		/// <summary>
		/// Converts an edge to a BSpline Curve.
		/// </summary>
		public static TopoDS_Edge ConvertToBSpline(TopoDS_Edge e)
		{
			return MakeEdge(GeomConvert.GeomConvert.CurveToBSplineCurve(GetCurve(e, true)));
		}
		#endregion Edge

		#region Object3D

		/// <summary>
		/// Creates an Obj3DContainer containing the instances and instances of instances of the object and its components.
		/// </summary>
		/// <param name="o">The object.</param>
		public static Obj3DContainer GetWithInstances(Obj3D o)
		{
			// An object without components is treated as a list holding only itself.
			var res = o.HasComponents() ? new List<Obj3D>(o.Components) : new List<Obj3D> { o };

			// The count is taken before the loop, so only instances of the starting objects are
			// added and appended entries are not expanded again.
			for(int l = res.Count, i = 0; i < l; i++)
			{
				res.AddRange(res[i].GetInstances(false).Components);
			}

			return new Obj3DContainer { Components = res };
		}

		#endregion

	}
}
