/*
 * Runs the same lookup tests against two GetDefinition implementations, passed in as delegates
 * through xUnit theory data, each given a manager filled with definitions for the listed ids.
 */
using System;
using Ansys.ACT.Interop;
using Xunit;

namespace ReloadUtility.Tests
{
    public class ReloadUtilityTests
    {
        /// <summary>
        /// Adds one version 1.2 definition per id in argument order; with no ids the collection
        /// stays empty.
        /// </summary>
        private static ExtensionManager Installed(params string[] ids)
        {
            var manager = new ExtensionManager();
            foreach (var id in ids)
                manager.ExtensionDefinitionCollection.Add(new ExtensionDefinition
                {
                    UniqueId = id,
                    Name = "Extension " + id,
                    Version = new DefinitionVersion { Major = 1, Minor = 2 }
                });
            return manager;
        }

        /// <summary>
        /// Method groups converted to one delegate type, so each theory runs once per
        /// implementation.
        /// </summary>
        public static readonly TheoryData<Func<IExtensionManager, string, IExtensionDefinition>> Versions =
            new TheoryData<Func<IExtensionManager, string, IExtensionDefinition>>
            {
                ReloadUtilityCFT.ReloadUtility.GetDefinition,
                Ansys.ACT.Utilities.ReloadUtility.GetDefinition,
            };

        [Theory]
        [MemberData(nameof(Versions))]
        public void GetDefinition_FindsInstalledDefinitionById(Func<IExtensionManager, string, IExtensionDefinition> getDefinition)
        {
            var def = getDefinition(Installed("a-1", "b-2"), "b-2");

            Assert.Equal("b-2", def.UniqueId);
        }

        [Theory]
        [MemberData(nameof(Versions))]
        public void GetDefinition_GivesNullForIdNotInstalled(Func<IExtensionManager, string, IExtensionDefinition> getDefinition)
        {
            // An id that was never installed must give null rather than throw.
            Assert.Null(getDefinition(Installed("a-1"), "c-3"));
        }
    }
}
