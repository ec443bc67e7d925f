// Stand-in for OpenCASCADE's TDocStd package (.NET binding): a document holds its label tree.
using Standard;
using TCollection;
using TDF;

namespace TDocStd
{
    public partial class TDocStd_Document : Standard_Transient
    {
        readonly string storageFormat;
        readonly TDF_Label root = new TDF_Label(null, 0);

        public TDocStd_Document(TCollection_ExtendedString storageFormat) { this.storageFormat = storageFormat?.ToExtString() ?? ""; }
        public TDF_Label Main() => root.FindChild(1);
    }
}
