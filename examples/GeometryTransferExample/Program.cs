/*
 * Sets up a project with one system, loads the geometry transfer add-in, and writes a geometry
 * file into the system's add-in folder. It then drives one downstream connection through its whole
 * life: acquire with the data type given, retrieve twice, release. The first retrieval creates the
 * transferred data and the second updates it, which the printed update count shows. After release,
 * it prints how many TransferData objects remain.
 */
using System;
using System.IO;
using System.Linq;
using Ansys.Addins.Infrastructure;
using Ansys.Core.Addins;
using Ansys.Core.Commands;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;
using GeometryTransfer;

namespace GeometryTransferExample
{
    /// <summary>The ACT object of a system, which names its geometry file.</summary>
    [DataEntity("ACTObject")]
    public class ActObject : DataObject
    {
        public ActObject(string name, DataObjectContainer container) : base(name, container) { }
    }

    /// <summary>
    /// Plays Workbench's part: a project with one system, the add-in loaded, and a downstream system
    /// that acquires, retrieves twice and releases a connection to the system's geometry.
    /// Usage: GeometryTransferExample.exe projectFolder dataType
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: GeometryTransferExample projectFolder dataType");
                return 1;
            }
            var project = new Project(args[0]);
            var context = new FullContext(project);
            var system = project.CreateContainer("SYS");
            new GeometryTransferAddin().Load(new AddinLoadContext());

            // The ACT object names the geometry file, so both objects must exist in the system
            // before a connection is acquired.
            var geometry = new CustomGeometryData("Geometry", system);
            var actObject = new ActObject("ACTObject", system);
            string actFolder = project.FileManager.GetActiveAddinDirectoryPath(system.Name, "ACT");
            Directory.CreateDirectory(actFolder);
            // The file is written before its name is stored, and the property holds only the file
            // name, relative to the folder created above.
            File.WriteAllText(Path.Combine(actFolder, "part.agdb"), "geometry");
            project.SetProperty(actObject.GetDataReference(), "GeometryFilePath", "part.agdb");

            // The returned key identifies this connection in every later call.
            Guid key = geometry.AcquireDataConnection(context, new TransferDataArgs(args[1]));
            Console.WriteLine("acquired key " + key);
            var created = geometry.RetrieveData(context, key);
            Console.WriteLine("retrieved (create) " + created + ", registered files: " + string.Join(", ", project.FileManager.RegisteredFiles.Keys));
            var updated = geometry.RetrieveData(context, key);
            Console.WriteLine("retrieved (update) " + updated + ", update count " + project.GetProperty(updated, "UpdateCount"));
            geometry.ReleaseDataConnection(context, key);
            // Counts the TransferData objects still present in the system after the connection is
            // released.
            Console.WriteLine("released; transfer data left: " + system.Objects.Count(o => o.TypeName == "TransferData"));
            return 0;
        }
    }
}
