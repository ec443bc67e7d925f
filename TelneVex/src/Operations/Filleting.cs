/*
 * Collects fillet requests for one shape and runs them together. Each request pairs a curve's
 * edges and end vertices with an array of 2D points: either a constant radius or a caller-given
 * variable set. Init stores the shape and starts an empty request list, and must come before the
 * Add methods. FilletDefinedEdges then hands everything to FilletHelper and stores the filleted
 * object and its new and modified faces, which the getters only read.
 */
using System.Collections.Generic;
using BRepFilletAPI;
using gp;
using Geom;
using GeomAdaptor;
using TopAbs;
using OCCExt;
using TColgp;
using GeomAPI;
using TopTools;

namespace TelneVex.Operations
{
   struct FilletDefinition
   {
      public List<TopoDS.TopoDS_Edge> Edges { get; private set; }

      public TopoDS.TopoDS_Vertex Start { get; private set; }

      public TopoDS.TopoDS_Vertex End { get; private set; }

      public TColgp_Array1OfPnt2d UR_pairs { get; private set; }

      /// <summary>
      /// Reads the curve's edges and its two end vertices, and keeps the point array as given.
      /// </summary>
      private FilletDefinition(Obj3D_Curve c, TColgp_Array1OfPnt2d urpairs)
         : this()
      {
         this.Edges = Topology.DeriveEdges(c.Shape);
         TopoDS.TopoDS_Vertex s, e;
         c.GetEndPoints(out s, out e);
         this.Start = s;
         this.End = e;
         this.UR_pairs = urpairs;
      }
      /// <summary>
      /// A 1-based array of two points, (0, r) and (1, r), gives the same radius r at both X
      /// positions 0 and 1.
      /// </summary>
      public static FilletDefinition CreateConst(Obj3D_Curve c, double r)
      {
         TColgp_Array1OfPnt2d urpairs = new TColgp_Array1OfPnt2d(1, 2);
         urpairs.SetValue(1, new gp.gp_Pnt2d(0, r));
         urpairs.SetValue(2, new gp.gp_Pnt2d(1, r));
         return new FilletDefinition(c, urpairs);
      }
      public static FilletDefinition CreateVar(Obj3D_Curve c, Obj2D_PointAr1 urpairs)
      {
         return new FilletDefinition(c, urpairs.TColgp_Array1OfPnt2d);
      }
   }
   struct FilletConfig
   {
      public List<FilletDefinition> Definitions { get; private set; }
      public BRepFilletAPI.BRepFilletAPI_MakeFillet Filleter { get; private set; }
      /// <summary>
      /// Creates a new BRepFilletAPI_MakeFillet on s for each configuration and keeps the
      /// definition list by reference.
      /// </summary>
      public FilletConfig(TopoDS.TopoDS_Shape s, List<FilletDefinition> definitions)
         : this()
      {
         this.Definitions = definitions;
         this.Filleter = new BRepFilletAPI.BRepFilletAPI_MakeFillet(s);
      }
   }
   public class Filleting
   {
      Obj3D _original;
      List<FilletDefinition> _definitions;
      Obj3D _result_filletedgeom;
      Obj3D_Faces _result_newfaces;
      Obj3D_Faces _result_modifiedfaces;
      Obj3D _dbggeom;
      /// <summary>
      /// Replaces the request list, so calling Init again drops any earlier requests; calling an
      /// Add method before Init fails on the null list.
      /// </summary>
      public void Init(Obj3D obj)
      {
         this._original = obj;
         this._definitions = new List<FilletDefinition>();
      }
      public void AddFilletConstantR(Obj3D_Curve c, double radius)
      {
         this._definitions.Add(FilletDefinition.CreateConst(c, radius));
      }
      public void AddFilletVariableR(Obj3D_Curve c, Obj2D_PointAr1 urPairs)
      {
         this._definitions.Add(FilletDefinition.CreateVar(c, urPairs));
      }

      /// <summary>
      /// Returns false when the fillet run fails or building the result geometry throws; the result
      /// fields are only written after a successful run. When debug output is enabled, the debug
      /// geometry is built from the configurations whether or not filleting succeeded.
      /// </summary>
      public bool FilletDefinedEdges()
      {
         BRepFilletAPI.BRepFilletAPI_MakeFillet filleter;
         FilletConfig[] fconfs;
         bool result = FilletHelper.RunFilleting(this._original.Shape, this._definitions, out filleter,out fconfs);
         try
         {
            if (result)
            {
               FilletHelper.CreateResultGeom(this._original, filleter, out this._result_filletedgeom, out this._result_newfaces, out this._result_modifiedfaces);
            }
         }
         catch
         {
            result = false;
         }
         this._dbggeom = TelneVex_State.DEBUG_OBJ3D ? FilletHelper.CreateDbgGeom(fconfs) : null;
         return result;
      }
      public Obj3D GetResult()
      {
         return this._result_filletedgeom;
      }
      public Obj3D_Faces GetNewFaces()
      {
         return this._result_newfaces;
      }
      public Obj3D_Faces GetModifiedFaces()
      {
         return this._result_modifiedfaces;
      }
      public Obj3D GetDbgGeom()
      {
         return this._dbggeom;
      }
   }
}
