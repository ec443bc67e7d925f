// Stand-in for OpenCASCADE's TransferBRep package (.NET binding): a shape mapper holds its shape.
using Standard;
using TopoDS;
using Transfer;

namespace TransferBRep
{
    public static partial class TransferBRep
    {
        public static TransferBRep_ShapeMapper CreateShapeMapper(Transfer_FinderProcess fp, TopoDS_Shape shape) => new TransferBRep_ShapeMapper(shape);
    }

    public partial class TransferBRep_ShapeMapper : Standard_Transient
    {
        internal readonly TopoDS_Shape Shape;
        internal TransferBRep_ShapeMapper(TopoDS_Shape shape) { Shape = shape; }
    }
}
