/*
 * Writes the object tree to a 3D PDF, with a viewer snapshot saved alongside. Write recurses
 * through the hierarchy. Anonymous objects pass their colour down, solids and shells with several
 * faces become a named group of faces, and a single shape is written with its colour and opacity.
 * Instance roots from preparation are each expanded once into a group of the root and its
 * instances.
 */
using Image;
using Quantity;
using TopoDS;

namespace TelneVex.Transfer {
	//---------------------------------------------------------------------------------------
	public class Pdf3dExporter : TreeBasedExporter {
		private readonly OCCViewer _viewer;

		public Pdf3dExporter(OCCViewer viewer) {
			_viewer = viewer;
		}

		protected override bool DoExport() {
			using (OCCExt.OCCExt_Pdf3d pdf3d = new OCCExt.OCCExt_Pdf3d()) {
				foreach (Obj3D o in objects) {
					Write(pdf3d, o, o.GetColor(), o.GetTransparency());
				}

				// Without a viewer nothing is saved, and the export returns false.
				if (_viewer != null) {
					using (Image_PixMap img = _viewer.GetViewImage()) {
						return pdf3d.Save(filePath, img);
					}
				}

				return false;
			}
		}

		private void Write(OCCExt.OCCExt_Pdf3d pdf3d, Obj3D o, Quantity_Color color, double transparency) {
			if (onlyVisible && !o.Visible) return;

			// The root is inserted before its instances and then removed from the set, so its
			// group is built only once.
			if (_instanceRoots.Contains(o)) {
				Obj3D instanceGroup = o.GetInstances(true);
				instanceGroup.Components.Insert(0, o);
				instanceGroup.AnonymousState =  AnonymousState.SelfOnly;
				_instanceRoots.Remove(o);
				o = instanceGroup;
			}

			if (o.AnonymousState == AnonymousState.SelfOnly || o.AnonymousState == AnonymousState.SelfAndComponents) {
				if (o.Components != null) {
					foreach (Obj3D c in o.Components) {
						// A child without its own colour takes the parent's, while transparency is
						// taken from the child.
						Write(pdf3d, c, c.GetColor() ?? color, c.GetTransparency());
					}
				}
			} else {
				TopoDS_Shape shape = o.Shape;
				Obj3D_Faces faces = null;
				if (o is Obj3D_Solid || o is Obj3D_Shell) {
					faces = ((IFaces)o).Faces;
					if (faces.ComponentCount == 1) {
						shape = faces[0].Shape;
					} else {
						// Several faces give a null shape, so the object is written below as a
						// group, one face at a time.
						shape = null;
					}
				}

				Obj3D_Mesh2D m = o as Obj3D_Mesh2D;
				if (m != null && shape == null && m.PrepareForExport()) {
					shape = new BRepBuilderAPI.BRepBuilderAPI_Copy(m.Shape, true, true).Shape();
					m.ClearAfterExport();
				}

				if (shape == null) {
					pdf3d.BeginGroup(o.Name);
					if (faces != null) {
						foreach (Obj3D f in faces) {
							bool v = f.Visible;
							// Faces are made visible for the onlyVisible check in Write and then
							// restored.
							f.SetVisible(true, false);
							Write(pdf3d, f, color, transparency);
							f.SetVisible(v, false);
						}
					} else if (o.Components != null) {
						foreach (Obj3D c in o.Components) {
							Write(pdf3d, c, c.GetColor() ?? color, c.GetTransparency());
						}
					}
					pdf3d.EndGroup();
				} else {
					int rgb = 0;
					if (color == null) {
						color = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
					}
					Quantity_Color.Color2argb(color,ref rgb);
					// PDF takes opacity, so transparency 0.3 becomes 0.7; a missing colour is
					// written as white.
					pdf3d.SetGeometry(shape, o.Name, rgb, 1 - transparency);
				}
			}
		}
	}
	//---------------------------------------------------------------------------------------
}
