// Stand-in for OpenCASCADE's TDataStd package (.NET binding): the name attribute is kept on the label.
using TCollection;
using TDF;

namespace TDataStd
{
    public static partial class TDataStd_Name
    {
        public static void Set(TDF_Label label, TCollection_ExtendedString name)
        {
            if (label != null) label.Name = name?.ToExtString();
        }
    }
}
