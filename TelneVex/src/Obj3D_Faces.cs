/*
 * Holds a group of faces: the indexer casts components to Obj3D_Face, which holds because
 * DoIsValidComponent admits only faces.
 */
namespace TelneVex
{
	public class Obj3D_Faces : Obj3D_Surfaces
	{
		public Obj3D_Face this[int n]
		{
			get { return (Obj3D_Face)Components[n]; }
		}

		public Obj3D_Faces() : base()
		{
		}

		protected override string DefaultName(){return "Faces";}
		
		protected override bool DoIsValidComponent(Obj3D o)
		{
			return o is Obj3D_Face;
		}

		public void AddFace(Obj3D_Face f)
		{
			AddFace(f, true);
		}

		public void AddFace(Obj3D_Face f, bool setParent)
		{
			AddValidComponent(f, setParent);
		}

		public void AddFaces(Obj3D_Faces newFaces, bool setParent)
		{
			foreach (Obj3D o in newFaces)
			{
				AddFace((Obj3D_Face)o, setParent);
			}
		}
	}
}
