// Stand-in for OpenCASCADE's TopoDS package (.NET binding): a real shape tree. A TopoDS_Shape is a
// view (orientation, location) of a shared node (TopoDS_TShape: type, sub-shapes and the held
// vertex/edge/face data that BRep_Tool reads and BRep_Builder writes).
using System;
using System.Collections.Generic;
using Geom;
using Geom2d;
using gp;
using Poly;
using Standard;
using TopAbs;
using TopLoc;

namespace TopoDS
{
    /// <summary>The shared node under every view: type, sub-shapes and held data.</summary>
    public partial class TopoDS_TShape : Standard_Transient
    {
        internal TopAbs_ShapeEnum Type;
        internal readonly List<TopoDS_Shape> Children = new List<TopoDS_Shape>();
        internal bool Closed;
        internal double Tolerance = 1e-7;
        // vertex
        internal gp_Pnt Pnt;
        // edge
        internal Geom_Curve Curve;
        internal double First, Last;
        internal bool Degenerated;
        internal readonly List<KeyValuePair<Geom_Surface, Geom2d_Curve>> PCurves = new List<KeyValuePair<Geom_Surface, Geom2d_Curve>>();
        // face
        internal Geom_Surface Surface;
        internal Poly_Triangulation Triangulation;
        internal bool NaturalRestriction;

        internal TopoDS_TShape(TopAbs_ShapeEnum type) { Type = type; }
        public TopAbs_ShapeEnum ShapeType() => Type;
        public int NbChildren() => Children.Count;

        internal Geom2d_Curve PCurveOn(Geom_Surface s)
        {
            foreach (var kv in PCurves) if (ReferenceEquals(kv.Key, s)) return kv.Value;
            return null;
        }
    }

    public partial class TopoDS_Shape : Standard_Transient
    {
        internal TopoDS_TShape Node;
        internal TopLoc_Location Loc = new TopLoc_Location();
        internal TopAbs_Orientation Orient = TopAbs_Orientation.TopAbs_FORWARD;

        public TopoDS_Shape() { }

        /// <summary>A new view of the right subclass for a node.</summary>
        internal static TopoDS_Shape StandIn_View(TopoDS_TShape node, TopLoc_Location loc, TopAbs_Orientation ori)
        {
            TopoDS_Shape s;
            switch (node?.Type)
            {
                case TopAbs_ShapeEnum.TopAbs_VERTEX: s = new TopoDS_Vertex(); break;
                case TopAbs_ShapeEnum.TopAbs_EDGE: s = new TopoDS_Edge(); break;
                case TopAbs_ShapeEnum.TopAbs_WIRE: s = new TopoDS_Wire(); break;
                case TopAbs_ShapeEnum.TopAbs_FACE: s = new TopoDS_Face(); break;
                case TopAbs_ShapeEnum.TopAbs_SHELL: s = new TopoDS_Shell(); break;
                case TopAbs_ShapeEnum.TopAbs_SOLID: s = new TopoDS_Solid(); break;
                case TopAbs_ShapeEnum.TopAbs_COMPSOLID: s = new TopoDS_CompSolid(); break;
                case TopAbs_ShapeEnum.TopAbs_COMPOUND: s = new TopoDS_Compound(); break;
                default: s = new TopoDS_Shape(); break;
            }
            s.StandIn_Set(node, loc, ori);
            return s;
        }

        internal void StandIn_Set(TopoDS_TShape node, TopLoc_Location loc, TopAbs_Orientation ori)
        {
            Node = node; Loc = loc ?? new TopLoc_Location(); Orient = ori;
        }

        internal TopoDS_Shape StandIn_With(TopLoc_Location loc, TopAbs_Orientation ori) => StandIn_View(Node, loc, ori);

        public override bool IsNull() => Node == null;
        public void Nullify() => Node = null;
        public TopoDS_TShape TShape() => Node;
        public TopAbs_ShapeEnum ShapeType() =>
            Node != null ? Node.Type : throw new InvalidOperationException("Standard_NullObject: TopoDS_Shape::ShapeType on a null shape");

        public TopAbs_Orientation Orientation() => Orient;
        public void Orientation(TopAbs_Orientation o) => Orient = o;
        public TopLoc_Location Location() => Loc;
        public void Location(TopLoc_Location loc) => Loc = loc ?? new TopLoc_Location();

        public TopoDS_Shape Located(TopLoc_Location loc) => StandIn_With(loc, Orient);
        public TopoDS_Shape Moved(TopLoc_Location loc) => StandIn_With((loc ?? new TopLoc_Location()).Multiplied(Loc), Orient);
        public void Move(TopLoc_Location loc) => Loc = (loc ?? new TopLoc_Location()).Multiplied(Loc);
        public TopoDS_Shape Oriented(TopAbs_Orientation o) => StandIn_With(Loc, o);
        public TopoDS_Shape Reversed() => StandIn_With(Loc, TopAbs.TopAbs.Reverse(Orient));
        public TopoDS_Shape Complemented() => StandIn_With(Loc, TopAbs.TopAbs.Complement(Orient));
        public TopoDS_Shape Composed(TopAbs_Orientation o) => StandIn_With(Loc, TopAbs.TopAbs.Compose(o, Orient));
        public void Reverse() => Orient = TopAbs.TopAbs.Reverse(Orient);
        public void Complement() => Orient = TopAbs.TopAbs.Complement(Orient);
        public void Compose(TopAbs_Orientation o) => Orient = TopAbs.TopAbs.Compose(o, Orient);

        /// <summary>Binding convention: another view of the same node, location and orientation.</summary>
        public TopoDS_Shape AsCopy() => StandIn_With(Loc, Orient);
        public TopoDS_Shape EmptyCopied()
        {
            var n = new TopoDS_TShape(Node.Type);
            StandIn_CopyData(Node, n);
            return StandIn_View(n, Loc, Orient);
        }

        public bool IsPartner(TopoDS_Shape other) => other != null && Node != null && ReferenceEquals(Node, other.Node);
        public bool IsSame(TopoDS_Shape other) => IsPartner(other) && Loc.IsEqual(other.Loc);
        public bool IsEqual(TopoDS_Shape other) => IsSame(other) && Orient == other.Orient;
        public bool IsNotEqual(TopoDS_Shape other) => !IsEqual(other);
        /// <summary>
        /// Hashes only the node's identity and ignores the location, unlike OCCT, which mixes the
        /// location into the hash. Partners at different locations therefore share a hash value,
        /// and the value changes from run to run.
        /// </summary>
        public int HashCode(int upper) => Node == null ? 1 : (int)((uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Node) % (uint)Math.Max(upper, 1)) + 1;

        public int NbChildren() => Node?.Children.Count ?? 0;
        public bool Closed() => Node?.Closed ?? false;
        public void Closed(bool c) { if (Node != null) Node.Closed = c; }

        internal static void StandIn_CopyData(TopoDS_TShape from, TopoDS_TShape to)
        {
            to.Closed = from.Closed; to.Tolerance = from.Tolerance; to.Pnt = from.Pnt;
            to.Curve = from.Curve; to.First = from.First; to.Last = from.Last; to.Degenerated = from.Degenerated;
            to.PCurves.AddRange(from.PCurves);
            to.Surface = from.Surface; to.Triangulation = from.Triangulation; to.NaturalRestriction = from.NaturalRestriction;
        }

        /// <summary>The direct sub-shapes seen through this view (location and orientation composed).</summary>
        internal IEnumerable<TopoDS_Shape> StandIn_Children(bool cumOri = true, bool cumLoc = true)
        {
            if (Node == null) yield break;
            foreach (var c in Node.Children.ToArray())
                yield return c.StandIn_With(cumLoc ? Loc.Multiplied(c.Loc) : c.Loc, cumOri ? TopAbs.TopAbs.Compose(Orient, c.Orient) : c.Orient);
        }
    }

    public partial class TopoDS_Vertex : TopoDS_Shape { public TopoDS_Vertex() { } }
    public partial class TopoDS_Edge : TopoDS_Shape { public TopoDS_Edge() { } }
    public partial class TopoDS_Wire : TopoDS_Shape
    {
        public TopoDS_Wire() { }
        /// <summary>Binding convention: a copy of this handle (same node).</summary>
        public TopoDS_Wire MakeCopy() => (TopoDS_Wire)AsCopy();
    }
    public partial class TopoDS_Face : TopoDS_Shape { public TopoDS_Face() { } }
    public partial class TopoDS_Shell : TopoDS_Shape { public TopoDS_Shell() { } }
    public partial class TopoDS_Solid : TopoDS_Shape { public TopoDS_Solid() { } }
    public partial class TopoDS_CompSolid : TopoDS_Shape { public TopoDS_CompSolid() { } }
    public partial class TopoDS_Compound : TopoDS_Shape { public TopoDS_Compound() { } }

    /// <summary>TopoDS::Vertex/Edge/... casts; the binding spells some of them ToXxx.</summary>
    public static partial class TopoDS
    {
        static T Cast<T>(TopoDS_Shape s, TopAbs_ShapeEnum type) where T : TopoDS_Shape, new()
        {
            if (s == null) return null;
            if (s is T t) return t;
            if (!s.IsNull() && s.ShapeType() != type) throw new InvalidCastException("Standard_TypeMismatch: shape is " + s.ShapeType() + ", not " + type);
            var r = new T();
            r.StandIn_Set(s.Node, s.Loc, s.Orient);
            return r;
        }
        public static TopoDS_Vertex Vertex(TopoDS_Shape s) => Cast<TopoDS_Vertex>(s, TopAbs_ShapeEnum.TopAbs_VERTEX);
        public static TopoDS_Edge Edge(TopoDS_Shape s) => Cast<TopoDS_Edge>(s, TopAbs_ShapeEnum.TopAbs_EDGE);
        public static TopoDS_Wire Wire(TopoDS_Shape s) => Cast<TopoDS_Wire>(s, TopAbs_ShapeEnum.TopAbs_WIRE);
        public static TopoDS_Face Face(TopoDS_Shape s) => Cast<TopoDS_Face>(s, TopAbs_ShapeEnum.TopAbs_FACE);
        public static TopoDS_Shell Shell(TopoDS_Shape s) => Cast<TopoDS_Shell>(s, TopAbs_ShapeEnum.TopAbs_SHELL);
        public static TopoDS_Solid Solid(TopoDS_Shape s) => Cast<TopoDS_Solid>(s, TopAbs_ShapeEnum.TopAbs_SOLID);
        public static TopoDS_CompSolid CompSolid(TopoDS_Shape s) => Cast<TopoDS_CompSolid>(s, TopAbs_ShapeEnum.TopAbs_COMPSOLID);
        public static TopoDS_Compound Compound(TopoDS_Shape s) => Cast<TopoDS_Compound>(s, TopAbs_ShapeEnum.TopAbs_COMPOUND);
        public static TopoDS_Vertex ToVertex(TopoDS_Shape s) => Vertex(s);
        public static TopoDS_Edge ToEdge(TopoDS_Shape s) => Edge(s);
        public static TopoDS_Wire ToWire(TopoDS_Shape s) => Wire(s);
        public static TopoDS_Face ToFace(TopoDS_Shape s) => Face(s);
        public static TopoDS_Shell ToShell(TopoDS_Shape s) => Shell(s);
        public static TopoDS_Solid ToSolid(TopoDS_Shape s) => Solid(s);
        public static TopoDS_CompSolid ToCompSolid(TopoDS_Shape s) => CompSolid(s);
        public static TopoDS_Compound ToCompound(TopoDS_Shape s) => Compound(s);
    }

    public partial class TopoDS_Iterator : Standard_Transient
    {
        List<TopoDS_Shape> items = new List<TopoDS_Shape>();
        int i;
        public TopoDS_Iterator() { }
        public TopoDS_Iterator(TopoDS_Shape s, bool cumOri = true, bool cumLoc = true) { Initialize(s, cumOri, cumLoc); }
        public void Initialize(TopoDS_Shape s, bool cumOri = true, bool cumLoc = true)
        {
            items = s == null ? new List<TopoDS_Shape>() : new List<TopoDS_Shape>(s.StandIn_Children(cumOri, cumLoc));
            i = 0;
        }
        public bool More() => i < items.Count;
        public void Next() => i++;
        public TopoDS_Shape Value() => items[i];
    }

    public partial class TopoDS_Builder : Standard_Transient
    {
        public TopoDS_Builder() { }

        /// <summary>Gives `s` a fresh empty node of the type (in place, so other references to the same object see it).</summary>
        protected static void MakeShape<T>(ref T s, TopAbs_ShapeEnum type) where T : TopoDS_Shape, new()
        {
            if (s == null) s = new T();
            s.StandIn_Set(new TopoDS_TShape(type), new TopLoc_Location(), TopAbs_Orientation.TopAbs_FORWARD);
        }
        public void MakeWire(ref TopoDS_Wire w) => MakeShape(ref w, TopAbs_ShapeEnum.TopAbs_WIRE);
        public void MakeShell(ref TopoDS_Shell s) => MakeShape(ref s, TopAbs_ShapeEnum.TopAbs_SHELL);
        public void MakeSolid(ref TopoDS_Solid s) => MakeShape(ref s, TopAbs_ShapeEnum.TopAbs_SOLID);
        public void MakeCompSolid(ref TopoDS_CompSolid s) => MakeShape(ref s, TopAbs_ShapeEnum.TopAbs_COMPSOLID);
        public void MakeCompound(ref TopoDS_Compound c) => MakeShape(ref c, TopAbs_ShapeEnum.TopAbs_COMPOUND);

        /// <summary>The component as stored under `parent` (relative location, orientation seen from a reversed parent).</summary>
        static TopoDS_Shape Relative(TopoDS_Shape parent, TopoDS_Shape c)
        {
            var ori = parent.Orientation() == TopAbs_Orientation.TopAbs_REVERSED ? TopAbs.TopAbs.Reverse(c.Orientation()) : c.Orientation();
            return c.StandIn_With(parent.Location().IsIdentity() ? c.Location() : parent.Location().Inverted().Multiplied(c.Location()), ori);
        }

        public void Add(ref TopoDS_Shape s, TopoDS_Shape c)
        {
            if (s == null || s.IsNull()) throw new InvalidOperationException("Standard_NullObject: TopoDS_Builder::Add to a null shape");
            if (c == null || c.IsNull()) throw new InvalidOperationException("Standard_NullObject: TopoDS_Builder::Add of a null shape");
            // Only null shapes are refused here. OCCT's builder also raises TopoDS_FrozenShape
            // when the parent is not free and TopoDS_UnCompatibleShapes for a child of a type the
            // parent cannot hold (such as a solid added to a wire), so code that passes here can
            // fail under OCCT.
            s.Node.Children.Add(Relative(s, c));
        }

        public void Remove(ref TopoDS_Shape s, TopoDS_Shape c)
        {
            if (s == null || s.IsNull() || c == null || c.IsNull()) return;
            var r = Relative(s, c);
            // Removes the first child equal to the relative view, as OCCT does, but skips OCCT's
            // check that the parent shape is free.
            int k = s.Node.Children.FindIndex(x => x.IsEqual(r));
            if (k >= 0) s.Node.Children.RemoveAt(k);
        }
    }
}
