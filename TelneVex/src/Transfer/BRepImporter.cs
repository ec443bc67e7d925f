/*
 * Reads a BRep file into one shape and passes it to the base Importer, which cleans it, splits it
 * into objects and names the tree; the imported tree gets the JADE material.
 */
using TopoDS;
using BRepTools;
using BRep;

namespace TelneVex.Transfer{
//---------------------------------------------------------------------------------------

public class BRepImporter : Importer {
    public override bool Import() {
        ImportedObjects = new Obj3D();
        var shape = new TopoDS_Shape();
        BRep_Builder aBuilder = new BRep_Builder();
        // If reading fails, this returns false before the base Import adds anything to the
        // container.
        if (!BRepTools.BRepTools.Read(ref shape, filePath, aBuilder)) return false;
        
        ImportedObjects.Shape = shape;
        
        return base.Import();
    }

    protected override NameOfMaterial GetImportMaterial() {
        return NameOfMaterial.JADE;
    }
}

//---------------------------------------------------------------------------------------
}
