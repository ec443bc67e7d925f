namespace TelneVex
{
    /// <summary>
    /// Common base of the point arrays Obj3D_PointAr1, Obj3D_PointAr2 and Obj3D_PointAr3. The
    /// elements of an array are its components.
    /// </summary>
    public abstract class Obj3D_PointArray : Obj3D_TypedList
    {
        /// <summary>
        /// Debug view of the start points, one dimension lower: the first point of each row. The
        /// points are shared with this array and keep their parent.
        /// </summary>
        public abstract Obj3D_PointArray GetFirstPoints();
    }
}
