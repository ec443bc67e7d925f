// Stand-in for OpenCASCADE's Transfer package (.NET binding): no exchange entities are made, so
// nothing is found for a mapped shape.
using Standard;
using TransferBRep;

namespace Transfer
{
    public partial class Transfer_FinderProcess : Standard_Transient
    {
        public bool FindTypedTransient(TransferBRep_ShapeMapper mapper, Standard_Type type, Standard_Transient result) => false;
    }
}
