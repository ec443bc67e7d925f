/*
 * Checks TelneVex_Starter's error-stream redirection and version check, and the wiring that
 * OCCScene sets up when it is constructed. Redirection goes through the default messenger, which
 * is reached by a static call, so the test calls Init again at the end to remove the file printers
 * it added. The version strings are rebuilt from Standard_Version and compared against the
 * starter's own values.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Jobs S1 and S2, the version check and the scene life cycle.</summary>
    [Collection("TelneVex viewer")]
    public class StartupAndSceneTests
    {
        [Fact]
        public void S1_Init_ClearsPrinters_EachRedirectAddsAFilePrinter()
        {
            string path1 = Path.GetTempFileName(), path2 = Path.GetTempFileName();
            var starter = new TelneVex_Starter();
            starter.Init();
            // Init leaves the default messenger with no printers at all.
            Assert.Equal(0, Message.Message.DefaultMessenger().Printers().Length());

            // Each redirect adds its own file printer without removing the earlier one, so one
            // message lands in both files.
            starter.RedirectErrorStream(path1);
            starter.RedirectErrorStream(path2);
            Message.Message.DefaultMessenger().Send("native error");

            Assert.Equal(2, Message.Message.DefaultMessenger().Printers().Length());
            Assert.Contains("native error", File.ReadAllText(path1));
            Assert.Contains("native error", File.ReadAllText(path2));
            // Init runs again before the files are deleted, so no printer is left writing to a
            // deleted path.
            starter.Init();
            File.Delete(path1);
            File.Delete(path2);
        }

        [Fact]
        public void VersionCheck_ComparesMajorMinorMaintenanceWithNeeded()
        {
            var starter = new TelneVex_Starter();
            // The loaded version string is built as Major.Minor.Maintenance, for example "7.3.0".
            string loaded = Standard.Standard_Version.Major() + "." + Standard.Standard_Version.Minor() + "."
                            + Standard.Standard_Version.Maintenance();

            Assert.Equal(loaded, starter.OCCVersionLoaded);
            Assert.Equal("7.3.0", starter.OCCVersionNeeded);
            // CheckOCCVersion is expected to be true only when the loaded and needed strings are
            // equal.
            Assert.Equal(loaded == "7.3.0", starter.CheckOCCVersion());
        }

        [Fact]
        public void S2_Scene_WiresViewerAndManager_WithGeometryGroups()
        {
            using (var scene = new OCCScene())
            {
                Assert.Same(scene.Viewer, scene.ObjectManager.Viewer);
                // The geometry root is expected to hold exactly these five groups, in this order.
                Assert.Equal(new[] { "Points", "Curves", "Surfaces", "Solid faces", "Solids" },
                    scene.ObjectManager.Geometry.Components.Select(c => c.Name));
                Assert.Equal(0, scene.ObjectManager.DisplayedAISObjectsCt);

                // Updates nest twice and are then ended three times; the extra End is expected to
                // pass without throwing.
                scene.BeginSceneUpdate();
                scene.BeginSceneUpdate();
                scene.EndSceneUpdate();
                scene.EndSceneUpdate();
                scene.EndSceneUpdate();
                scene.Viewer.Update();
            }
        }
    }
}
