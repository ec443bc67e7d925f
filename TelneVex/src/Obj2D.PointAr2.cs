/*
 * Groups several Obj2D_PointAr1 components, such as consecutive stretches of a polyline whose last
 * and first points should coincide. ConcatPoints merges the components into one array on that
 * assumption. IsAdjacentBefore checks adjacency component by component against another group.
 * ShareBoundaryPoints forces each pair of shared points to match.
 */
using System;
using System.Collections.Generic;
using LogThis;

namespace TelneVex
{
    public class Obj2D_PointAr2
    {
        private List<Obj2D_PointAr1>	Components = new List<Obj2D_PointAr1>();
        
        public Obj2D_PointAr1 this[int i]
        {
            get
            {
                // Reading grows the list: asking for index 3 on an empty group first adds four
                // empty components, so even lookups change Components.
                while (i > Components.Count-1)
                    Components.Add(new Obj2D_PointAr1());
                return Components[i];
            }
            set
            {
                // Inserts at i instead of replacing, so the component previously at i moves to
                // i+1.
                InsertPointAr1(i,value);
            }
        }

        public Obj2D_PointAr2() { }

        public Obj2D_PointAr1 GetPointAr1(int i) { return this[i]; }
        
        private void InsertPointAr1(int i, Obj2D_PointAr1 ar) { Components.Insert(i,ar); }

        public Obj2D_Point GetPoint(int i, int n) { return this[i][n]; }
        
        public void InsertPoint(int i, int n, Obj2D_Point obj) { this[i].InsertPoint(n,obj); }
        
        public void AddPointAr1(Obj2D_PointAr1 ar) { Components.Add(ar); }
        
        /// <summary>
        /// Only the first component is checked. Count is tested first so that this[0] does not add
        /// an empty component.
        /// </summary>
        public bool HasPoints() { return Components.Count != 0 && this[0].HasPoints(); }

        public Obj2D_PointAr2 Copy() 
        {
            Obj2D_PointAr2 result = new Obj2D_PointAr2();
            // Shallow copy: both groups hold the same component arrays.
            foreach(Obj2D_PointAr1 ar in Components)
                result.AddPointAr1(ar);
            return result;
        }
        
        public Obj2D_PointAr1 ConcatPoints()
        {
            Obj2D_PointAr1 result = new Obj2D_PointAr1();
            int point_count = -1;
            for(int i=0; i<Components.Count; i++)
            {
                int start = 0;
                // Skips the first point of every component after the first, treating it as equal
                // to the previous component's end. For example, [A, B, C] and [C, D] give A, B, C,
                // D.
                if(i!=0) start = 1;
                    for(int n=start; n<this[i].PointCount; n++)
                {
                    point_count++;
                    // point_count counts the inserts so far, so each insert lands at the end.
                    result.InsertPoint(point_count,this[i][n]);
                }
            }
            return result;
        }
        
        public bool IsAdjacentBefore(Obj2D_PointAr2 ar) { return IsAdjacentBefore(ar, Precision.Precision.Confusion()); }
        
        public bool IsAdjacentBefore(Obj2D_PointAr2 ar, double tolerance) 
        {
            if (Components.Count != ar.Components.Count)
            {
                throw new Exception("Obj2D_PointAr2.IsAdjacentBefore: The two arrays have different dimension.");
            }
            
            for(int i=0; i<Components.Count; i++)
            {
                if(!this[i].IsAdjacentBefore(ar[i],tolerance))
                    return false;
            }
            
            return true;
        }
        
        public void ShareBoundaryPoints()
        {
            for(int i=0; i<Components.Count-1; i++)
            {
                Obj2D_PointAr1 ar1 = this[i];
                Obj2D_Point p = ar1.GetPoint(ar1.PointCount-1);
                // Writes the end coordinates of component i into the first point of component i+1
                // in place, so anything sharing that point sees the change. The ascending order
                // lets a one-point component pass the value along to the next one. An empty
                // component makes the indexing throw.
                this[i+1][0].Geom2d_CartesianPoint.SetCoord(p.X, p.Y);
            }
        }
    }
}
