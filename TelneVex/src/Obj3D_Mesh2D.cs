/*
 * Shows a triangle mesh taken from a mesh data source and converts it to a face triangulation for
 * export. SetData creates the mesh presentation and its drawer; the colour, material,
 * transparency, highlight and width overrides all write drawer attributes and then recompute the
 * presentation. Export uses PrepareForExport and ClearAfterExport as a pair: the first sets Shape
 * to a face carrying the mesh's triangulation, the second removes it again.
 */
using Graphic3d;
using BRep;
using BRepBuilderAPI;
using gp;
using MeshVS;
using Poly;
using Prs3d;
using Quantity;
using TColgp;
using TColStd;
using TopoDS;
using XSDRAWSTL;
using TelneVex.Operations;

namespace TelneVex
{
	public class Obj3D_Mesh2D : Obj3D
	{
		/// <summary>
		/// Keys of the drawer attributes set below; each is passed to the drawer's SetBoolean,
		/// SetColor, SetDouble or SetMaterial.
		/// </summary>
		private const int DrawerInteriorColor = 1;
		private const int DrawerBackInteriorColor = 2;
		private const int DrawerEdgeColor = 3;
		private const int DrawerEdgeWidth = 5;
		private const int DrawerFrontMaterial = 7;
		private const int DrawerBeamColor = 11;
		private const int DrawerDisplayNodes = 34;
		private const int DrawerShowEdges = 36;

		/// <summary>
		/// Mesh display modes, chosen by ConvertDisplayMode.
		/// </summary>
		private const int MeshWireFrameMode = 1;
		private const int MeshShadingMode = 2;

		private MeshVS_Mesh mesh = null;
		private MeshVS_Drawer _drawer = null;
		private bool disposed;

		protected override void DoCopyShape(Obj3D fromObj, BRepBuilderAPI_Copy copyBuilder)
		{
			base.DoCopyShape(fromObj, copyBuilder);

			if (fromObj.AisObject != null)
			{
				// The copy gets its own mesh presentation built on the source's data source.
				SetData(MeshVS_Mesh.DownCast(fromObj.AisObject).GetDataSource());
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (mesh != null)
					{
						mesh.Dispose();
						mesh = null;
					}
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}
		
		//Only for internal use
		internal bool PrepareForExport()
		{
			// The three points span a triangle in the x = 0 plane. The face built on it only
			// carries the triangulation attached below.
			gp_Pnt n0 = new gp_Pnt(0.0, 0.0, 0.0);
			gp_Pnt n1 = new gp_Pnt(0.0, 0.0, 1.0);
			gp_Pnt n2 = new gp_Pnt(0.0, 1.0, 0.0);
			TopoDS_Edge e1 = Topology.MakeEdge(n0, n1);
			TopoDS_Edge e2 = Topology.MakeEdge(n1, n2);
			TopoDS_Edge e3 = Topology.MakeEdge(n0, n2);
			BRepBuilderAPI_MakeFace mkF = new BRepBuilderAPI_MakeFace(new BRepBuilderAPI_MakeWire(e1, e2, e3).Wire());
			TopoDS_Face f = mkF.Face();
			Poly_Triangulation pt = GetTriangulation();

			// A failed conversion returns false before Shape is touched.
			if (pt == null) return false;
			// Any existing triangulation is removed before the mesh's triangulation is attached.
			BRepTools.BRepTools.Clean(f);
			BRep_Builder bldr = new BRep_Builder();
			bldr.UpdateFace(f, pt);
			bldr.Dispose();
			Shape = f;

			return true;
		}

		//Only for internal use
		internal void ClearAfterExport()
		{
			// Must follow a successful PrepareForExport, since it disposes Shape and sets it to
			// null.
			BRepTools.BRepTools.Clean(Shape);
			Shape.Dispose();
			Shape = null;
		}

		private Poly_Triangulation GetTriangulation()
		{
			XSDRAWSTL_DataSource ds = XSDRAWSTL_DataSource.DownCast(MeshVS_Mesh.DownCast(AisObject).GetDataSource());
			TColStd_PackedMapOfInteger nodesMap = ds.GetAllNodes();
			TColStd_PackedMapOfInteger elementsMap = ds.GetAllElements();

			// Node and element ids are walked from the smallest to the largest mapped id, and each
			// id in between must be retrievable, or the method returns null.
			int iLower = nodesMap.GetMinimalMapped();
			int iUpper = nodesMap.GetMaximalMapped();
			int jLower = elementsMap.GetMinimalMapped();
			int jUpper = elementsMap.GetMaximalMapped();

			TColgp_Array1OfPnt nodes = new TColgp_Array1OfPnt(iLower, iUpper);
			Poly_Array1OfTriangle triangles = new Poly_Array1OfTriangle(jLower, jUpper);

			// The object's transformation is baked into the node coordinates, so the triangulation
			// is in world placement.
			gp_Trsf gpTr = Transformation == null ? new gp_Trsf() : Transformation.Geom_Transformation.Trsf();

			for (int i = iLower; i <= iUpper; i++)
			{
				TColStd_Array1OfReal nCoords = new TColStd_Array1OfReal(1, 3);
				int nbNodes = 0;
				MeshVS_EntityType type = MeshVS_EntityType.MeshVS_ET_NONE;

				if (!ds.GetGeom(i, false, ref nCoords, ref nbNodes, ref type)) return null;
				double[] coords = new double[3];

				for(int j = 0; j < 3; j++)
				{
					// Only the first three coordinates of each node and the first three node ids
					// of each element are read, so every element is taken as a triangle.
					coords[j] = nCoords.Value(j + 1);
				}

				nodes.SetValue(i, new gp_Pnt(coords[0], coords[1], coords[2]).Transformed(gpTr));
			}
		
			for (int i = jLower; i <= jUpper; i++)
			{
				TColStd_Array1OfInteger nodes_elem = new TColStd_Array1OfInteger(1, 3);
				int maxNode = 0;
				if (!ds.GetNodesByElement(i, ref nodes_elem, ref maxNode)) return null;
				int[] nodeIndices = new int[3];

				for(int j = 0; j < 3; j++)
				{
					nodeIndices[j] = nodes_elem.Value(j + 1);
				}

				triangles.SetValue(i, new Poly_Triangle(nodeIndices[0], nodeIndices[1], nodeIndices[2]));
			}

			return new Poly_Triangulation(nodes, triangles);
		}

		internal void SetData(MeshVS_DataSource aDS)
		{
			mesh = new MeshVS_Mesh();
			AisObject = mesh;
			mesh.SetDataSource(aDS);
			mesh.AddBuilder(new MeshVS_MeshPrsBuilder(mesh), true);
			mesh.SetMeshSelMethod(MeshVS_MeshSelectionMethod.MeshVS_MSM_PRECISE);

			// The drawer is stored before SetColorOfThis runs, because the colour override writes
			// to it.
			_drawer = mesh.GetDrawer();
			_drawer.SetBoolean(DrawerDisplayNodes, false);
			// Edges are shown only in shaded-and-wireframe mode.
			_drawer.SetBoolean(DrawerShowEdges, displayMode == DisplayMode.ShadedAndWireframe);
			_drawer.SetMaterial(DrawerFrontMaterial, new Graphic3d_MaterialAspect(Graphic3d_NameOfMaterial.Graphic3d_NOM_DEFAULT));
			
			SetColorOfThis(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_ANTIQUEWHITE2));
			mesh.SetTransparency(0.8);		
			mesh.SetDisplayMode(MeshShadingMode);
			mesh.SetAutoHilight(true);
			mesh.DynamicHilightAttributes().SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_RED));
			mesh.DynamicHilightAttributes().SetZLayer(0);
		}
		
		protected override int ConvertDisplayMode(DisplayMode displayMode)
		{
			return displayMode == DisplayMode.Wireframe ?	MeshWireFrameMode : MeshShadingMode;
		}

		protected override void DoSetColorOfThis(Quantity_Color c)
		{
			if (mesh != null)
			{
				if (c != null)
				{
					mesh.SetColor(c);
					_drawer.SetColor(DrawerBackInteriorColor, c);
					_drawer.SetColor(DrawerBeamColor, c);
					// In shaded-and-wireframe mode edges are drawn black; otherwise they take the
					// object's colour.
					_drawer.SetColor(DrawerEdgeColor, displayMode == DisplayMode.ShadedAndWireframe ? new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLACK) : c);
					_drawer.SetColor(DrawerInteriorColor, c);
					UpdateMaterialAspect();
				}
				else
				{
					// A null colour removes the colour override instead of setting one.
					mesh.UnsetColor();
					RecomputePresentationOfThis();
				}
			}
		}
		
		protected override void DoSetMaterialOfThis(NameOfMaterial material)
		{
			if (mesh != null)
			{
				Graphic3d_MaterialAspect m = new Graphic3d_MaterialAspect((Graphic3d_NameOfMaterial)material);

				// The current colour, if any, and the current transparency are folded into the
				// material, so a material change keeps them.
				if (GetColor() != null)
				{
					m.SetColor(GetColor());
				}

				m.SetTransparency((float)GetTransparency());
				_drawer.SetMaterial(DrawerFrontMaterial, m);
				RecomputePresentationOfThis();
			}
		}

		private void UpdateMaterialAspect()
		{
			DoSetMaterialOfThis(material);
		}
	
		protected override void  DoSetTransparencyOfThis(float t)
		{
			base.DoSetTransparencyOfThis(t);
			UpdateMaterialAspect();
		}

		protected override void DoHighlightOfThis(bool enableHighlight, Prs3d_Drawer style)
		{
			// Edges appear while highlighted or in any mode other than plain shaded; their colour
			// is the highlight style's, black in shaded-and-wireframe, or the object's colour.
			var enableEdgeHighlight = enableHighlight ||  displayMode != DisplayMode.Shaded;
			var edgeColor = enableHighlight ? style.Color() : displayMode == DisplayMode.ShadedAndWireframe ? new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLACK) : color;
			_drawer.SetBoolean(DrawerShowEdges, enableEdgeHighlight);
			_drawer.SetColor(DrawerEdgeColor, edgeColor);
			RecomputePresentationOfThis();
		}
		
		protected override void SetCurveWidthOfThis(double width)
		{
			_drawer.SetDouble(DrawerEdgeWidth, width);
			RecomputePresentationOfThis();
		}
		
		/// <summary>
		/// The mesh comes from its data source, so new triangulation settings never require
		/// remeshing.
		/// </summary>
		protected override bool NeedsRetriangulation(TriangulationParameters newParameters) { return false; }
	}
}
