/*
 * Checks how SceneTransformation builds and composes transformations and how TransformGeometry
 * moves Obj3D trees, including the GeneralTransformation variant. Apply runs a transformation on
 * one point and rounds to 9 decimals, so exact array comparisons hold despite tiny floating-point
 * errors such as cos(π/2). Each setter is expected to replace the whole transformation.
 * Composition order is pinned with one translation and one quarter turn.
 */
using System;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>SceneTransformation definition and composition (X1) and geometry transformation (X2).</summary>
    public class TransformationTests
    {
        private static Obj3D_Point P(double x, double y, double z) => new Obj3D_Point(x, y, z);

        private static double[] Apply(SceneTransformation t, double x, double y, double z)
        {
            // Transforms changes the coordinates in place through ref.
            t.Transforms(ref x, ref y, ref z);
            return new[] { Math.Round(x, 9), Math.Round(y, 9), Math.Round(z, 9) };
        }

        private static SceneTransformation Translation(double x, double y, double z)
        {
            var t = new SceneTransformation();
            t.SetTranslation(x, y, z);
            return t;
        }

        private static SceneTransformation RotationZ90()
        {
            var t = new SceneTransformation();
            // Quarter turn about the z axis through the origin: (1,0,0) goes to (0,1,0).
            t.SetRotation(0, 0, 0, 0, 0, 1, Math.PI / 2);
            return t;
        }

        [Fact]
        public void X1_RotationTranslationAndReadBack()
        {
            var rot = RotationZ90();

            Assert.Equal(new[] { 0.0, 1, 0 }, Apply(rot, 1, 0, 0));
            Assert.True(rot.GetRotation(out var axis, out double angle));
            Assert.Equal(Math.PI / 2, angle, 9);
            Assert.Equal(1, axis.Z, 9);
            Assert.Equal(3, Translation(1, 2, 3).GetTranslation().Z, 9);
        }

        [Fact]
        public void Multiplied_AppliesArgumentFirst_PreMultiplyAppliesItLast()
        {
            // Multiplied applies its argument first: the rotation takes (1,0,0) to (0,1,0), and
            // the translation then gives (1,1,0).
            var composed = Translation(1, 0, 0).Multiplied(RotationZ90());
            var pre = Translation(1, 0, 0);
            // PreMultiply applies the argument last: the translation gives (2,0,0), and the
            // rotation then gives (0,2,0).
            pre.PreMultiply(RotationZ90());

            Assert.Equal(new[] { 1.0, 1, 0 }, Apply(composed, 1, 0, 0));
            Assert.Equal(new[] { 0.0, 2, 0 }, Apply(pre, 1, 0, 0));
        }

        [Fact]
        public void Multiply_ChangesThis_MultipliedLeavesItUnchanged()
        {
            var t = Translation(1, 0, 0);
            // Multiplied returns a new result and leaves t unchanged; the return value is
            // discarded here.
            t.Multiplied(Translation(0, 5, 0));
            Assert.Equal(new[] { 1.0, 0, 0 }, Apply(t, 0, 0, 0));

            t.Multiply(Translation(0, 5, 0));
            Assert.Equal(new[] { 1.0, 5, 0 }, Apply(t, 0, 0, 0));
        }

        [Fact]
        public void EachSetter_ReplacesTheWholeTransformation()
        {
            var t = Translation(5, 5, 5);
            // The scale replaces the earlier translation, so (1,0,0) becomes (2,0,0) with no +5
            // added.
            t.SetScale(0, 0, 0, 2);
            Assert.Equal(new[] { 2.0, 0, 0 }, Apply(t, 1, 0, 0));

            // The point mirror in turn replaces the scale: (1,2,3) becomes (-1,-2,-3).
            t.SetMirrorPoint(0, 0, 0);
            Assert.Equal(new[] { -1.0, -2, -3 }, Apply(t, 1, 2, 3));
        }

        [Fact]
        public void MirrorAxisAndPlane_FollowTheTwoPoints()
        {
            var axis = new SceneTransformation();
            // Mirroring in the x axis negates y and z; mirroring in the plane with normal z
            // negates only z.
            axis.SetMirrorAxis(0, 0, 0, 1, 0, 0);
            var plane = new SceneTransformation();
            plane.SetMirrorPlane(0, 0, 0, 0, 0, 1);

            Assert.Equal(new[] { 1.0, -2, -3 }, Apply(axis, 1, 2, 3));
            Assert.Equal(new[] { 1.0, 2, -3 }, Apply(plane, 1, 2, 3));
        }

        [Fact]
        public void SetTransformation_MovesFromPointOntoToPointAlongToDir()
        {
            var t = new SceneTransformation();
            // Arguments are from-point, from-direction, to-point, to-direction: (1,1,0) lands on
            // (0,0,5), and (3,1,0), which is 2 along +x, lands 2 along +y at (0,2,5).
            t.SetTransformation(P(1, 1, 0), P(1, 0, 0), P(0, 0, 5), P(0, 1, 0));

            Assert.Equal(new[] { 0.0, 0, 5 }, Apply(t, 1, 1, 0));
            Assert.Equal(new[] { 0.0, 2, 5 }, Apply(t, 3, 1, 0));
        }

        [Fact]
        public void X2_TransformGeometry_MovesShapesRecursively()
        {
            var parent = new Obj3D();
            var a = P(1, 2, 3);
            parent.AddComponent(a);

            parent.TransformGeometry(Translation(10, 0, 0), true);
            // A null transformation leaves the point where it is, so x stays at 1 + 10 = 11.
            parent.TransformGeometry(null, true);

            Assert.Equal(11, a.X, 9);
            Assert.Equal(3, a.Z, 9);
        }

        [Fact]
        public void TransformGeometry_NotRecursive_LeavesComponents()
        {
            var parent = new Obj3D();
            var a = P(1, 0, 0);
            parent.AddComponent(a);

            // When not recursive, the parent's components are not moved.
            parent.TransformGeometry(Translation(10, 0, 0), false);

            Assert.Equal(1, a.X, 9);
        }

        [Fact]
        public void GeneralTransformation_AppliesToShapesToo()
        {
            var g = new GeneralTransformation();
            // Scaling about the z axis by 2 doubles the distance from the axis: (1,2,3) becomes
            // (2,4,3).
            g.SetScaleAxis(0, 0, 0, 0, 0, 1, 2);
            var a = P(1, 2, 3);
            a.TransformGeometry(g, false);
            Assert.Equal(new[] { 2.0, 4, 3 }, new[] { Math.Round(a.X, 9), Math.Round(a.Y, 9), Math.Round(a.Z, 9) });
            Assert.NotNull(RotationZ90().ToGeneralTransformation());
        }
    }
}
