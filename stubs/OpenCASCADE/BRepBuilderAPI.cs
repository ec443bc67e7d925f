// Stand-in for OpenCASCADE's BRepBuilderAPI package (.NET binding): builders assemble real shapes
// from their inputs (a vertex holds its point, an edge its curve and end vertices, a wire its
// edges, a face its surface and wires). A general transformation moves the held points and poles;
// conversions that would need the kernel hand back the input. StandIn_Planar reads a planar face of
// straight edges (plane, polygons, inside test, line clipping) for the algorithms that compute with such faces.
using System;
using System.Collections.Generic;
using System.Linq;
using BRep;
using Geom;
using Geom2d;
using gp;
using Standard;
using TopAbs;
using TopExp;
using TopLoc;
using TopoDS;
using TopTools;

namespace BRepBuilderAPI
{
    public enum BRepBuilderAPI_EdgeError
    {
        BRepBuilderAPI_EdgeDone, BRepBuilderAPI_PointProjectionFailed, BRepBuilderAPI_ParameterOutOfRange,
        BRepBuilderAPI_DifferentPointsOnClosedCurve, BRepBuilderAPI_PointWithInfiniteParameter,
        BRepBuilderAPI_DifferentsPointAndParameter, BRepBuilderAPI_LineThroughIdenticPoints
    }
    public enum BRepBuilderAPI_FaceError
    {
        BRepBuilderAPI_FaceDone, BRepBuilderAPI_NoFace, BRepBuilderAPI_NotPlanar, BRepBuilderAPI_CurveProjectionFailed, BRepBuilderAPI_ParametersOutOfRange
    }
    public enum BRepBuilderAPI_WireError
    {
        BRepBuilderAPI_WireDone, BRepBuilderAPI_EmptyWire, BRepBuilderAPI_DisconnectedWire, BRepBuilderAPI_NonManifoldWire
    }
    public enum BRepBuilderAPI_PipeError
    {
        BRepBuilderAPI_PipeDone, BRepBuilderAPI_PipeNotDone, BRepBuilderAPI_PlaneNotIntersectGuide, BRepBuilderAPI_ImpossibleContact
    }

    public partial class BRepBuilderAPI_Command : Standard_Transient
    {
        bool done;
        public virtual bool IsDone() => done;
        /// <summary>
        /// Where OpenCASCADE raises its own StdFail_NotDone exception, this stub throws a .NET
        /// InvalidOperationException that only carries that name as its message, so handlers
        /// written for the OpenCASCADE exception type will not catch it.
        /// </summary>
        public void Check() { if (!IsDone()) throw new InvalidOperationException("StdFail_NotDone"); }
        protected void Done() => done = true;
        protected void NotDone() => done = false;
    }

    /// <summary>Base of the shape builders and algorithms: holds the result shape; histories are empty.</summary>
    public partial class BRepBuilderAPI_MakeShape : BRepBuilderAPI_Command
    {
        protected TopoDS_Shape myShape = new TopoDS_Shape();
        public virtual void Build() { }
        public virtual TopoDS_Shape Shape()
        {
            if (!IsDone()) Build();
            Check();
            return myShape;
        }
        public virtual TopTools_ListOfShape Generated(TopoDS_Shape s) => new TopTools_ListOfShape();
        public virtual TopTools_ListOfShape Modified(TopoDS_Shape s) => new TopTools_ListOfShape();
        public virtual bool IsDeleted(TopoDS_Shape s) => false;

        /// <summary>Sets the result and reports done.</summary>
        protected void StandIn_SetResult(TopoDS_Shape s) { myShape = s ?? new TopoDS_Shape(); Done(); }
    }

    /// <summary>Shared construction helpers of the stand-in builders.</summary>
    internal static class StandIn_Make
    {
        internal const double Tol = 1e-7;
        static readonly BRep_Builder B = new BRep_Builder();

        internal static TopoDS_Vertex Vertex(gp_Pnt p, double tol = Tol)
        {
            var v = new TopoDS_Vertex();
            B.MakeVertex(ref v, p, tol);
            return v;
        }

        /// <summary>An edge on a curve over [f, l] between two vertices (made at the curve ends when null).</summary>
        internal static TopoDS_Edge Edge(Geom_Curve c, double f, double l, TopoDS_Vertex v1 = null, TopoDS_Vertex v2 = null)
        {
            var e = new TopoDS_Edge();
            B.MakeEdge(ref e, c, Tol);
            B.Range(e, f, l);
            if (v1 == null) v1 = Vertex(c.Value(f));
            if (v2 == null) v2 = c.Value(l).Distance(BRep_Tool.Pnt(v1)) <= Tol ? v1 : Vertex(c.Value(l));
            TopoDS_Shape es = e;
            B.Add(ref es, v1.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
            B.Add(ref es, v2.Oriented(TopAbs_Orientation.TopAbs_REVERSED));
            return e;
        }

        internal static TopoDS_Wire Wire(IEnumerable<TopoDS_Edge> edges)
        {
            var w = new TopoDS_Wire();
            B.MakeWire(ref w);
            TopoDS_Shape ws = w;
            foreach (var e in edges) B.Add(ref ws, e);
            w.Closed(BRep_Tool.IsClosed(w));
            return w;
        }

        internal static TopoDS_Face Face(Geom_Surface s, IEnumerable<TopoDS_Wire> wires)
        {
            var f = new TopoDS_Face();
            B.MakeFace(ref f, s, Tol);
            TopoDS_Shape fs = f;
            foreach (var w in wires) B.Add(ref fs, w);
            return f;
        }

        /// <summary>A face bounded by the four iso curves of a finite surface (none when a bound is infinite);
        /// coincident corners share a vertex, collapsed isos are degenerated, a periodic seam is one edge used twice.</summary>
        internal static TopoDS_Face NaturalFace(Geom_Surface s)
        {
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0;
            s.Bounds(ref u1, ref u2, ref v1, ref v2);
            var wires = new List<TopoDS_Wire>();
            if (new[] { u1, u2, v1, v2 }.All(x => Math.Abs(x) < 1e100))
            {
                var c = new List<TopoDS_Vertex>();
                foreach (var p in new[] { s.Value(u1, v1), s.Value(u2, v1), s.Value(u2, v2), s.Value(u1, v2) })
                    c.Add(c.Find(x => BRep_Tool.Pnt(x).Distance(p) <= Tol) ?? Vertex(p));
                TopoDS_Edge Iso(Geom_Curve g, double a, double b, TopoDS_Vertex va, TopoDS_Vertex vb)
                {
                    var e = Edge(g, a, b, va, vb);
                    e.Node.Degenerated = va.IsSame(vb) && g.Value((a + b) / 2).Distance(BRep_Tool.Pnt(va)) <= Tol;
                    return e;
                }
                var bottom = Iso(s.VIso(v1), u1, u2, c[0], c[1]);
                var right = Iso(s.UIso(u2), v1, v2, c[1], c[2]);
                var top = s.IsVPeriodic() ? bottom : Iso(s.VIso(v2), u1, u2, c[3], c[2]);
                var left = s.IsUPeriodic() ? right : Iso(s.UIso(u1), v1, v2, c[0], c[3]);
                wires.Add(Wire(new[] { bottom, right, (TopoDS_Edge)top.Reversed(), (TopoDS_Edge)left.Reversed() }));
            }
            var f = Face(s, wires);
            B.NaturalRestriction(f, true);
            return f;
        }

        /// <summary>The edge with its first/last vertex (in its own direction) put on the given vertex (null: kept);
        /// a copy when a vertex changes.</summary>
        internal static TopoDS_Edge ReplaceVertices(TopoDS_Edge e, TopoDS_Vertex first, TopoDS_Vertex last)
        {
            if ((first == null || first.IsSame(TopExp.TopExp.FirstVertex(e))) && (last == null || last.IsSame(TopExp.TopExp.LastVertex(e)))) return e;
            var copy = (TopoDS_Edge)e.EmptyCopied();
            var cs = copy.Oriented(TopAbs_Orientation.TopAbs_FORWARD);
            foreach (var c in e.StandIn_Children(false))
            {
                var to = c.Orientation() == TopAbs_Orientation.TopAbs_FORWARD ? first : c.Orientation() == TopAbs_Orientation.TopAbs_REVERSED ? last : null;
                B.Add(ref cs, to != null ? to.Oriented(c.Orientation()) : c);
            }
            return copy;
        }

        /// <summary>A straight edge from a to b whose ends reuse the listed vertices they meet (new ones are listed).</summary>
        internal static TopoDS_Edge Segment(gp_XYZ a, gp_XYZ b, List<TopoDS_Vertex> shared)
        {
            TopoDS_Vertex V(gp_XYZ p)
            {
                var v = shared.Find(x => BRep_Tool.Pnt(x).XYZ().Subtracted(p).Modulus() <= Tol);
                if (v == null) shared.Add(v = Vertex(new gp_Pnt(p)));
                return v;
            }
            var e = b.Subtracted(a);
            return Edge(new Geom_Line(new gp_Pnt(a), new gp_Dir(e)), 0, e.Modulus(), V(a), V(b));
        }

        /// <summary>A closed wire of straight edges through the corners.</summary>
        internal static TopoDS_Wire Polygon(IList<gp_XYZ> c)
        {
            var shared = new List<TopoDS_Vertex>();
            return Wire(c.Select((p, i) => Segment(p, c[(i + 1) % c.Count], shared)).ToList());
        }

        /// <summary>Vertex points of a wire in walking order.</summary>
        internal static List<gp_Pnt> WirePoints(TopoDS_Wire w)
        {
            var pts = new List<gp_Pnt>();
            for (var ex = new BRepTools.BRepTools_WireExplorer(w); ex.More(); ex.Next())
            {
                var v = ex.CurrentVertex();
                if (v != null && !v.IsNull()) pts.Add(BRep_Tool.Pnt(v));
            }
            return pts;
        }

        /// <summary>Newell normal of a closed polygon (its length is twice the polygon's area).</summary>
        internal static gp_XYZ Newell(IList<gp_Pnt> p)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < p.Count; i++)
            {
                gp_Pnt a = p[i], b = p[(i + 1) % p.Count];
                x += (a.Y() - b.Y()) * (a.Z() + b.Z());
                y += (a.Z() - b.Z()) * (a.X() + b.X());
                z += (a.X() - b.X()) * (a.Y() + b.Y());
            }
            return new gp_XYZ(x, y, z);
        }

        /// <summary>Deep copy of the node tree (shared sub-shapes stay shared); geometry copied when asked.</summary>
        internal static TopoDS_Shape Copy(TopoDS_Shape s, bool copyGeom, bool copyMesh)
        {
            if (s == null || s.IsNull()) return s;
            var nodes = new Dictionary<TopoDS_TShape, TopoDS_TShape>();
            var surfaces = new Dictionary<Geom_Surface, Geom_Surface>();
            Geom_Surface Surf(Geom_Surface g)
            {
                if (g == null || !copyGeom) return g;
                if (!surfaces.TryGetValue(g, out var c)) surfaces[g] = c = (Geom_Surface)g.Copy();
                return c;
            }
            TopoDS_TShape CopyNode(TopoDS_TShape n)
            {
                if (nodes.TryGetValue(n, out var c)) return c;
                nodes[n] = c = new TopoDS_TShape(n.Type);
                TopoDS_Shape.StandIn_CopyData(n, c);
                if (copyGeom)
                {
                    if (n.Pnt != null) c.Pnt = new gp_Pnt(n.Pnt.X(), n.Pnt.Y(), n.Pnt.Z());
                    if (n.Curve != null) c.Curve = (Geom_Curve)n.Curve.Copy();
                    c.Surface = Surf(n.Surface);
                    c.PCurves.Clear();
                    foreach (var kv in n.PCurves) c.PCurves.Add(new KeyValuePair<Geom_Surface, Geom2d_Curve>(Surf(kv.Key), kv.Value));
                }
                if (n.Triangulation != null) c.Triangulation = copyMesh ? new Poly.Poly_Triangulation(n.Triangulation) : null;
                foreach (var ch in n.Children) c.Children.Add(TopoDS_Shape.StandIn_View(CopyNode(ch.Node), ch.Location(), ch.Orientation()));
                return c;
            }
            return TopoDS_Shape.StandIn_View(CopyNode(s.Node), s.Location(), s.Orientation());
        }
    }

    /// <summary>A face on a plane whose wires are polygons of straight edges (without wires it covers its whole
    /// plane): the plane's origin and axes, the normal turned with the face, one closed polygon per wire.</summary>
    internal class StandIn_Planar
    {
        internal TopoDS_Face Face; internal gp_XYZ O, X, Y, N;
        internal readonly List<List<gp_XYZ>> Loops = new List<List<gp_XYZ>>();

        /// <summary>The data of a planar face of straight edges; null for any other shape.</summary>
        internal static StandIn_Planar Of(TopoDS_Shape s)
        {
            if (s == null || s.IsNull() || s.ShapeType() != TopAbs_ShapeEnum.TopAbs_FACE || !(BRep_Tool.Surface(TopoDS.TopoDS.Face(s)) is Geom_Plane pl)) return null;
            var a = pl.Position();
            var r = new StandIn_Planar { Face = TopoDS.TopoDS.Face(s), O = a.Location().XYZ(), X = a.XDirection().XYZ(), Y = a.YDirection().XYZ(), N = a.Direction().XYZ() };
            if (s.Orientation() == TopAbs_Orientation.TopAbs_REVERSED) r.N = r.N.Multiplied(-1);
            for (var w = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_WIRE); w.More(); w.Next())
            {
                var loop = Corners(w.Current(), out bool closed);
                if (loop == null || !closed) return null;
                r.Loops.Add(loop);
            }
            return r;
        }

        /// <summary>The planar faces of straight edges among the shapes' faces.</summary>
        internal static List<StandIn_Planar> Faces(IEnumerable<TopoDS_Shape> shapes) =>
            shapes.Where(s => s != null && !s.IsNull()).SelectMany(s => BRepGProp.BRepGProp.StandIn_All(s, TopAbs_ShapeEnum.TopAbs_FACE)).Select(Of).Where(f => f != null).ToList();

        /// <summary>Corner points of an edge, or of a wire in walking order (the closing point not repeated);
        /// null when an edge is curved.</summary>
        internal static List<gp_XYZ> Corners(TopoDS_Shape s, out bool closed)
        {
            var pts = new List<gp_XYZ>();
            closed = false;
            var ex = new BRepTools.BRepTools_WireExplorer(s.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE ? TopoDS.TopoDS.Wire(s) : StandIn_Make.Wire(new[] { TopoDS.TopoDS.Edge(s) }));
            gp_XYZ end = null;
            for (; ex.More(); ex.Next())
            {
                var p = BRepGProp.BRepGProp.StandIn_EdgePoints(ex.Current());
                if (p.Count > 2) return null;
                if (p.Count < 2) continue;
                var start = BRep_Tool.Pnt(ex.CurrentVertex()).XYZ();
                pts.Add(start);
                end = (p[0].XYZ().Subtracted(start).Modulus() < p[1].XYZ().Subtracted(start).Modulus() ? p[1] : p[0]).XYZ();
            }
            if (end == null) return pts;
            closed = pts.Count > 2 && end.Subtracted(pts[0]).Modulus() <= StandIn_Make.Tol;
            if (!closed) pts.Add(end);
            return pts;
        }

        internal double[] UV(gp_XYZ p) { var d = p.Subtracted(O); return new[] { d.Dot(X), d.Dot(Y) }; }
        /// <summary>The point of the plane nearest to p.</summary>
        internal gp_XYZ Foot(gp_XYZ p) => p.Subtracted(N.Multiplied(p.Subtracted(O).Dot(N)));

        /// <summary>Whether a point of the plane lies inside the polygons (even-odd rule); always inside without any.</summary>
        internal bool Inside(gp_XYZ p)
        {
            if (Loops.Count == 0) return true;
            var q = UV(p);
            bool inside = false;
            foreach (var loop in Loops)
                for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
                {
                    double[] a = UV(loop[i]), b = UV(loop[j]);
                    if ((a[1] > q[1]) != (b[1] > q[1]) && q[0] < a[0] + (q[1] - a[1]) * (b[0] - a[0]) / (b[1] - a[1])) inside = !inside;
                }
            return inside;
        }

        /// <summary>Parameters t at which the line o + t d of the plane crosses the polygons' sides.</summary>
        internal IEnumerable<double> Crossings(gp_XYZ o, gp_XYZ d)
        {
            foreach (var loop in Loops)
                for (int i = 0; i < loop.Count; i++)
                {
                    gp_XYZ a = loop[i], e = loop[(i + 1) % loop.Count].Subtracted(a), ao = a.Subtracted(o);
                    double den = d.Crossed(e).Dot(N);
                    if (Math.Abs(den) <= 1e-12 * e.Modulus() * d.Modulus()) continue;
                    double t = ao.Crossed(e).Dot(N) / den, u = ao.Crossed(d).Dot(N) / den;
                    if (u >= -1e-9 && u <= 1 + 1e-9) yield return t;
                }
        }

        /// <summary>Where the planes of two faces meet, clipped to both faces: the ends of each stretch (none for parallel planes).</summary>
        internal static List<gp_XYZ[]> Meet(StandIn_Planar p, StandIn_Planar q)
        {
            var d = p.N.Crossed(q.N);
            double dd = d.SquareModulus();
            if (dd < 1e-18) return new List<gp_XYZ[]>();
            var o = q.N.Crossed(d).Multiplied(p.O.Dot(p.N)).Added(d.Crossed(p.N).Multiplied(q.O.Dot(q.N))).Divided(dd);
            d = d.Divided(Math.Sqrt(dd));
            var ts = p.Crossings(o, d).Concat(q.Crossings(o, d)).DefaultIfEmpty().ToList();
            return Clip(new[] { p, q }, o, d, ts.Min(), ts.Max()).Select(t => new[] { o.Added(d.Multiplied(t[0])), o.Added(d.Multiplied(t[1])) }).ToList();
        }

        /// <summary>The stretches of [t0, t1] where the line o + t d (lying in the faces' planes) is inside all the faces.</summary>
        internal static List<double[]> Clip(IList<StandIn_Planar> faces, gp_XYZ o, gp_XYZ d, double t0, double t1)
        {
            var ts = faces.SelectMany(f => f.Crossings(o, d)).Where(t => t > t0 && t < t1).Concat(new[] { t0, t1 }).OrderBy(t => t).ToList();
            var r = new List<double[]>();
            for (int i = 0; i + 1 < ts.Count; i++)
            {
                if (ts[i + 1] - ts[i] <= 1e-9 || !faces.All(f => f.Inside(o.Added(d.Multiplied((ts[i] + ts[i + 1]) / 2))))) continue;
                if (r.Count > 0 && ts[i] - r[r.Count - 1][1] <= 1e-9) r[r.Count - 1][1] = ts[i + 1];
                else r.Add(new[] { ts[i], ts[i + 1] });
            }
            return r;
        }
    }

    public partial class BRepBuilderAPI_MakeVertex : BRepBuilderAPI_MakeShape
    {
        public BRepBuilderAPI_MakeVertex(gp_Pnt p) { StandIn_SetResult(StandIn_Make.Vertex(p)); }
        public TopoDS_Vertex Vertex() => (TopoDS_Vertex)Shape();
    }

    public partial class BRepBuilderAPI_MakeEdge : BRepBuilderAPI_MakeShape
    {
        BRepBuilderAPI_EdgeError error = BRepBuilderAPI_EdgeError.BRepBuilderAPI_EdgeDone;

        public BRepBuilderAPI_MakeEdge(Geom_Curve c) : this(c, c.FirstParameter(), c.LastParameter()) { }
        /// <summary>
        /// This stub rejects only infinite parameters and accepts any finite p1 and p2. OpenCASCADE
        /// also reports BRepBuilderAPI_ParameterOutOfRange when a parameter falls outside the
        /// bounds of a non-periodic curve.
        /// </summary>
        public BRepBuilderAPI_MakeEdge(Geom_Curve c, double p1, double p2)
        {
            if (Math.Abs(p1) >= 1e100 || Math.Abs(p2) >= 1e100) { error = BRepBuilderAPI_EdgeError.BRepBuilderAPI_PointWithInfiniteParameter; return; }
            StandIn_SetResult(StandIn_Make.Edge(c, p1, p2));
        }
        public BRepBuilderAPI_MakeEdge(gp_Pnt p1, gp_Pnt p2)
        {
            double d = p1.Distance(p2);
            if (d <= StandIn_Make.Tol) { error = BRepBuilderAPI_EdgeError.BRepBuilderAPI_LineThroughIdenticPoints; return; }
            StandIn_SetResult(StandIn_Make.Edge(new Geom_Line(p1, new gp_Dir(new gp_Vec(p1, p2))), 0, d));
        }
        public BRepBuilderAPI_MakeEdge(TopoDS_Vertex v1, TopoDS_Vertex v2)
        {
            gp_Pnt p1 = BRep_Tool.Pnt(v1), p2 = BRep_Tool.Pnt(v2);
            double d = p1.Distance(p2);
            if (d <= StandIn_Make.Tol) { error = BRepBuilderAPI_EdgeError.BRepBuilderAPI_LineThroughIdenticPoints; return; }
            StandIn_SetResult(StandIn_Make.Edge(new Geom_Line(p1, new gp_Dir(new gp_Vec(p1, p2))), 0, d, v1, v2));
        }
        public BRepBuilderAPI_MakeEdge(gp_Circ c) : this(new Geom_Circle(c), 0, 2 * Math.PI) { }

        /// <summary>An edge lying on a surface through its 2D curve; it has no 3D curve until BRepLib.BuildCurve3d.</summary>
        public BRepBuilderAPI_MakeEdge(Geom2d_Curve c, Geom_Surface s)
        {
            double f = c.FirstParameter(), l = c.LastParameter();
            if (Math.Abs(f) >= 1e100 || Math.Abs(l) >= 1e100) { error = BRepBuilderAPI_EdgeError.BRepBuilderAPI_PointWithInfiniteParameter; return; }
            gp_Pnt2d a = c.Value(f), b = c.Value(l);
            var v1 = StandIn_Make.Vertex(s.Value(a.X(), a.Y()));
            var pl = s.Value(b.X(), b.Y());
            var v2 = pl.Distance(BRep_Tool.Pnt(v1)) <= StandIn_Make.Tol ? v1 : StandIn_Make.Vertex(pl);
            var bb = new BRep_Builder();
            var e = new TopoDS_Edge();
            bb.MakeEdge(ref e);
            bb.UpdateEdge(e, c, s, new TopLoc_Location(), StandIn_Make.Tol);
            bb.Range(e, f, l);
            TopoDS_Shape es = e;
            bb.Add(ref es, v1.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
            bb.Add(ref es, v2.Oriented(TopAbs_Orientation.TopAbs_REVERSED));
            StandIn_SetResult(e);
        }

        public BRepBuilderAPI_EdgeError Error() => error;
        public TopoDS_Edge Edge() => (TopoDS_Edge)Shape();
        public TopoDS_Vertex Vertex1() => TopExp.TopExp.FirstVertex(Edge());
        public TopoDS_Vertex Vertex2() => TopExp.TopExp.LastVertex(Edge());
    }

    /// <summary>Chains edges into a wire; an edge end that meets a wire vertex (within tolerance) is put on that vertex.</summary>
    public partial class BRepBuilderAPI_MakeWire : BRepBuilderAPI_MakeShape
    {
        readonly List<TopoDS_Edge> edges = new List<TopoDS_Edge>();
        BRepBuilderAPI_WireError error = BRepBuilderAPI_WireError.BRepBuilderAPI_EmptyWire;
        TopoDS_Edge lastEdge = new TopoDS_Edge();

        public BRepBuilderAPI_MakeWire() { }
        public BRepBuilderAPI_MakeWire(TopoDS_Edge e1) { Add(e1); }
        public BRepBuilderAPI_MakeWire(TopoDS_Edge e1, TopoDS_Edge e2) { Add(e1); Add(e2); }
        public BRepBuilderAPI_MakeWire(TopoDS_Edge e1, TopoDS_Edge e2, TopoDS_Edge e3) { Add(e1); Add(e2); Add(e3); }
        public BRepBuilderAPI_MakeWire(TopoDS_Edge e1, TopoDS_Edge e2, TopoDS_Edge e3, TopoDS_Edge e4) { Add(e1); Add(e2); Add(e3); Add(e4); }
        public BRepBuilderAPI_MakeWire(TopoDS_Wire w) { Add(w); }
        public BRepBuilderAPI_MakeWire(TopoDS_Wire w, TopoDS_Edge e) { Add(w); Add(e); }

        IEnumerable<TopoDS_Vertex> WireVertices() => edges.SelectMany(e => new[] { TopExp.TopExp.FirstVertex(e), TopExp.TopExp.LastVertex(e) });

        public void Add(TopoDS_Edge e)
        {
            if (error != BRepBuilderAPI_WireError.BRepBuilderAPI_WireDone && error != BRepBuilderAPI_WireError.BRepBuilderAPI_EmptyWire) return;
            if (e == null || e.IsNull()) return;
            if (edges.Count > 0)
            {
                var ends = new[] { TopExp.TopExp.FirstVertex(e), TopExp.TopExp.LastVertex(e) };
                var mapped = new TopoDS_Vertex[2];
                bool connected = false;
                for (int k = 0; k < 2; k++)
                {
                    if (ends[k].IsNull()) continue;
                    var p = BRep_Tool.Pnt(ends[k]);
                    double tol = BRep_Tool.Tolerance(ends[k]);
                    foreach (var v in WireVertices())
                    {
                        if (v.IsNull()) continue;
                        if (v.IsSame(ends[k]) || p.Distance(BRep_Tool.Pnt(v)) <= Math.Max(tol, BRep_Tool.Tolerance(v)) + StandIn_Make.Tol)
                        { mapped[k] = v; connected = true; break; }
                    }
                }
                if (!connected) { error = BRepBuilderAPI_WireError.BRepBuilderAPI_DisconnectedWire; NotDone(); return; }
                e = StandIn_Make.ReplaceVertices(e, mapped[0], mapped[1]);
            }
            if (edges.Count > 0)
            {   // orient the edge to continue the chain from its free end (or to lead into its start)
                TopoDS_Vertex first = TopExp.TopExp.FirstVertex(edges[0], true), last = TopExp.TopExp.LastVertex(edges[edges.Count - 1], true);
                TopoDS_Vertex s = TopExp.TopExp.FirstVertex(e, true), t = TopExp.TopExp.LastVertex(e, true);
                if (!s.IsSame(last) && (t.IsSame(last) || s.IsSame(first) && !t.IsSame(first))) e = (TopoDS_Edge)e.Reversed();
            }
            edges.Add(e);
            lastEdge = e;
            error = BRepBuilderAPI_WireError.BRepBuilderAPI_WireDone;
            StandIn_SetResult(StandIn_Make.Wire(edges));
        }

        public void Add(TopoDS_Wire w)
        {
            for (var ex = new BRepTools.BRepTools_WireExplorer(w); ex.More(); ex.Next()) Add(ex.Current());
        }
        public void Add(TopTools_ListOfShape l) { foreach (var s in l) Add(TopoDS.TopoDS.Edge(s)); }

        public BRepBuilderAPI_WireError Error() => error;
        public TopoDS_Wire Wire() => (TopoDS_Wire)Shape();
        public TopoDS_Edge Edge() => lastEdge;
    }

    public partial class BRepBuilderAPI_MakeFace : BRepBuilderAPI_MakeShape
    {
        BRepBuilderAPI_FaceError error = BRepBuilderAPI_FaceError.BRepBuilderAPI_NoFace;

        void SetFace(TopoDS_Face f) { error = BRepBuilderAPI_FaceError.BRepBuilderAPI_FaceDone; StandIn_SetResult(f); }

        public BRepBuilderAPI_MakeFace() { }
        /// <summary>
        /// This stub ignores tolDegen and builds every face from the surface's four iso curves.
        /// OpenCASCADE uses tolDegen to decide which boundary edges are degenerated; here an iso
        /// counts as degenerated only when its ends share a vertex and its midpoint lies within the
        /// fixed tolerance.
        /// </summary>
        public BRepBuilderAPI_MakeFace(Geom_Surface s, double tolDegen) { SetFace(StandIn_Make.NaturalFace(s)); }
        /// <summary>
        /// This stub ignores the inside flag and adds the wire with the orientation it is given.
        /// When the flag is true, OpenCASCADE checks the orientation and reverses the face if the
        /// wire would otherwise bound an infinite area.
        /// </summary>
        public BRepBuilderAPI_MakeFace(Geom_Surface s, TopoDS_Wire w, bool inside = true) { SetFace(StandIn_Make.Face(s, new[] { w })); }
        public BRepBuilderAPI_MakeFace(gp_Pln p) { SetFace(StandIn_Make.Face(new Geom_Plane(p.Location(), p.Axis().Direction()), new TopoDS_Wire[0])); }
        public BRepBuilderAPI_MakeFace(gp_Sphere s) { SetFace(StandIn_Make.Face(new Geom_SphericalSurface(s), new TopoDS_Wire[0])); }
        public BRepBuilderAPI_MakeFace(TopoDS_Face f) { SetFace(f); }
        public BRepBuilderAPI_MakeFace(TopoDS_Face f, TopoDS_Wire w) { SetFace(f); Add(w); }

        /// <summary>A planar face through the wire's vertices; not done when they are not in one plane.</summary>
        public BRepBuilderAPI_MakeFace(TopoDS_Wire w, bool onlyPlane = false)
        {
            var pts = StandIn_Make.WirePoints(w);
            var n = StandIn_Make.Newell(pts);
            if (pts.Count < 3 || n.Modulus() <= 1e-12) { error = BRepBuilderAPI_FaceError.BRepBuilderAPI_NotPlanar; return; }
            var dir = new gp_Dir(n);
            var o = pts[0];
            double tol = Math.Max(1e-6, pts.Max(p => p.Distance(o)) * 1e-9);
            if (pts.Any(p => Math.Abs(new gp_Vec(o, p).Dot(new gp_Vec(dir))) > tol)) { error = BRepBuilderAPI_FaceError.BRepBuilderAPI_NotPlanar; return; }
            SetFace(StandIn_Make.Face(new Geom_Plane(o, dir), new[] { w }));
        }

        public void Add(TopoDS_Wire w)
        {
            if (myShape.IsNull()) return;
            TopoDS_Shape f = myShape;
            new BRep_Builder().Add(ref f, w);
            Done();
        }

        public BRepBuilderAPI_FaceError Error() => error;
        public TopoDS_Face Face() => (TopoDS_Face)Shape();
    }

    public partial class BRepBuilderAPI_MakeShell : BRepBuilderAPI_MakeShape
    {
        /// <summary>
        /// This stub ignores the segment flag and always makes one face. In OpenCASCADE, passing
        /// true cuts the surface at its continuity breaks into several faces.
        /// </summary>
        public BRepBuilderAPI_MakeShell(Geom_Surface s, bool segment = false)
        {
            var sh = new TopoDS_Shell();
            var b = new BRep_Builder();
            b.MakeShell(ref sh);
            TopoDS_Shape ss = sh;
            b.Add(ref ss, StandIn_Make.NaturalFace(s));
            StandIn_SetResult(sh);
        }
        public TopoDS_Shell Shell() => (TopoDS_Shell)Shape();
    }

    public partial class BRepBuilderAPI_MakeSolid : BRepBuilderAPI_MakeShape
    {
        public BRepBuilderAPI_MakeSolid()
        {
            var so = new TopoDS_Solid();
            new BRep_Builder().MakeSolid(ref so);
            StandIn_SetResult(so);
        }
        public BRepBuilderAPI_MakeSolid(TopoDS_Shell s) : this() { Add(s); }
        public void Add(TopoDS_Shell s) { TopoDS_Shape so = myShape; new BRep_Builder().Add(ref so, s); }
        public TopoDS_Solid Solid() => (TopoDS_Solid)Shape();
    }

    public partial class BRepBuilderAPI_ModifyShape : BRepBuilderAPI_MakeShape
    {
        protected TopoDS_Shape myInitial;
        public virtual TopoDS_Shape ModifiedShape(TopoDS_Shape s) => s;
    }

    /// <summary>Places the shape by its location (the geometry stays as held; BRep_Tool applies the location).</summary>
    public partial class BRepBuilderAPI_Transform : BRepBuilderAPI_ModifyShape
    {
        TopLoc_Location loc = new TopLoc_Location();
        public BRepBuilderAPI_Transform(gp_Trsf t) { loc = new TopLoc_Location(t); }
        public BRepBuilderAPI_Transform(TopoDS_Shape s, gp_Trsf t, bool copy = false) : this(t) { Perform(s, copy); }
        public void Perform(TopoDS_Shape s, bool copy = false)
        {
            myInitial = s;
            var src = copy ? StandIn_Make.Copy(s, true, false) : s;
            // This stub always places the result through its location, even when the
            // transformation scales or mirrors, and with copy it copies the nodes but still only
            // applies the location. OpenCASCADE rebuilds the geometry in those cases, so here
            // BRep_Tool has to apply a scaled location when the geometry is read.
            StandIn_SetResult(src.Moved(loc));
        }
        public override TopoDS_Shape ModifiedShape(TopoDS_Shape s) => s.Moved(loc);
        /// <summary>
        /// This stub gives the moved shape for any argument, including shapes that are not part of
        /// the input. OpenCASCADE returns the history of sub-shapes of the initial shape only.
        /// </summary>
        public override TopTools_ListOfShape Modified(TopoDS_Shape s) { var l = new TopTools_ListOfShape(); l.Append(s.Moved(loc)); return l; }
    }

    /// <summary>
    /// General (affine) transformation of a copy: vertex points move, curves become B-splines whose poles move,
    /// planes are carried through their held point and axes, other surfaces become B-splines whose poles move
    /// (an unbounded one stays as it is).
    /// </summary>
    public partial class BRepBuilderAPI_GTransform : BRepBuilderAPI_ModifyShape
    {
        public BRepBuilderAPI_GTransform(TopoDS_Shape s, gp_GTrsf t, bool copy = false)
        {
            myInitial = s;
            var c = StandIn_Make.Copy(s, true, false);
            var locs = new Dictionary<TopoDS_TShape, gp_Trsf>(); var surfaces = new Dictionary<Geom_Surface, Geom_Surface>();
            void Walk(TopoDS_Shape v, gp_Trsf acc)
            {   // each node's geometry is mapped in its own placement: location, transformation, location undone
                var l = v.Location().IsIdentity() ? acc : acc.Multiplied(v.Location().Transformation());
                if (locs.ContainsKey(v.Node)) return;
                locs[v.Node] = l;
                foreach (var ch in v.Node.Children) Walk(ch, l);
            }
            if (c != null && !c.IsNull()) Walk(c, new gp_Trsf());
            foreach (var kv in locs)
            {
                var n = kv.Key; var l = kv.Value; var back = l.Inverted();
                gp_XYZ Map(gp_XYZ p) { var q = l.Apply(p); t.Transforms(q); return back.Apply(q); }
                double[] MapP(double[] p) => StandIn_Geom.P(Map(StandIn_Geom.X(p)));
                if (n.Pnt != null) n.Pnt = new gp_Pnt(Map(n.Pnt.XYZ()));
                if (n.Curve != null)
                {
                    var b = GeomConvert.GeomConvert.CurveToBSplineCurve(new Geom_TrimmedCurve(n.Curve, n.First, n.Last));
                    b.s.poles = b.s.poles.Select(MapP).ToArray();
                    n.Curve = b; n.First = b.FirstParameter(); n.Last = b.LastParameter();
                }
                if (n.Surface != null && !surfaces.ContainsKey(n.Surface)) surfaces[n.Surface] = StandIn_Map(n.Surface, Map, MapP);
            }
            foreach (var n in locs.Keys)
            {
                if (n.Surface != null) n.Surface = surfaces[n.Surface];
                for (int i = 0; i < n.PCurves.Count; i++)
                    if (surfaces.TryGetValue(n.PCurves[i].Key, out var m)) n.PCurves[i] = new KeyValuePair<Geom_Surface, Geom2d_Curve>(m, n.PCurves[i].Value);
            }
            StandIn_SetResult(c);
        }

        static Geom_Surface StandIn_Map(Geom_Surface g, Func<gp_XYZ, gp_XYZ> map, Func<double[], double[]> mapP)
        {
            if (g is Geom_Plane pl)
            {
                gp_XYZ o = map(pl.o), x = map(pl.o.Added(pl.x)).Subtracted(o), y = map(pl.o.Added(pl.y)).Subtracted(o);
                return new Geom_Plane(new gp_Ax3(new gp_Pnt(o), new gp_Dir(x.Crossed(y)), new gp_Dir(x)));
            }
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0; g.Bounds(ref u1, ref u2, ref v1, ref v2);
            if (new[] { u1, u2, v1, v2 }.Any(b => Math.Abs(b) >= StandIn_Geom.Inf)) return g;
            var bs = GeomConvert.GeomConvert.SurfaceToBSplineSurface(g);
            for (int i = 0; i < bs.NbUPoles(); i++) for (int j = 0; j < bs.NbVPoles(); j++) bs.poles[i, j] = mapP(bs.poles[i, j]);
            return bs;
        }
    }

    /// <summary>NURBS conversion: not rebuilt, the result is the input shape.</summary>
    public partial class BRepBuilderAPI_NurbsConvert : BRepBuilderAPI_ModifyShape
    {
        public BRepBuilderAPI_NurbsConvert() { }
        public BRepBuilderAPI_NurbsConvert(TopoDS_Shape s, bool copy = false) { Perform(s, copy); }
        /// <summary>
        /// The copy argument has no effect in this stub.
        /// </summary>
        public void Perform(TopoDS_Shape s, bool copy = false) { myInitial = s; StandIn_SetResult(s); }
    }

    public partial class BRepBuilderAPI_Copy : BRepBuilderAPI_ModifyShape
    {
        public BRepBuilderAPI_Copy() { }
        public BRepBuilderAPI_Copy(TopoDS_Shape s, bool copyGeom = true, bool copyMesh = false) { Perform(s, copyGeom, copyMesh); }
        /// <summary>
        /// Unlike the other builders here, the copy keeps no history. Modified and IsDeleted come
        /// from the base class, so they return an empty list and false, whereas OpenCASCADE maps
        /// each sub-shape of the original to its copy.
        /// </summary>
        public void Perform(TopoDS_Shape s, bool copyGeom = true, bool copyMesh = false) { myInitial = s; StandIn_SetResult(StandIn_Make.Copy(s, copyGeom, copyMesh)); }
    }
}
