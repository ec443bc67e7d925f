// Stand-in for Ansys Workbench's command context, add-in base, schematic queries and file
// management commands: they work on the in-memory project of DataModel.cs.
using System;
using System.Collections.Generic;
using System.IO;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;
using Ansys.Core.FileManagement;

namespace Ansys.Core.Commands
{
    /// <summary>What a command runs with: the project and its container locks.</summary>
    public interface IFullContext
    {
        Project Project { get; }
        IDisposable ContainerReadLock(DataObjectContainer container);
        IDisposable ContainerWriteLock(DataObjectContainer container);
    }

    public class FullContext : IFullContext
    {
        public FullContext(Project project) { Project = project; }

        public Project Project { get; }

        public IDisposable ContainerReadLock(DataObjectContainer container) => new Lock();

        public IDisposable ContainerWriteLock(DataObjectContainer container) => new Lock();

        /// <summary>A lock that guards nothing.</summary>
        private class Lock : IDisposable
        {
            public void Dispose() { }
        }
    }
}

namespace Ansys.Core.Addins
{
    public class AddinLoadContext { }

    public class AddinUnloadContext { }

    /// <summary>The base class of an add-in that Workbench loads.</summary>
    public abstract class AddinBase
    {
        public abstract void Load(AddinLoadContext context);
        public abstract void Unload(AddinUnloadContext context);
    }
}

namespace Ansys.ProjectSchematic.Queries
{
    public static class ProjectSchematicHelper
    {
        /// <summary>The references of the container's data objects of that type name.</summary>
        public static IEnumerable<DataReference> GetDataReferencesByType(Ansys.Core.Commands.IFullContext context, DataObjectContainer container, string typeName)
        {
            return container.ReferencesOfType(typeName);
        }
    }
}

namespace Ansys.Core.FileManagement
{
    /// <summary>The project folder and the files registered in the project.</summary>
    public class FileManager
    {
        internal FileManager(string projectFolder) { ProjectFolder = projectFolder; }

        public string ProjectFolder { get; }
        public Dictionary<string, DataReference> RegisteredFiles { get; } = new Dictionary<string, DataReference>();
        public Dictionary<DataReference, DataObjectContainer> FileContainers { get; } = new Dictionary<DataReference, DataObjectContainer>();

        /// <summary>The folder of an add-in within a system's folder.</summary>
        public string GetActiveAddinDirectoryPath(string systemDirectoryName, string addinName)
        {
            return Path.Combine(ProjectFolder, systemDirectoryName, addinName);
        }
    }
}

namespace Ansys.Core.FileManagement.Queries
{
    public static class IsFileRegisteredQuery
    {
        public static bool InvokeAndWait(Ansys.Core.Commands.IFullContext context, string filePath) =>
            Project.Active.FileManager.RegisteredFiles.ContainsKey(filePath);
    }

    public static class GetRegisteredFileQuery
    {
        public static DataReference InvokeAndWait(string filePath) =>
            Project.Active.FileManager.RegisteredFiles.TryGetValue(filePath, out var file) ? file : null;
    }
}

namespace Ansys.Core.FileManagement.Commands
{
    public static class RegisterFileCommand
    {
        public static DataReference InvokeAndWait(string filePath, string fileType, string description)
        {
            var file = new DataReference(filePath, null, filePath);
            Project.Active.FileManager.RegisteredFiles[filePath] = file;
            return file;
        }
    }

    public static class AssociateFileWithContainerCommand
    {
        public static void InvokeAndWait(DataReference file, DataObjectContainer container) =>
            Project.Active.FileManager.FileContainers[file] = container;
    }
}

namespace Ansys.Addins.Infrastructure.StaticHelpers
{
    public static class GetUniqueSystemDirectoryNameForContainerQuery
    {
        /// <summary>A system's folder is named after its container.</summary>
        public static string InvokeAndWait(DataObjectContainer container) => container.Name;
    }
}
