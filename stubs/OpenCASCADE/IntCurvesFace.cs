// Stand-in for OpenCASCADE's IntCurvesFace package (.NET binding): the curve-face intersection is
// not rebuilt; it reports done with no intersection point.
using System;
using Standard;
using gp;
using TopoDS;
using BRepAdaptor;

namespace IntCurvesFace
{
    public partial class IntCurvesFace_Intersector : Standard_Transient
    {
        bool done;
        public IntCurvesFace_Intersector(TopoDS_Face face, double tol) { }
        public void Perform(BRepAdaptor_Curve curve, double pinf, double psup) => done = true;
        public bool IsDone() => done;
        public int NbPnt() => 0;
        public gp_Pnt Pnt(int i) => throw new ArgumentOutOfRangeException(nameof(i), "no intersection point");
    }
}
