// Stand-in for OpenCASCADE's BRepBndLib package (.NET binding): the box of the held data: every
// vertex point, points along edge curves and on naturally bounded faces, and every triangulation
// node, placed by location.
using System;
using System.Linq;
using Bnd;
using BRep;
using TopAbs;
using TopExp;
using TopLoc;
using TopoDS;

namespace BRepBndLib
{
    public static partial class BRepBndLib
    {
        public static void Add(TopoDS_Shape s, ref Bnd_Box box, bool useTriangulation = true)
        {
            if (box == null) box = new Bnd_Box();
            if (s == null || s.IsNull()) return;
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_VERTEX); ex.More(); ex.Next())
                box.Add(BRep_Tool.Pnt(TopoDS.TopoDS.Vertex(ex.Current())));
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_EDGE); ex.More(); ex.Next())
                foreach (var p in BRepGProp.BRepGProp.StandIn_EdgePoints(TopoDS.TopoDS.Edge(ex.Current()))) box.Add(p);
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next())
            {   // a face bounded by its surface's own limits: points of that surface
                var f = TopoDS.TopoDS.Face(ex.Current());
                var g = BRep_Tool.Surface(f);
                if (g == null || !BRep_Tool.NaturalRestriction(f)) continue;
                double u1 = 0, u2 = 0, v1 = 0, v2 = 0;
                g.Bounds(ref u1, ref u2, ref v1, ref v2);
                if (new[] { u1, u2, v1, v2 }.Any(x => Math.Abs(x) >= 1e100)) continue;
                for (int i = 0; i <= 8; i++) for (int j = 0; j <= 8; j++) box.Add(g.Value(u1 + (u2 - u1) * i / 8, v1 + (v2 - v1) * j / 8));
            }
            if (!useTriangulation) return;
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next())
            {
                var loc = new TopLoc_Location();
                var t = BRep_Tool.Triangulation(TopoDS.TopoDS.Face(ex.Current()), ref loc);
                if (t == null) continue;
                for (int i = 1; i <= t.NbNodes(); i++) box.Add(loc.IsIdentity() ? t.Node(i) : t.Node(i).Transformed(loc.Transformation()));
            }
        }
    }
}
