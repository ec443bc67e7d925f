using System;
namespace TelneVex
{
    public class TelneVex_Starter
    {
        private OCCExt.OCCExt_Starter wrapperStarter;

        public void Init()
        {
            // Makes incremental meshing run in parallel by default for all later mesh calls.
            BRepMesh.BRepMesh_IncrementalMesh.SetParallelDefault(true);
            Message.Message.DefaultMessenger().Printers().Clear(); // Default OCC Messanger shouldnt display error messages etc. in GUI
            wrapperStarter = new OCCExt.OCCExt_Starter();
        }

        /// <summary>
        /// Returns which OpenCascade Version is needed for Dll execution
        /// </summary>
        public string OCCVersionNeeded
        {
            get
            {
                // Compared as a string with OCCVersionLoaded, so the format must be exactly
                // major.minor.maintenance.
                return "7.3.0";
            }
        }
        /// <summary>
        /// Returns the loaded OpenCascade Version.
        /// </summary>
        public string OCCVersionLoaded
        {
            get
            {
                return Standard.Standard_Version.Major() + "."
                        + Standard.Standard_Version.Minor() + "."
                        + Standard.Standard_Version.Maintenance();
            }
        }
        /// <summary>
        /// Returns true if the OCC Version the TelneVex.dll was build for corresponds with the loaded OccVersion.
        /// </summary>
        /// <returns>Returns true if the OCC Version the TelneVex.dll was build for corresponds with the loaded OccVersion.</returns>
        public bool CheckOCCVersion()
        {
            // Exact string match: any different maintenance release fails the check.
            return OCCVersionLoaded == OCCVersionNeeded;
        }

        /// <summary>
        /// Redirects the native error output to the path
        /// </summary>
        public void RedirectErrorStream(string path)
        {
            // Adds a printer without removing earlier ones, so calling this twice writes to both
            // paths.
            Message.Message.DefaultMessenger().AddPrinter(new Message.Message_PrinterOStream(path, true));
            // Lets redirection work even when Init was not called first.
            if (this.wrapperStarter == null)
                this.wrapperStarter = new OCCExt.OCCExt_Starter();
            this.wrapperStarter.RedirectErrorStream(path);
        }
    }
}
