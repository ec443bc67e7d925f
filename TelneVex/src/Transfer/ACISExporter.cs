/*
 * Reports in a message box that ACIS export is not supported and returns false without writing a
 * file.
 */
namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public class ACISExporter : ListBasedExporter {
	protected override bool DoExport() {
		System.Windows.Forms.MessageBox.Show("ACIS-export is currently not supported.!");
		return false;
	}
}

//---------------------------------------------------------------------------------------
}
