/*
 * Base 2D object whose deep copy creates a new instance of its runtime type through that type's
 * public parameterless constructor.
 */
using System;

namespace TelneVex
{
	public class Obj2D
	{
		#region constructor

		public Obj2D() { }

		#endregion

		#region copy

		public virtual Obj2D CopyDeep()
		{
			return CopyDeepCreateObject();
		}

		protected virtual Obj2D CopyDeepCreateObject()
		{
			return (Obj2D)GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
		}

		#endregion
	}
}
