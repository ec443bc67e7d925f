/*
 * Holds one Graphic3d_Camera: the public constructor makes a fresh camera, and the internal one
 * builds a new camera from an existing one.
 */
using Graphic3d;

namespace TelneVex
{
	public class Camera
	{
		#region properties

		internal Graphic3d_Camera Graphic3d_Camera { get; private set; }

		#endregion

		#region constructor

		public Camera()
		{
			Graphic3d_Camera = new Graphic3d_Camera();
		}

		internal Camera(Graphic3d_Camera cam)
		{
			Graphic3d_Camera = new Graphic3d_Camera(cam);
		}

		#endregion
	}
}
