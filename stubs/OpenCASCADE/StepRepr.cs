// Stand-in for OpenCASCADE's StepRepr package (.NET binding): representation entities holding what they are given.
using System.Collections.Generic;
using Standard;
using StepBasic;
using TCollection;

namespace StepRepr
{
    public partial class StepRepr_RepresentationItem : Standard_Transient
    {
        TCollection_HAsciiString name;
        public void SetName(TCollection_HAsciiString v) => name = v;

        /// <summary>True if this entity's type, or one of its bases, has that name.</summary>
        public bool IsKind(string typeName)
        {
            for (var t = GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        }
    }

    public partial class StepRepr_Representation : Standard_Transient
    {
        internal readonly List<StepRepr_RepresentationItem> Items = new List<StepRepr_RepresentationItem>();
        public int NbItems() => Items.Count;
        public StepRepr_RepresentationItem ItemsValue(int num) => Items[num - 1];
    }

    public partial class StepRepr_CharacterizedDefinition : Standard_Transient
    {
        internal StepBasic_ProductDefinition Value;
        public StepBasic_ProductDefinition ProductDefinition() => Value;
    }

    public partial class StepRepr_PropertyDefinition : Standard_Transient
    {
        internal StepRepr_CharacterizedDefinition Value;
        public StepRepr_CharacterizedDefinition Definition() => Value;
    }

    public partial class StepRepr_RepresentedDefinition : Standard_Transient
    {
        internal StepRepr_PropertyDefinition Value;
        public StepRepr_PropertyDefinition PropertyDefinition() => Value;
    }

    public partial class StepRepr_PropertyDefinitionRepresentation : Standard_Transient
    {
        internal StepRepr_RepresentedDefinition DefinitionValue;
        internal StepRepr_Representation UsedRepresentationValue;
        public StepRepr_RepresentedDefinition Definition() => DefinitionValue;
        public StepRepr_Representation UsedRepresentation() => UsedRepresentationValue;
    }
}
