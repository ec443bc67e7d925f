// Stand-in for OpenCASCADE's STEPCAFControl package (.NET binding): transfers the shapes held on a
// document's shape labels and writes them as the stand-in shape text file.
using System.Collections.Generic;
using System.Linq;
using IFSelect;
using Standard;
using STEPControl;
using TDocStd;
using TopoDS;
using XCAFDoc;

namespace STEPCAFControl
{
    public partial class STEPCAFControl_Writer : Standard_Transient
    {
        bool layerMode = true;
        readonly List<TopoDS_Shape> shapes = new List<TopoDS_Shape>();

        public STEPCAFControl_Writer() { }
        public void SetLayerMode(bool mode) => layerMode = mode;

        public bool Transfer(TDocStd_Document doc, STEPControl_StepModelType mode = STEPControl_StepModelType.STEPControl_AsIs)
        {
            if (doc == null) return false;
            var found = XCAFDoc_DocumentTool.ShapeTool(doc.Main()).StandIn_ShapeLabels.Select(l => l.Shape).Where(s => !s.IsNull()).ToList();
            shapes.AddRange(found);
            return found.Count > 0;
        }

        public IFSelect_ReturnStatus Write(string path) =>
            ShapeTextFile.Write(shapes, path) ? IFSelect_ReturnStatus.IFSelect_RetDone : IFSelect_ReturnStatus.IFSelect_RetFail;
    }
}
