/*
 * An abstract base for triangulated objects, whose text form adds the triangle count to the base
 * text.
 */
namespace TelneVex
{
  /// <summary>
  /// Obj3D_Triangulated.
  /// </summary>
  public abstract class Obj3D_Triangulated : Obj3D
  {
    protected Obj3D_Triangulated() { }

    protected Obj3D_Triangulated(string name, string shortName) : base(name, shortName) { }

    /// <summary>
    /// ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // The result looks like the base text followed by ", NbTriangles: 12".
      return base.ToString() + ", NbTriangles: " + GetNbTriangles();
    }
  }
}
