namespace TelneVex
{
    /// <summary>
    /// Open chain of straight segments through points, e.g. a control polygon. SetData(Obj3D_PointAr1)
    /// is the wire's; Periodic stays false, so the chain is not closed.
    /// </summary>
    public class Obj3D_Polyline : Obj3D_Wire
    {
        public Obj3D_Polyline()
        {
        }
    }
}
