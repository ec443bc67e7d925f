// Stand-in for OpenCASCADE's BRepOffsetAPI package (.NET binding): the offset of a closed planar
// polygon of straight edges moves each edge in the plane and joins them (arcs or crossing points); the
// pipe shell joins copies of a profile wire along the spine's points; a filling bounded by a closed
// planar chain of edges is the planar face they bound; the projection onto a planar face of straight
// edges drops the ends of straight edges onto its plane and clips the segments to the face. Other
// offsets, pipes and fillings are not computed: each reports done and hands back its input shapes (the
// one shape, or a compound); other projected edges and supports are handed back as given.
using System;
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRep;
using BRepTools;
using BRepBuilderAPI;
using BRepFill;
using Geom;
using GeomAbs;
using gp;
using ShapeAnalysis;
using TopAbs;
using TopExp;
using TopoDS;
using TopTools;

namespace BRepOffsetAPI
{
    public partial class BRepOffsetAPI_MakeOffset : BRepBuilderAPI_MakeShape
    {
        readonly List<TopoDS_Shape> wires = new List<TopoDS_Shape>();
        TopoDS_Face face;
        GeomAbs_JoinType join;
        bool isOpen;
        double offset;

        public BRepOffsetAPI_MakeOffset() { }
        public void Init(GeomAbs_JoinType j, bool open) { join = j; isOpen = open; }
        public void Init(TopoDS_Face f, GeomAbs_JoinType j, bool open) { face = f; Init(j, open); }
        readonly List<KeyValuePair<TopoDS_Shape, TopoDS_Shape>> generated = new List<KeyValuePair<TopoDS_Shape, TopoDS_Shape>>();
        public void AddWire(TopoDS_Wire w) => wires.Add(w);
        public void Perform(double off) { offset = off; Build(); }
        public override void Build()
        {
            generated.Clear();
            StandIn_SetResult((wires.Count == 1 ? StandIn_Offset((TopoDS_Wire)wires[0]) : null) ?? StandIn_Result.Compound(wires));
        }
        /// <summary>An input edge generates its offset edge, an input vertex the arc joining there.</summary>
        public override TopTools_ListOfShape Generated(TopoDS_Shape s) => StandIn_Result.ToListOfShape(generated.Where(g => g.Key.IsSame(s)).Select(g => g.Value));

        /// <summary>
        /// A closed planar polygon of straight edges: each edge moved by the offset along its normal in the plane
        /// (outwards when positive); where the moved edges part, an arc about the vertex joins them (arc join),
        /// elsewhere they meet where their lines cross. Null for any other wire.
        /// </summary>
        TopoDS_Wire StandIn_Offset(TopoDS_Wire w)
        {
            var edges = new List<TopoDS_Edge>(); var verts = new List<TopoDS_Vertex>();
            for (var ex = new BRepTools_WireExplorer(w); ex.More(); ex.Next()) { edges.Add(ex.Current()); verts.Add(ex.CurrentVertex()); }
            double f = 0, l = 0; int n = edges.Count;
            if (n < 3 || !BRep_Tool.IsClosed(w) || edges.Any(e => GeomAdaptor.GeomAdaptor_Curve.StandIn_CurveType(BRep_Tool.Curve(e, ref f, ref l)) != GeomAbs_CurveType.GeomAbs_Line)
                || new BRepBuilderAPI_MakeFace(w).Error() != BRepBuilderAPI_FaceError.BRepBuilderAPI_FaceDone) return null;
            var p = verts.Select(v => BRep_Tool.Pnt(v).XYZ()).ToArray();
            var nrm = StandIn_Make.Newell(verts.Select(BRep_Tool.Pnt).ToList()); nrm = nrm.Divided(nrm.Modulus());
            var dir = Enumerable.Range(0, n).Select(i => { var d = p[(i + 1) % n].Subtracted(p[i]); return d.Divided(d.Modulus()); }).ToArray();
            var side = dir.Select(d => d.Crossed(nrm)).ToArray();
            gp_XYZ At(int i, int e) => p[i].Added(side[e].Multiplied(offset));
            var start = new gp_XYZ[n]; var end = new gp_XYZ[n]; var arc = new bool[n];
            for (int i = 0; i < n; i++)
            {
                int h = (i + n - 1) % n; double cos = dir[h].Dot(dir[i]);
                arc[i] = join == GeomAbs_JoinType.GeomAbs_Arc && offset * dir[h].Crossed(dir[i]).Dot(nrm) > 1e-12 || 1 + cos <= 1e-9;
                if (arc[i]) { end[h] = At(i, h); start[i] = At(i, i); }
                else end[h] = start[i] = p[i].Added(side[h].Added(side[i]).Multiplied(offset / (1 + cos)));
            }
            var vs = start.Select(x => StandIn_Make.Vertex(new gp_Pnt(x))).ToArray();
            var ve = Enumerable.Range(0, n).Select(i => arc[(i + 1) % n] ? StandIn_Make.Vertex(new gp_Pnt(end[i])) : vs[(i + 1) % n]).ToArray();
            var result = new List<TopoDS_Edge>();
            for (int i = 0, j = 1; i < n; i++, j = (i + 1) % n)
            {
                var e = StandIn_Make.Edge(new Geom_Line(new gp_Pnt(start[i]), new gp_Dir(dir[i])), 0, end[i].Subtracted(start[i]).Dot(dir[i]), vs[i], ve[i]);
                result.Add(e); generated.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Shape>(edges[i], e));
                if (!arc[j]) continue;
                double sign = Math.Sign(offset), angle = Math.Acos(Math.Max(-1, Math.Min(1, side[i].Dot(side[j]))));
                var a = StandIn_Make.Edge(new Geom_Circle(new gp_Ax2(new gp_Pnt(p[j]), new gp_Dir(nrm.Multiplied(sign)), new gp_Dir(side[i].Multiplied(sign))), Math.Abs(offset)), 0, angle, ve[i], vs[j]);
                result.Add(a); generated.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Shape>(verts[j], a));
            }
            return StandIn_Make.Wire(result);
        }
    }

    /// <summary>
    /// Sweeps the first profile wire along the spine's points: at each point a copy of the profile, turned as the spine
    /// turns from its start and moved there; each profile edge gives one ruled face through its copies. Other profiles
    /// (a vertex) give the compound of the profiles.
    /// </summary>
    public partial class BRepOffsetAPI_MakePipeShell : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Wire spine;
        readonly List<TopoDS_Shape> profiles = new List<TopoDS_Shape>();
        TopoDS_Wire auxSpine;
        bool curvilinearEquivalence;
        BRepFill_TypeOfContact contact;
        readonly List<TopoDS_Face> faces = new List<TopoDS_Face>();
        gp_Trsf last;

        public BRepOffsetAPI_MakePipeShell(TopoDS_Wire spine) { this.spine = spine; }
        public void SetMode(TopoDS_Wire aux, bool curvilinear, BRepFill_TypeOfContact keepContact) { auxSpine = aux; curvilinearEquivalence = curvilinear; contact = keepContact; }
        public void Add(TopoDS_Shape profile, bool withContact, bool withCorrection) => profiles.Add(profile);
        public bool IsReady() => profiles.Count > 0;
        public override void Build()
        {
            faces.Clear();
            var path = StandIn_Path(spine);
            if (profiles.Count == 0 || profiles[0].ShapeType() != TopAbs_ShapeEnum.TopAbs_WIRE || path.Count < 2) { StandIn_SetResult(StandIn_Result.Compound(profiles)); return; }
            var frames = StandIn_Frames(path);
            last = frames[frames.Count - 1];
            var u = StandIn_Geom.Normalized(StandIn_Geom.Params(path.Select(StandIn_Geom.P).ToArray(), 0));
            for (var ex = new BRepTools_WireExplorer((TopoDS_Wire)profiles[0]); ex.More(); ex.Next())
            {
                var q = BRepGProp.BRepGProp.StandIn_EdgePoints(ex.Current());
                if (q.Count < 2) continue;
                var g = new double[frames.Count, q.Count][];
                for (int i = 0; i < frames.Count; i++) for (int j = 0; j < q.Count; j++) g[i, j] = StandIn_Geom.P(frames[i].Apply(q[j].XYZ()));
                faces.Add(StandIn_Make.NaturalFace(Geom_BSplineSurface.StandIn_Linear(g, u, StandIn_Geom.Uniform(0, 1, q.Count))));
            }
            StandIn_SetResult(BRepPrimAPI.StandIn_Prim.Shell(faces));
        }

        /// <summary>The spine's points in walking order (its vertices, and points along its curved edges).</summary>
        static List<gp_Pnt> StandIn_Path(TopoDS_Wire w)
        {
            var pts = new List<gp_Pnt>();
            for (var ex = new BRepTools_WireExplorer(w); ex.More(); ex.Next())
                foreach (var p in BRepGProp.BRepGProp.StandIn_EdgePoints(ex.Current()))
                    if (pts.Count == 0 || pts[pts.Count - 1].Distance(p) > StandIn_Make.Tol) pts.Add(p);
            return pts;
        }

        /// <summary>At each point: the rotation from the spine's first direction to its direction there (the mean of the
        /// legs around it), about the start point, then the move from the start point to it.</summary>
        static List<gp_Trsf> StandIn_Frames(List<gp_Pnt> p)
        {
            gp_XYZ Leg(int i) { var d = p[i + 1].XYZ().Subtracted(p[i].XYZ()); return d.Divided(d.Modulus()); }
            int n = p.Count; var t0 = Leg(0); var r = new List<gp_Trsf>();
            for (int i = 0; i < n; i++)
            {
                var t = i == 0 ? t0 : i == n - 1 ? Leg(n - 2) : Leg(i - 1).Added(Leg(i));
                gp_XYZ axis = t0.Crossed(t); var rot = new gp_Trsf(); var move = new gp_Trsf();
                if (axis.Modulus() > 1e-12) rot.SetRotation(new gp_Ax1(p[0], new gp_Dir(axis)), Math.Atan2(axis.Modulus(), t0.Dot(t)));
                move.SetTranslation(p[0], p[i]);
                r.Add(move.Multiplied(rot));
            }
            return r;
        }

        public BRepBuilderAPI_PipeError GetStatus() => IsDone() ? BRepBuilderAPI_PipeError.BRepBuilderAPI_PipeDone : BRepBuilderAPI_PipeError.BRepBuilderAPI_PipeNotDone;
        /// <summary>Closes the swept shell of a closed planar profile with the profile's face at both ends; false otherwise.</summary>
        public bool MakeSolid()
        {
            if (!IsDone() || faces.Count == 0 || !BRep_Tool.IsClosed(profiles[0])) return false;
            var cap = new BRepBuilderAPI_MakeFace((TopoDS_Wire)profiles[0]);
            if (!cap.IsDone()) return false;
            StandIn_SetResult(BRepPrimAPI.StandIn_Prim.Solid(faces.Concat(new[] { (TopoDS_Face)cap.Face().Reversed(), (TopoDS_Face)cap.Face().Moved(new TopLoc.TopLoc_Location(last)) })));
            return true;
        }
    }

    /// <summary>Bound edges that chain into a closed planar wire give the planar face they bound (G0Error: the
    /// farthest point constraint from its plane); otherwise the inputs as they are.</summary>
    public partial class BRepOffsetAPI_MakeFilling : BRepBuilderAPI_MakeShape
    {
        readonly List<TopoDS_Shape> inputs = new List<TopoDS_Shape>();
        readonly List<TopoDS_Edge> bounds = new List<TopoDS_Edge>();
        readonly List<gp_Pnt> points = new List<gp_Pnt>();
        readonly double tol3d;
        double g0;

        public BRepOffsetAPI_MakeFilling(int degree = 3, int nbPtsOnCur = 15, int nbIter = 2, bool anisotropie = false,
            double tol2d = 1e-5, double tol3d = 1e-4, double tolAng = 1e-2, double tolCurv = 0.1, int maxDeg = 8, int maxSegments = 9) { this.tol3d = tol3d; }
        public void LoadInitSurface(TopoDS_Face f) => inputs.Insert(0, f);
        public int Add(TopoDS_Edge e, GeomAbs_Shape order, bool isBound) { if (isBound) bounds.Add(e); inputs.Add(e); return inputs.Count; }
        public int Add(TopoDS_Edge e, TopoDS_Face support, GeomAbs_Shape order, bool isBound) => Add(e, order, isBound);
        public int Add(gp_Pnt p) { points.Add(p); return points.Count; }
        public override void Build()
        {
            var wire = ShapeAnalysis_FreeBounds.StandIn_Chain(bounds, tol3d).FirstOrDefault();
            var face = wire != null && wire.Closed() ? new BRepBuilderAPI_MakeFace(wire, true) : null;
            if (face == null || !face.IsDone()) { StandIn_SetResult(StandIn_Result.Compound(inputs)); return; }
            var plane = ((Geom_Plane)BRep_Tool.Surface(face.Face())).Pln();
            g0 = points.Select(plane.Distance).DefaultIfEmpty(0).Max();
            StandIn_SetResult(face.Face());
        }
        public double G0Error() => g0;
    }

    public partial class BRepOffsetAPI_NormalProjection : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Shape support;
        readonly List<TopoDS_Shape> projected = new List<TopoDS_Shape>();
        double maxDistance = -1;

        public BRepOffsetAPI_NormalProjection(TopoDS_Shape s) { support = s; }
        public void Add(TopoDS_Shape s) => projected.Add(s);
        public void SetMaxDistance(double d) => maxDistance = d;
        public void SetParams(double tol3d, double tol2d, GeomAbs_Shape continuity, int maxDegree, int maxSeg) { }
        public TopoDS_Shape Projection() => Shape();

        public override void Build()
        {
            var p = StandIn_Planar.Of(support);
            if (p == null) { StandIn_SetResult(StandIn_Result.Compound(projected)); return; }
            var shared = new List<TopoDS_Vertex>();
            var edges = new List<TopoDS_Shape>();
            foreach (var s in projected)
                for (var x = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_EDGE); x.More(); x.Next())
                {
                    var ends = BRepGProp.BRepGProp.StandIn_EdgePoints(TopoDS.TopoDS.Edge(x.Current()));
                    if (ends.Count != 2) { edges.Add(x.Current()); continue; }
                    gp_XYZ a = p.Foot(ends[0].XYZ()), d = p.Foot(ends[1].XYZ()).Subtracted(a);
                    if (d.Modulus() <= StandIn_Make.Tol || maxDistance >= 0 && (ends[0].XYZ().Subtracted(a).Modulus() > maxDistance || ends[1].XYZ().Subtracted(a.Added(d)).Modulus() > maxDistance)) continue;
                    foreach (var t in StandIn_Planar.Clip(new[] { p }, a, d, 0, 1))
                        edges.Add(StandIn_Make.Segment(a.Added(d.Multiplied(t[0])), a.Added(d.Multiplied(t[1])), shared));
                }
            StandIn_SetResult(StandIn_Result.Compound(edges));
        }
    }
}
