/*
 * Exercises picking and selection through the scene's manager on a real window: each test shows a
 * face or a small tree, fits the view, then picks at pixel coordinates and checks the hit, the
 * highlight and the selection flags. The window centre (CX, CY) is expected to land on the fitted
 * face, and the corner (0, 0) on empty space. The collection attribute puts all viewer tests in
 * one xUnit collection, so they never run in parallel with each other. The last test checks that
 * restyling a selection through the viewer reaches the underlying AIS object but leaves the
 * Obj3D's own material and transparency alone.
 */
using System.Linq;
using System.Reflection;
using AIS;
using Graphic3d;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Jobs P1 and P2: picking, highlighting and selection.</summary>
    [Collection("TelneVex viewer")]
    public class PickingTests
    {
        /// <summary>
        /// Pixel point the tests treat as the window centre; picks here are expected to hit the
        /// face that ShowFace fitted into view.
        /// </summary>
        private const int CX = 200, CY = 150;

        /// <summary>A 20 x 20 face fitted into the window, so the window centre shows its centre.</summary>
        private static Obj3D_Face ShowFace(WindowedScene s)
        {
            var face = ObjectTreeTests.Square(20);
            s.Show(face);
            // FitAll has to run after Show, so the new face is part of what gets fitted and ends
            // up centred under (CX, CY).
            s.Viewer.FitAll();
            return face;
        }

        [Fact]
        public void P1_Pick_HighlightsObjectUnderMouse_MissesElsewhere()
        {
            using (var s = new WindowedScene())
            {
                var face = ShowFace(s);

                Assert.True(s.Manager.Pick(CX, CY, out Obj3D hit, false));
                Assert.Same(face, hit);
                Assert.True(face.Highlighted);

                // A miss returns false, sets hit to null and also removes the highlight left by
                // the previous pick.
                Assert.False(s.Manager.Pick(0, 0, out hit, false));
                Assert.Null(hit);
                Assert.False(face.Highlighted);
            }
        }

        [Fact]
        public void P1_PickAndSelect_TogglesTheOnlySelection_MultiselectToggles()
        {
            using (var s = new WindowedScene())
            {
                var face = ShowFace(s);

                Assert.True(s.Manager.PickAndSelect(CX, CY, out Obj3D hit, false));
                Assert.True(new Obj3D[] { face }.SequenceEqual(s.Manager.GetSelectedObjects().Components));
                // Picking the already selected face again deselects it, so PickAndSelect toggles a
                // single selection.
                s.Manager.PickAndSelect(CX, CY, out hit, false);
                Assert.False(face.Selected);

                // Multiselect toggles the same way: one call selects the face and the next call
                // deselects it.
                s.Manager.PickAndMultiselect(CX, CY, out hit);
                Assert.True(face.Selected);
                s.Manager.PickAndMultiselect(CX, CY, out hit);
                Assert.False(face.Selected);
            }
        }

        [Fact]
        public void P1_SelectedRoots_AreTopmostSelected_ClearSelectionEmpties()
        {
            using (var s = new WindowedScene())
            {
                var parent = new Obj3D();
                var child = WindowedScene.Line(0, 0, 0, 1, 0, 0);
                parent.AddComponent(child);
                s.Show(parent);

                // With the second argument true the child is selected as well, so two objects
                // count as selected while GetSelectedRoots keeps only the topmost one, the parent.
                parent.SetSelected(true, true);

                Assert.Equal(2, s.Manager.GetSelectedObjects().ComponentCount);
                Assert.True(new Obj3D[] { parent }.SequenceEqual(s.Manager.GetSelectedRoots().Components));
                s.Manager.ClearSelection();
                Assert.Equal(0, s.Manager.GetSelectedObjects().ComponentCount);
                Assert.False(child.Selected);
            }
        }

        [Fact]
        public void P1_NotPickableObject_IsNotHit()
        {
            using (var s = new WindowedScene())
            {
                var face = ObjectTreeTests.Square(20);
                // Pickability is switched off before the face is shown, and a pick on the face's
                // centre must then miss.
                face.SetPickable(false);
                s.Show(face);
                s.Viewer.FitAll();

                Assert.False(face.IsPickable);
                Assert.False(s.Manager.Pick(CX, CY, out Obj3D hit, false));
            }
        }

        [Fact]
        public void P2_SubShapeModes_AndSelectionRestyling_BypassObj3D()
        {
            using (var s = new WindowedScene())
            {
                var face = ShowFace(s);
                s.Manager.PickAndSelect(CX, CY, out Obj3D hit, false);

                s.Viewer.OnFaces();
                s.Viewer.SetTransparency(7);
                s.Viewer.SetMaterial((int)NameOfMaterial.GOLD);

                // AisObject is non-public, so reflection is the only way the test can reach the
                // displayed AIS object.
                var ais = (AIS_InteractiveObject)typeof(Obj3D).GetProperty("AisObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(face);
                Assert.True(s.Viewer.IsObjectSelected());
                Assert.Equal(Graphic3d_NameOfMaterial.Graphic3d_NOM_GOLD, ais.Material().Name());
                // Viewer transparency 7 is expected to arrive on the AIS object as 0.7, while the
                // face's own GetTransparency stays 0 and its material stays DEFAULT.
                Assert.Equal(0.7, ais.Transparency(), 9);
                Assert.Equal(0, face.GetTransparency());
                Assert.Equal(NameOfMaterial.DEFAULT, face.GetMaterial());

                s.Manager.ClearSelection();
                Assert.False(s.Viewer.IsObjectSelected());
            }
        }
    }
}
