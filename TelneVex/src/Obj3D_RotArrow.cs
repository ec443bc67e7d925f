/*
 * Builds a shaded, non-pickable, zoom-persistent marker for a rotation direction from two revolved
 * pieces. The first is an arch swept 1.5π by Revolution. The second is an arrowhead rotated by the
 * same angle about Z. CreateBaseGeometry builds both pieces: it chains the given points into a
 * wire, revolves it a full turn, then shifts it 40 units along X.
 */
using TelneVex.Operations;
using Graphic3d;
using Quantity;
using System;

namespace TelneVex
{
	public class Obj3D_RotArrow : Obj3D
	{
		public Obj3D_RotArrow()
		{
			Name = "Rotation direction";
			#region create arch
			Obj3D_Point dirArchPnt = new Obj3D_Point(4, 0, 0);
			Obj3D archBase = CreateBaseGeometry(new Obj3D_Point(), dirArchPnt);
			Obj3D arch = new Revolution().Perform(archBase, 1.5 * Math.PI);

			AddComponent(new Obj3D() { Shape = arch.Shape });
			#endregion

			#region create arrow
			// The arrow profile starts where the arch profile ends, (4,0,0). It runs to (8,0,0)
			// and then to (0,16,0), since 16 is twice the length of (8,0,0).
			Obj3D_Point arrowPnt = new Obj3D_Point(dirArchPnt.Gp_Pnt.XYZ() * 2);
			Obj3D arrowBase = CreateBaseGeometry(dirArchPnt, arrowPnt, new Obj3D_Point(0, 2 * arrowPnt.Gp_Pnt.XYZ().Modulus(), 0));
			SceneTransformation tr = new SceneTransformation();
			// Rotates the arrow by the arch's sweep angle, 1.5π, about the Z direction through the
			// origin.
			tr.SetRotation(new Obj3D_Point(), new Obj3D_Point(0, 0, 1), 1.5 * Math.PI);
			arrowBase.TransformGeometry(tr, false);

			AddComponent(new Obj3D() { Shape = arrowBase.Shape });
			#endregion

			SetPickable(false);
			SetColor(new Quantity_Color((Quantity_NameOfColor)244));
			SetDisplayMode(DisplayMode.Shaded);
			SetTransformPersistence(new Graphic3d_TransformPers(Graphic3d_TransModeFlags.Graphic3d_TMF_ZoomPers));
			SetAutoMeshing(true);
		}

		private Obj3D CreateBaseGeometry(params Obj3D_Point[] points)
		{
			const int translationToMakeRevolution = 40;
			// n points give n-1 chained segments, so two points give one line.
			int cnt = points.Length - 1;
			Obj3D_Line[] lines = new Obj3D_Line[cnt];
			for (int i = 0; i < cnt; i++)
			{
				lines[i] = new Obj3D_Line();
				lines[i].SetData(points[i], points[i + 1]);
			}
			Obj3D_Wire wire = Obj3D_Wire.CreateWire(lines);
			// The revolution uses axis arguments (0,0,0) and (0,1,0) and a full 2π turn.
			Obj3D rev = new Revolution().Perform(wire, 0, 0, 0, 0, 1, 0, 2 * Math.PI);
			SceneTransformation tr = new SceneTransformation();
			tr.SetTranslation(new Obj3D_Point(), new Obj3D_Point(translationToMakeRevolution, 0, 0));
			rev.TransformGeometry(tr, false);
			return rev;
		}
	}
}
