// Stand-in for OpenCASCADE's BRepFeat package (.NET binding): no splitting. Build reports done with
// the input shape; no face is found left of the added wires, nothing is modified.
using System.Collections.Generic;
using BRepBuilderAPI;
using TopoDS;
using TopTools;

namespace BRepFeat
{
    public partial class BRepFeat_SplitShape : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Shape shape;
        readonly List<KeyValuePair<TopoDS_Shape, TopoDS_Face>> added = new List<KeyValuePair<TopoDS_Shape, TopoDS_Face>>();

        public BRepFeat_SplitShape(TopoDS_Shape s) { shape = s; }
        public void Add(TopoDS_Wire w, TopoDS_Face f) => added.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Face>(w, f));
        public void Add(TopoDS_Edge e, TopoDS_Face f) => added.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Face>(e, f));
        public override void Build() => StandIn_SetResult(shape);
        public TopTools_ListOfShape DirectLeft() => new TopTools_ListOfShape();
    }
}
