// Stand-in for OpenCASCADE's BRepFeat package (.NET binding): splitting is computed for a planar face
// of straight edges and a straight segment or a closed polygon of straight edges added on it: a segment
// that reaches the face's boundary at both ends cuts it along its line; a polygon inside the face cuts
// it into the polygon and the face with the polygon as a hole. The result holds the pieces and the faces
// left as they were; DirectLeft gives the pieces on the left of the added lines (seen against the normal).
using System.Collections.Generic;
using System.Linq;
using BOPAlgo;
using BRep;
using BRepBuilderAPI;
using gp;
using TopAbs;
using TopExp;
using TopoDS;
using TopTools;

namespace BRepFeat
{
    public partial class BRepFeat_SplitShape : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Shape shape;
        readonly List<KeyValuePair<TopoDS_Shape, TopoDS_Face>> added = new List<KeyValuePair<TopoDS_Shape, TopoDS_Face>>();
        readonly List<TopoDS_Shape> left = new List<TopoDS_Shape>();

        public BRepFeat_SplitShape(TopoDS_Shape s) { shape = s; }
        public void Add(TopoDS_Wire w, TopoDS_Face f) => added.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Face>(w, f));
        public void Add(TopoDS_Edge e, TopoDS_Face f) => added.Add(new KeyValuePair<TopoDS_Shape, TopoDS_Face>(e, f));
        public TopTools_ListOfShape DirectLeft() => StandIn_Result.ToListOfShape(left);

        public override void Build()
        {
            left.Clear();
            var pieces = new List<TopoDS_Shape>();
            for (var x = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_FACE); x.More(); x.Next())
            {
                var p = StandIn_Planar.Of(x.Current());
                var cut = p == null ? null : added.Where(a => a.Value.IsSame(p.Face)).Select(a => StandIn_Split(p, a.Key)).FirstOrDefault(s => s != null);
                if (cut == null) { pieces.Add(x.Current()); continue; }
                left.Add(cut[0]);
                pieces.AddRange(cut);
            }
            StandIn_SetResult(StandIn_Result.Compound(pieces));
        }

        /// <summary>The left and the right piece of the face cut by the edge or wire; null when it does not cut the face.</summary>
        static TopoDS_Face[] StandIn_Split(StandIn_Planar p, TopoDS_Shape by)
        {
            var c = StandIn_Planar.Corners(by, out bool closed);
            if (c == null || c.Count < 2 || c.Any(q => q.Subtracted(p.Foot(q)).Modulus() > 1e-6)) return null;
            if (closed)
            {
                if (!c.All(p.Inside)) return null;
                var n = StandIn_Make.Newell(c.Select(q => new gp_Pnt(q)).ToList()).Dot(p.N);
                var ccw = n > 0 ? c : Enumerable.Reverse(c).ToList();
                TopoDS_Face inner = Piece(p, new[] { ccw }), outer = Piece(p, p.Loops.Concat(new[] { Enumerable.Reverse(ccw).ToList() }));
                return n > 0 ? new[] { inner, outer } : new[] { outer, inner };
            }
            gp_XYZ a = c[0], d = c[c.Count - 1].Subtracted(a), m = p.N.Crossed(d);
            if (c.Count > 2 || p.Crossings(a, d).Count(t => t >= -1e-9 && t <= 1 + 1e-9) < 2) return null;
            var sides = new[] { m, m.Multiplied(-1) }.Select(s => p.Loops.Select(l => Half(l, a, s)).Where(l => l.Count > 2).ToList()).ToList();
            if (sides.Any(s => s.Count == 0 || StandIn_Make.Newell(s[0].Select(q => new gp_Pnt(q)).ToList()).Modulus() <= 1e-12)) return null;
            return sides.Select(s => Piece(p, s)).ToArray();
        }

        /// <summary>The part of a polygon on the side of the line through a where (x - a)·m is not negative.</summary>
        static List<gp_XYZ> Half(List<gp_XYZ> loop, gp_XYZ a, gp_XYZ m)
        {
            var r = new List<gp_XYZ>();
            for (int i = 0; i < loop.Count; i++)
            {
                gp_XYZ p = loop[i], q = loop[(i + 1) % loop.Count];
                double sp = p.Subtracted(a).Dot(m), sq = q.Subtracted(a).Dot(m);
                if (sp >= 0) r.Add(p);
                if (sp > 0 && sq < 0 || sp < 0 && sq > 0) r.Add(p.Added(q.Subtracted(p).Multiplied(sp / (sp - sq))));
            }
            return r;
        }

        /// <summary>A face on the face's plane bounded by the polygons, oriented as the face.</summary>
        static TopoDS_Face Piece(StandIn_Planar p, IEnumerable<List<gp_XYZ>> loops)
        {
            bool rev = p.Face.Orientation() == TopAbs_Orientation.TopAbs_REVERSED;
            var f = StandIn_Make.Face(BRep_Tool.Surface(p.Face), loops.Select(l => StandIn_Make.Polygon(rev ? Enumerable.Reverse(l).ToList() : l)));
            return rev ? (TopoDS_Face)f.Reversed() : f;
        }
    }
}
