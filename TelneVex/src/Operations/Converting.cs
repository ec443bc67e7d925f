using BRepBuilderAPI;

namespace TelneVex.Operations
{
    /// <summary>
    /// Converts shape representation
    /// </summary>
    public class Converting
    {
        /// <summary>
        /// Convert the shape of the input object to a more exact (NURBS) representation
        /// </summary>
        /// <param name="o"> the objects that shall become NURBSy </param>
        public void ConvertToNURBS(Obj3D o)
        {
            BRepBuilderAPI_NurbsConvert nurbsConvert = new BRepBuilderAPI_NurbsConvert(o.Shape);
            // If the conversion fails, the object keeps its original shape and no error is
            // reported.
            if (nurbsConvert.IsDone())
            {
                o.Shape = nurbsConvert.Shape();
            }
        }
    }
}
