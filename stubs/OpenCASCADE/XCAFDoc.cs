// Stand-in for OpenCASCADE's XCAFDoc package (.NET binding): the shape and layer tools keep the
// shape labels and the layers given, on the document's label tree.
using System.Collections.Generic;
using System.Linq;
using Standard;
using TCollection;
using TDF;
using TopoDS;

namespace XCAFDoc
{
    public static partial class XCAFDoc_DocumentTool
    {
        // As in OCCT: shapes under DocLabel:1, layers under DocLabel:3 (DocLabel = Main).
        internal static TDF_Label ShapesLabel(TDF_Label acces) => acces.Root().FindChild(1).FindChild(1);
        internal static TDF_Label LayersLabel(TDF_Label acces) => acces.Root().FindChild(1).FindChild(3);
        public static XCAFDoc_ShapeTool ShapeTool(TDF_Label acces) { var l = ShapesLabel(acces); return l.StandIn_Attribute(() => new XCAFDoc_ShapeTool(l)); }
        public static XCAFDoc_LayerTool LayerTool(TDF_Label acces) { var l = LayersLabel(acces); return l.StandIn_Attribute(() => new XCAFDoc_LayerTool(l)); }
    }

    public partial class XCAFDoc_ShapeTool : Standard_Transient
    {
        readonly TDF_Label label;
        internal XCAFDoc_ShapeTool(TDF_Label label) { this.label = label; }

        public TDF_Label NewShape() => label.StandIn_NewChild();
        public void SetShape(TDF_Label l, TopoDS_Shape shape) { if (l != null) l.Shape = shape; }
        internal IEnumerable<TDF_Label> StandIn_ShapeLabels => label.Children.Where(c => c.Shape != null);
    }

    public partial class XCAFDoc_LayerTool : Standard_Transient
    {
        readonly TDF_Label label;
        internal XCAFDoc_LayerTool(TDF_Label label) { this.label = label; }

        /// <summary>Finds or adds the layer label of that name and records the shape on it.</summary>
        public void SetLayer(TopoDS_Shape shape, TCollection_ExtendedString layer)
        {
            string name = layer?.ToExtString() ?? "";
            var l = label.Children.FirstOrDefault(c => c.Name == name);
            if (l == null) { l = label.StandIn_NewChild(); l.Name = name; }
            var shapes = l.StandIn_Attribute(() => new List<TopoDS_Shape>());
            if (shape != null && !shapes.Any(s => s.IsSame(shape))) shapes.Add(shape);
        }

        /// <summary>Each shape set on a layer, with "LAYER name".</summary>
        internal IEnumerable<System.Tuple<TopoDS_Shape, string>> StandIn_Layers =>
            label.Children.SelectMany(l => l.StandIn_Attribute(() => new List<TopoDS_Shape>()).Select(s => System.Tuple.Create(s, "LAYER " + l.Name)));
    }
}
