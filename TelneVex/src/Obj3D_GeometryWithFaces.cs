/*
 * Abstract object that keeps a face composite as its geometry and exposes the composite's faces as
 * a separate component. SetData replaces all components with the faces followed by the composite.
 * Deep copy rebuilds that pair from a copied composite, then copies any other components.
 * GroupFacesByCaption puts a tree in place of the faces component that groups faces whose captions
 * match once trailing digits and spaces are stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVex
{
	public abstract class Obj3D_GeometryWithFaces : Obj3D, IFaces
	{
		#region fields

		internal Obj3D_FaceComposite Geometry { get; private set; }

		#endregion

		#region propertie

		public Obj3D_Faces Faces { get; private set; }

		#endregion

		#region protected methods

		/// <summary>
		/// Takes the composite's name only when this object has none. It clears the existing
		/// components before adding Faces and then the composite.
		/// </summary>
		protected void SetData(Obj3D_FaceComposite geometry)
		{
			if (Name == String.Empty)
				Name = geometry.Name;
			RemoveComponents(true);
			Geometry = geometry;
			Faces = geometry.Faces;
			AddComponent(Faces);
			AddComponent(geometry);
		}

		/// <summary>
		/// Builds the composite from surfacesObj and tolerance with the supplied factory, then
		/// installs it.
		/// </summary>
		protected void SetData(Obj3D surfacesObj, double tolerance,
			Func<Obj3D, double, Obj3D_FaceComposite> createGeometry)
		{
			SetData(createGeometry(surfacesObj, tolerance));
		}

		#endregion

		#region copy methods

		/// <summary>
		/// Installs a copied composite, so the copy's Faces comes from that copy and is not shared
		/// with this object.
		/// </summary>
		protected override Obj3D DoCopyDeep(BRepBuilderAPI.BRepBuilderAPI_Copy copyBuilder, bool recursive)
		{
			Obj3D_GeometryWithFaces result = (Obj3D_GeometryWithFaces)CopyDeepCreateObject();
			result.CopyProperties(this);
			if (Geometry != null)
				result.SetData((Obj3D_FaceComposite)Geometry.CopyDeep());
			foreach (Obj3D obj in GetNonStandardComponents())
				result.AddComponent(obj.CopyDeep());

			return result;
		}

		/// <summary>
		/// Skips the composite and any component whose recursive children contain the first face.
		/// This also excludes the grouped tree that GroupFacesByCaption put in place of Faces.
		/// </summary>
		private IEnumerable<Obj3D> GetNonStandardComponents()
		{
			foreach (Obj3D comp in Components)
				if (comp != Geometry && (Geometry == null || !comp.ComponentsRecursive.Contains(Geometry.Faces[0])))
					yield return comp;
		}

		#endregion

		#region public methods

		public void GroupFacesByCaption()
		{
			// A group with one face keeps that face directly. Larger groups get a new parent named
			// after the first face with its index removed.
			Func<Obj3DContainer, Obj3D> CreateGroups = objects =>
				{
					// Strips trailing spaces and digits, so "Face 12" and "Face 3" both become
					// "Face".
					Func<string, string> RemoveIndexFromString = s => s.TrimEnd(" 0123456789".ToCharArray());
					Func<Obj3D, string> getGroupCaption = o => RemoveIndexFromString(o.Caption);

					// group all which have same caption
					var groups =
						from o in objects.Components
						group o by getGroupCaption(o) into groupCap
						orderby groupCap.Key
						select groupCap;
					Obj3D result = new Obj3D();
					foreach (var g in groups)
					{
						// take a caption equal faces
						List<Obj3D> facesEqCap = g.ToList();
						Obj3D group;
						// group creation (only for more that one element)
						if (facesEqCap.Count == 1)
							group = facesEqCap[0];
						else
						{
							group = new Obj3D() { Name = RemoveIndexFromString(facesEqCap[0].Name), Caption = g.Key };
							foreach (Obj3D o in facesEqCap)
								group.AddComponent(o);
						}
						// add component to root component
						result.AddComponent(group);

						// rename how order in 3dViewer
						group.OrderComponentsByCaption();
						group.AnonymousState = AnonymousState.ComponentsOnly;
					}
					// return root component
					return result;
				};

			// if faces not exists, return;
			if (Faces == null)
				return;
			Obj3D groupedFaces = CreateGroups(Faces);

			// in base group there is not name yet
			groupedFaces.RenameBy(Faces);

			// Only the component is swapped: the Faces property still refers to the ungrouped
			// container.
			ReplaceComponent(Faces, groupedFaces);
		}

		#endregion
	}
}
