// Stand-in for OpenCASCADE's BRepFill package (.NET binding): no ruled shell is computed; Shell hands
// back its two input wires in a compound.
using BOPAlgo;
using TopoDS;

namespace BRepFill
{
    public enum BRepFill_TypeOfContact { BRepFill_NoContact, BRepFill_Contact, BRepFill_ContactOnBorder }

    public static partial class BRepFill
    {
        public static TopoDS_Shape Shell(TopoDS_Wire w1, TopoDS_Wire w2) => StandIn_Result.Compound(w1, w2);
    }
}
