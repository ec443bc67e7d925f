namespace TelneVex
{
	// Interface for classes that provide their faces.

	public interface IFaces
	{
		/// <summary>
		/// The faces of the implementing object.
		/// </summary>
		Obj3D_Faces Faces { get; }
	}

}
