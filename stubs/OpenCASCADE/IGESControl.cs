// Stand-in for OpenCASCADE's IGESControl package (.NET binding): the writer keeps the shapes added,
// records an IGES entity for each in its transfer process, and writes the shapes with the names given
// to those entities as the stand-in shape text file; the reader reads such a file.
using System.Collections.Generic;
using IFSelect;
using IGESData;
using Standard;
using TopoDS;
using Transfer;

namespace IGESControl
{
    public static partial class IGESControl_Controller
    {
        public static bool Init() => true;
    }

    public partial class IGESControl_Writer : Standard_Transient
    {
        internal readonly string Unit;
        internal readonly int Mode;
        readonly List<TopoDS_Shape> shapes = new List<TopoDS_Shape>();
        readonly IGESData_IGESModel model = new IGESData_IGESModel();
        readonly Transfer_FinderProcess finder = new Transfer_FinderProcess();

        public IGESControl_Writer(string unit, int modecr) { Unit = unit; Mode = modecr; }
        public IGESData_IGESModel Model() => model;
        public Transfer_FinderProcess TransferProcess() => finder;

        public bool AddShape(TopoDS_Shape shape)
        {
            if (shape == null || shape.IsNull()) return false;
            shapes.Add(shape);
            finder.StandIn_Bind(shape, new IGESData_IGESEntity());
            return true;
        }

        public bool Write(string path) => ShapeTextFile.Write(shapes, path, finder.StandIn_Names());
    }

    public partial class IGESControl_Reader : Standard_Transient
    {
        TopoDS_Shape root, transferred;

        public IGESControl_Reader() { }

        public IFSelect_ReturnStatus ReadFile(string path)
        {
            root = transferred = null;
            if (!System.IO.File.Exists(path)) return IFSelect_ReturnStatus.IFSelect_RetVoid;
            root = ShapeTextFile.Read(path);
            return root != null ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetError;
        }

        public int TransferRoots()
        {
            transferred = root;
            return root != null ? 1 : 0;
        }

        public TopoDS_Shape OneShape() => transferred ?? new TopoDS_Shape();
    }
}
