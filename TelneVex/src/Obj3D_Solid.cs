using System;
using System.Collections.Generic;
using BRepBuilderAPI;
using BRepClass3d;
using BRepPrimAPI;
using BRepTools;
using TelneVex.Analyses;
using TelneVex.Filter;
using TelneVex.Operations;
using gp;
using OCCExt;
using ShapeFix;
using TopAbs;
using TopExp;
using TopoDS;


namespace TelneVex
{
  /// <summary>
  /// A solid that consists of an Obj3D_Shell and subordinated faces.
  /// </summary>
  public class Obj3D_Solid : Obj3D_FaceComposite
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public Obj3D_Solid()
    {
      Faces.Name = "Solid faces";
    }

    /// <summary>
    /// DefaultName.
    /// </summary>
    /// <returns></returns>
    protected override string DefaultName()
    {
      return "Solid";
    }

    /// <summary>
    /// SetShape.
    /// </summary>
    /// <param name="aShape"></param>
    protected override void SetShape(TopoDS_Shape aShape)
    {
      //fix it
      var history = new BRepTools_History();

      // Null shapes skip the fix and go straight to the base setter. The fix records its edits in
      // history, which is merged after base.SetShape so face mapping can follow the modified
      // shapes.
      if (aShape.NotNull()) Topology.FixAndCheck(ref aShape, history);

      base.SetShape(aShape);

      BRepHistory.Merge(history);

      // Error is read after the base setter has run, so an invalid solid is stored first and the
      // exception comes afterwards.
      if (Error)
      {
        throw new Exception("Solid is not valid!");
      }
    }

    /// <summary>
    /// SupportsShapeType.
    /// </summary>
    /// <param name="shapeType"></param>
    /// <returns></returns>
    protected override bool SupportsShapeType(TopAbs_ShapeEnum shapeType)
    {
      return shapeType == TopAbs_ShapeEnum.TopAbs_SOLID;
    }

    /// <summary>
    /// SetData.
    /// </summary>
    /// <param name="surfacesObj"></param>
    /// <param name="tolerance"></param>
    /// <exception cref="Exception"></exception>
    public void SetData(Obj3D surfacesObj, double tolerance)
    {
      try
      {
        var sewed = new Sewing().SewFaces(surfacesObj, tolerance);

        // Collects one solid per sewn shell or solid; components of other shape types are ignored.
        var lSolids = new List<TopoDS_Solid>(); 

        var vFilter = new IncludeFilter();
        vFilter.AddType(typeof (IFaces));

        foreach (var obj in vFilter.Filter(sewed))
        {
          var shape = obj.Shape;
          if (shape.IsNull()) continue;

          switch (shape.ShapeType())
          {
            case TopAbs_ShapeEnum.TopAbs_SOLID:
              lSolids.Add(shape.ToSolid());
              break;
            case TopAbs_ShapeEnum.TopAbs_SHELL:
              // ShapeFix_Solid closes a lone shell into a solid.
              lSolids.Add(new ShapeFix_Solid().SolidFromShell(shape.ToShell()));
              break;
          }
        }

        TopoDS_Shape solid;
        // With several solids, or none, their shells are merged into one solid; with none,
        // MakeSolid has nothing to build from.
        if (lSolids.Count == 1)
        {
          solid = lSolids[0];
        }
        else
        {
          var lMakeSolid = new BRepBuilderAPI_MakeSolid();
          foreach (var s in lSolids)
          {
            var exp = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_SHELL);
            while (exp.More())
            {
              lMakeSolid.Add(exp.Current().ToShell());
              exp.Next();
            }
          }
          solid = lMakeSolid.Solid();
        }
     
        // Anything that is not a solid is rejected and Shape is cleared before the exception.
        if (solid.ShapeType() == TopAbs_ShapeEnum.TopAbs_SOLID)
        {
          Shape = solid;

          //map old geometry to new shape
          GeometryMapping.MapPropertiesOfModified(BRepHistory, sewed, Faces);
        }
        else
        {
          Shape = null;
          throw new Exception("Obj3D_Solid: sewed shape is null!");
        }
      }
      catch (Exception)
      {
        Error = true;
        throw;
      }
    }

    /// <summary>
    /// GetShell.
    /// </summary>
    /// <returns></returns>
    public Obj3DContainer GetShell()
    {
      var shells = new Obj3DContainer();

      var vExp = new TopExp_Explorer(Shape, TopAbs_ShapeEnum.TopAbs_SHELL);
      while (vExp.More())
      {
        var lObj3D = new Obj3D_Shell { Shape = vExp.Current().ToShell() };
        GeometryMapping.MapPropertiesOfSameShape(Faces, lObj3D.Faces);
        // false keeps the solid's shells from being reparented into this temporary container.
        shells.AddComponent2(lObj3D, false);
        vExp.Next();
      }

      return shells;
    }

    /// <summary>
    /// ContainsPoint. Classify show if a given point lies in the solid.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="tol"></param>
    /// <returns></returns>
    public bool ContainsPoint(Obj3D_Point p, double tol)
    {
      BRepClass3d_SClassifier classify = new BRepClass3d_SolidClassifier(Shape, p.Gp_Pnt, tol);

      var state = classify.State();

      // Points on the boundary within tol count as contained.
      return (state == TopAbs_State.TopAbs_IN || state == TopAbs_State.TopAbs_ON);
    }

    /// <summary>
    /// Calc geom properties.
    /// </summary>
    /// <returns></returns>
    public void CalcGeomProps(ref double volume, out Obj3D_Point centerOfMass, ref double Ix, ref double Iy, ref double Iz)
    {
      gp_Pnt gpPnt;
      GeomProperties.CalcVolumeProps(Shape, out volume, out gpPnt, out Ix, out Iy, out Iz);
      centerOfMass = new Obj3D_Point(gpPnt) { Name = "Center of mass" };
    }
  }

  /// <summary>
  /// Obj3D_DerivedFace.
  /// </summary>
  public class Obj3D_DerivedFace : Obj3D_Face
  {
    internal Obj3D_FaceComposite DerivedFromObj3D { get; set; }
    /// <summary>
    /// A deep copy yields a plain Obj3D_Face, not a derived face.
    /// </summary>
    protected override Obj3D CopyDeepCreateObject()
    {
      return new Obj3D_Face();
    }
    /// <summary>
    /// Left empty, so a transformation does not move this face's geometry.
    /// </summary>
    protected override void TransformGeometryOfThis(Transformation t) { }
  }


  /// <summary>
  /// An obj that consists of an Obj3D_Solid and subordinated faces.
  /// </summary>
  public class Obj3D_SolidWithFaces : Obj3D_GeometryWithFaces
  {
    /// <summary>
    /// Shorthand for "Geometry".
    /// </summary>
    public Obj3D_Solid Solid
    {
      get { return (Obj3D_Solid) Geometry; }
    }

    /// <summary>
    /// familiar usage, eg by Activator.CreateInstance.
    /// </summary>
    public Obj3D_SolidWithFaces()
    {
    }

    internal Obj3D_SolidWithFaces(Obj3D_Solid solid)
    {
      SetData(solid);
    }

    /// <summary>
    /// SetData.
    /// </summary>
    /// <param name="surfacesObj"></param>
    /// <param name="tolerance"></param>
    public void SetData(Obj3D surfacesObj, double tolerance)
    {
      base.SetData(surfacesObj, tolerance, (aObj, aTol) =>
        {
          var sh = new Obj3D_Solid();
          sh.SetData(aObj, aTol);
          return sh;
        });
    }

    /// <summary>
    /// SetData.
    /// </summary>
    /// <param name="geometry"></param>
    public void SetData(Obj3D_Solid geometry)
    {
      SetData((Obj3D_FaceComposite) geometry);
    }
  }
}
