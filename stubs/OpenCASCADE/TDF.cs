// Stand-in for OpenCASCADE's TDF package (.NET binding): a label is a node of a document's label
// tree that keeps the attributes set on it (name, shape, tools).
using System.Collections.Generic;
using Standard;
using TopoDS;

namespace TDF
{
    public partial class TDF_Label : Standard_Transient
    {
        internal readonly TDF_Label Parent;
        internal readonly int TagValue;
        internal readonly List<TDF_Label> Children = new List<TDF_Label>();
        internal string Name;
        internal TopoDS_Shape Shape;
        internal readonly Dictionary<System.Type, object> Attributes = new Dictionary<System.Type, object>();

        internal TDF_Label(TDF_Label parent, int tag) { Parent = parent; TagValue = tag; parent?.Children.Add(this); }

        internal TDF_Label Root() => Parent == null ? this : Parent.Root();

        internal TDF_Label FindChild(int tag, bool create = true)
        {
            foreach (var c in Children) if (c.TagValue == tag) return c;
            return create ? new TDF_Label(this, tag) : null;
        }

        internal TDF_Label StandIn_NewChild() => new TDF_Label(this, Children.Count == 0 ? 1 : Children[Children.Count - 1].TagValue + 1);

        internal T StandIn_Attribute<T>(System.Func<T> make)
        {
            if (!Attributes.TryGetValue(typeof(T), out var a)) Attributes[typeof(T)] = a = make();
            return (T)a;
        }
    }
}
