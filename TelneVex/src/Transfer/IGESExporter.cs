/*
 * Writes the export objects to an IGES file in millimetres, as BRep entities when UseBRepMode is
 * set and as faces otherwise. After each shape is added, the IGES entity created for it is looked
 * up in the writer's transfer process. A name property holding the object's caption path is then
 * attached to that entity.
 */
using System;
using IGESBasic;
using IGESControl;
using IGESData;
using Interface;
using Standard;
using TCollection;
using TopoDS;
using Transfer;
using TransferBRep;
using XSControl;

namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public class IGESExporter : ListBasedExporter {
    public bool UseBRepMode { get; set; }

    protected override bool DoExport() {
        IGESControl_Controller.Init();
        // Interface_Static holds process-wide settings, so the value 0 for surface-curve writing
        // stays set after this export; if setting it fails, the export throws instead of returning
        // false.
        if (!Interface_Static.SetIVal("write.surfacecurve.mode",0)) {
            throw new Exception("Could not set parameter for not writing pcurves during export.");
        }

        IGESControl_Writer writer = new IGESControl_Writer("MM", (UseBRepMode) ? 1 : 0);
        TransferObj3Ds(writer);
        return writer.Write(filePath);
    }
    
    private void TransferObj3Ds(IGESControl_Writer writer) {
        IGESData_IGESModel model = writer.Model();
        Transfer_FinderProcess finder = writer.TransferProcess();

        foreach (Obj3D o in objects) {
	        if (o.HasShape) {
		        TopoDS_Shape shape = o.Shape;
		        writer.AddShape(shape);

				//---------------------------
				Standard_Transient output = new Standard_Transient();
				TransferBRep_ShapeMapper mapper = TransferBRep.TransferBRep.CreateShapeMapper(finder, shape);
				// Only shapes that map to an IGES entity receive a name; the others are still
				// written, without one.
				if (finder.FindTypedTransient(mapper, IGESData_IGESEntity.TypeOf(), output)) {
					IGESData_IGESEntity igesEntity = IGESData_IGESEntity.DownCast(output);
					TCollection_HAsciiString name = GetExportName(o.CaptionPath);
					IGESBasic_Name nameProperty = new IGESBasic_Name();
					// The property holds one name, and it is also added to the model as an entity
					// of its own.
					nameProperty.Init(1, name);
					igesEntity.AddProperty(nameProperty);
					model.AddEntity(nameProperty);
				}
			}
        }
    }
}

//---------------------------------------------------------------------------------------

}
