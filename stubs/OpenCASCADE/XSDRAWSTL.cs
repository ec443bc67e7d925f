// Stand-in for OpenCASCADE's XSDRAWSTL package (.NET binding): a mesh data source over a
// Poly_Triangulation that hands back its nodes and triangles.
using MeshVS;
using Poly;
using TColStd;

namespace XSDRAWSTL
{
    public partial class XSDRAWSTL_DataSource : MeshVS_DataSource
    {
        readonly Poly_Triangulation mesh;

        public XSDRAWSTL_DataSource(Poly_Triangulation mesh) { this.mesh = mesh; }
        public static XSDRAWSTL_DataSource DownCast(MeshVS_DataSource ds) => ds as XSDRAWSTL_DataSource;

        static TColStd_PackedMapOfInteger Range(int n)
        {
            var m = new TColStd_PackedMapOfInteger();
            for (int i = 1; i <= n; i++) m.Add(i);
            return m;
        }

        public TColStd_PackedMapOfInteger GetAllNodes() => Range(mesh?.NbNodes() ?? 0);
        public TColStd_PackedMapOfInteger GetAllElements() => Range(mesh?.NbTriangles() ?? 0);

        /// <summary>A node's 3 coordinates, or an element's 9 (its three nodes).</summary>
        public bool GetGeom(int id, bool isElement, ref TColStd_Array1OfReal coords, ref int nbNodes, ref MeshVS_EntityType type)
        {
            if (mesh == null) return false;
            int[] nodes;
            if (isElement)
            {
                if (id < 1 || id > mesh.NbTriangles()) return false;
                int a = 0, b = 0, c = 0;
                mesh.Triangle(id).Get(ref a, ref b, ref c);
                nodes = new[] { a, b, c };
                type = MeshVS_EntityType.MeshVS_ET_Face;
            }
            else
            {
                if (id < 1 || id > mesh.NbNodes()) return false;
                nodes = new[] { id };
                type = MeshVS_EntityType.MeshVS_ET_Node;
            }
            if (coords == null || coords.Length() < 3 * nodes.Length) return false;
            int k = coords.Lower();
            foreach (int n in nodes)
            {
                var p = mesh.Node(n);
                coords.SetValue(k++, p.X()); coords.SetValue(k++, p.Y()); coords.SetValue(k++, p.Z());
            }
            nbNodes = nodes.Length;
            return true;
        }

        public bool GetNodesByElement(int id, ref TColStd_Array1OfInteger nodeIds, ref int nbNodes)
        {
            if (mesh == null || id < 1 || id > mesh.NbTriangles() || nodeIds == null || nodeIds.Length() < 3) return false;
            int a = 0, b = 0, c = 0;
            mesh.Triangle(id).Get(ref a, ref b, ref c);
            int k = nodeIds.Lower();
            nodeIds.SetValue(k, a); nodeIds.SetValue(k + 1, b); nodeIds.SetValue(k + 2, c);
            nbNodes = 3;
            return true;
        }
    }
}
