/*
 * Offsets a wire by a distance, optionally within a given plane, using arc joins at corners. When
 * post-processing is requested, the raw result is rebuilt so that its edges match the input wire.
 * First, each input vertex and edge is mapped to what the offset generated from it. Then the arc
 * joins at corners are replaced by extended neighbours that meet at a sharp corner. Last, edge
 * ends are snapped onto neighbouring vertices and the edges are reassembled into a wire. Any
 * failure yields null.
 */
using TelneVex.Analyses;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelneVex.Operations
{
    public class ShapeOffset
    {
        public Obj3D_Wire CreateOffsetWire(Obj3D_Wire planarWire, double offset, bool postProcess)
        {
            return Compute(planarWire, offset, null, postProcess);
        }

        /// <summary>
        /// A workplane that is not planar returns null without attempting an offset.
        /// </summary>
        public Obj3D_Wire CreateOffsetWire(Obj3D_Wire planarWire, double offset, Obj3D_Face workplane, bool postProcess)
        {
            if(workplane.IsPlane())
            {
                return Compute(planarWire, offset, workplane, postProcess);
            }
            
            return null;
        }

        /// <summary>
        /// Any exception thrown during the offset is swallowed and turned into a null result, as is
        /// a failed build.
        /// </summary>
        static private Obj3D_Wire Compute(Obj3D_Wire wire, double offset, Obj3D_Face workplane, bool postProcess)
        {
            var plane = workplane == null ? null : Geom.Geom_Plane.DownCast(workplane.Geom_Surface).Pln();

            TopoDS.TopoDS_Wire offsetwire = null;
            try
            {
                offsetwire = Compute(wire.TopoDS_Wire, offset, plane, postProcess);
            }
            catch
            {
            }

            return offsetwire == null ? null : new Obj3D_Wire { Shape = offsetwire };
        }
        static private TopoDS.TopoDS_Wire Compute(TopoDS.TopoDS_Wire wire, double offset, gp.gp_Pln workplane, bool postProcess)
        {   
            var operation = new BRepOffsetAPI.BRepOffsetAPI_MakeOffset();

            // An open input wire asks the builder for an open result, so a closed wire stays
            // closed.
            var wireclosed = BRep.BRep_Tool.IsClosed(wire);
            if(workplane == null)
            {
                operation.Init(GeomAbs.GeomAbs_JoinType.GeomAbs_Arc, !wireclosed);
            }
            else 
            {
                operation.Init(new BRepBuilderAPI.BRepBuilderAPI_MakeFace(workplane).Face(), GeomAbs.GeomAbs_JoinType.GeomAbs_Arc, !wireclosed);
            }

            operation.AddWire(wire);
            operation.Perform(offset);
            if(!operation.IsDone())
            {
                return null;
            }

            // When post-processing is off, the builder's shape is cast straight to a wire with its
            // arc joins left in place.
            return !postProcess ? OCCExt.OCCExt_TopoDSCast.ToWire(operation.Shape()) : PostProcessing(operation, wire);
        }

        /// <summary>
        /// The order of steps matters. Sharp corners rely on the corner indices recorded while
        /// joining. Gap fixing runs last, so the snapping sees the extended corner edges.
        /// </summary>
        static private TopoDS.TopoDS_Wire PostProcessing(BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, TopoDS.TopoDS_Wire initialwire)
        {
            var initialwiretopo = GetWireTopology(initialwire);
            var wireclosed = BRep.BRep_Tool.IsClosed(initialwire);

            List<TopoDS.TopoDS_Edge> offsetcurves; List<int> cornerindices;
            ApplyInitialTopology_JoinBSpline(OCCExt.OCCExt_TopoDSCast.ToWire(operation.Shape()), initialwiretopo, operation, out offsetcurves, out cornerindices);

            ApplyInitialTopology_SharpCorners(offsetcurves, cornerindices, wireclosed);

            FixGaps(offsetcurves, wireclosed);
            
            return Topology.MakeWire(offsetcurves);
        }
        
        /// <summary>
        /// Interleaves vertices and edges in wire order, pairing vertex i with edge i. An open wire
        /// with three edges gives V0 E0 V1 E1 V2 E2 V3. A closed one stops after E2, because its
        /// last vertex repeats the first.
        /// </summary>
        static private IEnumerable<TopoDS.TopoDS_Shape> GetWireTopology(TopoDS.TopoDS_Wire w)
        {
            var edges = Topology.DeriveEdges(w);
            var vertices = Topology.DeriveVertices(w);

            var topo = new List<TopoDS.TopoDS_Shape>();
            for(int i = 0; i < edges.Count; i++)
            {
                topo.Add(vertices[i]);
                topo.Add(edges[i]);
            }

            if(!BRep.BRep_Tool.IsClosed(w))
            {
                topo.Add(vertices[vertices.Count - 1]);
            }
            
            return topo;
        }

        /// <summary>
        /// Each input vertex or edge is asked what the offset generated from it. A single edge
        /// generated from a vertex is a corner arc, and its index in offsetcurves is recorded. A
        /// single edge generated from an edge is converted to a BSpline if it is an offset curve.
        /// Several generated pieces are joined into one. An empty result, or a single piece that is
        /// not an edge, is skipped.
        /// </summary>
        static private void ApplyInitialTopology_JoinBSpline(TopoDS.TopoDS_Wire offsetwire, IEnumerable<TopoDS.TopoDS_Shape> initialwiretopo, BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, out List<TopoDS.TopoDS_Edge> offsetcurves, out List<int> cornerindices)
        {
            offsetcurves = new List<TopoDS.TopoDS_Edge>();
            cornerindices = new List<int>();
            var offsetedges = Topology.DeriveEdges(offsetwire);

            foreach (var shape in initialwiretopo)
            {
                var geomtojoin = operation.Generated(shape);

                TopoDS.TopoDS_Edge e;
                if (IsSingleEdge(geomtojoin, out e))
                {
                    if (shape.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_VERTEX)
                    {
                        cornerindices.Add(offsetcurves.Count);
                    }
                    else
                    {
                        e = Topology.IsOffsetCurve(e) ? Topology.ConvertToBSpline(e) : e;
                    }
                }
                else
                {
                    if(geomtojoin.Size() <= 1)
                    {
                        continue;
                    }
                    e = JoinCurves(geomtojoin, offsetedges);
                }

                offsetcurves.Add(e);
            }
        }

        /// <summary>
        /// Corners are walked from the last to the first, so each RemoveAt leaves the indices still
        /// waiting unchanged. A corner arc is always removed in the end. Only a non-tiny arc whose
        /// end tangent lines have a nearest point first has its neighbours extended to that point.
        /// </summary>
        static private void ApplyInitialTopology_SharpCorners(List<TopoDS.TopoDS_Edge> offsetcurves, List<int> cornerindices, bool wireclosed)
        {
            for(int i = cornerindices.Count - 1; i >= 0; i--)
            {
                var cornerindex = cornerindices[i];
                var e = offsetcurves[cornerindex];

                if(!IsTinyEdge(e))
                {
                    double first = -1; double last = -1;
                    gp.gp_Pnt firstP = new gp.gp_Pnt(); gp.gp_Pnt lastP = new gp.gp_Pnt();
                    gp.gp_Vec firstV = new gp.gp_Vec(); gp.gp_Vec lastV = new gp.gp_Vec(); 
                    
                    var crv = BRep.BRep_Tool.Curve(e, ref first, ref last);
                    crv.D1(first, ref firstP, ref firstV);
                    crv.D1(last, ref lastP, ref lastV);

                    // The two tangent lines at the arc's ends are intersected, or their closest
                    // approach is found. That point becomes the sharp corner.
                    var ext = new GeomAPI.GeomAPI_ExtremaCurveCurve(new Geom.Geom_Line(firstP, new gp.gp_Dir(firstV)), new Geom.Geom_Line(lastP, new gp.gp_Dir(lastV)));
                    if(ext.NbExtrema() == 0)
                    {
                        offsetcurves.RemoveAt(cornerindex);
                        continue;
                    }

                    gp.gp_Pnt p1 = new gp.gp_Pnt(); gp.gp_Pnt p2 = new gp.gp_Pnt();
                    ext.NearestPoints(ref p1, ref p2);

                    foreach(var f in AdjacentCurveFuncs)
                    {
                        int adjacentcurveindex;
                        if(!f(cornerindex, offsetcurves.Count, wireclosed, out adjacentcurveindex))
                        {
                            continue;
                        }

                        // Neighbour indices are taken while the arc is still in the list, so they
                        // point at the offset edges on either side of it.
                        offsetcurves[adjacentcurveindex] = ApplySharpCorner(offsetcurves[adjacentcurveindex], firstP, lastP, p1);
                    }
                }

                offsetcurves.RemoveAt(cornerindex);
            }
        }

        static private bool IsSingleEdge(TopTools.TopTools_ListOfShape geom, out TopoDS.TopoDS_Edge e)
        {
            e = null;
            TopoDS.TopoDS_Shape s;
            bool ret = Topology.IsSingleShape(geom, out s) && s.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_EDGE;
            if(ret)
            {
                e = OCCExt.OCCExt_TopoDSCast.ToEdge(s);
            }
            return ret;
        }

        /// <summary>
        /// An edge counts as tiny if its length cannot be computed or is below the confusion
        /// tolerance. A tiny arc is dropped without extending its neighbours.
        /// </summary>
        static private bool IsTinyEdge(TopoDS.TopoDS_Edge edge)
        {
            double length;
            bool b = GeomProperties.CalcLinearProps(edge, out length);
            return !b || length < Precision.Precision.Confusion();
        }

        /// <summary>
        /// Curves are processed in list order, so a curve may be snapped to neighbour vertices that
        /// were already moved in this pass.
        /// </summary>
        static private void FixGaps(List<TopoDS.TopoDS_Edge> offsetcurves, bool wireclosed)
        {
            for(int i = 0; i < offsetcurves.Count; i++)
            {
                var refEdges = new List<TopoDS.TopoDS_Edge>();
                foreach(var f in AdjacentCurveFuncs)
                {
                    int adjacentcurveindex;
                    if (f(i, offsetcurves.Count, wireclosed, out adjacentcurveindex))
                    {
                        refEdges.Add(offsetcurves[adjacentcurveindex]);
                    }   
                }

                offsetcurves[i] = ApplyCorrespondingEnds(offsetcurves[i], refEdges);
            }
        }

        /// <summary>
        /// The generated pieces are put back in the order they have in the offset wire, using a
        /// shape map to test membership, so the joins follow the wire.
        /// </summary>
        static private TopoDS.TopoDS_Edge JoinCurves(TopTools.TopTools_ListOfShape geomtojoin, List<TopoDS.TopoDS_Edge> originaloffsetedges)
        {     
            // get Shapes in HashSet
            var hash = new TopTools.TopTools_MapOfShape();
            TopTools.TopTools_ListOfShape_Iterator it = new TopTools.TopTools_ListOfShape_Iterator(geomtojoin);
            while(it.More())
            {
                hash.Add(it.Value());
                it.Next();
            }

            // build sortedoffsetedges
            var sortededges = new List<TopoDS.TopoDS_Edge>();
            foreach(var e in originaloffsetedges)
            {
                if(hash.Contains(e))
                {
                    sortededges.Add(e);
                }
            }
            
            return JoinSortedCurves(sortededges);
        }

        /// <summary>
        /// The list must hold at least one edge; an empty list throws, and the caller returns null.
        /// Pieces are joined one after another. If a join fails, the current edge is kept and that
        /// piece is left out.
        /// </summary>
        static private TopoDS.TopoDS_Edge JoinSortedCurves(List<TopoDS.TopoDS_Edge> sortedoffsetedges)
        {
            var edge = sortedoffsetedges[0];

            for(int i = 1; i < sortedoffsetedges.Count; i++)
            {
                var nextedge = sortedoffsetedges[i];
                
                double ff = -1, lf = -1, fn = -1, ln = -1;
                var curvef = BRep.BRep_Tool.Curve(edge, ref ff, ref lf);
                var curven = BRep.BRep_Tool.Curve(nextedge, ref fn, ref ln);
                var copiedcurve = Geom.Geom_Curve.DownCast(curvef.Copy());

                bool differentcurve = false, shifted = false;
                if(ShapeConstruct.ShapeConstruct.JoinCurves(curvef, curven, edge.Orientation(), nextedge.Orientation(), ref ff, ref lf, ref fn, ref ln, copiedcurve, ref differentcurve, ref shifted))
                {
                    edge = Topology.MakeEdge(copiedcurve);
                }
            }

            return Topology.ConvertToBSpline(edge);
        }

        /// <summary>
        /// Of the edge's two ends, the one closest to either end of the removed arc is extended to
        /// the corner. For example, if the last point is nearest to refP1, then after is true.
        /// </summary>
        static private TopoDS.TopoDS_Edge ApplySharpCorner(TopoDS.TopoDS_Edge e, gp.gp_Pnt refP1, gp.gp_Pnt refP2, gp.gp_Pnt corner)
        {
            var curve = Topology.GetCurve(e, true);
            var p11 = curve.Value(curve.FirstParameter());
            var p12 = curve.Value(curve.LastParameter());

            var distance = double.MaxValue;
            var after = false;
            foreach(var p2 in new gp.gp_Pnt[] { refP1, refP2 })
            {
                foreach(var atLast in new bool[] { false, true })
                {
                    var d1 = (atLast ? p12 : p11).SquareDistance(p2);
                    if (d1 < distance)
                    {
                        distance = d1;
                        after = atLast;
                    }
                }
            }

            return Topology.ExtendToPoint(e, corner, 2, after);
        }

        /// <summary>
        /// Only the first and last poles are examined. Each moves onto the nearest neighbour vertex
        /// within a squared distance of 0.001. A pole 0.02 away (0.0004 squared) is snapped, while
        /// one 0.05 away (0.0025 squared) is not.
        /// </summary>
        static private TopoDS.TopoDS_Edge ApplyCorrespondingEnds(TopoDS.TopoDS_Edge e, IEnumerable<TopoDS.TopoDS_Edge> eRefs)
        {
            var curve = Geom.Geom_BSplineCurve.DownCast(Topology.GetCurve(Topology.ConvertToBSpline(e), false));

            foreach(int i in new int[] { 1, curve.NbPoles() })
            {
                var diff = 0.001;
                gp.gp_Pnt bestp = null;
                foreach(var eRef in eRefs)
                {
                    foreach(var v in Topology.DeriveVertices(eRef))
                    {
                        var p = BRep.BRep_Tool.Pnt(v);
                        var d = curve.Pole(i).SquareDistance(p);
                        if(d < diff)
                        {
                            diff = d;
                            bestp = p;
                        }
                    }
                }
                if(bestp != null)
                {
                    curve.SetPole(i, bestp);
                }
            }
            
            return Topology.MakeEdge(curve);
        }

        delegate bool GetAdjacentCurveFunc(int curveIdx, int nbWireCurves, bool wireClosed, out int adjacentIdx);

        /// <summary>
        /// Neighbours are listed in the order before, then after.
        /// </summary>
        static private GetAdjacentCurveFunc[] AdjacentCurveFuncs =
        {
            GetCurveIdxBefore,
            GetCurveIdxAfter
        };

        /// <summary>
        /// On an open wire, index 0 gives -1 and false. On a closed wire, index 0 wraps around to
        /// the last index.
        /// </summary>
        static private bool GetCurveIdxBefore(int curveIdx, int nbWireCurves, bool wireClosed, out int preIdx)
        {
            preIdx = curveIdx - 1;
            if(wireClosed)
            {
                preIdx = curveIdx == 0 ? nbWireCurves - 1 : preIdx;
            }
            return preIdx >= 0;
        }

        /// <summary>
        /// On an open wire, the last index has no next curve. On a closed wire, it wraps around to
        /// 0.
        /// </summary>
        static private bool GetCurveIdxAfter(int curveIdx, int nbWireCurves, bool wireClosed, out int postIdx)
        {
            postIdx = curveIdx + 1;
            if(wireClosed)
            {
                postIdx = curveIdx == nbWireCurves - 1 ? 0 : postIdx;
            }
            return postIdx < nbWireCurves;
        }
    }
}
