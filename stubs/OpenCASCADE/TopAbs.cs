// Stand-in for OpenCASCADE's TopAbs package (.NET binding): the shape, orientation and state
// enums with OCCT's members and numbering, plus the orientation algebra.
namespace TopAbs
{
    public enum TopAbs_ShapeEnum
    {
        TopAbs_COMPOUND, TopAbs_COMPSOLID, TopAbs_SOLID, TopAbs_SHELL, TopAbs_FACE, TopAbs_WIRE, TopAbs_EDGE, TopAbs_VERTEX, TopAbs_SHAPE
    }

    public enum TopAbs_Orientation { TopAbs_FORWARD, TopAbs_REVERSED, TopAbs_INTERNAL, TopAbs_EXTERNAL }

    public enum TopAbs_State { TopAbs_IN, TopAbs_OUT, TopAbs_ON, TopAbs_UNKNOWN }

    public static partial class TopAbs
    {
        public static TopAbs_Orientation Reverse(TopAbs_Orientation o) =>
            o == TopAbs_Orientation.TopAbs_FORWARD ? TopAbs_Orientation.TopAbs_REVERSED :
            o == TopAbs_Orientation.TopAbs_REVERSED ? TopAbs_Orientation.TopAbs_FORWARD : o;

        public static TopAbs_Orientation Complement(TopAbs_Orientation o) => (TopAbs_Orientation)((int)o ^ 1);

        // Orientation of a sub-shape seen through its parent.
        public static TopAbs_Orientation Compose(TopAbs_Orientation parent, TopAbs_Orientation child) =>
            parent == TopAbs_Orientation.TopAbs_FORWARD ? child :
            parent == TopAbs_Orientation.TopAbs_REVERSED ? Reverse(child) : parent;
    }
}
