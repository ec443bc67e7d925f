// Stand-in for OpenCASCADE's BRepCheck package (.NET binding): validity is not analysed; every
// shape reports valid, with the single status BRepCheck_NoError.
using System.Collections.Generic;
using Standard;
using TopoDS;

namespace BRepCheck
{
    public enum BRepCheck_Status
    {
        BRepCheck_NoError, BRepCheck_InvalidPointOnCurve, BRepCheck_InvalidPointOnCurveOnSurface, BRepCheck_InvalidPointOnSurface,
        BRepCheck_No3DCurve, BRepCheck_Multiple3DCurve, BRepCheck_Invalid3DCurve, BRepCheck_NoCurveOnSurface, BRepCheck_InvalidCurveOnSurface,
        BRepCheck_InvalidCurveOnClosedSurface, BRepCheck_InvalidSameRangeFlag, BRepCheck_InvalidSameParameterFlag, BRepCheck_InvalidDegeneratedFlag,
        BRepCheck_FreeEdge, BRepCheck_InvalidMultiConnexity, BRepCheck_InvalidRange, BRepCheck_EmptyWire, BRepCheck_RedundantEdge,
        BRepCheck_SelfIntersectingWire, BRepCheck_NoSurface, BRepCheck_InvalidWire, BRepCheck_RedundantWire, BRepCheck_IntersectingWires,
        BRepCheck_InvalidImbricationOfWires, BRepCheck_EmptyShell, BRepCheck_RedundantFace, BRepCheck_InvalidImbricationOfShells,
        BRepCheck_UnorientableShape, BRepCheck_NotClosed, BRepCheck_NotConnected, BRepCheck_SubshapeNotInShape, BRepCheck_BadOrientation,
        BRepCheck_BadOrientationOfSubshape, BRepCheck_InvalidPolygonOnTriangulation, BRepCheck_InvalidToleranceValue, BRepCheck_EnclosedRegion,
        BRepCheck_CheckFail
    }

    public partial class BRepCheck_ListOfStatus : Standard_Transient
    {
        internal readonly List<BRepCheck_Status> Items = new List<BRepCheck_Status>();
        public BRepCheck_ListOfStatus() { }
        public int Size() => Items.Count;
        public void Append(BRepCheck_Status s) => Items.Add(s);
        public List<BRepCheck_Status> elementsAsList => new List<BRepCheck_Status>(Items);
    }

    public partial class BRepCheck_ListOfStatus_Iterator : Standard_Transient
    {
        readonly List<BRepCheck_Status> items; int i;
        public BRepCheck_ListOfStatus_Iterator(BRepCheck_ListOfStatus l) { items = l.Items; }
        public bool More() => i < items.Count;
        public void Next() => i++;
        public BRepCheck_Status Value() => items[i];
    }

    public partial class BRepCheck_Result : Standard_Transient
    {
        readonly BRepCheck_ListOfStatus status = new BRepCheck_ListOfStatus();
        public BRepCheck_Result() { status.Append(BRepCheck_Status.BRepCheck_NoError); }
        public BRepCheck_ListOfStatus Status() => status;
    }

    public partial class BRepCheck_Analyzer : Standard_Transient
    {
        readonly TopoDS_Shape shape;
        /// <summary>
        /// The shape is kept but never examined and geomControls is ignored, whereas OCCT's
        /// analyzer checks the shape when it is built and uses this flag to switch the geometric
        /// checks on or off.
        /// </summary>
        public BRepCheck_Analyzer(TopoDS_Shape s, bool geomControls = true) { shape = s; }
        public bool IsValid() => true;
        public bool IsValid(TopoDS_Shape s) => true;
        public BRepCheck_Result Result(TopoDS_Shape s) => new BRepCheck_Result();
    }
}
