/*
 * xUnit tests that drive the viewer through a scene attached to a real WinForms window.
 * WindowedScene creates the form and scene, optionally attaches the viewer to the form's handle,
 * adds and draws objects, and reads the three values Viewer.Proj reports. Each test builds its own
 * WindowedScene inside a using block, so the scene and form are released even when an assertion
 * throws. The tests share one xUnit collection with parallel runs disabled, so they run one after
 * another.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>A scene attached to a 400 x 300 window.</summary>
    internal sealed class WindowedScene : IDisposable
    {
        /// <summary>
        /// V6 compares the saved image with this 400 x 300 client size.
        /// </summary>
        public readonly Form Form = new Form { ClientSize = new Size(400, 300) };
        public readonly OCCScene Scene = new OCCScene();
        public OCCViewer Viewer => Scene.Viewer;
        public OCCObjectManager Manager => Scene.ObjectManager;

        /// <summary>
        /// Passing false leaves the viewer unattached, so V1 and V3 can check its state before
        /// InitViewer is called.
        /// </summary>
        public WindowedScene(bool attach = true)
        {
            if (attach)
                Viewer.InitViewer(Form.Handle);
        }

        /// <summary>
        /// Adds the object and then redraws, so the viewer's extent and displayed-object count
        /// include it before the method returns; the same object is returned so a caller can create
        /// and show it in one expression.
        /// </summary>
        public T Show<T>(T o) where T : Obj3D
        {
            Manager.AddComponent(o);
            Manager.DrawComponents();
            return o;
        }

        public static Obj3D_Line Line(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            var l = new Obj3D_Line();
            l.SetData(new Obj3D_Point(x0, y0, z0), new Obj3D_Point(x1, y1, z1));
            return l;
        }

        /// <summary>
        /// The refs start at zero and are overwritten by Proj; the tests compare these three values
        /// before and after camera changes.
        /// </summary>
        public double[] Proj()
        {
            double x = 0, y = 0, z = 0;
            Viewer.Proj(ref x, ref y, ref z);
            return new[] { x, y, z };
        }

        /// <summary>
        /// The scene is disposed before the form whose handle the viewer was given.
        /// </summary>
        public void Dispose()
        {
            Scene.Dispose();
            Form.Dispose();
        }
    }

    /// <summary>
    /// With DisableParallelization, tests in this collection never run at the same time as other
    /// tests.
    /// </summary>
    [CollectionDefinition("TelneVex viewer", DisableParallelization = true)]
    public class ViewerCollection { }

    /// <summary>Jobs V1-V6: the viewer on a window.</summary>
    [Collection("TelneVex viewer")]
    public class ViewerTests
    {
        /// <summary>
        /// The precision is a count of decimal places that each of the three components must match.
        /// </summary>
        private static void AssertVec(double[] expected, double[] actual, int precision = 3)
        {
            for (int i = 0; i < 3; i++)
                Assert.Equal(expected[i], actual[i], precision);
        }

        [Fact]
        public void V1_InitViewer_AttachesWindow_SameHandleAgainIsAccepted_NewViewReplacesView()
        {
            using (var s = new WindowedScene(attach: false))
            using (var other = new Form { ClientSize = new Size(200, 100) })
            {
                Assert.False(s.Viewer.Initialized);
                Assert.True(s.Viewer.InitViewer(s.Form.Handle));
                Assert.True(s.Viewer.IfWindow());
                Assert.True(s.Viewer.InitViewer(s.Form.Handle));

                // Scale is set to 50 so the test can show that CreateNewView discards it and does
                // not carry it over to the new view.
                s.Viewer.Scale = 50;
                s.Viewer.CreateNewView(other.Handle);
                Assert.True(s.Viewer.IfWindow());
                Assert.NotEqual(50, s.Viewer.Scale);
            }
        }

        [Fact]
        public void V2_ZoomScaleAndLimits()
        {
            using (var s = new WindowedScene())
            {
                s.Viewer.Scale = 5;
                // 5 zoomed by a factor of 2 gives 10.
                s.Viewer.Zoom(2);
                Assert.Equal(10, s.Viewer.Scale, 6);

                // The test expects a 250-pixel mouse distance in one direction to double the
                // scale, 10 to 20, and the reverse movement to halve it back to 10.
                s.Viewer.ZoomMouseDistance(0, 0, 0, 250);
                Assert.Equal(20, s.Viewer.Scale, 6);
                s.Viewer.ZoomMouseDistance(0, 250, 0, 0);
                Assert.Equal(10, s.Viewer.Scale, 6);

                // An oversized value is clamped to MaxScale, and a later Zoom cannot push the
                // scale past it.
                s.Viewer.Scale = 1e9;
                Assert.Equal(s.Viewer.MaxScale, s.Viewer.Scale);
                s.Viewer.Zoom(2);
                Assert.Equal(s.Viewer.MaxScale, s.Viewer.Scale);

                // Raising MinScale to 20 makes a requested scale of 1 come out as 20.
                s.Viewer.MinScale = 20;
                s.Viewer.Scale = 1;
                Assert.Equal(20, s.Viewer.Scale);
            }
        }

        [Fact]
        public void V2_RotationFollowsDragAt400PixelsPerRadian()
        {
            using (var s = new WindowedScene())
            {
                var before = s.Proj();
                s.Viewer.StartRotationScreenAxes(100, 100);
                // At 400 pixels per radian, a half turn is 400 * pi ≈ 1256.64 px, rounded to 1257;
                // the extra 0.36 px is about 0.0009 rad, which is why the check uses 2 decimal
                // places.
                s.Viewer.ContinueRotationScreenAxes(100 + (int)Math.Round(400 * Math.PI), 100, false);

                AssertVec(new[] { -before[0], -before[1], -before[2] }, s.Proj(), 2);
            }
        }

        [Fact]
        public void V2_StandardViews_CameraCopy_AndReset()
        {
            using (var s = new WindowedScene())
            {
                var initial = s.Proj();
                // The camera is stored here and assigned back later, and the test expects the
                // original direction to return.
                Camera saved = s.Viewer.Camera;

                s.Viewer.ViewTop();
                AssertVec(new[] { 0.0, 0, 1 }, s.Proj());
                s.Viewer.Camera = saved;
                AssertVec(initial, s.Proj());

                // A 1-radian turn about the Z axis through the origin, which ResetView is expected
                // to undo.
                s.Viewer.RotateAroundAxis(0, 0, 0, 0, 0, 1, 1.0, false);
                s.Viewer.ResetView();
                AssertVec(initial, s.Proj());
            }
        }

        [Fact]
        public void V3_ConversionsNeedAnInitialisedView()
        {
            using (var s = new WindowedScene(attach: false))
            {
                // Without a view, Convert leaves the refs at 7 and both conversions return 0.
                double x = 7, y = 7, z = 7;
                s.Viewer.Convert(10, 10, ref x, ref y, ref z);
                Assert.Equal(7, x);
                Assert.Equal(0, s.Viewer.ConvertPixelToProjection(100));
                Assert.Equal(0, s.Viewer.ConvertProjectionToPixel(5.0));

                s.Viewer.InitViewer(s.Form.Handle);
                // At scale 2, 100 pixels map to 50 projection units and 5.0 units map to 10
                // pixels.
                s.Viewer.Scale = 2;
                Assert.Equal(50, s.Viewer.ConvertPixelToProjection(100), 6);
                Assert.Equal(10, s.Viewer.ConvertProjectionToPixel(5.0));
            }
        }

        [Fact]
        public void V3_ExtentAndEmptiness_FollowDisplayedObjects()
        {
            using (var s = new WindowedScene())
            {
                // The test expects the visible coordinate system to leave IsEmpty true and the
                // extent at 0.
                s.Viewer.CoordinateSystemVisible = true;
                Assert.True(s.Viewer.IsEmpty);
                Assert.Equal(0, s.Viewer.GetBoundingBoxExtent(), 6);

                // A 3 x 4 x 0 segment; the expected extent of 5 equals its length, sqrt(9 + 16).
                s.Show(WindowedScene.Line(0, 0, 0, 3, 4, 0));

                Assert.False(s.Viewer.IsEmpty);
                Assert.Equal(5, s.Viewer.GetBoundingBoxExtent(), 6);
            }
        }

        [Fact]
        public void V4_BackgroundMsaaAndCoordinateSystem()
        {
            using (var s = new WindowedScene())
            {
                s.Viewer.SetBackgroundColor(10, 128, 255);
                int r = 0, g = 0, b = 0;
                s.Viewer.BackgroundColor(ref r, ref g, ref b);
                Assert.Equal(new[] { 10, 128, 255 }, new[] { r, g, b });

                s.Viewer.NbMsaaSamples = 8;
                Assert.Equal(8, s.Viewer.NbMsaaSamples);

                // The test expects showing the coordinate system to add exactly two displayed
                // objects and hiding it to remove them.
                int shown = s.Manager.DisplayedAISObjectsCt;
                s.Viewer.CoordinateSystemVisible = true;
                Assert.Equal(shown + 2, s.Manager.DisplayedAISObjectsCt);
                s.Viewer.CoordinateSystemVisible = false;
                Assert.Equal(shown, s.Manager.DisplayedAISObjectsCt);
            }
        }

        [Fact]
        public void V5_ClippingPlane_IsDrawnOnlyWhenActiveAndVisible()
        {
            using (var s = new WindowedScene())
            {
                s.Show(WindowedScene.Line(0, 0, 0, 3, 4, 5));
                int shown = s.Manager.DisplayedAISObjectsCt;

                // A plane is expected only when the first two flags are both true; clearing either
                // flag leaves the count at its baseline.
                s.Viewer.UpdateClippingPlane(true, true, NormalDirection.AxisZ, false, 0.5);
                Assert.Equal(shown + 1, s.Manager.DisplayedAISObjectsCt);
                Assert.False(s.Viewer.IsEmpty);

                s.Viewer.UpdateClippingPlane(false, true, NormalDirection.AxisZ, false, 0.5);
                Assert.Equal(shown, s.Manager.DisplayedAISObjectsCt);

                s.Viewer.UpdateClippingPlane(true, false, NormalDirection.AxisX, true, 0.2);
                Assert.Equal(shown, s.Manager.DisplayedAISObjectsCt);
            }
        }

        /// <summary>
        /// After the plane is added and then switched off, the line that is still displayed must
        /// keep IsEmpty false.
        /// </summary>
        [Fact]
        public void IsEmpty_AfterClippingPlaneSwitchedOff_SeesDisplayedObject()
        {
            using (var s = new WindowedScene())
            {
                s.Show(WindowedScene.Line(0, 0, 0, 3, 4, 5));
                s.Viewer.UpdateClippingPlane(true, true, NormalDirection.AxisZ, false, 0.5);
                s.Viewer.UpdateClippingPlane(false, true, NormalDirection.AxisZ, false, 0.5);

                Assert.False(s.Viewer.IsEmpty);
            }
        }

        [Fact]
        public void V6_SavePic_WritesWindowSizedImage()
        {
            // A GUID file name keeps runs from colliding in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var s = new WindowedScene())
            {
                Assert.True(s.Viewer.SavePic(path));
                // Image.FromFile keeps the file open until the image is disposed, so the using
                // block has to end before File.Delete runs.
                using (var image = System.Drawing.Image.FromFile(path))
                    Assert.Equal(s.Form.ClientSize, image.Size);
            }
            File.Delete(path);
        }
    }
}
