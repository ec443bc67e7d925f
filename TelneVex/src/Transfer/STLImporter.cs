/*
 * Reads an STL file into a triangulation and wraps it in a data source handed to a new
 * Obj3D_Mesh2D. It then releases both native objects and runs the base import on that mesh.
 */
using TelneVex.Operations;

using OSD;
using Poly;
using TCollection;
using XSDRAWSTL;

namespace TelneVex.Transfer
{
    public class STLImporter : Importer
    {
        public override bool Import()
        {
            Poly_Triangulation triangulation = RWStl.RWStl.ReadFile(new OSD_Path(new TCollection_AsciiString(filePath), OSD_SysType.OSD_WindowsNT));
            var obj = new Obj3D_Mesh2D();
            var dataSource = new XSDRAWSTL_DataSource(triangulation);
            obj.SetData(dataSource);

            ImportedObjects = obj;

            triangulation.Dispose();
            dataSource.Dispose();

            return base.Import();
        }
    }
}
