/*
 * Keeps an ordered list of Obj2D_Point references and converts between that list and the 1-based
 * TColgp point arrays the geometry code uses. Obj2D_Spline relies on this, for example, when it
 * reads poles or passes points to interpolation. Most setters and Copy work on references, so one
 * Obj2D_Point can appear in several arrays, or twice in one array after Close. CopyDeep is the way
 * to get independent points.
 */
using System.Collections.Generic;
using TColgp;
using TColStd;
using BRepBuilderAPI;
using Geom2d;
using TopAbs;
using TopoDS;
using Geom;
using GeomAPI;
using Adaptor3d;
using gp;
using System.Diagnostics;
using LogThis;

namespace TelneVex
{
    public class Obj2D_PointAr1 : Obj2D
    {
        // internal data
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]    // only way I know to make collection display as flat list in debugger
        List<Obj2D_Point> points = new List<Obj2D_Point>();
        /// <summary>
        /// Exposes the live list, so callers can change the array's contents directly through it.
        /// </summary>
        internal List<Obj2D_Point> Points {get {return points;}}
        
        public int                  PointCount  {get {return points.Count;}}
        public Obj2D_Point     this[int n] {get {return points[n];}}

        // internal dat access
        internal TColgp_Array1OfPnt2d TColgp_Array1OfPnt2d    {
            // Builds a fresh handle array through the getter below and returns its contents.
            get {return TColgp_HArray1OfPnt2d.Array1();}
            set {
                    Clear();
                    // Starts from Lower whatever its value, so an array indexed 1..3 and one
                    // indexed 0..2 both become list entries 0, 1 and 2.
                    for(int i=value.Lower();i<=value.Upper();i++)
                        AddPoint(new Obj2D_Point(value.Value(i)));
            }
        }
        internal TColgp_HArray1OfPnt2d TColgp_HArray1OfPnt2d  {
            get
                {
                    int len = points.Count;
                    // The kernel array is 1-based, so list entry i-1 fills slot i; three points
                    // fill slots 1 to 3.
                    TColgp_HArray1OfPnt2d nodes = new TColgp_HArray1OfPnt2d(1, len);
                    for(int i = 1; i<=len; i++)
                    {
                        nodes.SetValue(i,GetPoint(i-1).Gp_Pnt2d);
                    }
                    return nodes;
                }
        }

        ////////////////////////////////////
        /// Constructors
        ////////////////////////////////////        
        public Obj2D_PointAr1() : base() { }

        public void Clear() { points.Clear(); }

        ////////////////////////////////////
        /// getters
        ////////////////////////////////////
        public Obj2D_Point GetPoint(int n) { return this[n]; }
        
        ////////////////////////////////////
        /// setters
        ////////////////////////////////////
        public void InsertPoint(int n, Obj2D_Point obj) { points.Insert(n,obj); }
        
        public void SetPoint(int n, Obj2D_Point obj) { points[n] = obj; }
        
        public void AddPoint(Obj2D_Point obj) { points.Add(obj); }
        
        public void RemovePointAt(int n) { points.RemoveAt(n); }

        ////////////////////////////////////
        /// misc.
        ////////////////////////////////////
        public bool HasPoints() { return points.Count != 0; }

        public Obj2D_PointAr1 Copy() 
        {
            Obj2D_PointAr1 result = new Obj2D_PointAr1();
            // Shallow copy: the new list holds the same Obj2D_Point objects. Replacing an entry
            // affects only one array, but Negate or SetCoord on a point shows up in both.
            foreach(Obj2D_Point p in Points)
                result.AddPoint(p);
            return result;
        }
        public override Obj2D CopyDeep() 
        {
            Obj2D_PointAr1 result = (Obj2D_PointAr1) base.CopyDeep();
            foreach(Obj2D_Point p in Points)
                result.AddPoint((Obj2D_Point)p.CopyDeep());
            return result;
        }

        public void Close() 
        {
            if (points.Count > 0)
                AddPoint(points[0]);
        }
        
        public bool IsAdjacentBefore(Obj2D_PointAr1 ar, double tolerance)
        {
            // Throws when either array is empty, because index -1 or 0 is then out of range.
            Obj2D_Point p1 = this[this.PointCount - 1];
            Obj2D_Point p2 = ar[0];
            
            return p1.IsEqual(p2, tolerance);
        }
        
        public Obj3D_PointAr1 ConvertToObj3D()
        {
            Obj3D_PointAr1 result = new Obj3D_PointAr1();
            foreach(Obj2D_Point p in Points)
                result.AddPoint(p.ConvertToObj3D());
            return result;
        }
        
        /// <summary>
        /// generates a string from the object data
        /// </summary>
        public override string ToString() {return base.ToString() +  " PtCt: " + PointCount.ToString(); }
    }
}
