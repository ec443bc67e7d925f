namespace TelneVex.Transfer
{
    public enum ExportFormatVol
    {
        Abaqus = 0,
        Fluent = 1,
        Netgen = 2,
        OpenFOAM = 3,
        /// <summary>
        /// OpenFOAM_Compressed takes the implicit value 4, one after OpenFOAM.
        /// </summary>
        OpenFOAM_Compressed
    }

    /// <summary>An enum represents the coarseness of surface meshing.</summary>
    public enum Grading
    {
        Coarse = 0,
        Moderate = 1,
        Fine = 2
    }

    /// <summary>An enum represents the granularity of volume meshing.</summary>
    public enum Granularity
    {
        VeryCoarse = 0,
        Coarse = 1,
        Moderate = 2,
        Fine = 3,
        VeryFine = 4,
        /// <summary>
        /// Custom takes the implicit value 5, which sits past the preset range 0 to 4.
        /// </summary>
        Custom
    }

    public enum Optimization
    {
        None = 0,
        Low = 1,
        Moderate = 2,
        High = 3
    }

    public enum ReturnStatus
    {
        Done,
        Failed,
        Warning,
        Cancelled
    }
}
