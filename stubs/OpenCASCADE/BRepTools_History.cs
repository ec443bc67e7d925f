// Stand-in for OpenCASCADE's BRepTools_History and BRepTools_ReShape (.NET binding): a real
// record of "initial shape -> modified shapes"; a reshape context made by an algorithm holds an empty history.
using System.Collections.Generic;
using TopAbs;
using TopoDS;
using TopTools;

namespace BRepTools
{
    public partial class BRepTools_History : Standard.Standard_Transient
    {
        // each entry: an initial shape and the shapes it was modified into
        readonly List<KeyValuePair<TopoDS_Shape, List<TopoDS_Shape>>> modified = new List<KeyValuePair<TopoDS_Shape, List<TopoDS_Shape>>>();

        public static bool IsSupportedType(TopoDS_Shape s)
        {
            var t = s.ShapeType();
            return t == TopAbs_ShapeEnum.TopAbs_VERTEX || t == TopAbs_ShapeEnum.TopAbs_EDGE || t == TopAbs_ShapeEnum.TopAbs_FACE || t == TopAbs_ShapeEnum.TopAbs_SOLID;
        }

        List<TopoDS_Shape> Find(TopoDS_Shape s) => modified.Find(e => e.Key.IsSame(s)).Value;

        public TopTools_ListOfShape Modified(TopoDS_Shape s)
        {
            var l = new TopTools_ListOfShape();
            foreach (var m in Find(s) ?? new List<TopoDS_Shape>()) l.Append(m);
            return l;
        }

        public void AddModified(TopoDS_Shape initial, TopoDS_Shape result)
        {
            var l = Find(initial);
            if (l == null) modified.Add(new KeyValuePair<TopoDS_Shape, List<TopoDS_Shape>>(initial, l = new List<TopoDS_Shape>()));
            if (!l.Exists(x => x.IsSame(result))) l.Add(result);
        }

        public void Clear() => modified.Clear();

        // this then other: a shape modified here into X, X modified there into Y, gives Y
        public void Merge(BRepTools_History other)
        {
            if (other == null || other == this) return;
            foreach (var e in modified)
            {
                var next = new List<TopoDS_Shape>();
                foreach (var x in e.Value) next.AddRange(other.Find(x) ?? new List<TopoDS_Shape> { x });
                e.Value.Clear();
                foreach (var y in next) if (!e.Value.Exists(z => z.IsSame(y))) e.Value.Add(y);
            }
            foreach (var e in other.modified)
                if (Find(e.Key) == null && !modified.Exists(m => m.Value.Exists(x => x.IsSame(e.Key))))
                    foreach (var y in e.Value) AddModified(e.Key, y);
        }
    }

    public partial class BRepTools_ReShape : Standard.Standard_Transient
    {
        readonly BRepTools_History history = new BRepTools_History();
        public BRepTools_History History() => history;
    }
}
