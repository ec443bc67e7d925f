using System;
using System.Collections.Generic;
using BRepTools;
using TelneVex.Shapes;
using BRepBuilderAPI;
using TopoDS;

namespace TelneVex.Operations
{
    /// @nodoc 
    internal class Renaming
    {
        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) using the renaming information stored in the original geometry container.
        /// </summary>
        /// <param name="mapFunc">A function object which returns shape collection for each modified original shape using openCasacde History tracking functionality. 
        /// It returns empty shape collection when the original shape isn't modified</param>
        /// <param name="originalGeometry">Geometry container which keeps information about the names and indexes of 3D shapes before performing the geometry operation</param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        private static void RenameGeometry(Func<TopoDS_Shape, TopTools.TopTools_ListOfShape> mapFunc,
            Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            // Both sides are flattened the same way, to faces and copied faces, so that IsSame
            // comparisons meet shapes at the same level.
            Obj3DContainer originalFlattenGeometry = GetRenamingGeometry(originalGeometry);
            Obj3DContainer currentFlattenGeometry = GetRenamingGeometry(currentGeometry);

            foreach (Obj3D originalObj3D in originalFlattenGeometry)
            {
                TopTools.TopTools_ListOfShape listOfShape;
                try
                {
                    // Any exception from the history lookup is treated as an empty result, so the
                    // shape falls through to the same-shape match below instead of aborting the
                    // whole renaming.
                    listOfShape = mapFunc(originalObj3D.Shape);
                }
                catch
                {
                    listOfShape = new TopTools.TopTools_ListOfShape();
                }
                // A non-empty list means the operation produced new shapes from this original;
                // every current shape that is one of them inherits the original's name.
                if (listOfShape.Size() > 0)
                {
                    var it = new TopTools.TopTools_ListOfShape_Iterator(listOfShape);
                    while (it.More())
                    {
                        // All current shapes are scanned with no early exit, because several
                        // current shapes may be the same as one result shape and each must be
                        // renamed.
                        for (int i = 0; i < currentFlattenGeometry.ComponentCount; i++)
                        {
                            if(it.Value().IsSame(currentFlattenGeometry[i].Shape))
                            {
                                currentFlattenGeometry[i].RenameBy(originalObj3D);
                            }
                        }
                        it.Next();
                    }
                }
                else
                {
                    // With no history entry the original is assumed unchanged, so only a current
                    // shape that IsSame as the original itself is renamed.
                    for (int i = 0; i < currentFlattenGeometry.ComponentCount; i++)
                    {
                        if (originalObj3D.Shape.IsSame(currentFlattenGeometry[i].Shape))
                        {
                            currentFlattenGeometry[i].RenameBy(originalObj3D);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the geometry container which is used for relation-performing.
        /// </summary>
        /// <returns></returns>
        private static Obj3DContainer GetRenamingGeometry(Obj3DContainer geometry)
        {
            Obj3DContainer result = new Obj3DContainer();

            // A null container gives an empty result, which makes the renaming loop a no-op rather
            // than throwing.
            if (geometry == null)
                return result;

            Action<Obj3DContainer> addAllFaces = (aGeomWithFaces) =>
            {                
                result.Components.AddRange(((IFaces)aGeomWithFaces).Faces.Components);
            };
            Obj3DContainer geometryContainer;
            // A single Obj3D that has its own shape is wrapped in a one-item container, so the
            // loop below treats it as the only component instead of iterating its children.
            if(geometry is Obj3D && ((Obj3D)geometry).HasShape)
            {
                geometryContainer = new Obj3DContainer();
                geometryContainer.Components.Add((Obj3D)geometry);
            }
            else
            {
                geometryContainer = geometry;
            }
            
            foreach (Obj3D component in geometryContainer)
            {
                // A component with faces contributes its faces, not itself, so renaming matches at
                // face level; its own shape is then not added.
                if (component is IFaces)
                {
                    addAllFaces(component);
                }
                else if(component.HasShape)
                {
                    result.AddComponent2(component, false);
                }

                // Copies are flattened after the component itself, each rebuilt as a fresh Obj3D
                // from the copy's shape so it can be matched against current shapes.
                if (component.HasCopies)
                {
                    for (int i = 0; i < component.Copies.Count; i++)
                    {
                        Obj3D original = component.Copies[i].Original;
                        Obj3D copy = Topology.CreateObj3D(component.Copies[i].Shape, true, false, false, false);
                        if (copy is IFaces)
                        {
                            ((IFaces)copy).Faces.RenameComponentsAccordingOriginalIndex(((IFaces)original).Faces);
                            foreach (Obj3D item in ((IFaces)copy).Faces)
                            {
                                // The suffix starts at 1 so it stays distinct from the uncopied
                                // original; the first copy gets i + 1 = 1, the third gets 3.
                                item.AddNameIndex(i + 1);
                            }
                            addAllFaces(copy);
                        }
                        else
                        {
                            // A copy without faces is renamed directly from its original as a
                            // whole.
                            copy.RenameBy(original);
                            result.AddComponent2(copy, false);
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) which are the result of an shape modification using the renaming information stored in the original geometry container.
        /// </summary>
        /// <param name="history">The open cascade object which keeps track of the old and the new shapes after performing a geometry operation</param>
        /// <param name="originalGeometry">Geometry container which keeps information about the names and indexes of 3D shapes before performing the geometry operation</param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        public static void RenameModifiedGeometry(BRepTools_History history, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            // Modified history maps each original shape to the shapes that replaced it.
            RenameGeometry(history.Modified, originalGeometry, currentGeometry);
        }

        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) which are the result of an shape modification using the renaming information stored in the original geometry container.
        /// </summary>
        /// <param name="operation">The open cascade object which traces the old and the new shape after performing a shape operation</param>
        /// <param name="originalGeometry">Geometry container which keeps information about the names and indexes of 3D shapes before performing the geometry operation</param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        public static void RenameModifiedGeometry(BRepBuilderAPI_MakeShape operation, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            RenameGeometry(operation.Modified, originalGeometry, currentGeometry);
        }

        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) which are the result of an shape generation process using the renaming information stored in the original geometry container.
        /// </summary>
        /// <param name="history">The open cascade object which keeps track of the old and the new shapes after performing a geometry operation</param>
        /// <param name="originalGeometry">Geometry container which keeps information about the names and indexes of 3D shapes before performing the geometry operation</param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        public static void RenameGeneratedGeometry(BRepTools_History history, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            // Generated history maps each original shape to shapes created from it, such as faces
            // swept from an edge.
            RenameGeometry(history.Generated, originalGeometry, currentGeometry);
        }

        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) which are the result of an shape generation process using the renaming information stored in the original geometry container.
        /// </summary>
        /// <param name="operation">The open cascade object which traces what happens with the old shape during a shape operation</param>
        /// <param name="originalGeometry">Geometry container which keeps information about the names and indexes of 3D shapes before performing the geometry operation</param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        public static void RenameGeneratedGeometry(BRepBuilderAPI_MakeShape operation, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            RenameGeometry(operation.Generated, originalGeometry, currentGeometry);
        }

        /// <summary>
        /// Renames the three-dimensional shapes owined by input geometry container (currentGeometry) 
        /// using the renaming information stored in the original geometry container - according same shapes.
        /// </summary>
        /// <param name="originalGeometry">Geometry container which owns shapes with proper name and index information </param>
        /// <param name="currentGeometry">Geometry container which has been modified using a geometry operation. This geometry container owns shapes which haven't a proper name and index information</param>
        public static void RenameGeometryAccordingSameShape(Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            // The mapping always returns an empty list, so every original goes through the
            // same-shape branch and only identical shapes are renamed.
            RenameGeometry(cs => new TopTools.TopTools_ListOfShape(), originalGeometry, currentGeometry);
        }
    }
}
