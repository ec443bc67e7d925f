/*
 * Exercises CustomGeometryData's connection lifecycle against a fresh project rooted in a unique
 * temporary folder. Acquiring a key creates a TransferData named after the requested data type, or
 * reuses one that exists. Retrieving by key creates the geometry once and registers the geometry
 * file when it exists on disk. Releasing removes the key and deletes the TransferData once no key
 * remains. The constructor builds a new project, context and SYS container for every test, so
 * tests share no state; tests that check file registration call WriteGeometryFile before
 * retrieving.
 */
using System;
using System.IO;
using System.Linq;
using Ansys.Addins.Infrastructure;
using Ansys.Core.Commands;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;
using Ansys.DesignModeler.Core.DataModel;
using GeometryTransfer;
using Xunit;

namespace GeometryTransfer.Tests
{
    /// <summary>
    /// Minimal data object registered under the entity name ACTObject; WriteGeometryFile creates
    /// one to carry the GeometryFilePath property the retrieval tests depend on.
    /// </summary>
    [DataEntity("ACTObject")]
    public class ActObject : DataObject
    {
        public ActObject(string name, DataObjectContainer container) : base(name, container) { }
    }

    public class CustomGeometryDataTests
    {
        private readonly Project project;
        private readonly FullContext context;
        /// <summary>
        /// Holds the geometry, every TransferData and the ActObject; TransferDatas scans it.
        /// </summary>
        private readonly DataObjectContainer system;
        private readonly CustomGeometryData geometry;

        public CustomGeometryDataTests()
        {
            // A new GUID folder under the temp path for each test instance keeps separate tests
            // from sharing project files.
            project = new Project(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            context = new FullContext(project);
            system = project.CreateContainer("SYS");
            geometry = new CustomGeometryData("Geometry", system);
        }

        /// <summary>
        /// Creates the ActObject, makes the active addin folder for SYS, optionally writes
        /// part.agdb there, and returns the full path so tests can look up the registered file;
        /// with onDisk false the property still names the file but nothing exists on disk.
        /// </summary>
        private string WriteGeometryFile(bool onDisk)
        {
            var actObject = new ActObject("ACTObject", system);
            string folder = project.FileManager.GetActiveAddinDirectoryPath("SYS", "ACT");
            Directory.CreateDirectory(folder);
            if (onDisk)
                File.WriteAllText(Path.Combine(folder, "part.agdb"), "geometry");
            // Only the bare file name is stored, while the retrieval test looks up RegisteredFiles
            // by the full path returned below.
            project.SetProperty(actObject.GetDataReference(), "GeometryFilePath", "part.agdb");
            return Path.Combine(folder, "part.agdb");
        }

        /// <summary>
        /// Filters by type, so the geometry and ActObject living in the same container are not
        /// counted.
        /// </summary>
        private TransferData[] TransferDatas() => system.Objects.OfType<TransferData>().ToArray();

        [Fact]
        public void Acquire_CreatesTransferDataNamedAfterTheDataTypeHoldingTheKey()
        {
            Guid key = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));

            var transferData = Assert.Single(TransferDatas());
            Assert.Equal("Mesh", transferData.GetDataReference().Name);
            Assert.Equal(new[] { key }, transferData.ConnectionKeys);
        }

        [Fact]
        public void Acquire_SameTypeTwice_ReusesTransferDataWithAnotherKey()
        {
            Guid first = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));
            Guid second = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));

            Assert.NotEqual(first, second);
            // Keys are kept in acquisition order on the single shared TransferData.
            Assert.Equal(new[] { first, second }, Assert.Single(TransferDatas()).ConnectionKeys);
        }

        [Fact]
        public void Retrieve_RegistersGeometryFileThenCreatesAndUpdatesGeometry()
        {
            string path = WriteGeometryFile(onDisk: true);
            Guid key = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));

            DataReference created = geometry.RetrieveData(context, key);
            // The second retrieval with the same key must return the same reference without
            // updating again, which is why UpdateCount stays at 1.
            DataReference again = geometry.RetrieveData(context, key);

            Assert.Same(created, TransferDatas()[0].Data);
            Assert.Same(created, again);
            Assert.Equal(1, project.GetProperty(created, "UpdateCount"));
            var file = project.FileManager.RegisteredFiles[path];
            // The file is registered to the SYS container, and the geometry keeps the same file
            // reference.
            Assert.Same(system, project.FileManager.FileContainers[file]);
            Assert.Same(file, geometry.GeomFileReference);
        }

        [Fact]
        public void Retrieve_KeyNoTransferDataHolds_ReturnsNullAndCreatesNothing()
        {
            geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));
            // Counted after acquiring, so only objects made by the failed retrieval could change
            // it.
            int objects = system.Objects.Count;

            Assert.Null(geometry.RetrieveData(context, Guid.NewGuid()));
            Assert.Equal(objects, system.Objects.Count);
        }

        [Fact]
        public void Retrieve_GeometryFileMissing_RegistersNoFile()
        {
            WriteGeometryFile(onDisk: false);
            Guid key = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));

            // Geometry is still produced; only the file registration is skipped.
            Assert.NotNull(geometry.RetrieveData(context, key));
            Assert.Empty(project.FileManager.RegisteredFiles);
            Assert.Null(geometry.GeomFileReference);
        }

        [Fact]
        public void Release_LastKey_DeletesTransferData()
        {
            Guid key = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));
            var transferData = TransferDatas()[0];

            geometry.ReleaseDataConnection(context, key);

            Assert.Empty(TransferDatas());
            // IsAlive false shows the object was deleted from the project, not merely unlinked
            // from the container.
            Assert.False(transferData.GetDataReference().IsAlive);
        }

        [Fact]
        public void Release_WhileAnotherKeyHoldsIt_KeepsTransferData()
        {
            Guid first = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));
            Guid second = geometry.AcquireDataConnection(context, new TransferDataArgs("Mesh"));

            geometry.ReleaseDataConnection(context, first);

            Assert.Equal(new[] { second }, Assert.Single(TransferDatas()).ConnectionKeys);
        }
    }
}
