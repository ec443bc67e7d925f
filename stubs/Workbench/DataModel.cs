// Stand-in for Ansys Workbench's data model (Ansys.Core.DataModel, .DataObjects): an in-memory
// project whose containers hold data objects, each with a reference and a property bag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ansys.Core.DataModel.DataObjects;
using Ansys.Core.FileManagement;

namespace Ansys.Core.DataModel
{
    /// <summary>Names the data entity type of a data object class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataEntityAttribute : Attribute
    {
        public DataEntityAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Names a data object; alive until the object is deleted.</summary>
    public class DataReference
    {
        internal DataReference(string name, DataObjectContainer container, object target)
        {
            Name = name;
            Container = container;
            Target = target;
        }

        public string Name { get; }
        public DataObjectContainer Container { get; }
        public bool IsAlive { get; internal set; } = true;
        internal object Target { get; }

        public override string ToString() => (Container == null ? "" : Container.Name + "/") + Name;
    }

    /// <summary>The project: its containers, its file manager and the properties of its data objects.</summary>
    public class Project
    {
        /// <summary>The project the static commands and queries work on: the last one made.</summary>
        internal static Project Active { get; private set; }

        public Project(string folder)
        {
            FileManager = new FileManager(folder);
            Active = this;
        }

        public FileManager FileManager { get; }
        public List<DataObjectContainer> Containers { get; } = new List<DataObjectContainer>();

        public DataObjectContainer CreateContainer(string name)
        {
            var container = new DataObjectContainer(name);
            Containers.Add(container);
            return container;
        }

        public T Bind<T>(DataReference reference) => (T)reference.Target;

        public object GetProperty(DataReference reference, string name)
        {
            ((DataObject)reference.Target).Properties.TryGetValue(name, out var value);
            return value;
        }

        public void SetProperty(DataReference reference, string name, object value)
        {
            ((DataObject)reference.Target).Properties[name] = value;
        }
    }
}

namespace Ansys.Core.DataModel.DataObjects
{
    /// <summary>A data object: it joins its container when made.</summary>
    public class DataObject
    {
        private readonly DataReference reference;

        public DataObject(string name, DataObjectContainer container)
        {
            Container = container;
            reference = new DataReference(name, container, this);
            container.Objects.Add(this);
        }

        public DataObjectContainer Container { get; }
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>The [DataEntity] name of the class, else its class name.</summary>
        public string TypeName => GetType().GetCustomAttribute<DataEntityAttribute>(false)?.Name ?? GetType().Name;

        public DataReference GetDataReference() => reference;

        internal void MarkDeleted() => reference.IsAlive = false;
    }

    /// <summary>A system's container of data objects.</summary>
    public class DataObjectContainer
    {
        internal DataObjectContainer(string name) { Name = name; }

        public string Name { get; }
        public List<DataObject> Objects { get; } = new List<DataObject>();

        public void DeleteDataObject(DataObject dataObject)
        {
            Objects.Remove(dataObject);
            dataObject.MarkDeleted();
        }

        internal IEnumerable<DataReference> ReferencesOfType(string typeName) =>
            Objects.Where(o => o.TypeName == typeName).Select(o => o.GetDataReference()).ToList();
    }
}
