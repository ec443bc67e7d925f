// Stand-in for OpenCASCADE's IGESBasic package (.NET binding): the name entity keeps its values.
using System.Collections.Generic;
using IGESData;
using TCollection;

namespace IGESBasic
{
    public partial class IGESBasic_Name : IGESData_IGESEntity
    {
        int nbPropVal;
        TCollection_HAsciiString name;
        public IGESBasic_Name() { }
        public void Init(int nbPropVal, TCollection_HAsciiString name) { this.nbPropVal = nbPropVal; this.name = name; }
        internal override IEnumerable<string> StandIn_Names() => StandIn_Name("IGES-NAME", name);
    }
}
