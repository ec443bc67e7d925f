// Stand-in for OpenCASCADE's BRepBuilderAPI_Sewing (.NET binding): nothing is sewn. Perform hands
// back the added shapes (the one shape, or a compound); the reshape context holds an empty history.
using System.Collections.Generic;
using BOPAlgo;
using BRepTools;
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
        public void Perform() => sewed = StandIn_Result.Compound(shapes);
        public TopoDS_Shape SewedShape() => sewed;
        public BRepTools_ReShape GetContext() => context;
    }
}
