
namespace TelneVex
{
    /**
     * <summary>A common interface for both <see cref="ISplineSurface">spline surface</see> and <see cref="IFace">face</see>.</summary>
     */
    public interface ISurface
    {
        /**
         * <summary>Calculates the area.</summary>
         */
        double CalcArea();

        /**
         * <summary>Returns the <see cref="Obj3D">Obj3D</see> reference.</summary>
         */
        Obj3D GetObj3D();

        /**
         * <summary>Returns the <see cref="Obj3D_Faces">Obj3D_Faces</see> reference.</summary>
         */
        Obj3D_Faces GetFaces();
    }
}
