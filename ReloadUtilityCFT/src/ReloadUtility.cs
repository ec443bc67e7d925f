/*
 * Looks up an extension definition by its unique ID through the extension manager's definition
 * collection, passing a version of 0.0 to the query.
 */
using Ansys.ACT.Interop;

namespace ReloadUtilityCFT
{
    public class ReloadUtility
    {
        public static IExtensionDefinition GetDefinition(IExtensionManager manager, string uniqueID)
        {
            DefinitionVersion minVersion = new DefinitionVersion() { Major = 0, Minor = 0 };
            return manager.ExtensionDefinitionCollection.Query(uniqueID, null, minVersion, false, false);
        }

    }
}
