using System;
using BRepFill;
using TelneVex.Analyses;
using TelneVex.Filter;
using TelneVex.Operations;
using ShapeFix;
using TopAbs;
using TopoDS;

namespace TelneVex
{
  /// <summary>
  /// A shell, aka surface in our context.
  /// </summary>
  public class Obj3D_Shell : Obj3D_FaceComposite, ISurface
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public Obj3D_Shell()
    {
      Faces.Name = "Shell faces";
    }

    /// <summary>
    /// DefaultName.
    /// </summary>
    /// <returns></returns>
    protected override string DefaultName()
    {
      return "Surface";
    }

    /// <summary>
    /// SupportsShapeType.
    /// </summary>
    /// <param name="shapeType"></param>
    /// <returns></returns>
    protected override bool SupportsShapeType(TopAbs_ShapeEnum shapeType)
    {
      return shapeType == TopAbs_ShapeEnum.TopAbs_SHELL;
    }

    /// <summary>
    /// Sets the resulting shell.
    /// </summary>
    /// <param name="surfacesObj"></param>
    public void SetData(Obj3D surfacesObj)
    {
      Obj3DContainer in3Dcont = new SurfacesInFilter().Filter(surfacesObj);

      var topoDSShell = new TopoDS_Shell();
      var b = new TopoDS_Builder();
      // MakeShell gives an empty shell; faces are added through the base-typed alias because
      // Builder.Add takes a TopoDS_Shape by ref, and the same underlying shell is then handed to
      // ShapeFix_Shell.
      b.MakeShell(ref topoDSShell);
      var sheeledShell = (TopoDS_Shape) topoDSShell;

      // Only faces and shells contribute; a shell is unpacked face by face so the result is one
      // flat shell, not nested shells. Objects of other types are skipped.
      foreach (Obj3D obj in in3Dcont)
      {
        var surface = obj as Obj3D_Face;
        if (surface != null)
        {
          b.Add(ref sheeledShell, surface.Shape);
        }
        else
        {
          var shell = obj as Obj3D_Shell;
          if (shell != null)
          {
            foreach (Obj3D face in shell.Faces)
            {
              b.Add(ref sheeledShell, face.Shape);
            }
          }
        }
      }

      //fix it
      var sfs = new ShapeFix_Shell(topoDSShell);
      // ShapeFix_Shell repairs face orientation and connectivity; the fixed shell, not the raw
      // built one, becomes Shape.
      sfs.Perform();
      Shape = sfs.Shell();

      //map old geometry to new shape
      GeometryMapping.MapPropertiesOfSameShape(in3Dcont, Faces);
    }

    /// <summary>
    /// Sets the resulting shell.
    /// </summary>
    /// <param name="surfacesObj"></param>
    /// <param name="tolerance"></param>
    /// <exception cref="Exception"></exception>
    public void SetData(Obj3D surfacesObj, double tolerance)
    {
      // Any failure sets Error and rethrows, so callers still see the exception.
      try
      {
        var sewed = new Sewing().SewFaces(surfacesObj, tolerance);

        //sometimes shell is the first child sometimes also first face or may be the second?
        TopoDS_Shape shell = null;
        if (sewed != null) shell = sewed.Shape;
        // If SewFaces returns null, shell stays null and the error below is raised.
        if (sewed != null && Topology.IsNull(shell))
        {
          //try to find it among the children
          for (int i = 0; i < sewed.ComponentCount; i++)
          {
            var child = sewed[i].Shape;
            if (child.NotNull() && child.ShapeType() == TopAbs_ShapeEnum.TopAbs_SHELL) { shell = child; sewed = sewed[i]; break; }
          }
        }
        if (shell.NotNull())
        {
          Shape = shell;
          // This cast assumes the sewing result implements IFaces.
          GeometryMapping.MapPropertiesOfSameShape(((IFaces) sewed).Faces, Faces);
        }
        else
        {
          Shape = null;
          throw new Exception("Obj3D_Shell: sewed shape is null!");
        }
      }
      catch (Exception)
      {
        Error = true;
        throw;
      }
    }

    /// <summary>
    /// Sets the resulting shell.
    /// </summary>
    /// <param name="w1"></param>
    /// <param name="w2"></param>
    /// <exception cref="Exception"></exception>
    public void SetDataWires(Obj3D_Wire w1, Obj3D_Wire w2)
    {
      var wire1 = w1.TopoDS_Wire;
      var wire2 = w2.TopoDS_Wire;

      // BRepFill.Shell pairs edges of the two wires one to one, so both wires need the same number
      // of edges; e.g. 4 and 3 edges throw here.
      if (wire1.NbChildren() != wire2.NbChildren())
        throw new Exception("Cannot create shell! The number of edges in wire1 and wire2 is not equal.");

      Shape = BRepFill.BRepFill.Shell(wire1, wire2);
    }

    /// <summary>
    /// CalcArea.
    /// </summary>
    /// <returns></returns>
    public double CalcArea()
    {
      double area;
      GeomProperties.CalcSurfaceProps(Shape, out area);
      return area;
    }

    /// <summary>
    /// GetObj3D.
    /// </summary>
    /// <returns></returns>
    public Obj3D GetObj3D()
    {
      return this;
    }

    /// <summary>
    /// GetFaces. An Obj3D_Shell has faces by definition ;-)
    /// </summary>
    /// <returns></returns>
    public Obj3D_Faces GetFaces()
    {
      return Faces;
    }
  }

  /// <summary>
  /// An obj that consists of an Obj3D_Shell and subordinated faces.
  /// </summary>
  public class Obj3D_ShellWithFaces : Obj3D_GeometryWithFaces
  {
    /// <summary>
    /// Shorthand for "Geometry".
    /// </summary>
    public Obj3D_Shell Shell
    {
      get { return (Obj3D_Shell) Geometry; }
    }

    /// <summary>
    /// familiar usage, eg by Activator.CreateInstance.
    /// </summary>
    public Obj3D_ShellWithFaces()
    {
    }

    internal Obj3D_ShellWithFaces(Obj3D_Shell shell)
    {
      SetData(shell);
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
          var sh = new Obj3D_Shell { Name = "Shell" };
          sh.SetData(aObj, aTol);
          return sh;
        });
    }

    /// <summary>
    /// SetData.
    /// </summary>
    /// <param name="geometry"></param>
    public void SetData(Obj3D_Shell geometry)
    {
      // The cast picks the base-class overload; without it the call would recurse into this
      // method.
      SetData((Obj3D_FaceComposite) geometry);
    }
  }
}
