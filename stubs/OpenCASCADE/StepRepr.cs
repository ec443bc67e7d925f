// Stand-in for OpenCASCADE's StepRepr package (.NET binding): representation entities holding what they are given;
// a definition representation handle filled by a finder process reaches the entity found.
using System.Collections.Generic;
using System.Linq;
using Standard;
using StepBasic;
using TCollection;

namespace StepRepr
{
    public partial class StepRepr_RepresentationItem : Standard_Transient
    {
        TCollection_HAsciiString name;
        /// <summary>
        /// The name cannot be read back here, while OCCT's class returns it through Name().
        /// </summary>
        public void SetName(TCollection_HAsciiString v) => name = v;
        internal override IEnumerable<string> StandIn_Names() => StandIn_Name(IsKind("StepShape_Face") ? "FACE" : "ITEM", name);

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
        public StepRepr_RepresentedDefinition Definition() => StandIn_As<StepRepr_PropertyDefinitionRepresentation>()?.DefinitionValue;
        public StepRepr_Representation UsedRepresentation() => StandIn_As<StepRepr_PropertyDefinitionRepresentation>()?.UsedRepresentationValue;

        /// <summary>The product's names, then the names of the representation's items.</summary>
        internal override IEnumerable<string> StandIn_Names() =>
            (Definition()?.PropertyDefinition()?.Definition()?.ProductDefinition()?.Formation()?.OfProduct()?.StandIn_Names() ?? Enumerable.Empty<string>())
            .Concat(UsedRepresentation()?.Items.SelectMany(i => i.StandIn_Names()) ?? Enumerable.Empty<string>());
    }
}
