using System.Linq;
using Quantity;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Jobs T1-T5: objects in the scene, display properties, meshing, placement, shape copies.</summary>
    [Collection("TelneVex viewer")]
    public class ObjectTreeTests
    {
        internal static Obj3D_Face Square(double size, string name = null)
        {
            var pts = new Obj3D_PointAr1();
            foreach (var xy in new[] { (0, 0), (1, 0), (1, 1), (0, 1) })
                pts.AddPoint(new Obj3D_Point(xy.Item1 * size, xy.Item2 * size, 0));
            var wire = new Obj3D_Wire { Periodic = true };
            wire.SetData(pts);
            var face = new Obj3D_Face();
            face.SetDataBoundedPlane(wire);
            if (name != null)
                face.Name = name;
            return face;
        }

        private static Obj3D_Line Line(double length) => WindowedScene.Line(0, 0, 0, length, 0, 0);

        [Fact]
        public void T1_AddDrawAndRemove_SortsIntoGroupsAndQueuesRemoval()
        {
            using (var s = new WindowedScene())
            {
                var point = s.Show(new Obj3D_Point(1, 2, 3));
                var group = new Obj3D { Name = "group" };
                var line = Line(2);
                group.AddComponent(line);
                group.AddComponent(line);
                s.Show(group);

                Assert.Equal(1, group.ComponentCount);

                Assert.Contains(s.Manager.Geometry[0].Components, o => o == point);
                Assert.Contains(s.Manager.Geometry[1].Components, o => o == line);
                Assert.Equal(2, s.Manager.DisplayedAISObjectsCt);

                line.Remove(false, true);
                Assert.DoesNotContain(s.Manager.Geometry[1].Components, o => o == line);
                Assert.Equal(2, s.Manager.DisplayedAISObjectsCt);
                s.Manager.RemoveQueuedObj3Ds();
                Assert.Equal(1, s.Manager.DisplayedAISObjectsCt);

                point.SetVisible(false, false);
                s.Manager.DrawComponents();
                Assert.Equal(0, s.Manager.DisplayedAISObjectsCt);
            }
        }

        [Fact]
        public void T1_GeometryFilterOnlyVisible_HidesInvisibleMembers()
        {
            using (var s = new WindowedScene())
            {
                var shown = s.Show(new Obj3D_Point(0, 0, 0));
                var hidden = s.Show(new Obj3D_Point(1, 0, 0));
                hidden.SetVisible(false, false);

                s.Manager.SetGeometryFilterOnlyVisible(true);
                Assert.True(new Obj3D[] { shown }.SequenceEqual(s.Manager.Geometry[0].Components));

                s.Manager.SetGeometryFilterOnlyVisible(false);
                Assert.Equal(2, s.Manager.Geometry[0].ComponentCount);
            }
        }

        [Fact]
        public void T1_GroupFacesByCaption_GroupsFacesWithSameCaptionStem()
        {
            var faces = new Obj3D();
            faces.AddComponent(Square(1, "Face 2"));
            faces.AddComponent(Square(2, "Top"));
            faces.AddComponent(Square(3, "Face 1"));
            var shell = new Obj3D_Shell();
            shell.SetData(faces);
            var withFaces = new Obj3D_ShellWithFaces();
            withFaces.SetData(shell);

            withFaces.GroupFacesByCaption();

            Obj3D root = withFaces[0];
            Assert.Equal(new[] { "Face", "Top" }, root.Components.Select(c => c.Caption));
            Assert.Equal(new[] { "Face 1", "Face 2" }, root[0].Components.Select(c => c.Caption));
            Assert.Equal(AnonymousState.ComponentsOnly, root[0].AnonymousState);
        }

        [Fact]
        public void T1_FacesAddFaces_ListsWithoutReparenting()
        {
            var owner = new Obj3D_Faces();
            var face = Square(1);
            owner.AddFace(face);
            var view = new Obj3D_Faces();
            view.AddFaces(owner, false);

            Assert.Same(face, view[0]);
            Assert.Same(owner, face.Parent);
        }

        [Fact]
        public void T2_DisplayProperties_AreKeptPerObjectAndRecursive()
        {
            using (var s = new WindowedScene())
            {
                var group = new Obj3D();
                var face = Square(1);
                group.AddComponent(face);
                s.Show(group);

                var red = Obj3DContainer.RgbToColor(255, 0, 0);
                face.SetColor(red, false);
                red.SetValues(0, 0, 1, Quantity_TypeOfColor.Quantity_TOC_RGB);
                face.SetMaterial(NameOfMaterial.GOLD, false);
                face.SetActive(false, false);
                Obj3DContainer.ColorToRgb(face.GetColor(), out int r, out int g, out int b);
                Assert.Equal(new[] { 255, 0, 0 }, new[] { r, g, b });
                Assert.Equal(NameOfMaterial.GOLD, face.GetMaterial());

                face.UnsetColor(false);
                Assert.Null(face.GetColor());

                group.SetTransparency(0.5, true);
                group.SetDisplayMode(DisplayMode.ShadedAndWireframe, true);
                Assert.Equal(0.5, face.GetTransparency(), 6);
                Assert.Equal(DisplayMode.ShadedAndWireframe, face.GetDisplayMode());

                s.Manager.SetPointWidth(4);
                s.Manager.SetCurveWidth(3);
                s.Manager.SetIsoLineCount(5);
                Assert.Equal(new[] { 4.0, 3.0, 5.0 }, new[] { s.Manager.PointWidth, s.Manager.CurveWidth, s.Manager.IsoLineCount });
            }
        }

        [Fact]
        public void T2_PointsAndCurves_AreWireframeAndNotChangeable()
        {
            var point = new Obj3D_Point();
            Assert.Equal(DisplayMode.Wireframe, point.GetDisplayMode());
            Assert.False(point.IsDisplayModeChangeable());
            Assert.False(Line(1).IsDisplayModeChangeable());
            Assert.True(Square(1).IsDisplayModeChangeable());
        }

        [Fact]
        public void T3_UpdateTriangulation_MeshesVisibleComponentsOnly()
        {
            var group = new Obj3D();
            var shown = Square(1);
            var hidden = Square(2);
            group.AddComponent(shown);
            group.AddComponent(hidden);
            hidden.SetVisible(false, false);

            group.UpdateTriangulation(DisplayQuality.Medium);

            Assert.True(shown.GetNbTriangles() > 0);
            Assert.Equal(0, hidden.GetNbTriangles());
            Assert.False(group.IsTriangulationWatertight());
        }

        [Fact]
        public void T3_IsTriangulationWatertight_CornersCloserThanMergeTolerance_GivesFalse()
        {
            // The fan from (0,0) has a triangle with two corners 0.00005 apart and one with all three within 0.0001.
            var face = OperationsTests.Quad(new Obj3D_Point(0, 0, 0), new Obj3D_Point(1, 0, 0), new Obj3D_Point(1, 0.00005, 0),
                new Obj3D_Point(1, 1, 0), new Obj3D_Point(0, 1, 0), new Obj3D_Point(0, 0.00005, 0), new Obj3D_Point(0.00005, 0, 0));
            var group = new Obj3D();
            group.AddComponent(face);
            group.UpdateTriangulation(DisplayQuality.Medium);

            Assert.False(group.IsTriangulationWatertight());
        }

        [Fact]
        public void T4_Transform_ComposesAndInstancesAreSharedAcrossSubtree()
        {
            using (var s = new WindowedScene())
            {
                var parent = new Obj3D();
                var child = Line(1);
                parent.AddComponent(child);
                s.Show(parent);
                var shift = new SceneTransformation();
                shift.SetTranslation(1, 0, 0);

                child.Transform(shift, false);
                child.Transform(shift, false);
                Assert.Equal(2, child.Transformation.GetTranslation().X, 6);
                child.SetTransformation(shift, false);
                Assert.Equal(1, child.Transformation.GetTranslation().X, 6);
                child.ResetDefaultLocation();
                Assert.Null(child.Transformation);

                parent.AddInstance(shift);
                parent.SetInstanceVisibility(0, false);
                Assert.Equal(1, child.InstancesCount);
                Assert.False(child.GetInstanceVisibility(0));
                Assert.False(child.GetInstanceVisibility(5));
                parent.ClearInstances();
                Assert.Equal(0, child.InstancesCount);
            }
        }

        [Fact]
        public void T5_CopyDeep_CopiesGeometryAndNameBesideOriginal()
        {
            var group = new Obj3D();
            var line = Line(4);
            line.SetName("Edge", "E", null);
            group.AddComponent(line);

            var copy = (Obj3D_Edge)line.CopyDeep();

            Assert.Equal("Edge", copy.Name);
            Assert.Same(group, copy.Parent);
            Assert.Same(line, Assert.Single(group.Components));
            Assert.Equal(4, copy.CalcLength(), 6);
            Assert.False(copy.IsShapeSame(line));
        }

        [Fact]
        public void T5_ShapeQueries_CopyClearReverseAndBoundaries()
        {
            var line = Line(3);
            var other = new Obj3D();
            other.CopyShape(line);
            Assert.True(other.HasShape);
            Assert.Equal(ShapeType.EDGE, other.GetShapeType());
            other.ClearShape();
            Assert.False(other.HasShape);

            Orientation before = line.ShapeOrientation;
            line.ReverseShapeOrientation();
            Assert.NotEqual(before, line.ShapeOrientation);

            Assert.Equal(2, line.GetBoundaryPoints().PointCount);
            Assert.Equal(4, Square(1).GetBoundaryEdges().ComponentCount);
        }

        [Fact]
        public void ErrorState_PropagatesToAncestors()
        {
            var root = new Obj3D();
            var child = new Obj3D();
            root.AddComponent(child);
            Assert.Equal(ErrorState.NoError, root.ErrorState);

            child.Error = true;

            Assert.Equal(ErrorState.Error, child.ErrorState);
            Assert.Equal(ErrorState.Propagated, root.ErrorState);
        }
    }
}
