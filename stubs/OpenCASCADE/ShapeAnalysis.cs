// Stand-in for OpenCASCADE's ShapeAnalysis package (.NET binding): tolerances are read from the held
// data; ConnectEdgesToWires chains the edges into wires by their end points within the tolerance.
using System.Collections.Generic;
using System.Linq;
using BRep;
using BRepBuilderAPI;
using TopAbs;
using TopExp;
using TopoDS;
using TopTools;

namespace ShapeAnalysis
{
    public static partial class ShapeAnalysis_FreeBounds
    {
        public static void ConnectEdgesToWires(TopTools_HSequenceOfShape edges, double toler, bool shared, TopTools_HSequenceOfShape wires)
        {
            wires.Clear();
            if (edges != null) foreach (var w in StandIn_Chain(edges.Select(TopoDS.TopoDS.Edge), toler)) wires.Append(w);
        }

        /// <summary>Edges chained into wires: a wire grows at either end by an edge with an end within the tolerance
        /// (turned to continue it, that end put on the wire's vertex) and closes when its two ends meet.</summary>
        internal static List<TopoDS_Wire> StandIn_Chain(IEnumerable<TopoDS_Edge> edges, double tol)
        {
            var left = edges.Where(e => e != null && !e.IsNull()).ToList();
            var wires = new List<TopoDS_Wire>();
            TopoDS_Vertex Start(TopoDS_Edge e) => TopExp.TopExp.FirstVertex(e, true);
            TopoDS_Vertex End(TopoDS_Edge e) => TopExp.TopExp.LastVertex(e, true);
            bool Near(TopoDS_Vertex a, TopoDS_Vertex b) => !a.IsNull() && !b.IsNull() && (a.IsSame(b) || BRep_Tool.Pnt(a).Distance(BRep_Tool.Pnt(b)) <= tol);
            // the edge with its start and end (as walked) put on the given vertices (null: kept)
            TopoDS_Edge Walk(TopoDS_Edge e, TopoDS_Vertex start, TopoDS_Vertex end) => e.Orientation() == TopAbs_Orientation.TopAbs_REVERSED
                ? StandIn_Make.ReplaceVertices(e, end, start) : StandIn_Make.ReplaceVertices(e, start, end);
            while (left.Count > 0)
            {
                var chain = new List<TopoDS_Edge> { left[0] };
                left.RemoveAt(0);
                for (int k = 0; k < left.Count; k++)
                {
                    TopoDS_Vertex first = Start(chain[0]), last = End(chain[chain.Count - 1]);
                    var turns = new[] { left[k], TopoDS.TopoDS.Edge(left[k].Reversed()) };
                    var after = turns.FirstOrDefault(c => Near(Start(c), last));
                    var before = turns.FirstOrDefault(c => Near(End(c), first));
                    if (after != null) chain.Add(Walk(after, last, null));
                    else if (before != null) chain.Insert(0, Walk(before, null, first));
                    else continue;
                    left.RemoveAt(k);
                    k = -1;
                }
                if (Near(End(chain[chain.Count - 1]), Start(chain[0]))) chain[chain.Count - 1] = Walk(chain[chain.Count - 1], null, Start(chain[0]));
                wires.Add(StandIn_Make.Wire(chain));
            }
            return wires;
        }
    }

    public partial class ShapeAnalysis_ShapeTolerance : Standard.Standard_Transient
    {
        readonly List<double> tolerances = new List<double>();
        public ShapeAnalysis_ShapeTolerance() { }
        public void InitTolerance() => tolerances.Clear();

        public void AddTolerance(TopoDS_Shape shape, TopAbs_ShapeEnum type = TopAbs_ShapeEnum.TopAbs_SHAPE)
        {
            if (shape == null || shape.IsNull()) return;
            bool all = type == TopAbs_ShapeEnum.TopAbs_SHAPE;
            if (all || type == TopAbs_ShapeEnum.TopAbs_VERTEX)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_VERTEX); x.More(); x.Next()) tolerances.Add(BRep_Tool.Tolerance(TopoDS.TopoDS.Vertex(x.Current())));
            if (all || type == TopAbs_ShapeEnum.TopAbs_EDGE)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_EDGE); x.More(); x.Next()) tolerances.Add(BRep_Tool.Tolerance(TopoDS.TopoDS.Edge(x.Current())));
            if (all || type == TopAbs_ShapeEnum.TopAbs_FACE)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_FACE); x.More(); x.Next()) tolerances.Add(BRep_Tool.Tolerance(TopoDS.TopoDS.Face(x.Current())));
        }

        /// <summary>mode &lt; 0: the smallest, 0: the average, &gt; 0: the largest tolerance added (0 when none).</summary>
        public double GlobalTolerance(int mode)
        {
            if (tolerances.Count == 0) return 0;
            double min = double.MaxValue, max = 0, sum = 0;
            foreach (var t in tolerances) { min = System.Math.Min(min, t); max = System.Math.Max(max, t); sum += t; }
            return mode < 0 ? min : mode == 0 ? sum / tolerances.Count : max;
        }
    }
}
