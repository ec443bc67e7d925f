// Stand-in for OpenCASCADE's BRepMesh package (.NET binding): meshing gives each face without a
// triangulation a grid over its range (a curved face with a bounded range), else a fan over the vertices
// of its outer boundary (shared with OCCExt_Meshing).
using TopoDS;

namespace BRepMesh
{
    public static partial class BRepMesh_IncrementalMesh
    {
        static bool parallelDefault;
        public static void SetParallelDefault(bool parallel) => parallelDefault = parallel;
        public static bool IsParallelDefault() => parallelDefault;

        /// <summary>Meshes the shape's faces as OCCExt_Meshing does (one implementation for both).</summary>
        internal static void StandIn_MeshFaces(TopoDS_Shape s) => OCCExt.OCCExt_Meshing.MeshFaces(s);
    }
}
