/*
 * Carries names forward from objects before an operation to objects after it, or shapes backward
 * from the after objects to the before ones. A match is decided by a kernel history, a builder
 * operation's Modified list, or a same-shape test. Both containers are broken into groups: a
 * container that itself has a shape is one group, otherwise each component is. Each group yields
 * its faces if it has them, or itself if its shape type is supported. Each public method only
 * picks a match test and an action and hands them to one of two loops. DoMap runs the action only
 * when the test accepts, and the post group's top-level object serves as the healing provider.
 */
using System;
using System.Collections.Generic;


namespace TelneVex.Operations
{
    /// <summary>
    /// Carries names forward, or shapes backward, between objects before and after a kernel
    /// operation, using that operation's history.
    /// </summary>
    internal class GeometryMapping
    {
        /// <summary>
        /// Names flow forward: a post face or shape is renamed by a pre one whose Modified list in
        /// the given history leads to it.
        /// </summary>
        static public void MapPropertiesOfModified(BRepTools.BRepTools_History history, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            MapPreToPost(originalGeometry, currentGeometry, 
                (pregeom, postgeom, healingprovider) =>
                {
                    return IsMappedAsModified(history, pregeom, postgeom, healingprovider);
                }
                , MapNamePreToPost
            );
        }

        /// <summary>
        /// Same as the history overload, but the Modified list comes from the builder operation
        /// itself.
        /// </summary>
        static public void MapPropertiesOfModified(BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            MapPreToPost(originalGeometry, currentGeometry,
                (pregeom, postgeom, healingprovider) =>
                {
                    return IsMappedAsModified(operation, pregeom, postgeom, healingprovider);
                }
                , MapNamePreToPost
            );
        }

        /// <summary>
        /// Matches are decided without any operation history, only by sameness plus the post
        /// object's healing history.
        /// </summary>
        static public void MapPropertiesOfSameShape(Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            Func<Obj3D, Obj3D, Obj3D, bool> CanMapName = (pregeom, postgeom, healingprovider) =>
            {
                return IsMappedAsSame(pregeom, postgeom, healingprovider);
            };
            MapPreToPost(originalGeometry, currentGeometry, CanMapName, MapNamePreToPost);
        }

        /// <summary>
        /// Reverse direction: a matched pre object has its Shape overwritten by the post object's
        /// shape.
        /// </summary>
        static public void MapShapeOfModifiedBackToOriginal(BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            MapPostToPre(originalGeometry, currentGeometry,
                (pregeom, postgeom, healingprovider) =>
                {
                    return IsMappedAsModified(operation, pregeom, postgeom, healingprovider);
                }
                , MapShapePostToPre
            );
        }

        /// <summary>
        /// History-based counterpart of the builder overload above, with the same reverse shape
        /// transfer.
        /// </summary>
        static public void MapShapeOfModifiedBackToOriginal(BRepTools.BRepTools_History history, Obj3DContainer originalGeometry, Obj3DContainer currentGeometry)
        {
            MapPostToPre(originalGeometry, currentGeometry,
                (pregeom, postgeom, healingprovider) =>
                {
                    return IsMappedAsModified(history, pregeom, postgeom, healingprovider);
                }
                , MapShapePostToPre
            );
        }
        
        /// <summary>
        /// Each post shape or face takes its name from the first pre shape that matches, and later
        /// matches are ignored.
        /// </summary>
        static private void MapPreToPost(Obj3DContainer pregeoms, Obj3DContainer postgeoms, Func<Obj3D, Obj3D, Obj3D, bool> canmap, Action<Obj3D, Obj3D> domap)
        {
            // The pre side is flattened because only its faces or shapes are compared, not their
            // owners.
            var pregeomsmappables = GetMappables(pregeoms);
            // Post geometry keeps its grouping so each face can be paired with its owning shape,
            // which serves as the healing provider.
            var grouppreandpostshape = GetGeomAndMappables(postgeoms);

            foreach(var t in grouppreandpostshape)
            {
                var postshape = t.Item1;
                foreach(var postshapefaceorself in t.Item2)
                {
                    foreach(var pregeom in pregeomsmappables)
                    {
                        // Example: if pre faces A and B both match post face X and A comes first,
                        // X is renamed by A only.
                        if(DoMap(pregeom, postshapefaceorself, postshape, canmap, domap))
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each pre shape takes the shape of the first post shape or face that matches; the loop
        /// stops after the first hit across all groups.
        /// </summary>
        static private void MapPostToPre(Obj3DContainer pregeoms, Obj3DContainer postgeoms, Func<Obj3D, Obj3D, Obj3D, bool> canmap, Action<Obj3D, Obj3D> domap)
        {
            var pregeomsmappables = GetMappables(pregeoms);
            var grouppreandpostshape = GetGeomAndMappables(postgeoms);

            foreach(var pregeom in pregeomsmappables)
            {
                foreach(var t in grouppreandpostshape)
                {
                    var postshape = t.Item1;
                    var postshapefacesorself = t.Item2;
                    // A plain break leaves only the face loop, so this flag carries the hit out of
                    // the group loop too.
                    bool break2 = false;
                    foreach(var postshapefaceorself in postshapefacesorself)
                    {
                        if(DoMap(pregeom, postshapefaceorself, postshape, canmap, domap))
                        {
                            break2 = true;
                            break;
                        }
                    }
                    if(break2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Example: a shapeless container with components S1 (three faces) and S2 (an unsupported
        /// shape) gives (S1, [f1, f2, f3]) and (S2, []).
        /// </summary>
        static private List<Tuple<Obj3D, List<Obj3D>>> GetGeomAndMappables(Obj3DContainer geoms)
        {
            var ret = new List<Tuple<Obj3D, List<Obj3D>>>();

            var asObj3D = geoms as Obj3D;
            // A container that is itself a shape is handled as a single item; otherwise its
            // components are.
            var postgeomscomp = (asObj3D == null || !asObj3D.HasShape) ? geoms.Components : new List<Obj3D> { asObj3D };
            foreach(var postshape in postgeomscomp)
            {
                ret.Add(new Tuple<Obj3D, List<Obj3D>>(postshape, GetMappingGeometry(postshape)));
            }

            return ret;
        }

        static private List<Obj3D> GetMappables(Obj3DContainer geoms)
        {
            // The order follows component order and then face order, and that order decides which
            // match is found first in the loops.
            var geomandmappables = GetGeomAndMappables(geoms);

            var ret = new List<Obj3D>();
            foreach(var geomandmappable in geomandmappables)
            {
                ret.AddRange(geomandmappable.Item2);
            }
            return ret;
        }

        /// <summary>
        /// Shapes that have faces are mapped face by face; other supported shapes as a whole;
        /// anything unsupported gives an empty list.
        /// </summary>
        static private List<Obj3D> GetMappingGeometry(Obj3D geometry)
        {
            var ret = new List<Obj3D>();
            if(ValidForMapping(geometry))
            {
                var asfaces = geometry as IFaces;
                if(asfaces != null)
                {
                    foreach(var face in asfaces.Faces)
                    {
                        ret.Add(face);
                    }
                }
                else
                {
                    ret.Add(geometry);
                }
            }
            return ret;
        }

        static private bool ValidForMapping(Obj3D geometry)
        {
            // Objects with faces pass without the history type check; others must have a shape
            // type that the history supports.
            return geometry != null && geometry.HasShape && (geometry is IFaces || BRepTools.BRepTools_History.IsSupportedType(geometry.Shape));
        }

        static private bool DoMap(Obj3D pregeom, Obj3D postgeom, Obj3D healingprovider, Func<Obj3D, Obj3D, Obj3D, bool> canmap, Action<Obj3D, Obj3D> domap)
        {
            if(canmap(pregeom, postgeom, healingprovider))
            {
                // Returning true tells both loops to stop searching for this item.
                domap(pregeom, postgeom);
                return true;
            }

            return false;
        }
        
        static private void MapNamePreToPost(Obj3D pregeom, Obj3D postgeom)
        {
            // The pre object is the name source and the post object receives the name.
            postgeom.RenameBy(pregeom);
        }

        static private void MapShapePostToPre(Obj3D pregeom, Obj3D postgeom)
        {
            // After MapPostToPre, the pre objects hold result shapes in place of their originals.
            pregeom.Shape = postgeom.Shape;
        }

        static private bool IsMappedAsModified(BRepTools.BRepTools_History history, Obj3D pregeom, Obj3D postgeom, Obj3D healingprovider)
        {
            // The post object's own healing history is passed on so matches still hold after the
            // result was healed.
            return OCCExt.OCCExt_ShapeMapping.MappedByOperation(pregeom.Shape, postgeom.Shape, history.Modified(pregeom.Shape), healingprovider.BRepHistory);
        }

        static private bool IsMappedAsModified(BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, Obj3D pregeom, Obj3D postgeom, Obj3D healingprovider)
        {
            // Modified lists the shapes built from the pre shape; MappedByOperation checks the
            // post shape against that list and the healing history.
            return OCCExt.OCCExt_ShapeMapping.MappedByOperation(pregeom.Shape, postgeom.Shape, operation.Modified(pregeom.Shape), healingprovider.BRepHistory);
        }

        static private bool IsMappedAsSame(Obj3D pregeom, Obj3D postgeom, Obj3D healingprovider)
        {
            // No operation list is used here, so only sameness or the healing history can link the
            // two shapes.
            return OCCExt.OCCExt_ShapeMapping.MappedAsSame(pregeom.Shape, postgeom.Shape, healingprovider.BRepHistory);
        }
    }
}
