using BRepPrimAPI;
using gp;

namespace TelneVex
{
  /// <summary>
  /// Obj3D_Sphere.
  /// </summary>
  public class Obj3D_Sphere : Obj3D_Solid
  {
    /// <summary>
    /// SetData.
    /// </summary>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    public void SetData(Obj3D_Point center, double radius)
    {
      // Shape is set only when the build succeeds; on failure the previous shape stays.
      var s = new BRepPrimAPI_MakeSphere(center.Gp_Pnt, radius);
      s.Build();

      if (s.IsDone())
      {
        Shape = s.Solid();
      } 
    }

    /// <summary>
    /// CreateSphere.
    /// </summary>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public Obj3D CreateSphere(Obj3D_Point center, double radius)
    {
      // Returns null if the build fails; this object's own Shape is left unchanged.
      Obj3D obj3D = null;

      var s = new BRepPrimAPI_MakeSphere(center.Gp_Pnt, radius);
      s.Build();

      if (s.IsDone())
      {
        obj3D = new Obj3D { Name = "Sphere", Shape = s.Solid() };
      }

      return obj3D;
    }
  }
}
