// Stand-in for OpenCASCADE's BRepBuilderAPI_Sewing (.NET binding): the faces of the added shapes go
// into one shell (one face stays that face; no face: the added shapes as they are, one shape or a
// compound). Vertices within the tolerance become one, edges with the same end vertices whose middles
// meet within the tolerance become one edge, and the faces are turned to agree along their shared
// edges. The reshape context's history records each face rebuilt on shared edges.
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRep;
using BRepTools;
using static BRepGProp.BRepGProp;
using gp;
using TopAbs;
using TopoDS;

namespace BRepBuilderAPI
{
    public partial class BRepBuilderAPI_Sewing : Standard.Standard_Transient
    {
        readonly double tolerance;
        readonly List<TopoDS_Shape> shapes = new List<TopoDS_Shape>();
        TopoDS_Shape sewed = new TopoDS_Shape();
        readonly BRepTools_ReShape context = new BRepTools_ReShape();

        public BRepBuilderAPI_Sewing(double tolerance = 1e-6, bool option1 = true, bool option2 = true, bool option3 = true, bool option4 = false) { this.tolerance = tolerance; }
        public void Add(TopoDS_Shape s) => shapes.Add(s);
        public TopoDS_Shape SewedShape() => sewed;
        public BRepTools_ReShape GetContext() => context;

        /// <summary>A shared edge: its forward view, the vertices it runs between and the middle of its points.</summary>
        class StandIn_Shared { internal TopoDS_Edge Edge; internal TopoDS_Vertex V1, V2; internal gp_Pnt Mid; }

        public void Perform()
        {
            context.History().Clear();
            var faces = shapes.Where(s => s != null && !s.IsNull()).SelectMany(s => StandIn_All(s, TopAbs_ShapeEnum.TopAbs_FACE)).Select(TopoDS.TopoDS.Face).ToList();
            if (faces.Count < 2) { sewed = StandIn_Result.Compound(faces.Count == 1 ? faces.Cast<TopoDS_Shape>() : shapes); return; }
            var vertices = new List<TopoDS_Vertex>();
            TopoDS_Vertex Merged(TopoDS_Vertex v)
            {
                var p = BRep_Tool.Pnt(v);
                var m = vertices.Find(x => x.IsSame(v) || BRep_Tool.Pnt(x).Distance(p) <= tolerance);
                if (m == null) vertices.Add(m = TopoDS.TopoDS.Vertex(v.Oriented(TopAbs_Orientation.TopAbs_FORWARD)));
                return m;
            }
            var shared = new List<StandIn_Shared>();
            var seen = new List<(TopoDS_Edge, StandIn_Shared, bool)>();
            // an edge as it is used: the shared edge it becomes, and whether it runs against that edge
            (StandIn_Shared, bool) Share(TopoDS_Edge e)
            {
                var f = TopoDS.TopoDS.Edge(e.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
                int k = seen.FindIndex(x => x.Item1.IsSame(f));
                if (k < 0)
                {
                    TopoDS_Vertex v1 = Merged(TopExp.TopExp.FirstVertex(f)), v2 = Merged(TopExp.TopExp.LastVertex(f));
                    var pts = StandIn_EdgePoints(f);
                    var mid = new gp_Pnt(pts.Aggregate(new gp_XYZ(), (a, p) => a.Added(p.XYZ())).Divided(System.Math.Max(pts.Count, 1)));
                    var m = BRep_Tool.Degenerated(f) ? null : shared.Find(x => (x.V1.IsSame(v1) && x.V2.IsSame(v2) || x.V1.IsSame(v2) && x.V2.IsSame(v1)) && x.Mid.Distance(mid) <= tolerance);
                    if (m == null) shared.Add(m = new StandIn_Shared { Edge = StandIn_Make.ReplaceVertices(f, v1, v2), V1 = v1, V2 = v2, Mid = mid });
                    seen.Add((f, m, !m.V1.IsSame(v1)));
                    k = seen.Count - 1;
                }
                return (seen[k].Item2, seen[k].Item3 != (e.Orientation() == TopAbs_Orientation.TopAbs_REVERSED));
            }
            // each face's uses of shared edges: +1 along the edge, -1 against it (seen through the face's orientation)
            var uses = faces.Select(f => StandIn_All(f, TopAbs_ShapeEnum.TopAbs_EDGE).Select(e => Share(TopoDS.TopoDS.Edge(e))).Select(u => (u.Item1, u.Item2 ? -1 : 1)).ToList()).ToList();
            // turn the faces so that a shared edge runs one way in one face and the other way in the next
            var turn = new int[faces.Count];
            for (int start = 0; start < faces.Count; start++)
            {
                if (turn[start] != 0) continue;
                turn[start] = 1;
                var todo = new Queue<int>(new[] { start });
                while (todo.Count > 0)
                {
                    int i = todo.Dequeue();
                    foreach (var (s, d) in uses[i])
                        for (int j = 0; j < faces.Count; j++)
                            if (turn[j] == 0 && uses[j].Any(u => u.Item1 == s)) { turn[j] = -d * uses[j].First(u => u.Item1 == s).Item2 * turn[i]; todo.Enqueue(j); }
                }
            }
            var sewn = new List<TopoDS_Face>();
            for (int i = 0; i < faces.Count; i++)
            {
                var face = StandIn_Rebuilt(faces[i], e => { var (s, rev) = Share(e); return rev ? TopoDS.TopoDS.Edge(s.Edge.Reversed()) : s.Edge; });
                if (!face.IsSame(faces[i])) context.History().AddModified(faces[i], face);
                sewn.Add(turn[i] < 0 ? (TopoDS_Face)face.Reversed() : face);
            }
            sewed = BRepPrimAPI.StandIn_Prim.Shell(sewn);
        }

        /// <summary>The face itself when each of its edges maps to itself, else a new face on its surface whose wires hold the mapped edges.</summary>
        static TopoDS_Face StandIn_Rebuilt(TopoDS_Face face, System.Func<TopoDS_Edge, TopoDS_Edge> map)
        {
            var f = TopoDS.TopoDS.Face(face.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
            var wires = new List<(TopoDS_Shape, List<TopoDS_Edge>)>();
            bool same = true;
            for (var w = new TopoDS_Iterator(f); w.More(); w.Next())
            {
                var edges = new List<TopoDS_Edge>();
                for (var x = new TopoDS_Iterator(w.Value()); x.More(); x.Next())
                {
                    var e = TopoDS.TopoDS.Edge(x.Value());
                    edges.Add(map(e));
                    same &= edges.Last().IsEqual(e);
                }
                wires.Add((w.Value(), edges));
            }
            if (same) return face;
            var b = new BRep_Builder();
            TopoDS_Shape nf = f.EmptyCopied();
            foreach (var (w, edges) in wires)
            {
                TopoDS_Shape nw = w.EmptyCopied();
                foreach (var e in edges) b.Add(ref nw, e);
                b.Add(ref nf, nw);
            }
            return TopoDS.TopoDS.Face(nf.Oriented(face.Orientation()));
        }
    }
}
