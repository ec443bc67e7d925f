using System;
using TColgp;

namespace TelneVex
{
    /// <summary>
    /// Grid of point rows; the rows (Obj3D_PointAr1) are the components. Reading a row beyond the
    /// end grows the grid with empty rows.
    /// </summary>
    public class Obj3D_PointAr2 : Obj3D_PointArray
    {
        public new Obj3D_PointAr1 this[int i]
        {
            get
            {
                // Reading index i creates every missing row up to i, so even a getter call changes
                // ComponentCount.
                while (i > ComponentCount - 1)
                    AddPointAr1(new Obj3D_PointAr1());
                return (Obj3D_PointAr1)Components[i];
            }
            set
            {
                // Setting inserts and shifts later rows instead of replacing the row at i.
                InsertComponent(i, value);
            }
        }

        /// <summary>
        /// A fresh OCCT array (1..rows, 1..columns) on every read; the column count is taken from
        /// the first row.
        /// </summary>
        internal TColgp_Array2OfPnt TColgp_Array2OfPnt
        {
            get
            {
                int rows = ComponentCount;
                int cols = this[0].PointCount;
                TColgp_Array2OfPnt result = new TColgp_Array2OfPnt(1, rows, 1, cols);
                for (int i = 0; i < rows; i++)
                    for (int n = 0; n < cols; n++)
                        result.SetValue(i + 1, n + 1, this[i][n].Gp_Pnt);
                return result;
            }
        }

        public Obj3D_PointAr2() : base()
        {
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is Obj3D_PointAr1;
        }

        public Obj3D_PointAr1 GetPointAr1(int i) { return this[i]; }

        public Obj3D_Point GetPoint(int i, int n) { return this[i][n]; }

        /// <summary>
        /// Missing rows up to i are created first, then the point is inserted at n in row i.
        /// </summary>
        public void InsertPoint(int i, int n, Obj3D_Point obj) { this[i].InsertComponent(n, obj); }

        public void AddPointAr1(Obj3D_PointAr1 ar) { AddValidComponent(ar, true); }

        /// <summary>
        /// False for an empty grid or an empty first row.
        /// </summary>
        public bool HasPoints() { return ComponentCount != 0 && this[0].PointCount != 0; }

        /// <summary>
        /// Row counts must match, otherwise this throws. Each row's last point is checked against
        /// the first point of the matching row in ar (tolerance Precision.Confusion).
        /// </summary>
        public bool IsAdjacentBefore(Obj3D_PointAr2 ar)
        {
            if (ComponentCount != ar.ComponentCount)
                throw new Exception("Obj3D_PointAr2.IsAdjacentBefore: The two arrays have different dimension.");

            for (int i = 0; i < ComponentCount; i++)
            {
                Obj3D_PointAr1 row = this[i];
                if (!row[row.PointCount - 1].IsEqual(ar[i][0]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// One interpolating spline per row, in row order.
        /// </summary>
        public Obj3D_CurveAr1 CreateCurves()
        {
            Obj3D_CurveAr1 result = new Obj3D_CurveAr1();
            for (int i = 0; i < ComponentCount; i++)
            {
                Obj3D_Spline spline = new Obj3D_Spline();
                spline.SetDataInterpolation(this[i]);
                result.AddCurve(spline);
            }
            return result;
        }

        /// <summary>
        /// The first point of each row, as one row.
        /// </summary>
        public override Obj3D_PointArray GetFirstPoints()
        {
            Obj3D_PointAr1 result = new Obj3D_PointAr1();
            for (int i = 0; i < ComponentCount; i++)
                result.AddComponent2(this[i][0], false);
            return result;
        }
    }
}
