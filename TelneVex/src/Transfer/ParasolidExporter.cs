/*
 * Builds a STEP writer from the export objects through STEPExporter and hands it to the OCCExt
 * Parasolid exporter, which writes the file.
 */
namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public class ParasolidExporter : ListBasedExporter {
	protected override bool DoExport() {
		STEPControl.STEPControl_Writer writer = STEPExporter.InitStepWriter(objects);
		return OCCExt.OCCExt_IOParasolid.Export(ref writer, filePath, 12);
	}
}

//---------------------------------------------------------------------------------------
}
