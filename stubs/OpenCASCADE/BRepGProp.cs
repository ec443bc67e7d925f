// Stand-in for OpenCASCADE's BRepGProp package (.NET binding): properties from held data only:
// lengths along polylines through curve points, areas of the planar polygons of the outer wires and
// of the grids of curved faces (OCCExt_Meshing.Grid), volumes of the solids those triangles enclose.
using System.Collections.Generic;
using System.Linq;
using BRep;
using BRepTools;
using GeomAbs;
using GeomAdaptor;
using gp;
using GProp;
using TopAbs;
using TopExp;
using TopoDS;

namespace BRepGProp
{
    public static partial class BRepGProp
    {
        /// <summary>Points along the edge in its orientation: the curve sampled (its two ends for a line), else the vertices.</summary>
        internal static List<gp_Pnt> StandIn_EdgePoints(TopoDS_Edge e)
        {
            var pts = new List<gp_Pnt>();
            if (BRep_Tool.Degenerated(e)) return pts;
            double f = 0, l = 0;
            var c = BRep_Tool.Curve(e, ref f, ref l);
            if (c != null)
            {
                int n = GeomAdaptor_Curve.StandIn_CurveType(c) == GeomAbs_CurveType.GeomAbs_Line ? 1 : 64;
                for (int i = 0; i <= n; i++) pts.Add(c.Value(f + (l - f) * i / n));
            }
            else
            {
                var v1 = TopExp.TopExp.FirstVertex(e); var v2 = TopExp.TopExp.LastVertex(e);
                if (!v1.IsNull()) pts.Add(BRep_Tool.Pnt(v1));
                if (!v2.IsNull()) pts.Add(BRep_Tool.Pnt(v2));
            }
            if (e.Orientation() == TopAbs_Orientation.TopAbs_REVERSED) pts.Reverse();
            return pts;
        }

        /// <summary>The closed polygon of the face's outer wire, in the face's orientation (the wire is seen through the face).</summary>
        internal static List<gp_Pnt> StandIn_FacePolygon(TopoDS_Face f)
        {
            var pts = new List<gp_Pnt>();
            var w = BRepTools.BRepTools.OuterWire(f);
            for (var ex = new BRepTools_WireExplorer(w); ex.More(); ex.Next())
            {
                var ep = StandIn_EdgePoints(ex.Current());
                pts.AddRange(ep.Take(ep.Count - 1));
            }
            return pts;
        }

        /// <summary>The triangles of a curved face's grid (OCCExt_Meshing.Grid) placed by the face's location; null for a face without one.</summary>
        internal static List<gp_Pnt[]> StandIn_Grid(TopoDS_Face f)
        {
            var grid = OCCExt.OCCExt_Meshing.Grid(f);
            if (grid == null) return null;
            var t = f.Location().Transformation();
            return Enumerable.Range(1, grid.NbTriangles()).Select(grid.Triangle)
                .Select(tr => new[] { 1, 2, 3 }.Select(k => grid.Node(tr.Value(k)).Transformed(t)).ToArray()).ToList();
        }

        /// <summary>The face's triangles in its orientation: its grid, else the fan of its outer polygon.</summary>
        internal static List<gp_Pnt[]> StandIn_Triangles(TopoDS_Face f)
        {
            var grid = StandIn_Grid(f);
            if (grid != null) return grid;
            var p = StandIn_FacePolygon(f);
            return Enumerable.Range(2, System.Math.Max(0, p.Count - 2)).Select(i => new[] { p[0], p[i - 1], p[i] }).ToList();
        }

        /// <summary>The sub-shapes of the type, as the explorer finds them.</summary>
        internal static IEnumerable<TopoDS_Shape> StandIn_All(TopoDS_Shape s, TopAbs_ShapeEnum t)
        {
            for (var ex = new TopExp_Explorer(s, t); ex.More(); ex.Next()) yield return ex.Current();
        }

        public static void LinearProperties(TopoDS_Shape s, ref GProp_GProps props)
        {
            if (props == null) props = new GProp_GProps();
            foreach (var e in StandIn_All(s, TopAbs_ShapeEnum.TopAbs_EDGE))
            {
                var p = StandIn_EdgePoints(TopoDS.TopoDS.Edge(e));
                for (int i = 1; i < p.Count; i++) props.StandIn_AddSimplex(p[i - 1].Distance(p[i]), p[i - 1], p[i]);
            }
        }

        public static void SurfaceProperties(TopoDS_Shape s, ref GProp_GProps props)
        {
            if (props == null) props = new GProp_GProps();
            foreach (var f in StandIn_All(s, TopAbs_ShapeEnum.TopAbs_FACE))
            {
                var grid = StandIn_Grid(TopoDS.TopoDS.Face(f));
                if (grid != null)
                {
                    foreach (var t in grid) props.StandIn_AddSimplex(new gp_Vec(t[0], t[1]).Crossed(new gp_Vec(t[0], t[2])).Magnitude() / 2, t);
                    continue;
                }
                var p = StandIn_FacePolygon(TopoDS.TopoDS.Face(f));
                var n = BRepBuilderAPI.StandIn_Make.Newell(p);
                double len = n.Modulus();
                if (p.Count < 3 || len == 0) continue;
                for (int i = 2; i < p.Count; i++)
                {
                    var cr = new gp_Vec(p[0], p[i - 1]).Crossed(new gp_Vec(p[0], p[i]));
                    double signedArea = (cr.X() * n.X() + cr.Y() * n.Y() + cr.Z() * n.Z()) / len / 2;
                    props.StandIn_AddSimplex(signedArea, p[0], p[i - 1], p[i]);
                }
            }
        }

        public static void VolumeProperties(TopoDS_Shape s, ref GProp_GProps props)
        {
            if (props == null) props = new GProp_GProps();
            gp_Pnt o = null;
            foreach (var f in StandIn_All(s, TopAbs_ShapeEnum.TopAbs_FACE))
                foreach (var t in StandIn_Triangles(TopoDS.TopoDS.Face(f)))
                {
                    if (o == null) o = t[0];
                    var a = new gp_Vec(o, t[0]); var b = new gp_Vec(o, t[1]); var c = new gp_Vec(o, t[2]);
                    var bc = b.Crossed(c);
                    props.StandIn_AddSimplex((a.X() * bc.X() + a.Y() * bc.Y() + a.Z() * bc.Z()) / 6, o, t[0], t[1], t[2]);
                }
        }
    }
}
