// Stand-in for OpenCASCADE's ShapeAnalysis package (.NET binding): tolerances are read from the held
// data; edges are not chained by the kernel: ConnectEdgesToWires puts all given edges, in order, into one wire.
using System.Collections.Generic;
using BRep;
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
            if (edges == null || edges.Length() == 0) return;
            var w = new TopoDS_Wire();
            var b = new TopoDS_Builder();
            b.MakeWire(ref w);
            TopoDS_Shape ws = w;
            foreach (var e in edges) b.Add(ref ws, e);
            wires.Append(w);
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
