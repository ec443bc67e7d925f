/*
 * Cuts surfaces and solids in two ways. Surface cuts first compute section edges between the
 * surface and a cutter. They then split the surface's faces along one wire joined from those
 * edges, keep the faces on the wire's left side, and sew them together when there are several.
 * Every surface cut goes through CutSurfaceBySplitting, with a callback that decides how the wire
 * is attached to the splitter: on every face directly, per edge on its ancestor face from a
 * Sectioning, or after normal projection onto each face. Whole-object cut, common and split use
 * the inherited boolean machinery and then map face properties from all inputs onto the result.
 * ReverseIntersectionWire is the only instance state and affects every split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRepAlgoAPI;
using BRepFeat;
using ShapeAnalysis;
using TopTools;
using GeomAbs;
using OCCExt;
using BRepBuilderAPI;
using BRepOffsetAPI;
using TopExp;
using TopAbs;
using TopoDS;

namespace TelneVex.Operations
{
   public class Cutting : BooleanOp
   {      
      /// <summary>
      /// reverses the intersection wire so that the inner part of the face is cutted, not the outer part
      /// </summary>
      public bool ReverseIntersectionWire { get; set; }

      /// <summary>
      /// Matches the signature of the sectioner's HasAncestorFaceOn1 and HasAncestorFaceOn2, so
      /// either method group can be picked by one conditional expression.
      /// </summary>
      private delegate bool TakeFaceDel(TopoDS_Shape e, ref TopoDS_Shape f);

      /// <summary>
      /// Sections the surface with every shell of the sewed cutter and then with every face outside
      /// a shell, and cuts the surface successively along all resulting section shapes. Returns
      /// null when any cut step throws. When debugObj is null a new debug object is created, so
      /// debug components are still collected but the caller never sees them.
      /// </summary>
      public Obj3D CutSurfaces(ISurface original, Obj3D cutter, Obj3D debugObj)
      {
         if (debugObj == null)
         {
            debugObj = new Obj3D() { Name = "DEBUG: CutSurfaces" };
         }
         Sewing sewer = new Sewing();
         // Sewing with tolerance 0.01 joins adjacent cutter faces into shells, so a cutter made of
         // loose faces is sectioned shell by shell rather than face by face.
         Obj3D cutterSewed = sewer.SewFaces(cutter, 0.01);
         cutterSewed.Name = "Sewed cutter surfaces";
         debugObj.AddComponent(cutterSewed);
         List<TopoDS_Shape> sections = new List<TopoDS_Shape>();


         TopExp_Explorer shells = new TopExp_Explorer(cutterSewed.Shape, TopAbs_ShapeEnum.TopAbs_SHELL);
         while (shells.More())
         {
            Obj3D_Shell shell = new Obj3D_Shell() { Name = "Sewed shell", Shape = shells.Current() };
            debugObj.AddComponent(shell);
            sections.AddRange(this.SectionSurface(original, shell));
            shells.Next();
         }
         

         // The third argument makes the explorer skip faces that belong to a shell, so only faces
         // left unsewn are sectioned here and faces already covered by the shell loop are not
         // sectioned again.
         TopExp_Explorer faces = new TopExp_Explorer(cutterSewed.Shape, TopAbs_ShapeEnum.TopAbs_FACE, TopAbs_ShapeEnum.TopAbs_SHELL);
         while (faces.More())
         {
            Obj3D_Face f = new Obj3D_Face() { Name = "Face", Shape = faces.Current() };
            debugObj.AddComponent(f);
            sections.AddRange(this.SectionSurface(original, f));
            faces.Next();
         }
         if (TelneVex_State.DEBUG_OBJ3D)
         {
            foreach (TopoDS_Shape shape in sections)
            {
               Obj3D sectonEdgesObj = new Obj3D() { Name = "SectionEdges" };
               debugObj.AddComponent(sectonEdgesObj);
               foreach (TopoDS_Edge edge in Topology.DeriveEdges(shape))
               {
                  sectonEdgesObj.AddComponent(new Obj3D() { Name = "SectionEdge", Shape = edge });
               }
            }
         }
         try
         {
            // Any exception from joining or splitting, for example section edges that connect into
            // more than one wire, becomes a null result.
            return CutSurfaceBySectionEdgeList(original, sections, debugObj).GetObj3D();
         }
         catch (Exception)
         {
            return null;
         }
      }
      /// <summary>
      /// Cuts the original surface with a solid
      /// </summary>
      /// <param name="original"></param>
      /// <param name="cutter"></param>
      /// <param name="debugObj"></param>
      /// <returns>if returns null then the cutting was not successfull</returns>
      public Obj3D CutSurfaceBySolid(ISurface original, Obj3D_Solid cutter, Obj3D debugObj)
      {
         // Passing false skips computing p-curves on the solid; p-curves are still computed on the
         // surface, whose faces are the ones being split.
         List<TopoDS_Shape> sectionEdgeList = this.SectionSurface(original, cutter, false);
         //Debug 
         if (TelneVex_State.DEBUG_OBJ3D)
         {
            foreach (TopoDS_Shape shape in sectionEdgeList)
            {
               Obj3D sectonEdgesObj = new Obj3D() { Name = "SectionEdges" };
               if (debugObj != null)
               {
                  debugObj.AddComponent(sectonEdgesObj);
               }
               foreach (TopoDS_Edge edge in Topology.DeriveEdges(shape))
               {
                  sectonEdgesObj.AddComponent(new Obj3D() { Name = "SectionEdge", Shape = edge });
               }
            }
         }
         //ENDE Debug 
         try
         {
            return CutSurfaceBySectionEdgeList(original, sectionEdgeList, debugObj).GetObj3D();
         }
         catch (Exception)
         {
            return null;
         }
      }

      /// <summary>
      /// Returns one section shape per splitter. A face, shell or solid cutter is used itself; for
      /// a compound, each of its shells is used, followed by each of its faces. Any other cutter
      /// type, such as a wire, gives an empty list, which leaves the surface uncut downstream. Null
      /// section results are dropped.
      /// </summary>
      private List<TopoDS_Shape> SectionSurface(ISurface originalSurface, Obj3D cutter, bool computePCurveOnCutter = true)
      {
         TopoDS_Shape originalShape = originalSurface.GetObj3D().Shape;
         TopoDS_Shape cutterShape = cutter.Shape;
         TopAbs_ShapeEnum cutterShapeType = cutterShape.ShapeType();
         List<TopoDS_Shape> splitterShapes = new List<TopoDS_Shape>();
         if (cutterShapeType == TopAbs_ShapeEnum.TopAbs_FACE ||
            cutterShapeType == TopAbs_ShapeEnum.TopAbs_SHELL ||
            cutterShapeType == TopAbs_ShapeEnum.TopAbs_SOLID)
         {
            splitterShapes.Add(cutterShape);
         }
         else if (cutterShapeType == TopAbs_ShapeEnum.TopAbs_COMPOUND)
         {
            foreach (TopAbs_ShapeEnum e in new TopAbs_ShapeEnum[] { TopAbs_ShapeEnum.TopAbs_SHELL, TopAbs_ShapeEnum.TopAbs_FACE })
            {
               TopExp_Explorer eo = new TopExp_Explorer(cutterShape, e);
               while (eo.More())
               {
                  splitterShapes.Add(eo.Current());
                  eo.Next();
               }
            }
         }
         List<TopoDS_Shape> sectionEdgeList = new List<TopoDS_Shape>();
         // P-curves on the original surface are always computed, so the section edges can be laid
         // onto its faces; on the cutter they are optional.
         Sectioning section = new Sectioning() { ComputePCurveOn1 = true, ComputePCurveOn2 = computePCurveOnCutter };
         foreach (TopoDS_Shape shape in splitterShapes)
         {
            TopoDS_Shape edges = section.Section(originalShape, shape);
            if (edges != null)
            {
               sectionEdgeList.Add(edges);
            }
         }
         return sectionEdgeList;
      }
      /// <summary>
      /// Cuts the original surface successively along each of the section edge shapes
      /// </summary>
      /// <param name="originalSurface"></param>
      /// <param name="sectionEdgeList"></param>
      /// <param name="debugObj"></param>
      /// <returns>if returns null then the cutting was not successfull</returns>
      private ISurface CutSurfaceBySectionEdgeList(ISurface originalSurface, List<TopoDS_Shape> sectionEdgeList, Obj3D debugObj)
      {
         // Each section cuts the result of the previous step, so an empty list returns the
         // original surface unchanged. A null result from one step ends in an exception at the
         // next step's GetObj3D call.
         ISurface current = originalSurface;
         foreach (TopoDS_Shape e in sectionEdgeList)
         {
            current = this.CutSurfaceBySection(current, e, debugObj);
         }
         return current;
      }
      /// <summary>
      /// Joins the section edges into exactly one wire, lets the callback attach that wire to a
      /// BRepFeat_SplitShape built on the original shape, splits, and keeps the faces left of the
      /// wire. Returns null on a null original shape, a callback returning false, or a split that
      /// is not done. Throws when the edges form zero wires or several wires.
      /// </summary>
      private ISurface CutSurfaceBySplitting(ISurface originalSurface, TopoDS_Shape sectionEdges, Obj3D debugObj, Func<BRepFeat_SplitShape, TopoDS_Wire, Obj3D, bool> addGeomToSplitter)
      {
         Obj3D debugSplitter = new Obj3D() { Name = "DEBUG: Splitter" };
         if (debugObj != null)
         {
            debugObj.AddComponent(debugSplitter);
         }
         Obj3D originalSurfaceObj = originalSurface.GetObj3D();
         TopoDS_Shape originalShape = originalSurfaceObj.Shape;
         if (originalShape.IsNull())
         {
            return null;
         }
         TopTools_HSequenceOfShape edges = new TopTools_HSequenceOfShape();
         foreach (TopoDS_Edge e in Topology.DeriveEdges(sectionEdges))
         {
            // Reversing every edge flips the wire's direction and so which side DirectLeft
            // returns, keeping the other part of the face.
            if (this.ReverseIntersectionWire)
            {
               e.Reverse();
            }
            edges.Append(e);
         }
         TopTools_HSequenceOfShape wires = new TopTools_HSequenceOfShape();
         // Edges are chained when their endpoints lie within 1e-7; false means they are not
         // restricted to shared vertices.
         ShapeAnalysis_FreeBounds.ConnectEdgesToWires(edges, 0.0000001, false, wires);
         if (wires.Length() != 1)
         {
            throw new Exception("Connecting the added edges resulted in " + wires.Length() + " wires!");
         }
         // The sequence is 1-based, so Value(1) is the single wire.
         TopoDS_Wire sectWire = wires.Value(1).ToWire();
         debugSplitter.AddComponent(new Obj3D_Wire() { Name = "SectionWire", Shape = sectWire });
         BRepFeat_SplitShape splitter = new BRepFeat_SplitShape(originalShape);
         if (!addGeomToSplitter(splitter, sectWire, debugSplitter))
         {
            return null;
         }
         splitter.Build();
         if (!splitter.IsDone())
         {
            return null;
         }
         // DirectLeft holds the faces on the left of the split wire, with respect to face
         // orientation; they form the part that is kept.
         TopTools_ListOfShape directLeft = splitter.DirectLeft();

         //Debug
         if (TelneVex_State.DEBUG_OBJ3D)
         {
            TopTools_ListOfShape_Iterator it = new TopTools_ListOfShape_Iterator(directLeft);
            while (it.More())
            {
               debugSplitter.AddComponent(new Obj3D() { Name = "Splitter.DirectLeft", Shape = it.Value() });
               it.Next();
            }
            it = new TopTools_ListOfShape_Iterator(splitter.Modified(originalShape));
            while (it.More())
            {
               debugSplitter.AddComponent(new Obj3D() { Name = "Splitter.Modified", Shape = it.Value() });
               it.Next();
            }
         }
         //End Debug

         TopoDS_Shape sewedResult = null;
         // One face is copied directly. Several faces are sewn into one shape using the original
         // surface's maximum tolerance. With no faces, sewedResult stays null and is passed on as
         // null.
         if (directLeft.Size() == 1)
         {
            sewedResult = directLeft.First().AsCopy();
         }
         else if (directLeft.Size() > 1)
         {
            //------------------------
            //Sewing
            double maxTol;
            originalSurfaceObj.GetToleranceMax(out maxTol);
            // The flags turn on sewing, analysis of degenerated shapes and cutting of free edges,
            // and request manifold output.
            BRepBuilderAPI_Sewing sewer = new BRepBuilderAPI_Sewing(maxTol, true, true, true, false);
            TopTools_ListOfShape_Iterator it = new TopTools_ListOfShape_Iterator(directLeft);
            while (it.More())
            {
               sewer.Add(it.Value());
               it.Next();
            }
            sewer.Perform();
            sewedResult = sewer.SewedShape();
            //Ende Sewing
            //-----------------
         }

         return (ISurface)Topology.CreateObj3D(sewedResult, true, false, false, false);
      }
      /// <summary>
      /// Attaches the whole section wire to every face of the original surface; the callback always
      /// reports success.
      /// </summary>
      private ISurface CutSurfaceBySection(ISurface originalSurface, TopoDS_Shape sectionEdges, Obj3D debugObj)
      {
         return CutSurfaceBySplitting(originalSurface, sectionEdges, debugObj, delegate(BRepFeat_SplitShape splitter, TopoDS_Wire sectWire, Obj3D dbgSplit)
         {
            foreach (Obj3D obj in originalSurface.GetFaces())
            {
               Obj3D_Face f = (Obj3D_Face)obj;
               splitter.Add(sectWire, f.TopoDS_Face);
            }
            return true;
         });
      }
      /// <summary>
      /// Uses an existing Sectioning result instead of computing one. Each section edge is attached
      /// only to its ancestor face on argument 1 or argument 2 of the sectioner, as chosen by
      /// takeFacesFromSectionShape1. Returns null when no edge has an ancestor face or the split
      /// yields nothing.
      /// </summary>
      public Obj3D CutSurfaceBySectioningObj(ISurface originalSurface, Sectioning section, Obj3D debugObj, bool takeFacesFromSectionShape1)
      {
         ISurface result = CutSurfaceBySplitting(originalSurface, section.Sectioner.Shape(), debugObj, delegate(BRepFeat_SplitShape splitter, TopoDS_Wire sectWire, Obj3D dbgSplit)
         {
            bool faceAdded = false;
            foreach (TopoDS_Edge e in Topology.DeriveEdges(sectWire))
            {
               // Placeholder filled through the ref argument when the edge has an ancestor face.
               TopoDS_Shape f = new TopoDS_Face();
               TakeFaceDel takeWireFace = takeFacesFromSectionShape1 ? (TakeFaceDel)section.Sectioner.HasAncestorFaceOn1 : section.Sectioner.HasAncestorFaceOn2;
               // Once any edge finds its face, faceAdded stays true.
               if (takeWireFace(e, ref f))
               {
                  faceAdded = true;
                  splitter.Add(e, f.ToFace());
               }
            }
            return faceAdded;
         });
         if (result != null)
         {

            return result.GetObj3D();
         }
         return null;
      }
      /// <summary>
      /// Projects the section wire along face normals onto each face of the original surface and
      /// attaches the projected wire to that face, so a curve that does not lie on the surface can
      /// still split it. A face is left unsplit when its projection is not done or its projected
      /// edges do not form a wire. The callback always reports success.
      /// </summary>
      private ISurface CutSurfaceByProjection(ISurface originalSurface, TopoDS_Shape sectionEdges, Obj3D debugObj)
      {
         return CutSurfaceBySplitting(originalSurface, sectionEdges, debugObj, delegate(BRepFeat_SplitShape splitter, TopoDS_Wire sectWire, Obj3D dbgSplit)
         {
            foreach (Obj3D obj in originalSurface.GetFaces())
            {
               TopoDS_Face f = ((Obj3D_Face)obj).TopoDS_Face;
               BRepOffsetAPI_NormalProjection normalProjection = new BRepOffsetAPI_NormalProjection(f);
               // A negative maximum distance leaves the projection distance unlimited.
               normalProjection.SetMaxDistance(-1);
               // Uses 3D and 2D tolerances of 0.01 and C0 continuity, with approximation curves of
               // degree up to 4 and at most 16 segments.
               normalProjection.SetParams(0.01, 0.01, GeomAbs_Shape.GeomAbs_C0, 4, 16);
               normalProjection.Add(sectWire);
               normalProjection.Build();
               if (normalProjection.IsDone())
               {
                  TopoDS_Shape projectedCurves = normalProjection.Projection();
                  dbgSplit.AddComponent(new Obj3D() { Name = "Projected curves", Shape = projectedCurves });
                  Obj3D projectedWireObj = new Obj3D() { Name = "Projected Wire" };
                  dbgSplit.AddComponent(projectedWireObj);
                  BRepBuilderAPI_MakeWire wireMaker = new BRepBuilderAPI_MakeWire();
                  foreach (TopoDS_Edge e in Topology.DeriveEdges(projectedCurves))
                  {
                     if (this.ReverseIntersectionWire)
                     {
                        e.Reverse();
                     }
                     wireMaker.Add(e);
                     projectedWireObj.AddComponent(new Obj3D() { Name = "sectionEdge", Shape = e });
                  }
                  if (wireMaker.IsDone())
                  {
                     splitter.Add(wireMaker.Wire(), f);
                  }
               }
            }
            return true;
         });
      }
      /// <summary>
      /// Picks either projection or direct splitting and runs it on the curve's shape. Unlike
      /// CutSurfaces and CutSurfaceBySolid, exceptions such as edges forming several wires are not
      /// caught here.
      /// </summary>
      public ISurface CutSurfaceByCurve(ISurface originalSurface, Obj3D_Curve sectionCurve, Obj3D debugObj, bool projectEdges)
      {
         return (projectEdges ? new Func<ISurface, TopoDS_Shape, Obj3D, ISurface>(this.CutSurfaceByProjection) : new Func<ISurface, TopoDS_Shape, Obj3D, ISurface>(this.CutSurfaceBySection))(originalSurface, sectionCurve.Shape, debugObj);
      }

      /// <summary>
      /// The cutter is expanded with its instances into one compound before the cut. Face
      /// properties are then mapped from the cut object and every cutter component, so faces of the
      /// result can take properties from whichever input they came from.
      /// </summary>
      public Obj3D Cutted(Obj3D objToBeCut, Obj3D cutter)
      {
         Obj3DContainer cutterObjCont = cutter.GetWithInstances();
         Obj3D geomOut = Topology.CreateObj3D(this.DoCut(objToBeCut.Shape, cutterObjCont.CompoundShape()), true, false, false, false);

         List<Obj3D> cutAffected = new List<Obj3D>() { objToBeCut };
         cutAffected.AddRange(cutterObjCont.Components);

         Obj3DContainer cutSources = new Obj3DContainer() { Components = cutAffected };
         this.MapFaceProperties(cutSources, geomOut);

         return geomOut;
      }
      /// <summary>
      /// Same as the other Cutted, but the arguments, tools and pave filler come from data and are
      /// handed to the operation as they are.
      /// </summary>
      public Obj3D Cutted(BooleanOpData data)
      {
         Obj3D geomOut = Topology.CreateObj3D(this.DoCut(data), true, false, false, false);
         Obj3DContainer cutSources = new Obj3DContainer() { Components = new List<Obj3D>(data.Arguments.Components.Concat(data.Tools.Components)) };
         this.MapFaceProperties(cutSources, geomOut);
         return geomOut;
      }
      private TopoDS_Shape DoCut(BooleanOpData data)
      {
         return this.DoCut(data.Arguments.CompoundShape(), data.Tools.CompoundShape(), data.DSFiller);
      }
      private TopoDS_Shape DoCut(TopoDS_Shape originalShape, TopoDS_Shape cutterShape)
      {
         return this.DoCut(originalShape, cutterShape, null);
      }
      /// <summary>
      /// Applies PruneCompound to the cutter before the cut. When the object being cut is a single
      /// face, PruneShell is applied to a non-null result. A null result is returned unchanged.
      /// </summary>
      private TopoDS_Shape DoCut(TopoDS_Shape originalShape, TopoDS_Shape cutterShape, BOPAlgo_PaveFiller dsFiller)
      {
         cutterShape = cutterShape.PruneCompound();
         TopoDS_Shape cutResult = this.DoOperation(BOPAlgo_Operation.BOPAlgo_CUT, originalShape, cutterShape, dsFiller);
         if (cutResult != null && originalShape.ShapeType() == TopAbs_ShapeEnum.TopAbs_FACE)
         {
            cutResult = cutResult.PruneShell();
         }
         return cutResult;
      }
      public Obj3D Common(Obj3D o1, Obj3D o2)
      {
         // Properties are mapped from both inputs onto the intersection result.
         Obj3D geomOut = this.CreateBooleanResult(this.DoOperation(BOPAlgo_Operation.BOPAlgo_COMMON, o1.Shape, o2.Shape));
         Obj3DContainer cutSources = new Obj3DContainer() { Components = new List<Obj3D> { o1, o2 } };
         this.MapFaceProperties(cutSources, geomOut);
         return geomOut;
      }
      public Obj3D Common(BooleanOpData data)
      {
         Obj3D geomOut = this.CreateBooleanResult(this.DoOperation(BOPAlgo_Operation.BOPAlgo_COMMON, data));
         Obj3DContainer cutSources = new Obj3DContainer() { Components = new List<Obj3D>(data.Arguments.Components.Concat(data.Tools.Components)) };
         this.MapFaceProperties(cutSources, geomOut);
         return geomOut;
      }
      /// <summary>
      /// Splits obj by the splitter expanded with its instances, using the general splitter
      /// algorithm. Properties of obj reach the split result through the operation history.
      /// sharedgeoms gets one object per value of the splitter's same-domain shape map, and obj's
      /// properties are mapped onto those as well.
      /// </summary>
      public Obj3D Splitted(Obj3D obj, Obj3D splitter, out Obj3DContainer sharedgeoms)
      {
         Obj3DContainer splitterObjCont = splitter.GetWithInstances();
         BOPAlgo_Splitter splitMaker = new BOPAlgo_Splitter();
         this.SetOptions(splitMaker);
         splitMaker.AddArgument(obj.Shape);
         splitMaker.AddTool(splitterObjCont.CompoundShape());
         Obj3D geomOut = this.CreateBooleanResult(BooleanOp.GetResultShape(splitMaker));
         GeometryMapping.MapPropertiesOfModified(splitMaker.History(), obj, geomOut);
         sharedgeoms = new Obj3DContainer();

         //workaround shape=>obj3d=>shape
         for (TopTools_DataMapOfShapeShape_Iterator it = new TopTools_DataMapOfShapeShape_Iterator(splitMaker.ShapesSD()); it.More(); it.Next())
         {
            sharedgeoms.AddComponent2(Topology.CreateObj3D(it.Value()), false);
         }
         GeometryMapping.MapPropertiesOfModified(splitMaker.History(), obj, sharedgeoms);

         return geomOut;
      }
   }
}
