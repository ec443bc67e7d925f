// Stand-in for OpenCASCADE's Poly package (.NET binding): triangles, triangle arrays and
// triangulations are real containers of the nodes and triangles they are given (1-based).
using System;
using gp;
using Standard;
using TColgp;
using TColStd;

namespace Poly
{
    public partial class Poly_Triangle : Standard_Transient
    {
        int n1, n2, n3;
        public Poly_Triangle() { }
        public Poly_Triangle(int N1, int N2, int N3) { Set(N1, N2, N3); }
        public void Set(int N1, int N2, int N3) { n1 = N1; n2 = N2; n3 = N3; }
        public void Get(ref int N1, ref int N2, ref int N3) { N1 = n1; N2 = n2; N3 = n3; }
        public int Value(int i) => i == 1 ? n1 : i == 2 ? n2 : i == 3 ? n3 : throw new ArgumentOutOfRangeException(nameof(i));
    }

    public partial class Poly_Array1OfTriangle : StandIn_Array1<Poly_Triangle>
    {
        public Poly_Array1OfTriangle() { }
        public Poly_Array1OfTriangle(int lower, int upper) : base(lower, upper) { }
    }

    public partial class Poly_Triangulation : Standard_Transient
    {
        /// <summary>
        /// Keeps no per-node normals, unlike OCCT's Poly_Triangulation, which can store them and
        /// carries them over in its copy constructor along with nodes, UV nodes, triangles and
        /// deflection.
        /// </summary>
        gp_Pnt[] nodes;
        Poly_Triangle[] triangles;
        gp_Pnt2d[] uv;
        double deflection;

        public Poly_Triangulation(int nbNodes, int nbTriangles, bool hasUVNodes)
        {
            nodes = new gp_Pnt[nbNodes];
            triangles = new Poly_Triangle[nbTriangles];
            for (int i = 0; i < nbNodes; i++) nodes[i] = new gp_Pnt();
            for (int i = 0; i < nbTriangles; i++) triangles[i] = new Poly_Triangle();
            if (hasUVNodes) { uv = new gp_Pnt2d[nbNodes]; for (int i = 0; i < nbNodes; i++) uv[i] = new gp_Pnt2d(); }
        }

        public Poly_Triangulation(TColgp_Array1OfPnt ns, Poly_Array1OfTriangle ts) : this(ns.Length(), ts.Length(), false)
        {
            for (int i = 0; i < nodes.Length; i++) SetNode(i + 1, ns.Value(ns.Lower() + i));
            for (int i = 0; i < triangles.Length; i++) SetTriangle(i + 1, ts.Value(ts.Lower() + i));
        }

        public Poly_Triangulation(Poly_Triangulation other) : this(other.NbNodes(), other.NbTriangles(), other.HasUVNodes())
        {
            for (int i = 1; i <= nodes.Length; i++) { SetNode(i, other.Node(i)); if (uv != null) SetUVNode(i, other.UVNode(i)); }
            for (int i = 1; i <= triangles.Length; i++) SetTriangle(i, other.Triangle(i));
            deflection = other.deflection;
        }

        public int NbNodes() => nodes.Length;
        public int NbTriangles() => triangles.Length;
        public bool HasUVNodes() => uv != null;
        public double Deflection() => deflection;
        public void Deflection(double d) => deflection = d;

        public gp_Pnt Node(int i) { var p = nodes[i - 1]; return new gp_Pnt(p.X(), p.Y(), p.Z()); }
        public void SetNode(int i, gp_Pnt p) => nodes[i - 1] = new gp_Pnt(p.X(), p.Y(), p.Z());
        public gp_Pnt2d UVNode(int i) => uv[i - 1];
        public void SetUVNode(int i, gp_Pnt2d p) => uv[i - 1] = new gp_Pnt2d(p.X(), p.Y());

        public Poly_Triangle Triangle(int i) { int a = 0, b = 0, c = 0; triangles[i - 1].Get(ref a, ref b, ref c); return new Poly_Triangle(a, b, c); }
        public void SetTriangle(int i, Poly_Triangle t) { int a = 0, b = 0, c = 0; t.Get(ref a, ref b, ref c); triangles[i - 1] = new Poly_Triangle(a, b, c); }
    }
}
