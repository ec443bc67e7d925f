// Stand-in for OpenCASCADE's STEPControl package (.NET binding): the writer keeps the shapes
// transferred, makes for each the entities of a STEP model (product, representation items, faces),
// records them in its finder process, and writes the shapes with the names given to those entities as
// the stand-in shape text file; the reader reads such a file.
using System;
using System.Collections.Generic;
using System.Linq;
using IFSelect;
using Standard;
using StepBasic;
using StepRepr;
using StepShape;
using TopAbs;
using TopExp;
using TopoDS;
using XSControl;

namespace STEPControl
{
    public enum STEPControl_StepModelType
    {
        STEPControl_AsIs, STEPControl_ManifoldSolidBrep, STEPControl_BrepWithVoids, STEPControl_FacetedBrep,
        STEPControl_FacetedBrepAndBrepWithVoids, STEPControl_ShellBasedSurfaceModel, STEPControl_GeometricCurveSet, STEPControl_Hybrid
    }

    public partial class STEPControl_Writer : Standard_Transient
    {
        internal readonly List<TopoDS_Shape> StandIn_Shapes = new List<TopoDS_Shape>();
        readonly XSControl_WorkSession ws = new XSControl_WorkSession();

        public STEPControl_Writer() { }
        public XSControl_WorkSession WS() => ws;

        public IFSelect_ReturnStatus Transfer(TopoDS_Shape shape, STEPControl_StepModelType mode, bool compgraph = true) =>
            StandIn_Transfer(shape) != null ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetVoid;

        public IFSelect_ReturnStatus Write(string path) =>
            StandIn_Write(path) ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetFail;

        /// <summary>Writes the shapes transferred with the names of their entities and the further names given.</summary>
        internal bool StandIn_Write(string path, IEnumerable<Tuple<TopoDS_Shape, string>> more = null) =>
            ShapeTextFile.Write(StandIn_Shapes, path, ws.TransferWriter().FinderProcess().StandIn_Names().Concat(more ?? Enumerable.Empty<Tuple<TopoDS_Shape, string>>()));

        /// <summary>
        /// Keeps the shape and records its shape definition representation: a product with its definition
        /// chain, and a representation of one item (a solid's brep with a face set per shell, else a face
        /// set of its faces, else a plain item); each face's entity is recorded too. Returns the product,
        /// null for a null shape.
        /// </summary>
        internal StepBasic_Product StandIn_Transfer(TopoDS_Shape shape)
        {
            if (shape == null || shape.IsNull()) return null;
            StandIn_Shapes.Add(shape);
            var fp = ws.TransferWriter().FinderProcess();
            bool solid = shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_SOLID;
            var parts = new List<TopoDS_Shape> { shape };
            if (solid) { parts.Clear(); for (var it = new TopoDS_Iterator(shape); it.More(); it.Next()) parts.Add(it.Value()); }
            var sets = parts.Select(part =>
            {
                var set = new StepShape_ConnectedFaceSet();
                for (var ex = new TopExp_Explorer(part, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next())
                {
                    set.Faces.Add(new StepShape_Face());
                    fp.StandIn_Bind(ex.Current(), set.Faces.Last());
                }
                return set;
            }).Where(set => set.Faces.Count > 0).ToList();
            StepRepr_RepresentationItem item = sets.Count == 0 ? new StepRepr_RepresentationItem() : !solid ? sets[0]
                : sets.Count == 1 ? new StepShape_ManifoldSolidBrep { OuterValue = sets[0] } : new StepShape_BrepWithVoids { OuterValue = sets[0] };
            (item as StepShape_BrepWithVoids)?.Voids.AddRange(sets.Skip(1));
            var rep = new StepRepr_Representation();
            rep.Items.Add(item);
            var product = new StepBasic_Product();
            var definition = new StepBasic_ProductDefinition { Value = new StepBasic_ProductDefinitionFormation { Value = product } };
            fp.StandIn_Bind(shape, new StepShape_ShapeDefinitionRepresentation
            {
                DefinitionValue = new StepRepr_RepresentedDefinition { Value = new StepRepr_PropertyDefinition { Value = new StepRepr_CharacterizedDefinition { Value = definition } } },
                UsedRepresentationValue = rep
            });
            return product;
        }
    }

    /// <summary>Reads a stand-in shape text file; its one root shape is the one root for transfer.</summary>
    public partial class STEPControl_Reader : Standard_Transient
    {
        TopoDS_Shape root, transferred;

        public STEPControl_Reader() { }

        public IFSelect_ReturnStatus ReadFile(string path)
        {
            root = transferred = null;
            if (!System.IO.File.Exists(path)) return IFSelect_ReturnStatus.IFSelect_RetVoid;
            root = ShapeTextFile.Read(path);
            return root != null ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetError;
        }

        public void PrintCheckLoad(bool failsOnly, IFSelect_PrintCount mode) { }
        public void PrintCheckTransfer(bool failsOnly, IFSelect_PrintCount mode) { }
        public int NbRootsForTransfer() => root != null ? 1 : 0;

        public bool TransferRoot(int num = 1)
        {
            if (root == null || num != 1) return false;
            transferred = root;
            return true;
        }

        public TopoDS_Shape OneShape() => transferred ?? new TopoDS_Shape();
    }
}
