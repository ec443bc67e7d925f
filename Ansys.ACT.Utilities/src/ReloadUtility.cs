/*
 * Looks up an extension definition by unique ID through the extension manager's definition
 * collection, querying with a version of 0.0.
 */
using Ansys.ACT.Interop;

namespace Ansys.ACT.Utilities
{
    public class ReloadUtility
    {
        public static IExtensionDefinition GetDefinition(IExtensionManager manager, string uniqueID)
        {
            var version = new DefinitionVersion();
            version.Major = 0;
            version.Minor = 0;
            // Whatever the collection's query returns is passed straight back to the caller.
            return manager.ExtensionDefinitionCollection.Query(uniqueID, null, version, false, false);
        }
    }
}
