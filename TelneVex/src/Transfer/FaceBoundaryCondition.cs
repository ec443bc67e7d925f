using System;

namespace TelneVex.Transfer
{
    /// <inheritdoc />
    public class FaceBoundaryCondition
    {
        /// <summary>
        /// Face Index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Any name of boundary condition
        /// </summary>
        public string Name { get; set; }
    }
}
