/*
 * Builds an extension manager from the command line and looks up one id through both ReloadUtility
 * classes, printing what each finds. Every argument but the last has the form id=major.minor; for
 * example, "ext=1.2 ext" installs ext 1.2 and then looks up ext. With only one argument nothing is
 * installed, so both lookups search an empty collection.
 */
using System;
using Ansys.ACT.Interop;

namespace ReloadUtilityExample
{
    /// <summary>
    /// Plays ACT's part: installs the extension definitions given as id=major.minor, then looks up
    /// the id given last through both ReloadUtility versions.
    /// Usage: ReloadUtilityExample.exe id=major.minor [id=major.minor ...] lookupId
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ReloadUtilityExample id=major.minor [...] lookupId");
                return 1;
            }
            var manager = new ExtensionManager();
            for (int i = 0; i < args.Length - 1; i++)
            {
                // An argument without '=' or without a '.' in its version makes the indexing
                // throw, and non-numeric parts make int.Parse throw.
                var parts = args[i].Split('=');
                var version = parts[1].Split('.');
                manager.ExtensionDefinitionCollection.Add(new ExtensionDefinition
                {
                    UniqueId = parts[0],
                    Name = parts[0],
                    Version = new DefinitionVersion { Major = int.Parse(version[0]), Minor = int.Parse(version[1]) }
                });
                Console.WriteLine("installed " + parts[0] + " " + parts[1]);
            }
            string id = args[args.Length - 1];
            Print("ReloadUtilityCFT", ReloadUtilityCFT.ReloadUtility.GetDefinition(manager, id), id);
            Print("Ansys.ACT.Utilities", Ansys.ACT.Utilities.ReloadUtility.GetDefinition(manager, id), id);
            return 0;
        }

        private static void Print(string version, IExtensionDefinition def, string id)
        {
            // A null result means the utility found no definition for the id.
            Console.WriteLine(def == null
                ? version + ": no definition found for " + id
                : version + ": " + def.UniqueId + " " + def.Version.Major + "." + def.Version.Minor);
        }
    }
}
