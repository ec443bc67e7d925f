// Stand-in for OpenCASCADE's ShapeUpgrade package (.NET binding): closed faces are not divided;
// Perform reports nothing done and Result is the input shape.
using ShapeBuild;
using TopoDS;

namespace ShapeUpgrade
{
    public partial class ShapeUpgrade_ShapeDivideClosed : Standard.Standard_Transient
    {
        readonly TopoDS_Shape shape;
        readonly ShapeBuild_ReShape context = new ShapeBuild_ReShape();
        int nbSplitPoints = 1;

        public ShapeUpgrade_ShapeDivideClosed(TopoDS_Shape s) { shape = s; }
        public void SetNbSplitPoints(int n) => nbSplitPoints = n;
        public bool Perform() => false;
        public TopoDS_Shape Result() => shape;
        public ShapeBuild_ReShape GetContext() => context;
    }
}
