using System.Collections.Generic;
using System.Linq;
using TColgp;

namespace TelneVex
{
    /// <summary>
    /// Ordered list of points; the points are the components. Index n here is 0-based, while the
    /// OCCT arrays produced from it are 1-based.
    /// </summary>
    public class Obj3D_PointAr1 : Obj3D_PointArray
    {
        /// <summary>
        /// The points as a typed list. The list is a copy: adding to it does not change the array.
        /// </summary>
        public List<Obj3D_Point> Points { get { return Components.Cast<Obj3D_Point>().ToList(); } }

        public int PointCount { get { return ComponentCount; } }

        public new Obj3D_Point this[int n] { get { return (Obj3D_Point)Components[n]; } }

        // internal data access
        internal TColgp_Array1OfPnt TColgp_Array1OfPnt
        {
            // Each read rebuilds a fresh OCCT array from the current points.
            get { return TColgp_HArray1OfPnt.Array1(); }
            set
            {
                // Assigning replaces all points. Indices are read from Lower() to Upper(), so
                // arrays that do not start at 1 are also handled.
                Clear();
                for (int i = value.Lower(); i <= value.Upper(); i++)
                    AddPoint(new Obj3D_Point(value.Value(i)));
            }
        }

        internal TColgp_HArray1OfPnt TColgp_HArray1OfPnt
        {
            get
            {
                // The OCCT array is 1-based: 3 points fill indices 1..3 from list indices 0..2.
                int len = PointCount;
                TColgp_HArray1OfPnt nodes = new TColgp_HArray1OfPnt(1, len);
                for (int i = 1; i <= len; i++)
                    nodes.SetValue(i, this[i - 1].Gp_Pnt);
                return nodes;
            }
        }

        public Obj3D_PointAr1() : base()
        {
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is Obj3D_Point;
        }

        /// <summary>
        /// Appends the point; it becomes a component of this array.
        /// </summary>
        public void AddPoint(Obj3D_Point p)
        {
            AddValidComponent(p, true);
        }

        public void RemovePointAt(int n)
        {
            Components.RemoveAt(n);
        }

        /// <summary>
        /// Removes all points.
        /// </summary>
        public void Clear()
        {
            Components.Clear();
        }

        /// <summary>
        /// An array holding only the first point (empty for an empty array).
        /// </summary>
        public override Obj3D_PointArray GetFirstPoints()
        {
            Obj3D_PointAr1 result = new Obj3D_PointAr1();
            if (PointCount > 0)
                result.AddComponent2(this[0], false);
            return result;
        }
    }
}
