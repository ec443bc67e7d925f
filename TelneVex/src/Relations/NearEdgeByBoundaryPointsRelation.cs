/*
 * Tests whether both end vertices of an edge lie closer than a limit to a reference shape. Init
 * must run first to set the shape and the limit, and SetVariable supplies the edge. Value runs the
 * distance check each time it is read.
 */
using TopoDS;
using BRepExtrema;

namespace TelneVex.Relations
{
    /// <summary>
    /// Determines if both boundary points of edge are within a ranges of passed shape
    /// </summary>
    public class NearEdgeByBoundaryPointsRelation : IRelation
    {
        private TopoDS_Edge e;
        private TopoDS_Shape shape;
        private double maxDistance;
        
        public void Init(Obj3D shapeObj, double maxDistance)
        {
            this.shape = shapeObj.Shape;
            this.maxDistance = maxDistance;
        }

        /// <summary>
        /// The index is ignored. The edge comes from a TopoDS_Edge, an Obj3D_Edge, or any Obj3D
        /// whose shape is an edge, and any other input leaves the previous edge in place.
        /// </summary>
        public void SetVariable(int index, object var)
        {
            var edge = var as TopoDS_Edge;
            if (edge != null)
            {
                this.e = edge;
            }
            else
            {
                Obj3D_Edge edgeObj = var as Obj3D_Edge;
                if (edgeObj != null)
                    this.e = edgeObj.TopoDS_Edge;
                else
                {
                    Obj3D otherObj = var as Obj3D;
                    if (otherObj != null)
                    {
                        if (otherObj.HasShape && otherObj.GetShapeType() == ShapeType.EDGE)
                            this.e = OCCExt.OCCExt_TopoDSCast.ToEdge(otherObj.Shape);
                    }
                }
            }
        }

        public bool Value
        {
            get { return IsNear(e, shape, maxDistance); }
        }

        internal static bool IsNear(TopoDS_Edge edge, TopoDS_Shape shape, double maxDistance)
        {
            TopoDS_Vertex firstVert = TopExp.TopExp.FirstVertex(edge);
            TopoDS_Vertex lastVert = TopExp.TopExp.LastVertex(edge);

            BRepExtrema_DistShapeShape aExtr = new BRepExtrema_DistShapeShape(firstVert, shape);
            // The comparison is strict: with a maxDistance of 1.0, a vertex exactly 1.0 away
            // fails. The last vertex is only measured when the first one passes.
            if (aExtr.Value() < maxDistance)
            {
                BRepExtrema_DistShapeShape bExtr = new BRepExtrema_DistShapeShape(lastVert, shape);
                if (bExtr.Value() < maxDistance)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
