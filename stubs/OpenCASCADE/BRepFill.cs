// Stand-in for OpenCASCADE's BRepFill package (.NET binding): Shell rules a face between each pair of
// corresponding edges of the two wires (walked in order), bounded by the two edges and the straight
// edges joining their ends, shared by neighbouring faces: planar where the four ends lie in a plane,
// else on the surface ruled between the edges' points. Wires of unequal edge counts give a compound of the two.
using System;
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRepBuilderAPI;
using BRepTools;
using Geom;
using gp;
using TopExp;
using TopoDS;

namespace BRepFill
{
    public enum BRepFill_TypeOfContact { BRepFill_NoContact, BRepFill_Contact, BRepFill_ContactOnBorder }

    public static partial class BRepFill
    {
        public static TopoDS_Shape Shell(TopoDS_Wire w1, TopoDS_Wire w2)
        {
            var e1 = StandIn_Edges(w1); var e2 = StandIn_Edges(w2);
            if (e1.Count == 0 || e1.Count != e2.Count) return StandIn_Result.Compound(w1, w2);
            var rungs = new List<(TopoDS_Vertex, TopoDS_Vertex, TopoDS_Edge)>();
            // the straight edge from a to b, made once (none where they meet)
            TopoDS_Edge Rung(TopoDS_Vertex a, TopoDS_Vertex b)
            {
                var r = rungs.Find(x => x.Item1.IsSame(a) && x.Item2.IsSame(b));
                if (r.Item3 != null) return r.Item3;
                var mk = new BRepBuilderAPI_MakeEdge(a, b);
                rungs.Add((a, b, mk.IsDone() ? mk.Edge() : null));
                return rungs.Last().Item3;
            }
            var faces = new List<TopoDS_Face>();
            for (int i = 0; i < e1.Count; i++)
            {
                TopoDS_Edge a = e1[i], c = e2[i];
                var start = Rung(TopExp.TopExp.FirstVertex(a, true), TopExp.TopExp.FirstVertex(c, true));
                var end = Rung(TopExp.TopExp.LastVertex(a, true), TopExp.TopExp.LastVertex(c, true));
                var wire = StandIn_Make.Wire(new[] { a, end, (TopoDS_Edge)c.Reversed(), (TopoDS_Edge)start?.Reversed() }.Where(e => e != null));
                var planar = new BRepBuilderAPI_MakeFace(wire, true);
                if (planar.IsDone()) { faces.Add(planar.Face()); continue; }
                List<gp_Pnt> p = BRepGProp.BRepGProp.StandIn_EdgePoints(a), q = BRepGProp.BRepGProp.StandIn_EdgePoints(c);
                int n = Math.Max(p.Count, q.Count);
                // the point a fraction j/(n-1) along the sampled points
                double[] At(List<gp_Pnt> pts, int j) { double t = (double)j * (pts.Count - 1) / (n - 1); int k = Math.Min((int)t, pts.Count - 2); return StandIn_Geom.Lerp(StandIn_Geom.P(pts[k]), StandIn_Geom.P(pts[k + 1]), t - k); }
                var g = new double[2, n][];
                for (int j = 0; j < n; j++) { g[0, j] = At(p, j); g[1, j] = At(q, j); }
                faces.Add(StandIn_Make.Face(Geom_BSplineSurface.StandIn_Linear(g, new double[] { 0, 1 }, StandIn_Geom.Uniform(0, 1, n)), new[] { wire }));
            }
            return BRepPrimAPI.StandIn_Prim.Shell(faces);
        }

        /// <summary>The wire's edges in walking order, each as walked.</summary>
        static List<TopoDS_Edge> StandIn_Edges(TopoDS_Wire w)
        {
            var l = new List<TopoDS_Edge>();
            for (var ex = new BRepTools_WireExplorer(w); ex.More(); ex.Next()) l.Add(ex.Current());
            return l;
        }
    }
}
