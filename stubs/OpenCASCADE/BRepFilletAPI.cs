// Stand-in for OpenCASCADE's BRepFilletAPI package (.NET binding): no fillet is computed. Each added
// edge is its own contour (lengths measured along its curve); Build reports done with the input shape, no new faces.
using System.Collections.Generic;
using BRep;
using BRepBuilderAPI;
using TColgp;
using TopExp;
using TopoDS;
using TopTools;

namespace BRepFilletAPI
{
    public partial class BRepFilletAPI_MakeFillet : BRepBuilderAPI_MakeShape
    {
        readonly TopoDS_Shape shape;
        readonly List<TopoDS_Edge> contours = new List<TopoDS_Edge>();
        readonly Dictionary<int, TColgp_Array1OfPnt2d> radii = new Dictionary<int, TColgp_Array1OfPnt2d>();

        public BRepFilletAPI_MakeFillet(TopoDS_Shape s) { shape = s; }

        public void Add(TopoDS_Edge e) { if (Contour(e) == 0) contours.Add(e); }
        public void Reset() { contours.Clear(); radii.Clear(); }
        public void SetRadiusDirect(TColgp_Array1OfPnt2d uandr, int ic, int iinc) => radii[ic] = uandr;

        public int NbContours() => contours.Count;
        public int Contour(TopoDS_Edge e) => contours.FindIndex(c => c.IsSame(e)) + 1;
        public int NbEdges(int ic) => 1;
        public TopoDS_Edge Edge(int ic, int ie) => contours[ic - 1];
        public bool Closed(int ic) => TopExp.TopExp.FirstVertex(contours[ic - 1]).IsSame(TopExp.TopExp.LastVertex(contours[ic - 1]));

        /// <summary>Length of the contour's edge along 32 even steps of its curve.</summary>
        public double Length(int ic)
        {
            double f = 0, l = 0, len = 0;
            var c = BRep_Tool.Curve(contours[ic - 1], ref f, ref l);
            if (c == null) return 0;
            var p = c.Value(f);
            for (int i = 1; i <= 32; i++) { var q = c.Value(f + (l - f) * i / 32); len += p.Distance(q); p = q; }
            return len;
        }

        /// <summary>0 at the contour's first vertex, its length at the last, -1 elsewhere.</summary>
        public double Abscissa(int ic, TopoDS_Vertex v)
        {
            var e = contours[ic - 1];
            return TopExp.TopExp.FirstVertex(e).IsSame(v) ? 0 : TopExp.TopExp.LastVertex(e).IsSame(v) ? Length(ic) : -1;
        }

        public double RelativeAbscissa(int ic, TopoDS_Vertex v)
        {
            double a = Abscissa(ic, v), len = Length(ic);
            return a <= 0 ? a : len > 0 ? a / len : -1;
        }

        public override void Build() => StandIn_SetResult(shape);
        public int NbSurfaces() => 0;
        public TopTools_ListOfShape NewFaces(int i) => new TopTools_ListOfShape();
    }
}
