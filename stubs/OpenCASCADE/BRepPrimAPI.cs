// Stand-in for OpenCASCADE's BRepPrimAPI package (.NET binding): the box and the sphere are real
// solids assembled from their faces; the prism sweep is not rebuilt and hands back the input shape; a
// revolved edge is the face of a surface of revolution holding its curve and axis, trimmed to the angle;
// a revolved wire is the shell of those faces, a revolved face the solid they close with its end faces.
using System;
using System.Collections.Generic;
using System.Linq;
using BRep;
using BRepBuilderAPI;
using Geom;
using gp;
using TopoDS;

namespace BRepPrimAPI
{
    public partial class BRepPrimAPI_MakeOneAxis : BRepBuilderAPI_MakeShape { }

    /// <summary>A shell of the given faces, and a solid of that shell.</summary>
    internal static class StandIn_Prim
    {
        internal static TopoDS_Shell Shell(IEnumerable<TopoDS_Face> faces)
        {
            var b = new BRep_Builder();
            var sh = new TopoDS_Shell();
            b.MakeShell(ref sh);
            TopoDS_Shape ss = sh;
            foreach (var f in faces) b.Add(ref ss, f);
            sh.Closed(BRep_Tool.IsClosed(sh));
            return sh;
        }
        internal static TopoDS_Solid Solid(IEnumerable<TopoDS_Face> faces) => new ShapeFix.ShapeFix_Solid().SolidFromShell(Shell(faces));
    }

    /// <summary>Axis-parallel box between two corners: 8 vertices, 12 edges, 6 planar faces.</summary>
    public partial class BRepPrimAPI_MakeBox : BRepBuilderAPI_MakeShape
    {
        public BRepPrimAPI_MakeBox(double dx, double dy, double dz) : this(new gp_Pnt(0, 0, 0), new gp_Pnt(dx, dy, dz)) { }
        public BRepPrimAPI_MakeBox(gp_Pnt p1, gp_Pnt p2)
        {
            double[] x = { Math.Min(p1.X(), p2.X()), Math.Max(p1.X(), p2.X()) }, y = { Math.Min(p1.Y(), p2.Y()), Math.Max(p1.Y(), p2.Y()) },
                     z = { Math.Min(p1.Z(), p2.Z()), Math.Max(p1.Z(), p2.Z()) };
            var v = new TopoDS_Vertex[8]; // index = i + 2j + 4k
            for (int k = 0; k < 8; k++) v[k] = StandIn_Make.Vertex(new gp_Pnt(x[k & 1], y[(k >> 1) & 1], z[k >> 2]));
            var edges = new Dictionary<int, TopoDS_Edge>();
            TopoDS_Edge E(int a, int b)
            {
                int lo = Math.Min(a, b), hi = Math.Max(a, b);
                if (!edges.TryGetValue(lo * 8 + hi, out var e))
                {
                    gp_Pnt pa = BRep_Tool.Pnt(v[lo]), pb = BRep_Tool.Pnt(v[hi]);
                    edges[lo * 8 + hi] = e = StandIn_Make.Edge(new Geom_Line(pa, new gp_Dir(new gp_Vec(pa, pb))), 0, pa.Distance(pb), v[lo], v[hi]);
                }
                return a == lo ? e : (TopoDS_Edge)e.Reversed();
            }
            // Each face counter-clockwise seen from outside, with its outward normal.
            var quads = new[]
            {
                (new[] { 0, 2, 3, 1 }, new gp_Dir(0, 0, -1)), (new[] { 4, 5, 7, 6 }, new gp_Dir(0, 0, 1)),
                (new[] { 0, 1, 5, 4 }, new gp_Dir(0, -1, 0)), (new[] { 2, 6, 7, 3 }, new gp_Dir(0, 1, 0)),
                (new[] { 0, 4, 6, 2 }, new gp_Dir(-1, 0, 0)), (new[] { 1, 3, 7, 5 }, new gp_Dir(1, 0, 0))
            };
            var faces = new List<TopoDS_Face>();
            foreach (var (q, n) in quads)
            {
                var w = StandIn_Make.Wire(new[] { E(q[0], q[1]), E(q[1], q[2]), E(q[2], q[3]), E(q[3], q[0]) });
                faces.Add(StandIn_Make.Face(new Geom_Plane(BRep_Tool.Pnt(v[q[0]]), n), new[] { w }));
            }
            StandIn_SetResult(StandIn_Prim.Solid(faces));
        }
        public TopoDS_Solid Solid() => (TopoDS_Solid)Shape();
        public TopoDS_Shell Shell() => TopoDS.TopoDS.Shell(new TopoDS_Iterator(Shape()).Value());
    }

    /// <summary>A solid of one face on the spherical surface (poles and seam as its boundary).</summary>
    public partial class BRepPrimAPI_MakeSphere : BRepPrimAPI_MakeOneAxis
    {
        public BRepPrimAPI_MakeSphere(double r) : this(new gp_Pnt(0, 0, 0), r) { }
        public BRepPrimAPI_MakeSphere(gp_Pnt c, double r)
        {
            StandIn_SetResult(StandIn_Prim.Solid(new[] { StandIn_Make.NaturalFace(new Geom_SphericalSurface(new gp_Ax3(c, new gp_Dir(0, 0, 1)), r)) }));
        }
        public TopoDS_Solid Solid() => (TopoDS_Solid)Shape();
    }

    /// <summary>Linear sweep: not rebuilt, the result is the input shape.</summary>
    public partial class BRepPrimAPI_MakePrism : BRepBuilderAPI_MakeShape
    {
        public BRepPrimAPI_MakePrism(TopoDS_Shape s, gp_Vec v, bool copy = false, bool canonize = true) { StandIn_SetResult(s); }
    }

    /// <summary>Rotational sweep about an axis through the given angle (2π when none is given).</summary>
    public partial class BRepPrimAPI_MakeRevol : BRepBuilderAPI_MakeShape
    {
        public BRepPrimAPI_MakeRevol(TopoDS_Shape s, gp_Ax1 axis, double angle, bool copy = false) { StandIn_SetResult(Revolved(s, axis, angle)); }
        public BRepPrimAPI_MakeRevol(TopoDS_Shape s, gp_Ax1 axis, bool copy = false) : this(s, axis, 2 * Math.PI, copy) { }

        /// <summary>
        /// An edge gives the face of a surface of revolution holding its curve and the axis (trimmed to the
        /// angle below a full turn), a wire the shell of its edges' faces, a face the solid closed by those
        /// faces and, below a full turn, the face at both ends; edges on the axis add nothing. Any other shape is handed back.
        /// </summary>
        static TopoDS_Shape Revolved(TopoDS_Shape s, gp_Ax1 axis, double angle)
        {
            bool full = Math.Abs(angle) >= 2 * Math.PI - 1e-9;
            var type = s.ShapeType();
            if (type == TopAbs.TopAbs_ShapeEnum.TopAbs_EDGE)
            {
                double first = 0, last = 0;
                Geom_Surface rev = new Geom_SurfaceOfRevolution(new Geom_TrimmedCurve(BRep_Tool.Curve((TopoDS_Edge)s, ref first, ref last), first, last), axis);
                return StandIn_Make.NaturalFace(full ? rev : new Geom_RectangularTrimmedSurface(rev, 0, angle, first, last));
            }
            if (type != TopAbs.TopAbs_ShapeEnum.TopAbs_WIRE && type != TopAbs.TopAbs_ShapeEnum.TopAbs_FACE)
                return s;
            var faces = new List<TopoDS_Face>();
            for (var exp = new TopExp.TopExp_Explorer(s, TopAbs.TopAbs_ShapeEnum.TopAbs_EDGE); exp.More(); exp.Next())
                if (!OnAxis(TopoDS.TopoDS.Edge(exp.Current()), axis)) faces.Add((TopoDS_Face)Revolved(exp.Current(), axis, angle));
            if (type == TopAbs.TopAbs_ShapeEnum.TopAbs_WIRE)
                return StandIn_Prim.Shell(faces);
            if (!full)
            {
                var t = new gp_Trsf(); t.SetRotation(axis, angle);
                faces.Add((TopoDS_Face)s.Reversed()); faces.Add((TopoDS_Face)s.Moved(new TopLoc.TopLoc_Location(t)));
            }
            return StandIn_Prim.Solid(faces);
        }

        /// <summary>True when the edge's ends and middle lie on the axis.</summary>
        static bool OnAxis(TopoDS_Edge e, gp_Ax1 axis)
        {
            double f = 0, l = 0;
            var c = BRep_Tool.Curve(e, ref f, ref l);
            gp_XYZ o = axis.Location().XYZ(), d = axis.Direction().XYZ();
            return c != null && new[] { f, (f + l) / 2, l }.All(u => c.Value(u).XYZ().Subtracted(o).Crossed(d).Modulus() <= StandIn_Make.Tol);
        }
    }
}
