// Stand-in for Ansys Workbench's DesignModeler data objects, transfer interfaces and geometry
// data factory; GeometryDataFactory sits in this assembly, beside GeometryDataObject, since the
// add-in finds it there by reflection.
using System;
using System.Collections.Generic;
using Ansys.Core.Commands;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;

namespace Ansys.Addins.Infrastructure.Interfaces
{
    public interface ITransferDataArgs
    {
        string DataType { get; }
    }

    /// <summary>What a downstream system calls on an upstream data object.</summary>
    public interface ITransferData
    {
        Guid AcquireDataConnection(IFullContext context, ITransferDataArgs args);
        DataReference RetrieveData(IFullContext context, Guid connectionKey);
        void ReleaseDataConnection(IFullContext context, Guid connectionKey);
    }
}

namespace Ansys.Addins.Infrastructure
{
    public class TransferDataArgs : Interfaces.ITransferDataArgs
    {
        public TransferDataArgs(string dataType) { DataType = dataType; }

        public string DataType { get; }
    }
}

namespace Ansys.DesignModeler.Core.DataModel
{
    /// <summary>A system's geometry.</summary>
    public class GeometryDataObject : DataObject
    {
        protected bool downConnectionsRefreshedInCurrentSession;

        public GeometryDataObject(string name, DataObjectContainer container) : base(name, container) { }

        public DataReference GeomFileReference { get; set; }
    }

    /// <summary>The data handed to downstream systems, with the keys of their connections.</summary>
    public class TransferData : DataObject
    {
        public TransferData(string name, DataObjectContainer container) : base(name, container) { }

        public List<Guid> ConnectionKeys { get; } = new List<Guid>();

        public DataReference Data
        {
            get => Properties.TryGetValue("Data", out var data) ? (DataReference)data : null;
            set => Properties["Data"] = value;
        }

        public void AddKey(Guid key) => ConnectionKeys.Add(key);

        /// <summary>Drops a key; gives the number of keys left.</summary>
        public int RemoveKey(Guid key)
        {
            ConnectionKeys.Remove(key);
            return ConnectionKeys.Count;
        }
    }
}

namespace Ansys.DesignModeler.Core.Commands
{
    /// <summary>Creates a system's geometry data object and marks it updated.</summary>
    public class GeometryDataFactory
    {
        private readonly DataObjectContainer container;

        public GeometryDataFactory(IFullContext context, DataObjectContainer container)
        {
            this.container = container;
        }

        public bool CanCreateData() => true;

        public DataReference CreateData() =>
            new DataModel.GeometryDataObject("GeometryData", container).GetDataReference();

        /// <summary>Counts the updates in the object's property "UpdateCount".</summary>
        public void UpdateData(DataReference geometry)
        {
            var properties = ((DataObject)geometry.Target).Properties;
            properties["UpdateCount"] = properties.TryGetValue("UpdateCount", out var count) ? (int)count + 1 : 1;
        }
    }
}
