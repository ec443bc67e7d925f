namespace TelneVex
{
    /// <summary>
    /// Typed list of surfaces: only objects implementing ISurface are accepted.
    /// </summary>
    public class Obj3D_Surfaces : Obj3D_TypedList
    {
        public Obj3D_Surfaces() : base()
        {
        }

        protected override string DefaultName()
        {
            return "Surfaces";
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is ISurface;
        }
    }
}
