// Stand-in for OpenCASCADE's StepShape package (.NET binding): shape entities holding what they are given.
using System.Collections.Generic;
using Standard;
using StepRepr;

namespace StepShape
{
    public partial class StepShape_Face : StepRepr_RepresentationItem { }

    public partial class StepShape_ConnectedFaceSet : StepRepr_RepresentationItem
    {
        internal readonly List<StepShape_Face> Faces = new List<StepShape_Face>();
        public int NbCfsFaces() => Faces.Count;
        public StepShape_Face CfsFacesValue(int num) => Faces[num - 1];
    }

    public partial class StepShape_ManifoldSolidBrep : StepRepr_RepresentationItem
    {
        internal StepShape_ConnectedFaceSet OuterValue;
        public static Standard_Type TypeOf() => Standard_Type.Of<StepShape_ManifoldSolidBrep>();
        public static StepShape_ManifoldSolidBrep DownCast(StepRepr_RepresentationItem item) => item as StepShape_ManifoldSolidBrep;
        public StepShape_ConnectedFaceSet Outer() => OuterValue;
    }

    public partial class StepShape_BrepWithVoids : StepShape_ManifoldSolidBrep
    {
        internal readonly List<StepShape_ConnectedFaceSet> Voids = new List<StepShape_ConnectedFaceSet>();
        public static new Standard_Type TypeOf() => Standard_Type.Of<StepShape_BrepWithVoids>();
        public static new StepShape_BrepWithVoids DownCast(StepRepr_RepresentationItem item) => item as StepShape_BrepWithVoids;
        public int NbVoids() => Voids.Count;
        public StepShape_ConnectedFaceSet VoidsValue(int num) => Voids[num - 1];
    }

    public partial class StepShape_ShapeDefinitionRepresentation : StepRepr_PropertyDefinitionRepresentation
    {
        public StepShape_ShapeDefinitionRepresentation() { }
        public static Standard_Type TypeOf() => Standard_Type.Of<StepShape_ShapeDefinitionRepresentation>();
    }
}
