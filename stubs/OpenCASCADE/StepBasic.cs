// Stand-in for OpenCASCADE's StepBasic package (.NET binding): product entities holding what they are given.
using System.Collections.Generic;
using System.Linq;
using Standard;
using TCollection;

namespace StepBasic
{
    public partial class StepBasic_Product : Standard_Transient
    {
        /// <summary>
        /// Id and name are write-only here; OCCT's class reads them back and holds further fields.
        /// </summary>
        TCollection_HAsciiString id, name;
        public void SetId(TCollection_HAsciiString v) => id = v;
        public void SetName(TCollection_HAsciiString v) => name = v;
        internal override IEnumerable<string> StandIn_Names() => StandIn_Name("PRODUCT-ID", id).Concat(StandIn_Name("PRODUCT", name));
    }

    public partial class StepBasic_ProductDefinitionFormation : Standard_Transient
    {
        internal StepBasic_Product Value;
        public StepBasic_Product OfProduct() => Value;
    }

    public partial class StepBasic_ProductDefinition : Standard_Transient
    {
        internal StepBasic_ProductDefinitionFormation Value;
        public StepBasic_ProductDefinitionFormation Formation() => Value;
    }
}
