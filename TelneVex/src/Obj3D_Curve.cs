using OCCExt;
using TopoDS;
using TopExp;
using BRepCheck;
using GeomConvert;
using Geom;
using BRepLib;

namespace TelneVex
{
  /// <summary>
  /// Obj3D_Curve.
  /// </summary>
  public abstract class Obj3D_Curve : Obj3D, INonTriangulated
  {
    /// <summary>
    /// Obj3D_Curve.
    /// </summary>
    public Obj3D_Curve()
    {
      
    }

    /// <summary>
    /// DefaultName.
    /// </summary>
    protected override string DefaultName()
    {
      return "Curve";
    }

    /// <summary>
    /// CalcLength.
    /// </summary>
    /// <returns></returns>
    public double CalcLength()
    {
      double length;
      Analyses.GeomProperties.CalcLinearProps(Shape, out length);
      return length;
    }

    /// <summary>
    /// GetEndPoints.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    public void GetEndPoints(out Obj3D_Point p1, out Obj3D_Point p2)
    {
      p1 = null;
      p2 = null;

      TopoDS_Vertex av, bv;
      GetEndPoints(out av, out bv);
      // If either vertex is missing, both points stay null.
      if (av.IsNull() || bv.IsNull()) return;
      
      p1 = new Obj3D_Point(av);
      p2 = new Obj3D_Point(bv);
    }

    internal void GetEndPoints(out TopoDS_Vertex v1, out TopoDS_Vertex v2)
    {
      v1 = new TopoDS_Vertex();
      v2 = new TopoDS_Vertex();

      // Both vertices stay null handles when there is no shape or it is neither an edge nor a
      // wire.
      if (!HasShape) return;

      switch (GetShapeType())
      {
        case ShapeType.EDGE:
          // note: BRep_Tool.Pnts using Curve() is not always the start and end point of the shape
          TopExp.TopExp.Vertices(Shape.ToEdge(), ref v1, ref v2);
          break;
        case ShapeType.WIRE:
          // An open wire gives its two end vertices; for a closed wire both are the same vertex.
          TopExp.TopExp.Vertices(Shape.ToWire(), ref v1, ref v2);
          break;
        default:
          return;
      }
    }
  }
}
