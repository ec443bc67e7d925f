using System.Collections.Generic;
using System.Linq;
using OCCExt;
using ShapeAnalysis;
using TelneVex.Operations;
using TopAbs;
using TopoDS;
using TopTools;

namespace TelneVex
{
    /// <summary>
    /// A wire: a chain of curves held as one TopoDS wire. It wraps a given wire shape, or is built
    /// from points or from collected curves.
    /// </summary>
    public class Obj3D_Wire : Obj3D_Curve
    {
        /// <summary>
        /// Shape as a wire, null when there is no shape.
        /// </summary>
        internal TopoDS_Wire TopoDS_Wire => Topology.NotNull(Shape) ? OCCExt_TopoDSCast.ToWire(Shape) : null;

        /// <summary>
        /// Closed-wire flag: SetData closes the chain of points when it is set.
        /// </summary>
        public bool Periodic { get; set; }

        /// <summary>
        /// The points the wire was built from by SetData; null otherwise.
        /// </summary>
        public Obj3D_PointArray Points { get; private set; }

        /// <summary>
        /// The curves the wire is built from, with the closing segment added by BuildClosedWire.
        /// </summary>
        public Obj3D_CurveAr1 Curves { get; private set; } = new Obj3D_CurveAr1();

        // The closing segment of the last BuildClosedWire; the next call replaces it.
        private Obj3D_Line closingLine;

        public Obj3D_Wire()
        {
        }

        protected override bool SupportsShapeType(TopAbs_ShapeEnum shapeType)
        {
            return shapeType == TopAbs_ShapeEnum.TopAbs_WIRE;
        }

        /// <summary>
        /// Wire of straight segments through the points in order, closed when Periodic.
        /// </summary>
        public void SetData(Obj3D_PointAr1 points)
        {
            Points = points;
            Curves = new Obj3D_CurveAr1();
            for (int i = 0; i < points.PointCount - 1; i++)
            {
                Obj3D_Line line = new Obj3D_Line();
                line.SetData(points[i], points[i + 1]);
                Curves.AddCurve(line);
            }
            Build();
        }

        /// <summary>
        /// Wire of one interpolating spline per row, the rows joined in order; closed when Periodic.
        /// </summary>
        public void SetData(Obj3D_PointAr2 points)
        {
            Points = points;
            Curves = points.CreateCurves();
            Build();
        }

        /// <summary>
        /// Appends a curve to the collected curves; BuildClosedWire makes the shape from them.
        /// </summary>
        public void AddCurve(Obj3D_Curve c)
        {
            Curves.AddCurve(c);
        }

        /// <summary>
        /// Builds Shape from the collected curves in order. If the chain does not end where it
        /// starts, a straight segment from its end to its start closes the wire and is appended to
        /// Curves in place of an earlier closing segment.
        /// </summary>
        public void BuildClosedWire()
        {
            Curves.Components.Remove(closingLine);
            closingLine = null;
            Shape = Topology.MakeWire(CurveShapes(Curves));

            Obj3D_Point first, last;
            GetEndPoints(out first, out last);
            if (!last.IsEqual(first))
            {
                closingLine = new Obj3D_Line();
                closingLine.SetData(last, first);
                Curves.AddCurve(closingLine);
                Shape = Topology.MakeWire(CurveShapes(Curves));
            }
        }

        /// <summary>
        /// Builds Shape from the edges of the curves in any order: edge ends closer than tolerance
        /// are joined. The first resulting wire is taken.
        /// </summary>
        public void BuildWireReordered(Obj3D_CurveAr1 curves, double tolerance)
        {
            TopTools_HSequenceOfShape edges = new TopTools_HSequenceOfShape();
            foreach (Obj3D c in curves)
                foreach (TopoDS_Edge e in Topology.DeriveEdges(c.Shape))
                    edges.Append(e);

            TopTools_HSequenceOfShape wires = new TopTools_HSequenceOfShape();
            ShapeAnalysis_FreeBounds.ConnectEdgesToWires(edges, tolerance, false, wires);

            // The sequence is 1-based.
            Shape = wires.Length() > 0 ? wires.Value(1) : null;
        }

        /// <summary>
        /// Wire from the curves, joined in the given order.
        /// </summary>
        public static Obj3D_Wire CreateWire(params Obj3D_Curve[] curves)
        {
            Obj3D_Wire wire = new Obj3D_Wire();
            foreach (Obj3D_Curve c in curves)
                wire.AddCurve(c);
            wire.Shape = Topology.MakeWire(CurveShapes(wire.Curves));
            return wire;
        }

        private void Build()
        {
            if (Periodic)
                BuildClosedWire();
            else
                Shape = Topology.MakeWire(CurveShapes(Curves));
        }

        /// <summary>
        /// Curves without a shape (e.g. a line between coincident points) are left out.
        /// </summary>
        private static IEnumerable<TopoDS_Shape> CurveShapes(Obj3D_CurveAr1 curves)
        {
            return curves.Components.Select(c => c.Shape).Where(Topology.NotNull);
        }
    }
}
