// Stand-in for OpenCASCADE's BRepExtrema package (.NET binding): no extrema algorithm; the one
// solution is the nearest pair among the shapes' vertices, points sampled on their edge curves and,
// inside their planar faces of straight edges, the feet of the other shape's points. Two straight
// edges are parallel when their directions are.
using System.Collections.Generic;
using System.Linq;
using BRep;
using BRepBuilderAPI;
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
        internal gp_Pnt P; internal BRepExtrema_SupportType Type; internal TopoDS_Shape Support; internal double Param, V;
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

        /// <summary>Pairs (foot, point): the feet of the points on the shape's planar faces that fall inside them (Param, V: the plane's u, v).</summary>
        internal static IEnumerable<StandIn_Sample[]> InFaces(TopoDS_Shape s, List<StandIn_Sample> points)
        {
            foreach (var f in StandIn_Planar.Faces(new[] { s }))
                foreach (var q in points)
                {
                    var foot = f.Foot(q.P.XYZ());
                    if (!f.Inside(foot)) continue;
                    var uv = f.UV(foot);
                    yield return new[] { new StandIn_Sample { P = new gp_Pnt(foot), Type = BRepExtrema_SupportType.BRepExtrema_IsInFace, Support = f.Face, Param = uv[0], V = uv[1] }, q };
                }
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
            List<StandIn_Sample> a = StandIn_Sample.Of(s1), b = StandIn_Sample.Of(s2);
            sol = new[] { StandIn_Sample.Nearest(a, b) }.Concat(StandIn_Sample.InFaces(s1, b)).Concat(StandIn_Sample.InFaces(s2, a).Select(x => new[] { x[1], x[0] }))
                .Where(x => x != null).OrderBy(x => x[0].P.SquareDistance(x[1].P)).FirstOrDefault();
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
        public void ParOnFaceS1(int n, ref double u, ref double v) { u = sol[0].Param; v = sol[0].V; }
        public void ParOnFaceS2(int n, ref double u, ref double v) { u = sol[1].Param; v = sol[1].V; }
    }

    public partial class BRepExtrema_ExtCC : Standard.Standard_Transient
    {
        readonly StandIn_Sample[] sol;
        readonly TopoDS_Edge e1, e2;

        public BRepExtrema_ExtCC(TopoDS_Edge e1, TopoDS_Edge e2)
        {
            this.e1 = e1; this.e2 = e2;
            sol = StandIn_Sample.Nearest(StandIn_Sample.OnEdge(e1, true), StandIn_Sample.OnEdge(e2, true));
        }

        public bool IsDone() => sol != null;
        /// <summary>True for two straight edges whose directions are parallel.</summary>
        public bool IsParallel()
        {
            var d = new[] { e1, e2 }.Select(BRepGProp.BRepGProp.StandIn_EdgePoints).Where(p => p.Count == 2).Select(p => p[1].XYZ().Subtracted(p[0].XYZ())).ToList();
            return d.Count == 2 && d[0].Crossed(d[1]).Modulus() <= 1e-9 * d[0].Modulus() * d[1].Modulus();
        }
        public int NbExt() => sol == null ? 0 : 1;
        public double SquareDistance(int n) => sol[0].P.SquareDistance(sol[1].P);
        public gp_Pnt PointOnE1(int n) => sol[0].P;
        public gp_Pnt PointOnE2(int n) => sol[1].P;
        public double ParameterOnE1(int n) => sol[0].Param;
        public double ParameterOnE2(int n) => sol[1].Param;
    }
}
