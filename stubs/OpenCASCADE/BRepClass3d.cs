// Stand-in for OpenCASCADE's BRepClass3d package (.NET binding): a point within the tolerance of the
// shape (its edges, its planar faces, the surfaces of its curved faces) is on it; otherwise it is inside
// where the faces' triangles (BRepGProp.StandIn_Triangles) wind around it, else outside.
using System;
using System.Collections.Generic;
using System.Linq;
using BRep;
using BRepBuilderAPI;
using gp;
using Standard;
using TopAbs;
using TopoDS;

namespace BRepClass3d
{
    public partial class BRepClass3d_SClassifier : Standard_Transient
    {
        protected TopAbs_State state = TopAbs_State.TopAbs_UNKNOWN;
        public TopAbs_State State() => state;
    }

    public partial class BRepClass3d_SolidClassifier : BRepClass3d_SClassifier
    {
        public BRepClass3d_SolidClassifier() { }
        public BRepClass3d_SolidClassifier(TopoDS_Shape s, gp_Pnt p, double tol) { Perform(s, p, tol); }

        public void Perform(TopoDS_Shape s, gp_Pnt p, double tol)
        {
            var faces = BRepGProp.BRepGProp.StandIn_All(s, TopAbs_ShapeEnum.TopAbs_FACE).Select(TopoDS.TopoDS.Face).ToList();
            var grids = faces.Select(BRepGProp.BRepGProp.StandIn_Grid).ToList();
            if (On(s, faces.Where((f, i) => grids[i] != null), p.XYZ(), tol)) { state = TopAbs_State.TopAbs_ON; return; }
            // Solid angles of the triangles seen from p (Van Oosterom and Strackee): 4π in all inside, 0 outside.
            double angle = 0;
            foreach (var t in faces.SelectMany((f, i) => grids[i] ?? BRepGProp.BRepGProp.StandIn_Triangles(f)))
            {
                gp_XYZ a = t[0].XYZ().Subtracted(p.XYZ()), b = t[1].XYZ().Subtracted(p.XYZ()), c = t[2].XYZ().Subtracted(p.XYZ());
                double la = a.Modulus(), lb = b.Modulus(), lc = c.Modulus();
                angle += 2 * Math.Atan2(a.Dot(b.Crossed(c)), la * lb * lc + a.Dot(b) * lc + a.Dot(c) * lb + b.Dot(c) * la);
            }
            state = Math.Abs(angle) > 2 * Math.PI ? TopAbs_State.TopAbs_IN : TopAbs_State.TopAbs_OUT;
        }

        /// <summary>Whether p lies within tol of an edge's polyline, inside a planar face of straight edges, or on the surface of a curved face.</summary>
        static bool On(TopoDS_Shape s, IEnumerable<TopoDS_Face> curved, gp_XYZ p, double tol)
        {
            foreach (var e in BRepGProp.BRepGProp.StandIn_All(s, TopAbs_ShapeEnum.TopAbs_EDGE))
            {
                var q = BRepGProp.BRepGProp.StandIn_EdgePoints(TopoDS.TopoDS.Edge(e)).Select(x => x.XYZ()).ToList();
                for (int i = 1; i < q.Count; i++)
                {
                    var d = q[i].Subtracted(q[i - 1]);
                    double len = d.SquareModulus(), k = len > 0 ? Math.Max(0, Math.Min(1, p.Subtracted(q[i - 1]).Dot(d) / len)) : 0;
                    if (q[i - 1].Added(d.Multiplied(k)).Subtracted(p).Modulus() <= tol) return true;
                }
            }
            foreach (var f in StandIn_Planar.Faces(new[] { s }))
            {
                var foot = f.Foot(p);
                if (foot.Subtracted(p).Modulus() <= tol && f.Inside(foot)) return true;
            }
            foreach (var f in curved)
            {
                var surface = BRep_Tool.Surface(f);
                surface.StandIn_Project(p, out double u, out double v);
                if (surface.Value(u, v).XYZ().Subtracted(p).Modulus() <= tol) return true;
            }
            return false;
        }
    }
}
