using BOPAlgo;
using TopTools;

namespace TelneVex.Operations
{
    /// <summary>
    /// Data to avoid repetitive intersection computation on fused volumes
    /// </summary>
    public class BooleanOpData
    {
        /// <summary>
        /// Shapes on the left
        /// </summary>
        internal Obj3DContainer Arguments { get; private set; }

        /// <summary>
        /// Shapes on the right
        /// </summary>
        internal Obj3DContainer Tools { get; private set; }

        /// <summary>
        /// Internal structure containing pave blocks and so on
        /// </summary>
        internal BOPAlgo_PaveFiller DSFiller { get; private set; }

        /// <summary>
        /// will assign values to this instance
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="tools"></param>
        public void SetData(Obj3DContainer arguments, Obj3DContainer tools) 
        {
            Arguments = arguments;
            Tools = tools;

            // create intersection lines
            TopTools_ListOfShape builderArguments = new TopTools_ListOfShape();
            // Arguments and tools go into one list because the pave filler does not distinguish
            // the two groups; that split is made only later by the boolean operation.
            foreach (Obj3D o in arguments)
            {
                builderArguments.Append(o.Shape);
            }
            foreach (Obj3D o2 in tools)
            {
                builderArguments.Append(o2.Shape);
            }

            // Compute intersections and store information
            DSFiller = new BOPAlgo_PaveFiller();
            // The filler keeps references to these shapes; the containers must not be changed
            // before DoOperation uses them with this filler.
            DSFiller.SetArguments(builderArguments);
            DSFiller.Perform();

            // An error leaves Arguments, Tools and DSFiller assigned, so a failed instance must
            // not be reused.
            if (DSFiller.HasErrors())
            {
                throw new System.Exception(ReportHandler.ConvertReportToString(DSFiller.GetReport()));
            }
        }

    }

}
