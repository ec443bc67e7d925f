namespace TelneVex
{
    /// <summary>
    /// Loft strategy through sections. Its surfaces have the u and v directions swapped compared
    /// with Obj3D_LoftSurf, so Obj3D_PatchSurf exchanges the isolines for it.
    /// </summary>
    public class Obj3D_ThruSections : Obj3D_LoftSurf
    {
    }
}
