/*
 * Represents a 2D point stored in a single Geom2d_CartesianPoint, with coordinate access, distance
 * and equality tests, negation, copying and conversion to 3D. The Gp_Pnt2d setter and both SetData
 * overloads replace the stored object, whereas Negate and SetCoord change it in place. That
 * difference decides whether other owners sharing the same object see a change. X and Y fall back
 * to 0.0 while nothing is stored.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Geom2d;
using gp;
using LogThis;

namespace TelneVex
{
    public class Obj2D_Point : Obj2D
    {
        // internal data
        internal Geom2d_CartesianPoint  Geom2d_CartesianPoint {get; set;}
        // caution: If you change the coordinates of the returned gp_Pnt2d without changing
        // the woring copy, the geometry will have two different locations at the same time.
        internal gp_Pnt2d Gp_Pnt2d
        {
            // Returns a value built from the stored point, so changes made to it are not written
            // back; throws if no point is set.
            get {return Geom2d_CartesianPoint.Pnt2d();}
            // Replaces the stored object instead of editing it, so other holders of the old
            // Geom2d_CartesianPoint keep the old coordinates.
            set {Geom2d_CartesianPoint = new Geom2d_CartesianPoint(value);}
        }
        
        // getters and setters
        public double X    {get { if (Geom2d_CartesianPoint != null) return Geom2d_CartesianPoint.X(); else return 0.0;}}
        /// <summary>
        /// An unset point reports (0, 0) through X and Y, while Gp_Pnt2d and Negate need a stored
        /// point.
        /// </summary>
        public double Y    {get { if (Geom2d_CartesianPoint != null) return Geom2d_CartesianPoint.Y();else return 0.0;}}
     
        
        
        ////////////////////////////////////////////////////
        /// Constructors
        ////////////////////////////////////////////////////
        public Obj2D_Point():base(){ }
        /// <summary>
        /// creates point and sets data
        /// </summary>
        public Obj2D_Point(double x, double y):this() { SetData(x, y); }
        // protected constructors
        internal Obj2D_Point(gp_XY vector) : this() { SetData(vector); }
        internal Obj2D_Point(gp_Pnt2d p) : this() { this.Gp_Pnt2d = p; }
        /// <summary>
        /// Keeps the given object itself, so this point and the caller share the same geometry.
        /// </summary>
        internal Obj2D_Point(Geom2d_CartesianPoint p) : this() { this.Geom2d_CartesianPoint = p; }

        
        ///////////////////////////////////////////////////////
        /// Data setter
        ///////////////////////////////////////////////////////
        public Obj2D_Point Copy() { return new Obj2D_Point(X, Y); }
        
        /// <summary>
        /// sets coordinates of the point
        /// </summary>
        public void SetData(double x, double y) 
        {
            Geom2d_CartesianPoint = new Geom2d_CartesianPoint(x, y);
        }
        
        internal void SetData(gp_XY vec)
        {
           Geom2d_CartesianPoint = new Geom2d_CartesianPoint(vec.X(),vec.Y());
        }

        ////////////////////////////////////////
        /// Point-relations
        ////////////////////////////////////////
        
        /// <summary>
        /// checks if another point is about the same    
        /// </summary>
        public bool IsEqual(Obj2D_Point p)
        {
            return IsEqual(p, Precision.Precision.Confusion());
        }
        
        public bool IsEqual(Obj2D_Point p, double tolerance)
        {
            // Compares squared values to avoid a square root. The test is strict, so with a
            // tolerance of 1e-7 two points exactly 1e-7 apart are not equal.
            return DistanceSqr(p) < tolerance * tolerance;
        }
        
        public double Distance(Obj2D_Point p)
        {
            return Gp_Pnt2d.Distance(p.Gp_Pnt2d);
        }
        
        public double DistanceSqr(Obj2D_Point p)
        {
            return Gp_Pnt2d.SquareDistance(p.Gp_Pnt2d);
        }
        
        public void Negate()
        {
            var x=X;
            var y=Y;
            
            // Changes the stored object in place. Every Obj2D_Point or array sharing it, for
            // example through Obj2D_PointAr1.Copy or Close, sees the negated coordinates.
            Geom2d_CartesianPoint.SetX(-x);
            Geom2d_CartesianPoint.SetY(-y);
        }
        
        internal double CalcMinDistance(Obj2D o)
        {
            var casted_p = o as Obj2D_Point;
            if(casted_p!=null)
                return Distance(casted_p);
            else
                throw new Exception("Not implemented!");
        }
        
        public override Obj2D CopyDeep()
        {
            Obj2D_Point result = (Obj2D_Point)base.CopyDeep();
            // Copies the geometry object itself, so the clone no longer shares the stored
            // Geom2d_CartesianPoint with this point. Copy, by contrast, rebuilds the point from X
            // and Y.
            result.Geom2d_CartesianPoint=Geom2d_CartesianPoint.DownCast(Geom2d_CartesianPoint.Copy());
            return result;
        }

        public bool IsValid()
        {
            return MathFunctions.IsValidDouble(X) && MathFunctions.IsValidDouble(Y);
        }
        
        public Obj3D_Point ConvertToObj3D()
        {
            return new Obj3D_Point(X, Y, 0.0);
        }
        
        /// <summary>
        /// generates a string from the object data
        /// </summary>
        public override string ToString()
        {            
            if(Geom2d_CartesianPoint == null) return base.ToString();
            return base.ToString()  + " x: " + Geom2d_CartesianPoint.X().ToString() + ", y: " + Geom2d_CartesianPoint.Y().ToString();
        }
    }
}
