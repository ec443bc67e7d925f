/*
 * Holds a collection of curves. The indexer and DoIsValidComponent restrict components to
 * Obj3D_Curve, and every Add method routes through AddValidComponent, which reparents by default.
 * GetConnectedEdges collects, by depth-first recursion, each edge of this collection that is
 * reachable from a starting edge through shared boundary points.
 */
namespace TelneVex
{
    using System;
    using System.Linq;

    public class Obj3D_CurveAr1 : Obj3D_Curves
    {
        public new Obj3D_Curve this[int n]
        {
            // The cast relies on DoIsValidComponent having admitted only curves.
            get => (Obj3D_Curve)Components[n];
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is Obj3D_Curve;
        }

        public void AddEdge(Obj3D_Edge e)
        {
            AddCurve(e, true);
        }

        public void AddCurve(Obj3D_Curve c)
        {
            AddCurve(c, true);
        }

        private void AddCurve(Obj3D_Curve c, bool setParent)
        {
            AddValidComponent(c, setParent);
        }

        /// <summary>
        /// Passing setParent false lists the curves here without reparenting them.
        /// </summary>
        public void AddCurves(Obj3D_CurveAr1 curves, bool setParent)
        {
            foreach (var c in curves)
            {
                AddCurve((Obj3D_Curve)c, setParent);
            }
        }

        public Obj3D_CurveAr1 GetConnectedEdges(Obj3D_Edge edge)
        {
            // The starting edge always goes into the result, even if it is not in this collection;
            // a null edge gives an empty result.
            var result = new Obj3D_CurveAr1();
            GetConnectedEdges(edge, result);
            return result;
        }

        /// <summary>
        /// The recursion goes as deep as the longest chain of connected edges; the Contains check
        /// stops cycles. The edges are only listed in the result, not reparented.
        /// </summary>
        private void GetConnectedEdges(Obj3D_Edge edge, Obj3D_CurveAr1 result)
        {
            if (edge != null)
            {
                result.AddCurve(edge, false);

                foreach (var c in this)
                {
                    // Curves that are not edges are skipped.
                    var e = ((Obj3D_Curve)c) as Obj3D_Edge;
                    if (e != null && !result.Contains(e) && e.HasCommonBoundaryPoint(edge))
                    {
                        GetConnectedEdges(e, result);
                    }
                }
            }
        }
    }
}
