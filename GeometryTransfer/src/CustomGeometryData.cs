/*
 * Serves a geometry data entity to downstream connections, each identified by a GUID key.
 * AcquireDataConnection finds or creates a TransferData object named after the requested data type
 * and adds a fresh key to it. RetrieveData uses that key to find the TransferData, then creates or
 * updates geometry through a DesignModeler factory reached by reflection and stores the result on
 * it. ReleaseDataConnection removes the key and deletes the TransferData once RemoveKey returns
 * zero. RetrieveData also caches a registered geometry file in GeomFileReference, resolved from an
 * ACTObject's GeometryFilePath.
 */
using Ansys.Core.Commands;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;
using Ansys.Core.FileManagement.Commands;
using Ansys.Core.FileManagement.Queries;
using Ansys.DesignModeler.Core.DataModel;
using Ansys.Addins.Infrastructure.Interfaces;
using Ansys.Addins.Infrastructure.StaticHelpers;
using System.IO;
using System;
using System.Collections.Generic;
using System.Reflection;
using Ansys.ProjectSchematic.Queries;

namespace GeometryTransfer
{
    [DataEntity("Geometry")]
    public class CustomGeometryData : GeometryDataObject, ITransferData
    {
        public CustomGeometryData(string name, DataObjectContainer container) : base(name, container)
        {

        }

        /// <summary>
        /// Does nothing when no TransferData in the system's container holds the key.
        /// </summary>
        public void ReleaseDataConnection(IFullContext context, Guid connectionKey)
        {
            var dataReference = GetDataReference();

            TransferData transferData = null;
            DataReference transferDataReference = null;
            // Only the transfer data that holds the key reaches the RemoveKey call below.
            foreach (var associatedTransferData in ProjectSchematicHelper.GetDataReferencesByType(context, dataReference.Container, "TransferData"))
            {
                transferData = context.Project.Bind<TransferData>(associatedTransferData);
                if (transferData.ConnectionKeys.Contains(connectionKey))
                {
                    transferDataReference = associatedTransferData;
                    break;
                }
            }
            if (transferDataReference != null && transferData.RemoveKey(connectionKey) == 0)
            {
                // Only a release whose RemoveKey call returns zero reaches here; while other keys
                // remain on the TransferData, the object and its Data stay in place.
                transferData.Data = null;
                using (var writeLock = context.ContainerWriteLock(dataReference.Container))
                {
                    this.Container.DeleteDataObject(transferData);
                }
            }
        }

        public DataReference RetrieveData(IFullContext context, Guid connectionKey)
        {
            var currentParentSystemReference = GetDataReference();
            DataReference fileReference;

            // The file lookup runs only when there is no cached reference or the cached one is no
            // longer alive; otherwise GeomFileReference is kept as is.
            if (GeomFileReference == null || !GeomFileReference.IsAlive)
            {
                fileReference = null;
                var geometryFilePath = "";
                // Each ACTObject overwrites geometryFilePath, so with several objects only the
                // last one's value is used; with none, the path stays empty and no file is looked
                // up.
                foreach (var file in ProjectSchematicHelper.GetDataReferencesByType(context, currentParentSystemReference.Container, "ACTObject"))
                {
                    using (context.ContainerReadLock(file.Container))
                    {
                        geometryFilePath = (string)context.Project.GetProperty(file, "GeometryFilePath");
                    }
                }

                if (!string.IsNullOrEmpty(geometryFilePath))
                {
                    var uniqueSystemDirName = GetUniqueSystemDirectoryNameForContainerQuery.InvokeAndWait(currentParentSystemReference.Container);
                    var addinDirectoryPath = context.Project.FileManager.GetActiveAddinDirectoryPath(uniqueSystemDirName, "ACT");
                    // GeometryFilePath is combined with the system's active ACT add-in directory,
                    // so a relative value resolves inside that directory.
                    var actGeometryFilePath = Path.Combine(addinDirectoryPath, geometryFilePath);

                    if (File.Exists(actGeometryFilePath))
                    {
                        // A file the project already knows is reused; otherwise it is registered
                        // and associated with this system's container.
                        if (IsFileRegisteredQuery.InvokeAndWait(null, actGeometryFilePath))
                        {
                            fileReference = GetRegisteredFileQuery.InvokeAndWait(actGeometryFilePath);
                        }
                        else
                        {
                            fileReference = RegisterFileCommand.InvokeAndWait(actGeometryFilePath, null, null);
                            AssociateFileWithContainerCommand.InvokeAndWait(fileReference, currentParentSystemReference.Container);
                        }
                    }
                }

                // Also runs when the file is missing or the path is empty, which resets the cache
                // to null so the lookup repeats on the next call.
                GeomFileReference = fileReference;
            }

            DataReference geometryReference = null;
            TransferData transferData = null;
            DataReference transferDataReference = null;
            // Same key search as in ReleaseDataConnection; if no TransferData holds the key, no
            // geometry work happens and null is returned.
            foreach (var associatedTransferData in ProjectSchematicHelper.GetDataReferencesByType(context, currentParentSystemReference.Container, "TransferData"))
            {
                transferData = context.Project.Bind<TransferData>(associatedTransferData);
                if (transferData.ConnectionKeys.Contains(connectionKey))
                {
                    transferDataReference = associatedTransferData;
                    break;
                }
            }

            if (transferDataReference != null)
            {
                using (var readLock = context.ContainerReadLock(currentParentSystemReference.Container))
                {
                    geometryReference = (DataReference)context.Project.GetProperty(transferDataReference, "Data");
                }

                // update/create geo
                var assembly = typeof(Ansys.DesignModeler.Core.DataModel.GeometryDataObject).Assembly; // DesignModeler.Core

                // The factory type is fetched by name from the DesignModeler.Core assembly and
                // built with the context and container as constructor arguments. It is then driven
                // by reflection through CanCreateData, CreateData and UpdateData.
                var dataFactoryType = assembly.GetType("Ansys.DesignModeler.Core.Commands.GeometryDataFactory");
                var constructorData = new List<Object>();
                constructorData.Add(context);
                constructorData.Add(currentParentSystemReference.Container);

                // construct -> pass context/data
                var dataFactory = Activator.CreateInstance(dataFactoryType, constructorData.ToArray());

                if (geometryReference == null)
                {
                    var verifyDataCreationMethod = dataFactoryType.GetMethod("CanCreateData");
                    var result = verifyDataCreationMethod.Invoke(dataFactory, null);

                    // If CanCreateData returns false, nothing is stored and null is returned for
                    // this key.
                    if ((bool)result)
                    {
                        var createDataMethod = dataFactoryType.GetMethod("CreateData");
                        geometryReference = (DataReference)createDataMethod.Invoke(dataFactory, null);
                        using (var writeLock = context.ContainerWriteLock(currentParentSystemReference.Container))
                        {
                            // Storing the new reference on the TransferData sends later calls with
                            // any of its keys to the UpdateData branch instead of creating the
                            // geometry again.
                            context.Project.SetProperty(transferDataReference, "Data", geometryReference);
                        }
                    }
                }
                else
                {
                    var updateDataMethod = dataFactoryType.GetMethod("UpdateData");
                    // The constructor argument list is reused as the argument array for
                    // UpdateData, which takes only the existing geometry reference.
                    constructorData.Clear();
                    constructorData.Add(geometryReference);
                    updateDataMethod.Invoke(dataFactory, constructorData.ToArray());
                }

            }
            // Set on every call, including calls that found no TransferData.
            downConnectionsRefreshedInCurrentSession = true;

            return geometryReference;
        }

        /// <summary>
        /// Matches references by name against args.DataType, so connections asking for the same
        /// data type share one TransferData and differ only by key.
        /// </summary>
        public Guid AcquireDataConnection(IFullContext context, ITransferDataArgs args)
        {
            var currentParentSystemReference = GetDataReference();
            var dataModelId = args.DataType;

            foreach (var associatedTransferDataReference in ProjectSchematicHelper.GetDataReferencesByType(context, currentParentSystemReference.Container, "TransferData"))
            {
                if (associatedTransferDataReference.Name == dataModelId)
                {
                    var associatedTransferData = context.Project.Bind<TransferData>(associatedTransferDataReference);
                    return CreateAndSetKey(associatedTransferData);
                }
            }

            // No encontró nada, entonces crea
            TransferData transferData = null;
            // The new TransferData is named after the data type, so the name check above finds it
            // on later calls.
            using (var writeLock = context.ContainerWriteLock(currentParentSystemReference.Container))
            {
                // crear memento
                transferData = new TransferData(dataModelId, this.Container);
            }

            return CreateAndSetKey(transferData);
        }

        /// <summary>
        /// Makes a new GUID on each call, so every acquire yields a distinct key even when the
        /// TransferData is shared.
        /// </summary>
        private Guid CreateAndSetKey(TransferData data)
        {
            var newKey = Guid.NewGuid();
            data.AddKey(newKey);
            return newKey;
        }
    }

}
