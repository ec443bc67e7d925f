// Stand-in for OpenCASCADE's TopTools package (.NET binding): lists, sequences and maps of
// shapes. Real; maps key shapes by IsSame (same node and location), as OCCT's shape hasher does.
using System.Collections.Generic;
using Standard;
using TColStd;
using TopoDS;

namespace TopTools
{
    /// <summary>OCCT's TopTools_ShapeMapHasher: equal when IsSame.</summary>
    internal sealed class StandIn_ShapeHasher : IEqualityComparer<TopoDS_Shape>
    {
        internal static readonly StandIn_ShapeHasher Instance = new StandIn_ShapeHasher();
        public bool Equals(TopoDS_Shape a, TopoDS_Shape b) => ReferenceEquals(a, b) || (a != null && b != null && (a.IsNull() && b.IsNull() || a.IsSame(b)));
        public int GetHashCode(TopoDS_Shape s) => s == null ? 0 : s.HashCode(int.MaxValue);
    }

    public partial class TopTools_ListOfShape : Standard_Transient, IEnumerable<TopoDS_Shape>
    {
        internal readonly List<TopoDS_Shape> Items = new List<TopoDS_Shape>();
        public TopTools_ListOfShape() { }
        public int Size() => Items.Count;
        public int Extent() => Items.Count;
        public bool IsEmpty() => Items.Count == 0;
        public void Clear() => Items.Clear();
        public void Append(TopoDS_Shape s) => Items.Add(s);
        public void Append(TopTools_ListOfShape other) => Items.AddRange(other.Items);
        public void Prepend(TopoDS_Shape s) => Items.Insert(0, s);
        public void RemoveFirst() => Items.RemoveAt(0);
        public TopoDS_Shape First() => Items[0];
        public TopoDS_Shape Last() => Items[Items.Count - 1];
        /// <summary>A copy of the items as a .NET list.</summary>
        public List<TopoDS_Shape> elementsAsList => new List<TopoDS_Shape>(Items);
        public IEnumerator<TopoDS_Shape> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class TopTools_ListOfShape_Iterator : Standard_Transient
    {
        IList<TopoDS_Shape> items = new List<TopoDS_Shape>(); int i;
        public TopTools_ListOfShape_Iterator() { }
        public TopTools_ListOfShape_Iterator(TopTools_ListOfShape list) { Initialize(list); }
        public void Initialize(TopTools_ListOfShape list) { items = list.Items; i = 0; }
        public bool More() => i < items.Count;
        public void Next() => i++;
        public TopoDS_Shape Value() => items[i];
    }

    public partial class TopTools_HSequenceOfShape : StandIn_Sequence<TopoDS_Shape>
    {
        public TopTools_HSequenceOfShape() { }
    }

    public partial class TopTools_MapOfShape : Standard_Transient, IEnumerable<TopoDS_Shape>
    {
        readonly HashSet<TopoDS_Shape> set = new HashSet<TopoDS_Shape>(StandIn_ShapeHasher.Instance);
        readonly List<TopoDS_Shape> order = new List<TopoDS_Shape>();
        public TopTools_MapOfShape() { }
        /// <summary>False if a shape IsSame with it is already there.</summary>
        public bool Add(TopoDS_Shape s) { if (!set.Add(s)) return false; order.Add(s); return true; }
        public bool Contains(TopoDS_Shape s) => set.Contains(s);
        public bool Remove(TopoDS_Shape s)
        {
            if (!set.Remove(s)) return false;
            order.RemoveAll(x => StandIn_ShapeHasher.Instance.Equals(x, s)); return true;
        }
        public void Clear() { set.Clear(); order.Clear(); }
        public int Size() => set.Count;
        public int Extent() => set.Count;
        public bool IsEmpty() => set.Count == 0;
        /// <summary>
        /// Enumerates in the order shapes were first added, while OCCT's map iterates in its own
        /// hash order, so code that passes here by relying on this order may not under OCCT.
        /// </summary>
        public IEnumerator<TopoDS_Shape> GetEnumerator() => order.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Shapes numbered 1..Size() in the order they were first added.</summary>
    public partial class TopTools_IndexedMapOfShape : Standard_Transient
    {
        readonly Dictionary<TopoDS_Shape, int> index = new Dictionary<TopoDS_Shape, int>(StandIn_ShapeHasher.Instance);
        internal readonly List<TopoDS_Shape> Keys = new List<TopoDS_Shape>();
        public TopTools_IndexedMapOfShape() { }
        /// <summary>Index of the shape, added at the end if not there yet.</summary>
        public int Add(TopoDS_Shape s)
        {
            if (index.TryGetValue(s, out int i)) return i;
            Keys.Add(s); index[s] = Keys.Count; return Keys.Count;
        }
        public bool Contains(TopoDS_Shape s) => index.ContainsKey(s);
        public int FindIndex(TopoDS_Shape s) => index.TryGetValue(s, out int i) ? i : 0;
        public TopoDS_Shape FindKey(int i) => Keys[i - 1];
        public void Clear() { index.Clear(); Keys.Clear(); }
        public int Size() => Keys.Count;
        public int Extent() => Keys.Count;
        public bool IsEmpty() => Keys.Count == 0;
    }

    public partial class TopTools_IndexedMapOfShape_Iterator : Standard_Transient
    {
        readonly List<TopoDS_Shape> keys; int i;
        public TopTools_IndexedMapOfShape_Iterator(TopTools_IndexedMapOfShape map) { keys = map.Keys; }
        public bool More() => i < keys.Count;
        public void Next() => i++;
        public TopoDS_Shape Value() => keys[i];
    }

    public partial class TopTools_DataMapOfShapeShape : Standard_Transient
    {
        internal readonly Dictionary<TopoDS_Shape, TopoDS_Shape> Map = new Dictionary<TopoDS_Shape, TopoDS_Shape>(StandIn_ShapeHasher.Instance);
        internal readonly List<TopoDS_Shape> Order = new List<TopoDS_Shape>();
        public TopTools_DataMapOfShapeShape() { }
        /// <summary>Binds (or rebinds) the key; true if it was not bound before.</summary>
        public bool Bind(TopoDS_Shape key, TopoDS_Shape value)
        {
            bool isNew = !Map.ContainsKey(key);
            if (isNew) Order.Add(key);
            Map[key] = value; return isNew;
        }
        public bool IsBound(TopoDS_Shape key) => Map.ContainsKey(key);
        /// <summary>
        /// A missing key throws a .NET KeyNotFoundException here, while OCCT raises
        /// Standard_NoSuchObject from Find.
        /// </summary>
        public TopoDS_Shape Find(TopoDS_Shape key) => Map.TryGetValue(key, out var v) ? v : throw new KeyNotFoundException("TopTools_DataMapOfShapeShape::Find");
        public bool UnBind(TopoDS_Shape key)
        {
            if (!Map.Remove(key)) return false;
            Order.RemoveAll(x => StandIn_ShapeHasher.Instance.Equals(x, key)); return true;
        }
        public void Clear() { Map.Clear(); Order.Clear(); }
        public int Size() => Map.Count;
        public int Extent() => Map.Count;
        public bool IsEmpty() => Map.Count == 0;
    }

    public partial class TopTools_DataMapOfShapeShape_Iterator : Standard_Transient
    {
        readonly TopTools_DataMapOfShapeShape map; readonly List<TopoDS_Shape> keys; int i;
        /// <summary>
        /// Copies the key list when built, so binds and unbinds made later are not seen, and keys
        /// come in bind order rather than in OCCT's hash order.
        /// </summary>
        public TopTools_DataMapOfShapeShape_Iterator(TopTools_DataMapOfShapeShape map) { this.map = map; keys = new List<TopoDS_Shape>(map.Order); }
        public bool More() => i < keys.Count;
        public void Next() => i++;
        public TopoDS_Shape Key() => keys[i];
        public TopoDS_Shape Value() => map.Map[keys[i]];
    }
}
