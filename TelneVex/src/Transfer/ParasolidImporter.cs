/*
 * Reads a Parasolid file into one shape through OCCExt; the base Importer then splits, names and
 * adds it, using the SILVER material.
 */
using TopoDS;

namespace TelneVex.Transfer {
public class ParasolidImporter : Importer {
    public override bool Import() {
        var shape = new TopoDS_Shape();
        if (!OCCExt.OCCExt_IOParasolid.Import(ref shape, filePath)) {
            return false;
        }
        ImportedObjects = new Obj3D {Shape = shape};
        return base.Import();
    }

    protected override NameOfMaterial GetImportMaterial() {
        return NameOfMaterial.SILVER;
    }
}
}
