// Stand-in for OpenCASCADE's GCE2d package (.NET binding): a segment is a line trimmed between its two points.
using System;
using Standard;
using gp;
using Geom2d;

namespace GCE2d
{
    public partial class GCE2d_MakeSegment : Standard_Transient
    {
        readonly Geom2d_TrimmedCurve seg;
        public GCE2d_MakeSegment(gp_Pnt2d p1, gp_Pnt2d p2)
        {
            double d = p1.Distance(p2);
            if (d > gp.gp.Resolution()) seg = new Geom2d_TrimmedCurve(new Geom2d_Line(p1.X(), p1.Y(), p2.X() - p1.X(), p2.Y() - p1.Y()), 0, d);
        }
        public bool IsDone() => seg != null;
        public Geom2d_TrimmedCurve Value() => seg ?? throw new InvalidOperationException("StdFail_NotDone: GCE2d_MakeSegment with coincident points");
    }
}
