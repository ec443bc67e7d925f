using System.Windows.Forms;
using TelneVex.Operations;

namespace TelneVex
{
	#region ENUM

	/// <summary>
	/// Used to indicate which operations was aborted. 
	/// </summary>
	public enum ErrorState
	{
		/// <summary>
		/// Fatal error
		/// </summary>
		Error,
		/// <summary>
		/// Operations aborted because a child operation returned Error. Terminates Sweep operation.
		/// </summary>
		Propagated,
		/// <summary>
		/// Nonfatal error. Only TopLoc_Location for transform couldn't be created. On call tests Shape.IsNull().
		/// </summary>
		NoError,
	}

	#endregion

}
