// Stand-in for OpenCASCADE's BRepExtrema package (.NET binding): no extrema algorithm; the one
// solution is the nearest pair among the shapes' vertices and points sampled on their edge curves.
using System.Collections.Generic;
using BRep;
using gp;
using TopAbs;
using TopExp;
using TopoDS;

namespace BRepExtrema
{
    public enum BRepExtrema_SupportType { BRepExtrema_IsVertex, BRepExtrema_IsOnEdge, BRepExtrema_IsInFace }

    /// <summary>A candidate point held by a shape: where it is and what it lies on.</summary>
    internal class StandIn_Sample
    {
        internal gp_Pnt P; internal BRepExtrema_SupportType Type; internal TopoDS_Shape Support; internal double Param;
        const int N = 32;

        /// <summary>The params/points of an edge's curve at N+1 even steps (none when it holds no curve).</summary>
        internal static List<StandIn_Sample> OnEdge(TopoDS_Edge e, bool withEnds)
        {
            var r = new List<StandIn_Sample>();
            double f = 0, l = 0;
            var c = BRep_Tool.Curve(e, ref f, ref l);
            if (c == null) return r;
            for (int i = withEnds ? 0 : 1; i <= (withEnds ? N : N - 1); i++)
            {
                double u = f + (l - f) * i / N;
                r.Add(new StandIn_Sample { P = c.Value(u), Type = BRepExtrema_SupportType.BRepExtrema_IsOnEdge, Support = e, Param = u });
            }
            return r;
        }

        internal static List<StandIn_Sample> Of(TopoDS_Shape s)
        {
            var r = new List<StandIn_Sample>();
            if (s == null || s.IsNull()) return r;
            for (var x = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_VERTEX); x.More(); x.Next())
                r.Add(new StandIn_Sample { P = BRep_Tool.Pnt(TopoDS.TopoDS.Vertex(x.Current())), Type = BRepExtrema_SupportType.BRepExtrema_IsVertex, Support = x.Current() });
            for (var x = new TopExp_Explorer(s, TopAbs_ShapeEnum.TopAbs_EDGE); x.More(); x.Next())
                r.AddRange(OnEdge(TopoDS.TopoDS.Edge(x.Current()), false));
            return r;
        }

        /// <summary>The nearest pair (null when either side holds no point).</summary>
        internal static StandIn_Sample[] Nearest(List<StandIn_Sample> a, List<StandIn_Sample> b)
        {
            StandIn_Sample[] best = null; double d = double.MaxValue;
            foreach (var p in a) foreach (var q in b)
                {
                    double dd = p.P.SquareDistance(q.P);
                    if (dd < d) { d = dd; best = new[] { p, q }; }
                }
            return best;
        }
    }

    public partial class BRepExtrema_DistShapeShape : Standard.Standard_Transient
    {
        TopoDS_Shape s1, s2;
        StandIn_Sample[] sol;
        double deflection = 1e-7;
        bool multiThread;

        public BRepExtrema_DistShapeShape() { }
        public BRepExtrema_DistShapeShape(TopoDS_Shape shape1, TopoDS_Shape shape2) { s1 = shape1; s2 = shape2; Perform(); }

        public void LoadS1(TopoDS_Shape s) => s1 = s;
        public void LoadS2(TopoDS_Shape s) => s2 = s;
        public void SetDeflection(double d) => deflection = d;
        public void SetMultiThread(bool b) => multiThread = b;

        public bool Perform()
        {
            sol = StandIn_Sample.Nearest(StandIn_Sample.Of(s1), StandIn_Sample.Of(s2));
            return IsDone();
        }

        public bool IsDone() => sol != null;
        public double Value() => sol == null ? 0 : sol[0].P.Distance(sol[1].P);
        public gp_Pnt PointOnShape1(int n) => sol[0].P;
        public gp_Pnt PointOnShape2(int n) => sol[1].P;
        public BRepExtrema_SupportType SupportTypeShape1(int n) => sol[0].Type;
        public BRepExtrema_SupportType SupportTypeShape2(int n) => sol[1].Type;
        public TopoDS_Shape SupportOnShape1(int n) => sol[0].Support;
        public TopoDS_Shape SupportOnShape2(int n) => sol[1].Support;
        public void ParOnEdgeS1(int n, ref double t) => t = sol[0].Param;
        public void ParOnEdgeS2(int n, ref double t) => t = sol[1].Param;
        // solutions never lie inside a face here: u, v are left as given
        public void ParOnFaceS1(int n, ref double u, ref double v) { }
        public void ParOnFaceS2(int n, ref double u, ref double v) { }
    }

    public partial class BRepExtrema_ExtCC : Standard.Standard_Transient
    {
        readonly StandIn_Sample[] sol;

        public BRepExtrema_ExtCC(TopoDS_Edge e1, TopoDS_Edge e2) =>
            sol = StandIn_Sample.Nearest(StandIn_Sample.OnEdge(e1, true), StandIn_Sample.OnEdge(e2, true));

        public bool IsDone() => sol != null;
        public bool IsParallel() => false;
        public int NbExt() => sol == null ? 0 : 1;
        public double SquareDistance(int n) => sol[0].P.SquareDistance(sol[1].P);
        public gp_Pnt PointOnE1(int n) => sol[0].P;
        public gp_Pnt PointOnE2(int n) => sol[1].P;
        public double ParameterOnE1(int n) => sol[0].Param;
        public double ParameterOnE2(int n) => sol[1].Param;
    }
}
