// Stand-in for the Ansys ACT interop assembly (Ansys.ACT.Interop): only the members that the
// ReloadUtility parts call, with the host part kept as a list of installed extension definitions.
using System.Collections.Generic;

namespace Ansys.ACT.Interop
{
    public class DefinitionVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
    }

    public interface IExtensionDefinition
    {
        string UniqueId { get; }
        string Name { get; }
        DefinitionVersion Version { get; }
    }

    public interface IExtensionManager
    {
        ExtensionDefinitionCollection ExtensionDefinitionCollection { get; }
    }

    /// <summary>An installed extension definition (the host part: installed by the caller).</summary>
    public class ExtensionDefinition : IExtensionDefinition
    {
        public string UniqueId { get; set; }
        public string Name { get; set; }
        public DefinitionVersion Version { get; set; }
    }

    /// <summary>The extension definitions installed in the host.</summary>
    public class ExtensionDefinitionCollection : List<IExtensionDefinition>
    {
        /// <summary>
        /// The installed definition whose unique id matches, whose name matches when one is given and
        /// whose version is at least minVersion (the highest such), else null. The two flags add no filter.
        /// </summary>
        public IExtensionDefinition Query(string uniqueId, string name, DefinitionVersion minVersion, bool flag1, bool flag2)
        {
            IExtensionDefinition found = null;
            foreach (var def in this)
            {
                if (def.UniqueId != uniqueId || (name != null && def.Name != name) || Compare(def.Version, minVersion) < 0)
                    continue;
                if (found == null || Compare(def.Version, found.Version) > 0)
                    found = def;
            }
            return found;
        }

        private static int Compare(DefinitionVersion a, DefinitionVersion b)
        {
            return a.Major != b.Major ? a.Major.CompareTo(b.Major) : a.Minor.CompareTo(b.Minor);
        }
    }

    /// <summary>The host's extension manager.</summary>
    public class ExtensionManager : IExtensionManager
    {
        public ExtensionDefinitionCollection ExtensionDefinitionCollection { get; } = new ExtensionDefinitionCollection();
    }
}
