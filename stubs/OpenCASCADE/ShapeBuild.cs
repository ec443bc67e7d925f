// Stand-in for OpenCASCADE's ShapeBuild package (.NET binding): a reshape context in which nothing
// is ever recorded as replaced; its history is empty.
using BRepTools;
using TopoDS;

namespace ShapeBuild
{
    public partial class ShapeBuild_ReShape : BRepTools_ReShape
    {
        public ShapeBuild_ReShape() { }
        public bool IsRecorded(TopoDS_Shape s) => false;
        /// <summary>Not recorded: the shape stays itself.</summary>
        public void Status(TopoDS_Shape s, ref TopoDS_Shape newsh, bool last) => newsh = s;
    }
}
