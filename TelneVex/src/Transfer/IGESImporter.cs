/*
 * Reads an IGES file, stores the transferred roots as one shape on a new Obj3D, then hands it to
 * the base importer, which gets bronze as its material.
 */
using TelneVex.Operations;
using TCollection;
using TopoDS;

namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public class IGESImporter : Importer {

    public override bool Import() {
        // Replaced on every call, so a failed read leaves an empty object and not the previous
        // import.
        ImportedObjects = new Obj3D();
        bool res = false;
        using (IGESControl.IGESControl_Reader reader = new IGESControl.IGESControl_Reader()) {
            // Both steps must succeed: the file must read cleanly and at least one root must
            // transfer.
            if (reader.ReadFile(filePath) == IFSelect.IFSelect_ReturnStatus.IFSelect_RetDone &&
                reader.TransferRoots() > 0) {
                res = true;
                ImportedObjects.Shape = reader.OneShape();
                
                // The base result is ignored; true is returned once the transfer worked.
                base.Import();
            }
        }
        return res;
    }

    protected override NameOfMaterial GetImportMaterial() {
        return NameOfMaterial.BRONZE;
    }
}

//---------------------------------------------------------------------------------------
}
