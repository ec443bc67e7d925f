// Stand-in for OpenCASCADE's BRepAlgoAPI package (.NET binding): no boolean kernel. Build reports
// done; the result is a compound of arguments and tools; histories are empty. The section edges are
// computed for planar faces of straight edges: where the planes of an argument's face and a tool's
// face meet, clipped to both faces; a section's result is these edges.
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRepBuilderAPI;
using Message;
using TopoDS;
using TopTools;

namespace BRepAlgoAPI
{
    public partial class BRepAlgoAPI_BooleanOperation : BRepBuilderAPI_MakeShape
    {
        List<TopoDS_Shape> arguments = new List<TopoDS_Shape>(), tools = new List<TopoDS_Shape>();
        protected BOPAlgo_Operation operation = BOPAlgo_Operation.BOPAlgo_UNKNOWN;
        readonly BOPAlgo_PaveFiller filler;
        bool runParallel, nonDestructive;
        /// <summary>The section edges made by Build, each with its argument face and its tool face.</summary>
        protected readonly List<KeyValuePair<TopoDS_Edge, TopoDS_Face[]>> sections = new List<KeyValuePair<TopoDS_Edge, TopoDS_Face[]>>();

        public BRepAlgoAPI_BooleanOperation() { }
        public BRepAlgoAPI_BooleanOperation(BOPAlgo_PaveFiller pf) { filler = pf; }

        public void SetArguments(TopTools_ListOfShape l) => arguments = StandIn_Result.ToList(l);
        public void SetTools(TopTools_ListOfShape l) => tools = StandIn_Result.ToList(l);
        public void SetOperation(BOPAlgo_Operation op) => operation = op;
        public BOPAlgo_Operation Operation() => operation;
        public void SetRunParallel(bool b) => runParallel = b;
        public void SetNonDestructive(bool b) => nonDestructive = b;
        public bool HasErrors() => false;
        public bool HasWarnings() => false;
        public Message_Report GetReport() => new Message_Report();

        public override void Build()
        {
            StandIn_Section();
            var all = new List<TopoDS_Shape>(arguments);
            all.AddRange(tools);
            StandIn_SetResult(StandIn_Result.Compound(operation == BOPAlgo_Operation.BOPAlgo_SECTION ? sections.Select(s => (TopoDS_Shape)s.Key) : all));
        }

        /// <summary>Intersects each planar face of the arguments with each of the tools: the line where their planes
        /// meet, clipped to both faces; ends that meet share a vertex.</summary>
        void StandIn_Section()
        {
            sections.Clear();
            var shared = new List<TopoDS_Vertex>();
            foreach (var p in StandIn_Planar.Faces(arguments))
                foreach (var q in StandIn_Planar.Faces(tools))
                    foreach (var m in StandIn_Planar.Meet(p, q))
                        sections.Add(new KeyValuePair<TopoDS_Edge, TopoDS_Face[]>(StandIn_Make.Segment(m[0], m[1], shared), new[] { p.Face, q.Face }));
        }

        public TopoDS_Shape Shape1() => arguments.Count > 0 ? arguments[0] : new TopoDS_Shape();
        public TopoDS_Shape Shape2() => tools.Count > 0 ? tools[0] : new TopoDS_Shape();
        public TopTools_ListOfShape SectionEdges() => StandIn_Result.ToListOfShape(sections.Select(s => (TopoDS_Shape)s.Key));
        public bool HasModified() => false;
        public bool HasGenerated() => false;
        public bool HasDeleted() => false;
    }

    public partial class BRepAlgoAPI_Common : BRepAlgoAPI_BooleanOperation
    {
        public BRepAlgoAPI_Common() { operation = BOPAlgo_Operation.BOPAlgo_COMMON; }
        public BRepAlgoAPI_Common(BOPAlgo_PaveFiller pf) : base(pf) { operation = BOPAlgo_Operation.BOPAlgo_COMMON; }
    }

    public partial class BRepAlgoAPI_Cut : BRepAlgoAPI_BooleanOperation
    {
        public BRepAlgoAPI_Cut() { operation = BOPAlgo_Operation.BOPAlgo_CUT; }
        public BRepAlgoAPI_Cut(BOPAlgo_PaveFiller pf) : base(pf) { operation = BOPAlgo_Operation.BOPAlgo_CUT; }
    }

    public partial class BRepAlgoAPI_Fuse : BRepAlgoAPI_BooleanOperation
    {
        public BRepAlgoAPI_Fuse() { operation = BOPAlgo_Operation.BOPAlgo_FUSE; }
        public BRepAlgoAPI_Fuse(BOPAlgo_PaveFiller pf) : base(pf) { operation = BOPAlgo_Operation.BOPAlgo_FUSE; }
    }

    public partial class BRepAlgoAPI_Section : BRepAlgoAPI_BooleanOperation
    {
        bool approximation, pcurveOn1, pcurveOn2;
        public BRepAlgoAPI_Section() { operation = BOPAlgo_Operation.BOPAlgo_SECTION; }
        public BRepAlgoAPI_Section(BOPAlgo_PaveFiller pf) : base(pf) { operation = BOPAlgo_Operation.BOPAlgo_SECTION; }
        public void Approximation(bool b) => approximation = b;
        public void ComputePCurveOn1(bool b) => pcurveOn1 = b;
        public void ComputePCurveOn2(bool b) => pcurveOn2 = b;
        public bool HasAncestorFaceOn1(TopoDS_Shape e, ref TopoDS_Shape f) => StandIn_Ancestor(e, 0, ref f);
        public bool HasAncestorFaceOn2(TopoDS_Shape e, ref TopoDS_Shape f) => StandIn_Ancestor(e, 1, ref f);
        /// <summary>The face of the arguments (0) or tools (1) that a section edge was made from.</summary>
        bool StandIn_Ancestor(TopoDS_Shape e, int side, ref TopoDS_Shape f)
        {
            foreach (var s in sections) if (s.Key.IsSame(e)) { f = s.Value[side]; return true; }
            return false;
        }
    }
}
