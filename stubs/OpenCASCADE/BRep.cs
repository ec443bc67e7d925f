// Stand-in for OpenCASCADE's BRep package (.NET binding): BRep_Builder writes and BRep_Tool reads
// the data held on shape nodes (vertex point, edge curve and range, face surface and mesh).
using System;
using System.Collections.Generic;
using Geom;
using Geom2d;
using gp;
using Poly;
using TopAbs;
using TopLoc;
using TopoDS;

namespace BRep
{
    public partial class BRep_Builder : TopoDS_Builder
    {
        public BRep_Builder() { }

        static gp_Pnt ToLocal(TopoDS_Shape s, gp_Pnt p) => s.Location().IsIdentity() ? p : p.Transformed(s.Location().Inverted().Transformation());

        public void MakeVertex(ref TopoDS_Vertex v) => MakeShape(ref v, TopAbs_ShapeEnum.TopAbs_VERTEX);
        public void MakeVertex(ref TopoDS_Vertex v, gp_Pnt p, double tol) { MakeVertex(ref v); UpdateVertex(v, p, tol); }
        public void UpdateVertex(TopoDS_Vertex v, gp_Pnt p, double tol) { v.Node.Pnt = ToLocal(v, p); v.Node.Tolerance = tol; }
        public void UpdateVertex(TopoDS_Vertex v, double tol) => v.Node.Tolerance = tol;

        public void MakeEdge(ref TopoDS_Edge e) => MakeShape(ref e, TopAbs_ShapeEnum.TopAbs_EDGE);
        public void MakeEdge(ref TopoDS_Edge e, Geom_Curve c, double tol) { MakeEdge(ref e); UpdateEdge(e, c, tol); }
        public void UpdateEdge(TopoDS_Edge e, double tol) => e.Node.Tolerance = tol;
        public void UpdateEdge(TopoDS_Edge e, Geom_Curve c, double tol)
        {
            var n = e.Node;
            if (c != null && n.Curve == null) { n.First = c.FirstParameter(); n.Last = c.LastParameter(); }
            n.Curve = c; n.Tolerance = tol;
        }
        public void UpdateEdge(TopoDS_Edge e, Geom2d_Curve c, TopoDS_Face f, double tol) => UpdateEdge(e, c, f.Node.Surface, f.Location(), tol);
        public void UpdateEdge(TopoDS_Edge e, Geom2d_Curve c, Geom_Surface s, TopLoc_Location l, double tol)
        {
            var n = e.Node;
            // The pcurve is keyed by surface reference alone and l is ignored, while OCCT keys a
            // pcurve by both surface and location.
            n.PCurves.RemoveAll(kv => ReferenceEquals(kv.Key, s));
            if (c != null) n.PCurves.Add(new KeyValuePair<Geom_Surface, Geom2d_Curve>(s, c));
            if (n.Curve == null && n.PCurves.Count == 1 && c != null) { n.First = c.FirstParameter(); n.Last = c.LastParameter(); }
            n.Tolerance = tol;
        }
        public void Range(TopoDS_Edge e, double first, double last) { e.Node.First = first; e.Node.Last = last; }
        public void Degenerated(TopoDS_Edge e, bool d) => e.Node.Degenerated = d;

        public void MakeFace(ref TopoDS_Face f) => MakeShape(ref f, TopAbs_ShapeEnum.TopAbs_FACE);
        public void MakeFace(ref TopoDS_Face f, Geom_Surface s, double tol) { MakeFace(ref f); f.Node.Surface = s; f.Node.Tolerance = tol; }
        public void MakeFace(ref TopoDS_Face f, Poly_Triangulation t) { MakeFace(ref f); f.Node.Triangulation = t; }
        public void UpdateFace(TopoDS_Face f, Poly_Triangulation t) => f.Node.Triangulation = t;
        public void UpdateFace(TopoDS_Face f, double tol) => f.Node.Tolerance = tol;
        /// <summary>
        /// The location l is ignored, so the surface is stored without it, while OCCT stores the
        /// surface under that location.
        /// </summary>
        public void UpdateFace(TopoDS_Face f, Geom_Surface s, TopLoc_Location l, double tol) { f.Node.Surface = s; f.Node.Tolerance = tol; }
        public void NaturalRestriction(TopoDS_Face f, bool n) => f.Node.NaturalRestriction = n;
    }

    public static partial class BRep_Tool
    {
        static bool Moved(TopoDS_Shape s) => !s.Location().IsIdentity();

        public static gp_Pnt Pnt(TopoDS_Vertex v)
        {
            var p = v.Node?.Pnt ?? throw new InvalidOperationException("Standard_NullObject: BRep_Tool::Pnt on a vertex without point");
            return Moved(v) ? p.Transformed(v.Location().Transformation()) : new gp_Pnt(p.X(), p.Y(), p.Z());
        }

        public static double Tolerance(TopoDS_Vertex v) => v.Node.Tolerance;
        public static double Tolerance(TopoDS_Edge e) => e.Node.Tolerance;
        public static double Tolerance(TopoDS_Face f) => f.Node.Tolerance;

        /// <summary>The edge's 3D curve placed by the edge's location (null when it has none).</summary>
        public static Geom_Curve Curve(TopoDS_Edge e, ref double first, ref double last)
        {
            var n = e.Node;
            if (n?.Curve == null) { first = last = 0; return null; }
            first = n.First; last = n.Last;
            return Moved(e) ? (Geom_Curve)n.Curve.Transformed(e.Location().Transformation()) : n.Curve;
        }

        public static Geom_Curve Curve(TopoDS_Edge e, ref TopLoc_Location loc, ref double first, ref double last)
        {
            loc = e.Location();
            first = e.Node.First; last = e.Node.Last;
            return e.Node.Curve;
        }

        public static void Range(TopoDS_Edge e, ref double first, ref double last) { first = e.Node.First; last = e.Node.Last; }

        public static Geom2d_Curve CurveOnSurface(TopoDS_Edge e, TopoDS_Face f, ref double first, ref double last)
        {
            // Only a stored pcurve is found here, so this stub returns null for a face on a plane
            // without one, where OCCT computes the pcurve by projection.
            var c = e.Node.PCurveOn(f.Node.Surface);
            first = c == null ? 0 : e.Node.First; last = c == null ? 0 : e.Node.Last;
            return c;
        }

        public static Geom_Surface Surface(TopoDS_Face f)
        {
            var s = f.Node.Surface;
            return s != null && Moved(f) ? (Geom_Surface)s.Transformed(f.Location().Transformation()) : s;
        }

        public static Geom_Surface Surface(TopoDS_Face f, ref TopLoc_Location loc) { loc = f.Location(); return f.Node.Surface; }

        public static Poly_Triangulation Triangulation(TopoDS_Face f, ref TopLoc_Location loc) { loc = f.Location(); return f.Node.Triangulation; }

        public static bool Degenerated(TopoDS_Edge e) => e.Node.Degenerated;
        public static bool NaturalRestriction(TopoDS_Face f) => f.Node.NaturalRestriction;

        /// <summary>Parameter of a vertex at an end of the edge (OCCT raises when the vertex is not on it).</summary>
        public static double Parameter(TopoDS_Vertex v, TopoDS_Edge e)
        {
            foreach (var c in e.StandIn_Children(false))
                if (c.IsSame(v)) return c.Orientation() == TopAbs_Orientation.TopAbs_REVERSED ? e.Node.Last : e.Node.First;
            throw new InvalidOperationException("Standard_NoSuchObject: BRep_Tool::Parameter, vertex not on edge");
        }

        /// <summary>A wire (or shell) is closed when every vertex (edge) bounds its edges (faces) an even number of times.</summary>
        public static bool IsClosed(TopoDS_Shape s)
        {
            if (s == null || s.IsNull()) return false;
            bool wire = s.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE;
            if (!wire && s.ShapeType() != TopAbs_ShapeEnum.TopAbs_SHELL) return s.Closed();
            var open = new HashSet<TopoDS_TShape>();
            bool any = false;
            foreach (var part in s.StandIn_Children())
            {
                if (wire && part.Node.Degenerated) continue;
                foreach (var b in part.StandIn_Children())
                {
                    if (b.Orientation() != TopAbs_Orientation.TopAbs_FORWARD && b.Orientation() != TopAbs_Orientation.TopAbs_REVERSED) continue;
                    if (!wire) foreach (var e in b.StandIn_Children()) { if (!e.Node.Degenerated) Toggle(open, e.Node); }
                    else Toggle(open, b.Node);
                    any = true;
                }
            }
            return any && open.Count == 0;
        }

        static void Toggle(HashSet<TopoDS_TShape> set, TopoDS_TShape n) { if (!set.Remove(n)) set.Add(n); }
        public static bool IsClosed(TopoDS_Wire w) => IsClosed((TopoDS_Shape)w);
    }
}
