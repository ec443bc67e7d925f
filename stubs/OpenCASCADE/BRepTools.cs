// Stand-in for OpenCASCADE's BRepTools package (.NET binding): real tree utilities (outer wire,
// wire walk, mesh check and removal); Write/Read use the stand-in's plain text shape file.
// (BRepTools_History and BRepTools_ReShape are in BRepTools_History.cs.)
using System.Collections.Generic;
using System.Linq;
using BRep;
using Standard;
using TopAbs;
using TopExp;
using TopoDS;

namespace BRepTools
{
    public static partial class BRepTools
    {
        /// <summary>The face's first wire (the outer one, as the builders put it first).</summary>
        public static TopoDS_Wire OuterWire(TopoDS_Face f)
        {
            foreach (var c in f.StandIn_Children())
                if (c.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE) return TopoDS.TopoDS.Wire(c);
            return new TopoDS_Wire();
        }

        public static bool Write(TopoDS_Shape s, string file) => ShapeTextFile.Write(s, file);

        public static bool Read(ref TopoDS_Shape s, string file, BRep_Builder b)
        {
            var r = ShapeTextFile.Read(file);
            if (r == null) return false;
            s = r;
            return true;
        }

        /// <summary>True when every face carries a triangulation.</summary>
        public static bool Triangulation(TopoDS_Shape s, double linDefl, bool toCheckFreeEdges = false)
        {
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next())
                if (ex.Current().Node.Triangulation == null) return false;
            return true;
        }

        /// <summary>Removes the triangulations of all faces.</summary>
        public static void Clean(TopoDS_Shape s)
        {
            if (s == null || s.IsNull()) return;
            for (var ex = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next()) ex.Current().Node.Triangulation = null;
        }

        public static void Update(TopoDS_Shape s) { }
    }

    /// <summary>Walks a wire's edges by connection: each next edge starts where the previous one ends.</summary>
    public partial class BRepTools_WireExplorer : Standard_Transient
    {
        readonly List<TopoDS_Edge> edges = new List<TopoDS_Edge>();
        readonly List<TopoDS_Vertex> starts = new List<TopoDS_Vertex>();
        int i;

        public BRepTools_WireExplorer() { }
        public BRepTools_WireExplorer(TopoDS_Wire w) { Init(w); }
        public BRepTools_WireExplorer(TopoDS_Wire w, TopoDS_Face f) { Init(w); }

        static TopoDS_Vertex Start(TopoDS_Edge e) => TopExp.TopExp.FirstVertex(e, true);
        static TopoDS_Vertex End(TopoDS_Edge e) => TopExp.TopExp.LastVertex(e, true);

        public void Init(TopoDS_Wire w)
        {
            edges.Clear(); starts.Clear(); i = 0;
            if (w == null || w.IsNull()) return;
            var left = w.StandIn_Children().Where(c => c.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE).Select(TopoDS.TopoDS.Edge).ToList();
            TopoDS_Vertex end = null;
            while (left.Count > 0)
            {
                // next edge: one starting where the walk stands, else one ending there (walked backwards), else the next in order
                int k = end == null ? -1 : left.FindIndex(e => Start(e).IsSame(end));
                bool backwards = false;
                if (k < 0 && end != null) backwards = (k = left.FindIndex(e => End(e).IsSame(end))) >= 0;
                if (k < 0) k = 0;
                var next = left[k];
                left.RemoveAt(k);
                edges.Add(next);
                starts.Add(backwards ? End(next) : Start(next));
                end = backwards ? Start(next) : End(next);
            }
        }

        public bool More() => i < edges.Count;
        public void Next() => i++;
        public TopoDS_Edge Current() => edges[i];
        public TopoDS_Vertex CurrentVertex() => starts[i];
        public TopAbs_Orientation Orientation() => edges[i].Orientation();
        public void Clear() { edges.Clear(); starts.Clear(); i = 0; }
    }
}
