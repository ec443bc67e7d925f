// Stand-in for OpenCASCADE's STEPControl package (.NET binding): no STEP model is built; the writer
// keeps the shapes transferred and writes them as the stand-in shape text file, the reader reads such a file.
using System.Collections.Generic;
using IFSelect;
using Standard;
using TopoDS;
using XSControl;

namespace STEPControl
{
    public enum STEPControl_StepModelType
    {
        STEPControl_AsIs, STEPControl_ManifoldSolidBrep, STEPControl_BrepWithVoids, STEPControl_FacetedBrep,
        STEPControl_FacetedBrepAndBrepWithVoids, STEPControl_ShellBasedSurfaceModel, STEPControl_GeometricCurveSet, STEPControl_Hybrid
    }

    public partial class STEPControl_Writer : Standard_Transient
    {
        internal readonly List<TopoDS_Shape> StandIn_Shapes = new List<TopoDS_Shape>();
        readonly XSControl_WorkSession ws = new XSControl_WorkSession();

        public STEPControl_Writer() { }
        public XSControl_WorkSession WS() => ws;

        public IFSelect_ReturnStatus Transfer(TopoDS_Shape shape, STEPControl_StepModelType mode, bool compgraph = true)
        {
            if (shape == null || shape.IsNull()) return IFSelect_ReturnStatus.IFSelect_RetVoid;
            StandIn_Shapes.Add(shape);
            return IFSelect_ReturnStatus.IFSelect_RetDone;
        }

        public IFSelect_ReturnStatus Write(string path) =>
            ShapeTextFile.Write(StandIn_Shapes, path) ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetFail;
    }

    /// <summary>Reads a stand-in shape text file; its one root shape is the one root for transfer.</summary>
    public partial class STEPControl_Reader : Standard_Transient
    {
        TopoDS_Shape root, transferred;

        public STEPControl_Reader() { }

        public IFSelect_ReturnStatus ReadFile(string path)
        {
            root = transferred = null;
            if (!System.IO.File.Exists(path)) return IFSelect_ReturnStatus.IFSelect_RetVoid;
            root = ShapeTextFile.Read(path);
            return root != null ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetError;
        }

        public void PrintCheckLoad(bool failsOnly, IFSelect_PrintCount mode) { }
        public void PrintCheckTransfer(bool failsOnly, IFSelect_PrintCount mode) { }
        public int NbRootsForTransfer() => root != null ? 1 : 0;

        public bool TransferRoot(int num = 1)
        {
            if (root == null || num != 1) return false;
            transferred = root;
            return true;
        }

        public TopoDS_Shape OneShape() => transferred ?? new TopoDS_Shape();
    }
}
