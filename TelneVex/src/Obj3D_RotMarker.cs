/*
 * Builds a shaded, zoom-persistent marker from three colored rings and a central ball of radius 4.
 * Each ring comes from a 4-unit segment placed 20 units from the origin and passed to a
 * revolved-surface object with the origin and one direction per ring: X for red, Y for green and Z
 * for blue. SetPosition moves the marker by changing the anchor point of its transform
 * persistence.
 */
using gp;
using Graphic3d;
using Quantity;

namespace TelneVex
{
	class Obj3D_RotMarker : Obj3D
	{
		public Obj3D_RotMarker()
		{
			Name = "Rotation marker";

			AddComponent(CreateRing(new Obj3D_Point(-2, 20, 0), new Obj3D_Point(2, 20, 0), 1, 0, 0, Quantity_NameOfColor.Quantity_NOC_RED));
			AddComponent(CreateRing(new Obj3D_Point(20, -2, 0), new Obj3D_Point(20, 2, 0), 0, 1, 0, Quantity_NameOfColor.Quantity_NOC_GREEN));
			AddComponent(CreateRing(new Obj3D_Point(20, 0, -2), new Obj3D_Point(20, 0, 2), 0, 0, 1, Quantity_NameOfColor.Quantity_NOC_BLUE1));

			Obj3D ball = new Obj3D_Sphere().CreateSphere(new Obj3D_Point(0, 0, 0), 4);
			ball.SetColor(new Quantity_Color((Quantity_NameOfColor)131), false);
			AddComponent(ball);

			SetDisplayMode(DisplayMode.Shaded);
			SetTransformPersistence(new Graphic3d_TransformPers(Graphic3d_TransModeFlags.Graphic3d_TMF_ZoomPers));
			SetAutoMeshing(true);
		}

		/// <summary>
		/// Copies only the shape of the revolved surface into a new object, then colors that
		/// object.
		/// </summary>
		private Obj3D CreateRing(Obj3D_Point p1, Obj3D_Point p2, double x, double y, double z, Quantity_NameOfColor color)
		{
			Obj3D_Line axis = new Obj3D_Line();
			Obj3D_RevSurf circ = new Obj3D_RevSurf();
			axis.SetData(p1, p2);
			circ.SetDataCurve(axis, 0, 0, 0, x, y, z);
			Obj3D circObj = new Obj3D();
			circObj.CopyShape(circ.Surface);
			circObj.SetColor(new Quantity_Color(color), false);
			return circObj;
		}

		/// <summary>
		/// Changes only the anchor point, and the marker's own geometry stays where the constructor
		/// built it.
		/// </summary>
		public void SetPosition(gp_Pnt p)
		{
			TransformPersistence.SetAnchorPoint(p);
		}
	}
}
