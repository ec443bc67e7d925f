// Stand-in for OpenCASCADE's STEPCAFControl package (.NET binding): transfers the shapes held on a
// document's shape labels through a STEP writer, names each one's product after its label, and writes
// them as the stand-in shape text file with the layers of the document (in layer mode).
using System;
using System.Collections.Generic;
using IFSelect;
using Standard;
using STEPControl;
using TCollection;
using TDocStd;
using TopoDS;
using XCAFDoc;

namespace STEPCAFControl
{
    public partial class STEPCAFControl_Writer : Standard_Transient
    {
        bool layerMode = true;
        readonly STEPControl_Writer writer = new STEPControl_Writer();
        readonly List<Tuple<TopoDS_Shape, string>> layers = new List<Tuple<TopoDS_Shape, string>>();

        public STEPCAFControl_Writer() { }
        public void SetLayerMode(bool mode) => layerMode = mode;

        public bool Transfer(TDocStd_Document doc, STEPControl_StepModelType mode = STEPControl_StepModelType.STEPControl_AsIs)
        {
            if (doc == null) return false;
            int done = 0;
            foreach (var label in XCAFDoc_DocumentTool.ShapeTool(doc.Main()).StandIn_ShapeLabels)
            {
                var product = writer.StandIn_Transfer(label.Shape);
                if (product == null) continue;
                done++;
                var name = label.Name == null ? null : new TCollection_HAsciiString(label.Name);
                product.SetId(name);
                product.SetName(name);
            }
            if (layerMode) layers.AddRange(XCAFDoc_DocumentTool.LayerTool(doc.Main()).StandIn_Layers);
            return done > 0;
        }

        public IFSelect_ReturnStatus Write(string path) =>
            writer.StandIn_Write(path, layers) ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetFail;
    }
}
