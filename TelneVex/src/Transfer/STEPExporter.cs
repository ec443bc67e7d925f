/*
 * Writes the exporter's objects to a STEP file in one of two ways. With UseLayers, each top-level
 * component of the first object becomes a named layer in an XCAF document written by
 * STEPCAFControl_Writer. If that path is off or returns false, InitStepWriter builds a plain
 * STEPControl_Writer instead. That builder sets two global writer parameters and transfers each
 * shape. It then walks the finder process to name each transferred product, its representation
 * items and the faces of solids from the objects' captions.
 */
using TelneVex.Operations;
using System;
using System.Collections.Generic;

using STEPControl;
using STEPCAFControl;
using TCollection;
using TDocStd;
using XCAFDoc;
using IFSelect;
using Interface;
using StepRepr;
using StepBasic;
using Standard;
using TransferBRep;
using StepShape;
using TopoDS;

namespace TelneVex.Transfer
{
    public class STEPExporter : ListBasedExporter
    {
        public bool UseLayers { get; set; }

        protected override bool DoExport()
        {
            bool success = false;

            if (UseLayers)
                success = TransferObj3DsWithLayer();

            // This is also reached after a failed layered export, in which case the plain writer
            // writes to the same filePath.
            if (!success)
                success = InitStepWriter(objects).Write(filePath) == IFSelect_ReturnStatus.IFSelect_RetDone;

            return success;
        }        

        private bool TransferObj3DsWithLayer()
        {
            bool success;
            // The assignment inside the condition makes success hold the structure check result,
            // so an invalid structure returns false and triggers the fallback.
            if (success = CheckValidLayerStructure())
            {
                var document = new TDocStd_Document(new TCollection_ExtendedString("Document"));
                var shapeTool = XCAFDoc_DocumentTool.ShapeTool(document.Main());
                var layerTool = XCAFDoc_DocumentTool.LayerTool(document.Main());

                // Write all instances. Each instance becomes a layer
                foreach (var instance in objects[0].Components)
                {
                    var layerExtString = new TCollection_ExtendedString(instance.Name);
                    
                    // Every descendant with a shape gets its own label, named by its NamePath and
                    // tagged with the instance's layer name.
                    foreach (var subObj in instance.ComponentsRecursive)
                        if (subObj.HasShape)
                        {
                            var label = shapeTool.NewShape();
                            shapeTool.SetShape(label, subObj.Shape);
                            TDataStd.TDataStd_Name.Set(label, new TCollection_ExtendedString(subObj.NamePath));
                            layerTool.SetLayer(subObj.Shape, layerExtString);
                        }
                }

                STEPCAFControl_Writer w = new STEPCAFControl_Writer();
                w.SetLayerMode(true);
                if (success = w.Transfer(document, STEPControl_StepModelType.STEPControl_AsIs))
                {
                    success = w.Write(filePath) == IFSelect_ReturnStatus.IFSelect_RetDone;
                }
            }

            return success;
        }

        private bool CheckValidLayerStructure()
        {
            // Requires objects to hold at least one item. Only the root's first component is
            // checked for children, not the others.
            bool success = false;

            var root = objects[0];
            if (root.HasComponents() && root.Components[0].HasComponents())
                success = true;

            return success;
        }


        #region static functions

        internal static STEPControl_Writer InitStepWriter(IEnumerable<Obj3D> objects)
        {
			STEPControl_Writer writer = new STEPControl_Writer();

			// Interface_Static values are process-wide, so these settings stay in force for later
			// STEP writes in the same process. A failed set throws instead of returning false.
			if (!Interface_Static.SetIVal("write.step.assembly", 2))
				throw new Exception("Could not set parameter for writing assemblies in STEPExporter.");

			if (!Interface_Static.SetIVal("write.surfacecurve.mode", 0))
				throw new Exception("Could not set parameter for not writing pcurves during export.");

			var transferedObjects = TransferObj3Ds(writer, objects);
			
			AddNamesToTransferedObjects(transferedObjects, writer.WS().TransferWriter().FinderProcess());

            return writer;
		}
        
        private static IEnumerable<Tuple<Obj3D, TopoDS_Shape>> TransferObj3Ds(STEPControl_Writer writer, IEnumerable<Obj3D> objects)
        {
			List<Tuple<Obj3D, TopoDS_Shape>> transferedObjects = new List<Tuple<Obj3D, TopoDS_Shape>>();
			foreach (var obj in objects)
			{
				TopoDS_Shape shape = obj.Shape;
				// Shapes that are null or fail to transfer are left out of the list, so they get
				// no names later.
				if (Topology.NotNull(shape) && writer.Transfer(shape, STEPControl_StepModelType.STEPControl_AsIs, false) == IFSelect_ReturnStatus.IFSelect_RetDone)
					transferedObjects.Add(new Tuple<Obj3D, TopoDS_Shape>(obj, shape));
			}

			writer.WS().ComputeGraph(true);

			return transferedObjects;
		}

		private static void AddNamesToTransferedObjects(IEnumerable<Tuple<Obj3D, TopoDS_Shape>> transferedObjects, global::Transfer.Transfer_FinderProcess finderProcess)
		{
			foreach (var tuple in transferedObjects)
			{
				Obj3D obj = tuple.Item1;
				TopoDS_Shape shape = tuple.Item2;
				
				StepShape_ShapeDefinitionRepresentation s = new StepShape.StepShape_ShapeDefinitionRepresentation();
				TransferBRep_ShapeMapper map = TransferBRep.TransferBRep.CreateShapeMapper(finderProcess, shape);
				// Looks up the STEP shape definition representation created for this shape; shapes
				// without one are skipped.
				if (finderProcess.FindTypedTransient(map, StepShape_ShapeDefinitionRepresentation.TypeOf(), s))
				{
					StepRepr_PropertyDefinitionRepresentation definitionRepresentation = s;
					StepRepr_PropertyDefinition prd = definitionRepresentation.Definition().PropertyDefinition();
					if (!prd.IsNull())
					{
						StepBasic_ProductDefinition pd = prd.Definition().ProductDefinition();
						if (!pd.IsNull())
						{
							StepBasic_Product product = pd.Formation().OfProduct();
							TCollection_HAsciiString hName = GetExportName(obj.CaptionPath);
							product.SetId(hName);
							product.SetName(hName);

							StepRepr_Representation rep = definitionRepresentation.UsedRepresentation();
							// STEP item lists are indexed from 1, and placement items are not
							// renamed.
							for (int i = 1; i <= rep.NbItems(); ++i)
							{
								StepRepr_RepresentationItem item = rep.ItemsValue(i);
								if (!item.IsKind("StepGeom_Placement"))
								{
									// Exported product labels
									item.SetName(hName);

									// Exported faces
									Obj3D_Solid obj3DSolid = obj as Obj3D_Solid;
									if (obj3DSolid != null)
									{
										List<TopoDS_Face> faces = Topology.DeriveFaces(shape, false);

										if (item.IsKind(StepShape_ManifoldSolidBrep.TypeOf()))
										{
											List<StepShape_ConnectedFaceSet> allFaces = new List<StepShape_ConnectedFaceSet>() { StepShape_ManifoldSolidBrep.DownCast(item).Outer() };
											if (item.IsKind(StepShape_BrepWithVoids.TypeOf()))
											{
												var brepWithVoids = StepShape_BrepWithVoids.DownCast(item);
												for (int k = 1; k <= brepWithVoids.NbVoids(); ++k)
													allFaces.Add(brepWithVoids.VoidsValue(k));
											}

											// The faces of the outer shell and of each void follow
											// one another in the faces list, so startIndex is the
											// offset of each set. For an outer shell of 6 faces
											// and one void of 4, the void's face j maps to faces[5
											// + j]. This relies on DeriveFaces returning faces in
											// the order the STEP face sets list them.
											int startIndex = 0;
											foreach (var cfs in allFaces)
											{
												for (int j = 1; j <= cfs.NbCfsFaces(); ++j)
												{
													Obj3D_Face face = new Obj3D_Face();
													face.Shape = faces[startIndex + j - 1];
													foreach (var ownFace in obj3DSolid.Faces)
													{
														// The first face of the solid with the same
														// underlying shape supplies its caption. A face with
														// no match keeps its existing name.
														if (ownFace.IsShapeSame(face))
														{
															cfs.CfsFacesValue(j).SetName(GetExportName(ownFace.Caption));
															break;
														}
													}
												}
												startIndex += cfs.NbCfsFaces();
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
    }
}
