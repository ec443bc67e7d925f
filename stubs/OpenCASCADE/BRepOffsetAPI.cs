// Stand-in for OpenCASCADE's BRepOffsetAPI package (.NET binding): no offset, pipe or filling is
// computed. Each reports done and hands back its input shapes (the one shape, or a compound). The
// projection onto a planar face of straight edges drops the ends of straight edges onto its plane
// and clips the segments to the face; other edges, and other supports, are handed back as given.
using System.Collections.Generic;
using BOPAlgo;
using BRepBuilderAPI;
using BRepFill;
using GeomAbs;
using gp;
using TopAbs;
using TopExp;
using TopoDS;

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
        public void AddWire(TopoDS_Wire w) => wires.Add(w);
        public void Perform(double off) { offset = off; Build(); }
        public override void Build() => StandIn_SetResult(StandIn_Result.Compound(wires));
    }

    public partial class BRepOffsetAPI_MakePipeShell : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Wire spine;
        readonly List<TopoDS_Shape> profiles = new List<TopoDS_Shape>();
        TopoDS_Wire auxSpine;
        bool curvilinearEquivalence;
        BRepFill_TypeOfContact contact;

        public BRepOffsetAPI_MakePipeShell(TopoDS_Wire spine) { this.spine = spine; }
        public void SetMode(TopoDS_Wire aux, bool curvilinear, BRepFill_TypeOfContact keepContact) { auxSpine = aux; curvilinearEquivalence = curvilinear; contact = keepContact; }
        public void Add(TopoDS_Shape profile, bool withContact, bool withCorrection) => profiles.Add(profile);
        public bool IsReady() => profiles.Count > 0;
        public override void Build() => StandIn_SetResult(StandIn_Result.Compound(profiles));
        public BRepBuilderAPI_PipeError GetStatus() => IsDone() ? BRepBuilderAPI_PipeError.BRepBuilderAPI_PipeDone : BRepBuilderAPI_PipeError.BRepBuilderAPI_PipeNotDone;
        /// <summary>Reports done; the result is left as it is.</summary>
        public bool MakeSolid() => IsDone();
    }

    public partial class BRepOffsetAPI_MakeFilling : BRepBuilderAPI_MakeShape
    {
        readonly List<TopoDS_Shape> inputs = new List<TopoDS_Shape>();
        readonly List<gp_Pnt> points = new List<gp_Pnt>();

        public BRepOffsetAPI_MakeFilling(int degree = 3, double nbPtsOnCur = 15, int nbIter = 2, bool anisotropie = false,
            double tol2d = 1e-5, double tol3d = 1e-4, double tolAng = 1e-2, double tolCurv = 0.1, int maxDeg = 8, int maxSegments = 9) { }
        public void LoadInitSurface(TopoDS_Face f) => inputs.Insert(0, f);
        public int Add(TopoDS_Edge e, GeomAbs_Shape order, bool isBound) { inputs.Add(e); return inputs.Count; }
        public int Add(TopoDS_Edge e, TopoDS_Face support, GeomAbs_Shape order, bool isBound) { inputs.Add(e); return inputs.Count; }
        public int Add(gp_Pnt p) { points.Add(p); return points.Count; }
        public override void Build() => StandIn_SetResult(StandIn_Result.Compound(inputs));
        public double G0Error() => 0;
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
