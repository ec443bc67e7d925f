using System.Collections.Generic;
using BRepAdaptor;
using BRep;
using BRepBuilderAPI;
using BRepOffsetAPI;
using BRepBndLib;
using BRepTools;
using TopoDS;
using gp;
using TopAbs;
using GeomLib;
using Bnd;
using System.Diagnostics;

namespace TelneVex
{
    /// <summary>
    /// used to combine multiple edges to an array of edges
    /// </summary>
    public class Obj2D_EdgeAr1 : Obj2D
    {
        // internal data        
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]    // only way I know to make collection display as flat list in debugger
        readonly List<Obj2D_Edge> edges = new List<Obj2D_Edge>();
        public Obj2D_Edge this[int n] {get {return edges[n];}}
        
        
        public Obj2D_EdgeAr1() : base() { }
        
        public void AddEdge(Obj2D_Edge e) { edges.Add(e); }
        
        /// <summary>
        /// The edge objects themselves are added, not copies.
        /// </summary>
        public void AddEdges(Obj2D_EdgeAr1 curves) { AddEdges(curves.edges); }
        /// <summary>
        /// The same edge may be added more than once; duplicates are not filtered.
        /// </summary>
        internal void AddEdges(List<Obj2D_Edge> curves)
        {
            foreach(Obj2D_Edge c in curves)
                AddEdge(c);
        }
    }
}
