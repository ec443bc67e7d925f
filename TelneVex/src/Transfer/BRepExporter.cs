/*
 * Writes the export objects to one BRep file at the path given to Init. Objects whose shape is
 * null are skipped. A single remaining shape is written as it is; otherwise every shape is added
 * to a new compound, and BRepTools writes that compound.
 */
using System.Collections.Generic;

namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------
public class BRepExporter : ListBasedExporter {
	protected override bool DoExport() {
		System.Collections.Generic.List<TopoDS.TopoDS_Shape> shapeList = new System.Collections.Generic.List<TopoDS.TopoDS_Shape>();
		foreach (Obj3D obj in objects) {
			TopoDS.TopoDS_Shape objShape = obj.Shape;
			if (Operations.Topology.NotNull(objShape)) {
				shapeList.Add(objShape);
			}
		}
		TopoDS.TopoDS_Shape shape;
		// With no shapes the else branch still runs, so an empty compound is written.
		if (shapeList.Count == 1) {
			shape = shapeList[0];
		} else {
			BRep.BRep_Builder aBuilder = new BRep.BRep_Builder();
			TopoDS.TopoDS_Compound comp = new TopoDS.TopoDS_Compound();
			aBuilder.MakeCompound(ref comp);
			shape = comp;
			foreach(TopoDS.TopoDS_Shape s in shapeList) {
				// The builder takes the compound by reference as shape, so each Add grows the
				// compound that is written below.
				aBuilder.Add(ref shape, s);
			}
		}
		return BRepTools.BRepTools.Write(shape, filePath);
	}
}

//---------------------------------------------------------------------------------------
}
