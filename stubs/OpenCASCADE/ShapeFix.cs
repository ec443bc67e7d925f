// Stand-in for OpenCASCADE's ShapeFix package (.NET binding): nothing is repaired. Each fixer hands
// back its input and reports no fix done; LimitTolerance does clamp the held tolerances; a solid made
// from a shell is turned to enclose a positive volume.
using BRep;
using ShapeBuild;
using TopAbs;
using TopExp;
using TopoDS;

namespace ShapeFix
{
    public partial class ShapeFix_Root : Standard.Standard_Transient
    {
        ShapeBuild_ReShape context = new ShapeBuild_ReShape();
        public ShapeBuild_ReShape Context() => context;
        public void SetContext(ShapeBuild_ReShape c) => context = c;
    }

    public partial class ShapeFix_Shape : ShapeFix_Root
    {
        readonly TopoDS_Shape shape;
        public ShapeFix_Shape(TopoDS_Shape s) { shape = s; }
        public bool Perform() => false;
        public TopoDS_Shape Shape() => shape;
    }

    public partial class ShapeFix_Wireframe : ShapeFix_Root
    {
        readonly TopoDS_Shape shape;
        public ShapeFix_Wireframe(TopoDS_Shape s) { shape = s; }
        public bool FixWireGaps() => false;
        public TopoDS_Shape Shape() => shape;
    }

    public partial class ShapeFix_Shell : ShapeFix_Root
    {
        readonly TopoDS_Shell shell;
        public ShapeFix_Shell(TopoDS_Shell s) { shell = s; }
        public bool Perform() => false;
        public TopoDS_Shape Shell() => shell;
    }

    public partial class ShapeFix_Solid : ShapeFix_Root
    {
        public ShapeFix_Solid() { }
        /// <summary>A solid holding the shell, turned over when its faces enclose a negative volume.</summary>
        public TopoDS_Solid SolidFromShell(TopoDS_Shell shell)
        {
            var solid = new TopoDS_Solid();
            var b = new TopoDS_Builder();
            b.MakeSolid(ref solid);
            TopoDS_Shape s = solid;
            GProp.GProp_GProps props = null;
            BRepGProp.BRepGProp.VolumeProperties(shell, ref props);
            b.Add(ref s, props.Mass() < 0 ? shell.Reversed() : shell);
            return solid;
        }
    }

    public partial class ShapeFix_Wire : ShapeFix_Root
    {
        public ShapeFix_Wire(TopoDS_Wire w, TopoDS_Face f, double prec) { }
        public bool FixEdgeCurves() => false;
    }

    public partial class ShapeFix_ShapeTolerance : Standard.Standard_Transient
    {
        public ShapeFix_ShapeTolerance() { }

        /// <summary>Brings each vertex/edge/face tolerance of the asked type into [tmin, tmax] (tmax &lt;= 0: no upper limit).</summary>
        public bool LimitTolerance(TopoDS_Shape shape, double tmin, double tmax = 0, TopAbs_ShapeEnum styp = TopAbs_ShapeEnum.TopAbs_SHAPE)
        {
            if (shape == null || shape.IsNull()) return false;
            double Clamp(double t) => System.Math.Max(tmin, tmax > 0 && tmax >= tmin ? System.Math.Min(t, tmax) : t);
            var bb = new BRep_Builder();
            bool all = styp == TopAbs_ShapeEnum.TopAbs_SHAPE;
            if (all || styp == TopAbs_ShapeEnum.TopAbs_VERTEX)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_VERTEX); x.More(); x.Next()) { var v = TopoDS.TopoDS.Vertex(x.Current()); bb.UpdateVertex(v, Clamp(BRep_Tool.Tolerance(v))); }
            if (all || styp == TopAbs_ShapeEnum.TopAbs_EDGE)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_EDGE); x.More(); x.Next()) { var e = TopoDS.TopoDS.Edge(x.Current()); bb.UpdateEdge(e, Clamp(BRep_Tool.Tolerance(e))); }
            if (all || styp == TopAbs_ShapeEnum.TopAbs_FACE)
                for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_FACE); x.More(); x.Next()) { var f = TopoDS.TopoDS.Face(x.Current()); bb.UpdateFace(f, Clamp(BRep_Tool.Tolerance(f))); }
            return true;
        }
    }
}
