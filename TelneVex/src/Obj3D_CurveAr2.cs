/*
 * A two-level curve collection whose components are restricted to Obj3D_CurveAr1 arrays, each
 * reparented when added.
 */
namespace TelneVex
{
    public class Obj3D_CurveAr2 : Obj3D_Curves
    {
        public new Obj3D_CurveAr1 this[int n]
        {
            get => (Obj3D_CurveAr1)Components[n];
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is Obj3D_CurveAr1;
        }

        public void AddCurves(Obj3D_CurveAr1 c)
        {
            AddValidComponent(c, true);
        }
    }
}
