using AIS;

namespace TelneVex.Analyses
{
	internal static class AisObjectEquality
	{
		/// <summary>
		/// Checks for equality of 2 AIS_InteractiveObject
		/// </summary>
		/// <param name="o1">the AIS_InteractiveObject</param>
		/// <param name="o2">the AIS_InteractiveObject</param>
		/// <returns>true if the same object otherwise false</returns>
		public static bool IsEqual(AIS_InteractiveObject o1, AIS_InteractiveObject o2)
		{
			// Null handles never compare equal, even when both are null.
			if(o1.IsNull() || o2.IsNull())
			{
				return false;
			}

			int i = o1.GetRefCount();
			o2.IncrementRefCounter();
			bool r = i != o1.GetRefCount();
			o2.DecrementRefCounter();
			return r;
		}
	}
}
