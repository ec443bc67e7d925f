// Stand-in for OpenCASCADE's IntCurvesFace package (.NET binding): the intersection of a straight
// edge with a planar face of straight edges is computed (the point where the segment crosses the
// plane, when it lies inside the face); other curves and faces give no point.
using System;
using System.Collections.Generic;
using Standard;
using gp;
using GeomAbs;
using TopoDS;
using BRepAdaptor;
using BRepBuilderAPI;

namespace IntCurvesFace
{
    public partial class IntCurvesFace_Intersector : Standard_Transient
    {
        readonly TopoDS_Face face;
        readonly List<gp_Pnt> points = new List<gp_Pnt>();
        bool done;
        public IntCurvesFace_Intersector(TopoDS_Face face, double tol) { this.face = face; }

        public void Perform(BRepAdaptor_Curve curve, double pinf, double psup)
        {
            points.Clear();
            done = true;
            var p = StandIn_Planar.Of(face);
            double a = Math.Max(pinf, curve.FirstParameter()), b = Math.Min(psup, curve.LastParameter());
            if (p == null || curve.GetCurveType() != GeomAbs_CurveType.GeomAbs_Line || !(a <= b) || Math.Abs(a) >= 1e100 || Math.Abs(b) >= 1e100) return;
            gp_XYZ s = curve.Value(a).XYZ(), d = curve.Value(b).XYZ().Subtracted(s);
            double h = s.Subtracted(p.O).Dot(p.N), dn = d.Dot(p.N);
            if (Math.Abs(dn) <= 1e-12 * d.Modulus() || -h / dn < 0 || -h / dn > 1) return;
            var x = s.Added(d.Multiplied(-h / dn));
            if (p.Inside(x)) points.Add(new gp_Pnt(x));
        }

        public bool IsDone() => done;
        public int NbPnt() => points.Count;
        public gp_Pnt Pnt(int i) => points[i - 1];
    }
}
