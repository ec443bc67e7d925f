// Stand-in for OpenCASCADE's TopExp package (.NET binding): real walks of the shape tree.
using System.Collections.Generic;
using Standard;
using TopAbs;
using TopoDS;
using TopTools;

namespace TopExp
{
    public static partial class TopExp
    {
        static TopoDS_Vertex EndVertex(TopoDS_Edge e, TopAbs_Orientation which, bool cumOri)
        {
            if (e != null && !e.IsNull())
                foreach (var c in e.StandIn_Children(cumOri))
                    if (c.Orientation() == which && c.ShapeType() == TopAbs_ShapeEnum.TopAbs_VERTEX) return TopoDS.TopoDS.Vertex(c);
            return new TopoDS_Vertex();
        }

        public static TopoDS_Vertex FirstVertex(TopoDS_Edge e, bool cumOri = false) => EndVertex(e, TopAbs_Orientation.TopAbs_FORWARD, cumOri);
        public static TopoDS_Vertex LastVertex(TopoDS_Edge e, bool cumOri = false) => EndVertex(e, TopAbs_Orientation.TopAbs_REVERSED, cumOri);

        public static void Vertices(TopoDS_Edge e, ref TopoDS_Vertex v1, ref TopoDS_Vertex v2, bool cumOri = false)
        {
            v1 = FirstVertex(e, cumOri); v2 = LastVertex(e, cumOri);
        }

        /// <summary>First and last vertex of the wire walked in edge order (the same vertex when closed).</summary>
        public static void Vertices(TopoDS_Wire w, ref TopoDS_Vertex v1, ref TopoDS_Vertex v2)
        {
            v1 = new TopoDS_Vertex(); v2 = new TopoDS_Vertex();
            var ex = new BRepTools.BRepTools_WireExplorer(w);
            if (!ex.More()) return;
            v1 = FirstVertex(ex.Current(), true);
            TopoDS_Edge last = null;
            for (; ex.More(); ex.Next()) last = ex.Current();
            v2 = LastVertex(last, true);
        }

        public static void MapShapes(TopoDS_Shape s, TopAbs_ShapeEnum type, ref TopTools_IndexedMapOfShape map)
        {
            for (var ex = new TopExp_Explorer(s, type); ex.More(); ex.Next()) map.Add(ex.Current());
        }

        public static void MapShapes(TopoDS_Shape s, ref TopTools_IndexedMapOfShape map)
        {
            if (s == null || s.IsNull()) return;
            map.Add(s);
            for (var it = new TopoDS_Iterator(s); it.More(); it.Next()) MapShapes(it.Value(), ref map);
        }
    }

    public partial class TopExp_Explorer : Standard_Transient
    {
        readonly List<TopoDS_Shape> found = new List<TopoDS_Shape>();
        int i;

        public TopExp_Explorer() { }
        public TopExp_Explorer(TopoDS_Shape s, TopAbs_ShapeEnum toFind, TopAbs_ShapeEnum toAvoid = TopAbs_ShapeEnum.TopAbs_SHAPE) { Init(s, toFind, toAvoid); }

        public void Init(TopoDS_Shape s, TopAbs_ShapeEnum toFind, TopAbs_ShapeEnum toAvoid = TopAbs_ShapeEnum.TopAbs_SHAPE)
        {
            found.Clear(); i = 0;
            if (s != null && !s.IsNull() && toFind != TopAbs_ShapeEnum.TopAbs_SHAPE && toFind != toAvoid) Visit(s, toFind, toAvoid);
        }

        void Visit(TopoDS_Shape s, TopAbs_ShapeEnum toFind, TopAbs_ShapeEnum toAvoid)
        {
            var t = s.ShapeType();
            if (t == toFind) { found.Add(s); return; }
            if (t == toAvoid || t > toFind) return;
            foreach (var c in s.StandIn_Children()) Visit(c, toFind, toAvoid);
        }

        public bool More() => i < found.Count;
        public void Next() => i++;
        public TopoDS_Shape Current() => found[i];
        public TopoDS_Shape Value() => found[i];
        public void ReInit() => i = 0;
    }
}
