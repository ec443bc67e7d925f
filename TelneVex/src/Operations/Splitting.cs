/*
 * Cuts a face whose underlying surface is a B-spline into two faces at a fraction of its U or V
 * parameter range, then sews the halves back into a shell. The static face overload does the
 * topology work and hands the parameter split to the surface overload; the public method wraps the
 * resulting shell in an Obj3D_Shell. Null comes back when the surface is not a B-spline, when
 * splitAt is not strictly between 0 and 1, when a half cannot be turned into a face, or when
 * sewing does not yield a shell.
 */
namespace TelneVex.Operations
{
	public class Splitting
	{
		public Obj3D_Shell SplitBSplineSurface(Obj3D_Face face, double splitAt, bool uSplit)
		{
			TopoDS.TopoDS_Shell shell = Splitting.SplitBSplineSurface(face.TopoDS_Face, splitAt, uSplit);
			// A failed split still returns an Obj3D_Shell, with a null Shape.
			return new Obj3D_Shell() { Shape = shell };
		}

		internal static TopoDS.TopoDS_Shell SplitBSplineSurface(TopoDS.TopoDS_Face face, double splitAt, bool uSplit)
		{
			TopoDS.TopoDS_Shell outResult = null;
			Geom.Geom_Surface surface = BRep.BRep_Tool.Surface(face);
			if (new GeomAdaptor.GeomAdaptor_Surface(surface).GetSurfaceType() == GeomAbs.GeomAbs_SurfaceType.GeomAbs_BSplineSurface)
			{
				// The surface is already known to be a B-spline here; the conversion produces the
				// Geom_BSplineSurface type the splitting overload takes.
				Geom.Geom_BSplineSurface[] bsplineSurfaces = Splitting.SplitBSplineSurface(GeomConvert.GeomConvert.SurfaceToBSplineSurface(surface), splitAt, uSplit);
				if (bsplineSurfaces == null)
				{
					return null;
				}
				TopoDS.TopoDS_Face[] faces = new TopoDS.TopoDS_Face[2];
				for (int i = 0; i < 2; i++)
				{
					// Each half becomes a face over its own parameter range, using a tolerance of
					// 1e-05.
					BRepBuilderAPI.BRepBuilderAPI_MakeFace ms = new BRepBuilderAPI.BRepBuilderAPI_MakeFace(bsplineSurfaces[i], 1e-05);
					if (ms.IsDone())
					{
						faces[i] = TopoDS.TopoDS.ToFace(ms.Shape());
					}
					else
					{
						return null;
					}
				}
				Sewing sewing = new Sewing();
				sewing.Add(faces[0]);
				sewing.Add(faces[1]);
				Obj3D sewingResult = sewing.Perform();
				// Anything other than a non-null shell, such as faces left unsewn, leaves
				// outResult null.
				if ((sewingResult != null) && !sewingResult.Shape.IsNull() && sewingResult.Shape.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_SHELL)
				{
					outResult = TopoDS.TopoDS.ToShell(sewingResult.Shape);
				}
			}
			return outResult;
		}

		/// <summary>
		/// splitAt is mapped onto the surface's parameter range in the split direction, e.g. 0.3
		/// on the range 2..4 gives the ranges 2..2.6 and 2.6..4; 0 and 1 themselves are rejected
		/// to avoid an empty half.
		/// </summary>
		internal static Geom.Geom_BSplineSurface[] SplitBSplineSurface(Geom.Geom_BSplineSurface surface, double splitAt, bool uSplit)
		{
			Geom.Geom_BSplineSurface[] result = null;
			if ((splitAt > 0) && (splitAt < 1))
			{
				double u1 = 0, u2 = 0, v1 = 0, v2 = 0;
				// Bounds fills in both the U and V ranges, but only the split direction is used;
				// the other direction stays whole in both halves.
				surface.Bounds(ref u1, ref u2, ref v1, ref v2);
				double first = uSplit ? u1 : v1, last = uSplit ? u2 : v2;
				double at = first + splitAt * (last - first);
				result = new Geom.Geom_BSplineSurface[]
				{
					GeomConvert.GeomConvert.SplitBSplineSurface(surface, first, at, uSplit, gp.gp.Resolution()),
					GeomConvert.GeomConvert.SplitBSplineSurface(surface, at, last, uSplit, gp.gp.Resolution()),
				};
			}
			return result;
		}
	}
}
