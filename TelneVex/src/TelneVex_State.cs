namespace TelneVex
{
    /// <summary>
    /// Global debug switches of the library. Both are off by default.
    /// </summary>
    public static class TelneVex_State
    {
        /// <summary>
        /// Turns on extra logging and the more expensive shape analysis.
        /// </summary>
        public static bool DEBUG = false;

        /// <summary>
        /// Adds debug geometry (e.g. the first points of point arrays) to the object tree.
        /// </summary>
        public static bool DEBUG_OBJ3D = false;
    }
}
