// Stand-in for OpenCASCADE's BRepOffsetAPI package (.NET binding): no offset, pipe or projection is
// computed. Each reports done and hands back its input shapes (the one shape, or a compound); a filling
// bounded by a closed planar chain of edges is the planar face they bound.
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRep;
using BRepBuilderAPI;
using BRepFill;
using Geom;
using GeomAbs;
using gp;
using ShapeAnalysis;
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

    /// <summary>Bound edges that chain into a closed planar wire give the planar face they bound (G0Error: the
    /// farthest point constraint from its plane); otherwise the inputs as they are.</summary>
    public partial class BRepOffsetAPI_MakeFilling : BRepBuilderAPI_MakeShape
    {
        readonly List<TopoDS_Shape> inputs = new List<TopoDS_Shape>();
        readonly List<TopoDS_Edge> bounds = new List<TopoDS_Edge>();
        readonly List<gp_Pnt> points = new List<gp_Pnt>();
        readonly double tol3d;
        double g0;

        public BRepOffsetAPI_MakeFilling(int degree = 3, double nbPtsOnCur = 15, int nbIter = 2, bool anisotropie = false,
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
        public override void Build() => StandIn_SetResult(StandIn_Result.Compound(projected));
        public TopoDS_Shape Projection() => Shape();
    }
}
