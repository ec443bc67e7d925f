// Stand-in for OpenCASCADE's BRepAlgoAPI package (.NET binding): no boolean kernel. Build reports
// done; the result is a compound of arguments and tools (a section gives an empty compound); histories are empty.
using System.Collections.Generic;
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
            var all = new List<TopoDS_Shape>(arguments);
            all.AddRange(tools);
            StandIn_SetResult(operation == BOPAlgo_Operation.BOPAlgo_SECTION ? StandIn_Result.Compound() : StandIn_Result.Compound(all));
        }

        public TopoDS_Shape Shape1() => arguments.Count > 0 ? arguments[0] : new TopoDS_Shape();
        public TopoDS_Shape Shape2() => tools.Count > 0 ? tools[0] : new TopoDS_Shape();
        public TopTools_ListOfShape SectionEdges() => new TopTools_ListOfShape();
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
        // no section edges are made, so none has an ancestor face
        public bool HasAncestorFaceOn1(TopoDS_Shape e, ref TopoDS_Shape f) => false;
        public bool HasAncestorFaceOn2(TopoDS_Shape e, ref TopoDS_Shape f) => false;
    }
}
