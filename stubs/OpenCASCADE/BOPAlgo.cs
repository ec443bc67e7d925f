// Stand-in for OpenCASCADE's BOPAlgo package (.NET binding): no boolean kernel. Each algorithm
// reports done without errors; its result is a compound of the input shapes (or the one shape), its history
// empty; the volume maker turns faces that sew into a closed shell into a solid.
using System.Collections.Generic;
using BRepBuilderAPI;
using BRepTools;
using Message;
using ShapeFix;
using TopAbs;
using TopoDS;
using TopTools;

namespace BOPAlgo
{
    public enum BOPAlgo_Operation { BOPAlgo_COMMON, BOPAlgo_FUSE, BOPAlgo_CUT, BOPAlgo_CUT21, BOPAlgo_SECTION, BOPAlgo_UNKNOWN }

    /// <summary>Helpers shared by group D's algorithms: lists and "compound of the inputs".</summary>
    internal static class StandIn_Result
    {
        internal static List<TopoDS_Shape> ToList(TopTools_ListOfShape l) => l == null ? new List<TopoDS_Shape>() : new List<TopoDS_Shape>(l);

        internal static TopTools_ListOfShape ToListOfShape(IEnumerable<TopoDS_Shape> shapes)
        {
            var l = new TopTools_ListOfShape();
            foreach (var s in shapes) l.Append(s);
            return l;
        }

        /// <summary>The one non-null input itself, else a compound holding all non-null inputs.</summary>
        internal static TopoDS_Shape Compound(IEnumerable<TopoDS_Shape> shapes)
        {
            var given = new List<TopoDS_Shape>();
            foreach (var s in shapes) if (s != null && !s.IsNull()) given.Add(s);
            if (given.Count == 1) return given[0];
            var c = new TopoDS_Compound();
            var b = new TopoDS_Builder();
            b.MakeCompound(ref c);
            TopoDS_Shape cs = c;
            foreach (var s in given) b.Add(ref cs, s);
            return c;
        }

        internal static TopoDS_Shape Compound(params TopoDS_Shape[] shapes) => Compound((IEnumerable<TopoDS_Shape>)shapes);
    }

    /// <summary>Options and error reporting of every BOPAlgo algorithm: never an error or warning.</summary>
    public partial class BOPAlgo_Options : Standard.Standard_Transient
    {
        static bool parallelMode;
        public static bool GetParallelMode() => parallelMode;
        public static void SetParallelMode(bool b) => parallelMode = b;

        bool runParallel;
        public void SetRunParallel(bool b) => runParallel = b;
        public bool RunParallel() => runParallel;
        public bool HasErrors() => false;
        public bool HasWarnings() => false;
        public Message_Report GetReport() => new Message_Report();
        public virtual void Clear() { }
    }

    public partial class BOPAlgo_PaveFiller : BOPAlgo_Options
    {
        internal readonly List<TopoDS_Shape> Arguments = new List<TopoDS_Shape>();
        public BOPAlgo_PaveFiller() { }
        public void SetArguments(TopTools_ListOfShape l) { Arguments.Clear(); Arguments.AddRange(StandIn_Result.ToList(l)); }
        public void Perform() { }
        public override void Clear() => Arguments.Clear();
    }

    public partial class BOPAlgo_Builder : BOPAlgo_Options
    {
        protected readonly List<TopoDS_Shape> arguments = new List<TopoDS_Shape>();
        protected TopoDS_Shape shape;
        protected BRepTools_History history = new BRepTools_History();
        bool nonDestructive;
        readonly BOPAlgo_PaveFiller filler = new BOPAlgo_PaveFiller();

        public BOPAlgo_Builder() { }
        public void AddArgument(TopoDS_Shape s) => arguments.Add(s);
        public void SetArguments(TopTools_ListOfShape l) { arguments.Clear(); arguments.AddRange(StandIn_Result.ToList(l)); }
        public void SetNonDestructive(bool b) => nonDestructive = b;
        protected virtual IEnumerable<TopoDS_Shape> Inputs() => arguments;

        public virtual void Perform()
        {
            filler.Clear();
            filler.Arguments.AddRange(Inputs());
            shape = StandIn_Result.Compound(Inputs());
        }

        public TopoDS_Shape Shape() => shape ?? new TopoDS_Shape();
        public BOPAlgo_PaveFiller PPaveFiller() => filler;
        public BRepTools_History History() => history;
        public override void Clear() { arguments.Clear(); shape = null; history = new BRepTools_History(); filler.Clear(); }
    }

    /// <summary>The arguments' faces sewn: a closed shell gives its solid (the history holds the faces rebuilt on
    /// shared edges); otherwise the inputs as they are.</summary>
    public partial class BOPAlgo_MakerVolume : BOPAlgo_Builder
    {
        public BOPAlgo_MakerVolume() { }
        public override void Perform()
        {
            base.Perform();
            var sewing = new BRepBuilderAPI_Sewing(Precision.Precision.Confusion());
            foreach (var s in arguments) sewing.Add(s);
            sewing.Perform();
            var sewn = sewing.SewedShape();
            if (sewn.ShapeType() != TopAbs_ShapeEnum.TopAbs_SHELL || !BRep.BRep_Tool.IsClosed(sewn)) return;
            shape = new ShapeFix_Solid().SolidFromShell(TopoDS.TopoDS.Shell(sewn));
            history = sewing.GetContext().History();
        }
    }

    public partial class BOPAlgo_Splitter : BOPAlgo_Builder
    {
        readonly List<TopoDS_Shape> tools = new List<TopoDS_Shape>();
        public BOPAlgo_Splitter() { }
        public void AddTool(TopoDS_Shape s) => tools.Add(s);
        protected override IEnumerable<TopoDS_Shape> Inputs() { foreach (var s in arguments) yield return s; foreach (var s in tools) yield return s; }
        /// <summary>Shapes found to coincide: none, since nothing is intersected.</summary>
        public TopTools_DataMapOfShapeShape ShapesSD() => new TopTools_DataMapOfShapeShape();
        public override void Clear() { base.Clear(); tools.Clear(); }
    }
}
