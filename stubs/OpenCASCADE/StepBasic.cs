// Stand-in for OpenCASCADE's StepBasic package (.NET binding): product entities holding what they are given.
using Standard;
using TCollection;

namespace StepBasic
{
    public partial class StepBasic_Product : Standard_Transient
    {
        TCollection_HAsciiString id, name;
        public void SetId(TCollection_HAsciiString v) => id = v;
        public void SetName(TCollection_HAsciiString v) => name = v;
    }

    public partial class StepBasic_ProductDefinitionFormation : Standard_Transient
    {
        StepBasic_Product ofProduct;
        public StepBasic_Product OfProduct() => ofProduct;
    }

    public partial class StepBasic_ProductDefinition : Standard_Transient
    {
        StepBasic_ProductDefinitionFormation formation;
        public StepBasic_ProductDefinitionFormation Formation() => formation;
    }
}
