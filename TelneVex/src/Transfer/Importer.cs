/*
 * Base importer: a subclass reads a file into ImportedObjects.Shape and then calls Import. Import
 * removes degenerate pieces, turns the shape into a tree of objects, adds the tree to the
 * container given to Init and names it after the file. If a shape cannot be converted as a whole,
 * conversion goes down into its sub-shapes and gathers them under a group named Compound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TopoDS;

namespace TelneVex.Transfer { 
//---------------------------------------------------------------------------------------

public class Importer {
    protected string             filePath;
    protected Obj3DContainer container = null;

    public Obj3D ImportedObjects { get; protected set; }

    
    /// <summary>
    /// only called from scene to set parameters
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="container"></param>
    public void Init(string filePath, Obj3DContainer container) {
        this.filePath = filePath;
        this.container = container;
    } 


    public virtual bool Import() {

        // Returns false only when no subclass set ImportedObjects; a null shape skips conversion,
        // but the object is still added and named.
        if (ImportedObjects != null) {
            var shape = ImportedObjects.Shape;
            if (Operations.Topology.NotNull(shape)) {
                RemoveErroneousShapes(shape);
                // The check is repeated so CreateObj3D never gets a shape that is null after
                // cleaning.
                if (Operations.Topology.NotNull(shape)) {
                    ImportedObjects = CreateObj3D(shape);
                }
            }
            if (container != null) {
                container.AddComponent(ImportedObjects);
            }
            SetProperties(ImportedObjects, filePath, GetImportMaterial());
            return true;
        }
        return false;
    }

    private static Obj3D CreateObj3D(TopoDS_Shape shape) {
        // Each component is encapsulated to Obj3D
        Obj3D res;
        // If conversion throws, each sub-shape is converted recursively into a "Compound" group,
        // and a group with exactly one child is replaced by that child.
        try {
            res = Operations.Topology.CreateObj3D(shape);
        }
        catch {
            res = new Obj3D {Name = "Compound"};
            List<TopoDS_Shape> subs = Operations.Topology.GetSubShapes(shape);
            foreach (TopoDS_Shape s in subs) {
                res.AddComponent(CreateObj3D(s));
            }
            if (res.ComponentCount == 1) {
                res = res[0];
            }
        }

        // An object that carries a shape itself is wrapped in a new parent without a shape; this
        // also applies to the children built by the recursive calls above.
        if (res.HasShape) {
            Obj3D tmp = res;
            res = new Obj3D();
            res.AddComponent(tmp);
        }

        return res;
    }
    
    private static void SetProperties(Obj3D root, string rootname, NameOfMaterial material) {
        // Duplicate component names are made unique at every level by appending an index before
        // the material and file name are applied.
        root.PerformRecursive(o => o.RenameSameNameComponentsAddingIndex());
        root.SetMaterial(material);

        // Only the file name is kept, so a path ending in \parts\valve.stp gives the name
        // valve.stp; Hint keeps the full path.
        root.Name = new FileInfo(rootname).Name;
        root.Hint = rootname;
    }

    private static void RemoveErroneousShapes(TopoDS_Shape root) {

        // A shape counts as erroneous when it is not a vertex and its bounding box is zero.
        bool IsErroneousShape(TopoDS_Shape s) {
            return (s.ShapeType() != TopAbs.TopAbs_ShapeEnum.TopAbs_VERTEX) &&
                   (Operations.Topology.HasZeroBoundingBox(s));
        }
        
        // Any exception while cleaning is ignored, so the import goes on with the shape as far as
        // it was cleaned.
        try {
            RemoveErroneousShapes(null, root, IsErroneousShape);
        }
        catch { }

    }

    /// <summary>
    /// Recurses through nested compounds and removes an erroneous non-compound shape from its
    /// direct parent; a top-level non-compound shape has a null parent and stays.
    /// </summary>
    private static void RemoveErroneousShapes(TopoDS_Shape parent, TopoDS_Shape shape, Func<TopoDS_Shape, bool> iserroneous) {
        if (shape.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_COMPOUND) {
            var subShapes = Operations.Topology.GetSubShapes(shape);
            foreach (TopoDS_Shape subShape in subShapes) {
                RemoveErroneousShapes(shape, subShape, iserroneous);
            }
        } else {
            if (iserroneous(shape) && Operations.Topology.NotNull(parent)) {
                new TopoDS_Builder().Remove(ref parent, shape);
            }
        }
    }

    /// <summary>
    /// Subclasses override this to choose the material applied to the whole imported tree.
    /// </summary>
    protected virtual NameOfMaterial GetImportMaterial() {
        return NameOfMaterial.DEFAULT;
    }

}

//---------------------------------------------------------------------------------------
}
