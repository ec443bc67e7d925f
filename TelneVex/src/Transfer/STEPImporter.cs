using TelneVex.Operations;
using STEPControl;

using IFSelect;
using Interface;
using TopoDS;

namespace TelneVex.Transfer
{
    /// <summary>
    /// Reads a STEP file into a single Obj3D whose shape is the compound of all transferred roots.
    /// </summary>
    public class STEPImporter : Importer
    {
        public override bool Import()
        {
            ImportedObjects = new Obj3D() ;

            bool result = false;

            STEPControl_Reader reader = new STEPControl_Reader();

            // If the read fails, ImportedObjects stays an empty Obj3D and base.Import is never
            // called.
            if (reader.ReadFile(filePath) == IFSelect_ReturnStatus.IFSelect_RetDone)
            {
                bool failsonly = false;
                IFSelect_PrintCount mode = IFSelect_PrintCount.IFSelect_ItemsByEntity;

                // Prints errors occured while loading process is shown in output window
                reader.PrintCheckLoad(failsonly, mode);

                // Prints errors while transferring process is shown in output window
                reader.PrintCheckTransfer(failsonly, mode);

                // Number of transferred roots
                int nbr = reader.NbRootsForTransfer();

                // Transfer all transferable roots
                for (int i = 1; i <= nbr; i++)
                    reader.TransferRoot(i);

                // Create result Obj3D object and set shape with reader.OneShape()
                ImportedObjects.Shape = reader.OneShape();

                // The base class finishes the import and decides the result.
                result = base.Import();
            }

            return result;
        }

        protected override NameOfMaterial GetImportMaterial()
        {
            return NameOfMaterial.CHROME;
        }
    }
}
