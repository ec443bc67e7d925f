/*
 * Collects the edges of all the given curves and connects them into wires by end-point proximity.
 * Each resulting wire is returned as one curve.
 */
namespace TelneVex.Operations
{
    public class WireMaking
    {
        public Obj3D_CurveAr1 BuildWires(Obj3D_CurveAr1 curves, double tolerance = 1e-7)
        {
            // Feed Edges into sequence
            var sequenceEdge = new TopTools.TopTools_HSequenceOfShape();
            foreach(var c in curves)
            {
                foreach(var edge in Topology.DeriveEdges(c.Shape))
                {
                    sequenceEdge.Append(edge);
                }
            }

            // Connect Edges into Wires
            var wireshapes = new TopTools.TopTools_HSequenceOfShape();
            // With the shared flag false, edges are connected when their ends lie within the
            // tolerance, not only when they share vertices.
            ShapeAnalysis.ShapeAnalysis_FreeBounds.ConnectEdgesToWires(sequenceEdge, tolerance, false, wireshapes);

            // Build Obj3D_CurveAr1
            var ret = new Obj3D_CurveAr1();
            // The sequence is indexed from 1.
            for(int i = 1; i <= wireshapes.Length(); i++)
            {
                ret.AddCurve(new Obj3D_Wire { Shape = wireshapes.Value(i) });
            }
            return ret;
        }
    }
}
