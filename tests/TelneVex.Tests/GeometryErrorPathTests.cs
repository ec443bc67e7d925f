/*
 * Checks that the geometry classes refuse bad input in one of three ways: by throwing, by
 * returning a marker such as null, -1 or NaN, or by leaving the object unchanged. The P, Points,
 * Line and Grid helpers come from GeometryCreationTests through the static import. Every fact
 * builds fresh objects, so no state is shared between tests. Exception checks use
 * Assert.ThrowsAny, which accepts any derived type, so where the reason matters a message fragment
 * pins it down.
 */
using System;
using Xunit;
using static TelneVex.Tests.GeometryCreationTests;

namespace TelneVex.Tests
{
    /// <summary>Error paths of the geometry classes: refusals that throw, return null or do nothing.</summary>
    public class GeometryErrorPathTests
    {
        /// <summary>
        /// Builds a face that is not a BSpline surface, so the face tests below reach the
        /// non-BSpline branches of trimming and knot queries.
        /// </summary>
        private static Obj3D_Face Plane()
        {
            var f = new Obj3D_Face();
            f.SetDataUnboundedPlane(0, 0, 1, 0);
            return f;
        }

        [Fact]
        public void SplineApproximation_RefusesPeriodic()
        {
            var s = new Obj3D_Spline { Periodic = true };
            var ex = Assert.ThrowsAny<Exception>(() => s.SetDataApproximation(Points(P(0, 0), P(1, 1), P(2, 0))));
            Assert.Contains("Periodic", ex.Message);
        }

        [Fact]
        public void SplineApproximation_RefusesLoadedTangent()
        {
            var s = new Obj3D_Spline();
            // Loading a start tangent is enough to make the following approximation throw;
            // interpolation is the route that takes tangents.
            s.LoadTangents(P(1, 0), null, true);
            var ex = Assert.ThrowsAny<Exception>(() => s.SetDataApproximation(Points(P(0, 0), P(1, 1), P(2, 0))));
            Assert.Contains("tangent", ex.Message);
        }

        [Fact]
        public void SplineInterpolation_RefusesParameterCountMismatch()
        {
            var s = new Obj3D_Spline();
            s.LoadParameters(new DoubleArray { Values = new[] { 0.0, 1.0 } });
            var ex = Assert.ThrowsAny<Exception>(() => s.SetDataInterpolation(Points(P(0, 0), P(1, 1), P(2, 0))));
            Assert.Contains("Number of points", ex.Message);
            Assert.False(s.HasShape);
        }

        [Fact]
        public void SplineComposed_WithPeriodicInput_DoesNothing()
        {
            var a = new Obj3D_Spline();
            a.SetDataInterpolation(Points(P(0, 0), P(1, 1), P(2, 0)));
            var b = new Obj3D_Spline { Periodic = true };
            b.SetDataInterpolation(Points(P(2, 0), P(3, 1), P(4, 0)));

            var composed = new Obj3D_Spline();
            // The first call passes a periodic spline and the second passes null; after both calls
            // the result must still have no shape.
            composed.SetDataComposed(a, b);
            composed.SetDataComposed(a, null);

            Assert.False(composed.HasShape);
        }

        [Fact]
        public void SplineSetPole_OutOfRangeOrNull_IsIgnored()
        {
            var s = new Obj3D_Spline();
            s.SetDataInterpolation(Points(P(0, 0), P(1, 1), P(2, 0)));
            // Valid pole indices run from 0 to count - 1, so -1 and count sit just outside that
            // range on either side.
            int count = s.Poles.PointCount;
            var before = s.Poles[0];

            s.SetPole(-1, P(9, 9));
            s.SetPole(count, P(9, 9));
            s.SetPole(0, null);

            // IsEqual compares coordinates, so pole 0 still matching its earlier value shows that
            // none of the three calls changed it.
            Assert.True(s.Poles[0].IsEqual(before));
        }

        [Fact]
        public void Line_FromCoincidentPoints_GetsNoShape()
        {
            Assert.False(Line(P(1, 1), P(1, 1)).HasShape);
            // A line that was never given points also yields null instead of throwing when it is
            // split.
            Assert.Null(new Obj3D_Line().SplittedParametric(0, 1));
        }

        [Fact]
        public void FaceTrim_OnNonBSpline_Throws()
        {
            var plane = Plane();
            // Only Trim's message is checked for the word BSpline; for Trimmed and Splitted it is
            // enough that they throw.
            Assert.Contains("BSpline", Assert.ThrowsAny<Exception>(() => plane.Trim(0, 1, true)).Message);
            Assert.ThrowsAny<Exception>(() => plane.Trimmed(0, 1, false));
            Assert.ThrowsAny<Exception>(() => plane.Splitted(0, 1, true));
        }

        [Fact]
        public void FaceKnotQueries_OnNonBSpline_ReturnMarkers()
        {
            var plane = Plane();
            // The knot queries report with the markers -1, NaN and null instead of throwing.
            Assert.Equal(-1, plane.UKnotCt());
            Assert.Equal(-1, plane.VKnotCt());
            Assert.True(double.IsNaN(plane.UKnot(0)));
            Assert.Null(plane.ToBSpline_Cast());
        }

        [Fact]
        public void BSplineSurfacePole_OutOfRange_GivesNullAndFalse()
        {
            var grid = new Obj3D_PointAr2();
            // Three rows of three points, each with its middle point raised to z = 1, are
            // interpolated into a surface.
            for (int i = 0; i < 3; i++)
                grid.AddPointAr1(Points(P(0, i), P(1, i, 1), P(2, i)));
            var s = new Obj3D_BSplineSurface();
            s.SetDataInterpolate(grid, ParametrizationType.ChordLength);

            // NbUPoles and NbVPoles are one past the last valid index, so each call here is just
            // out of range.
            Assert.Null(s.GetPole(s.NbUPoles, 0));
            Assert.Null(s.GetPole(0, -1));
            Assert.False(s.SetPole(0, s.NbVPoles, P(5, 5)));
        }

        [Fact]
        public void BoundedSurf_OpenBoundary_ThrowsBeforeAddingAnything()
        {
            var surf = new Obj3D_BoundedSurf();
            // Two lines form an open L shape; there is no edge closing it back to the origin.
            surf.AddCurveConstraint(Line(P(0, 0), P(1, 0)), true);
            surf.AddCurveConstraint(Line(P(1, 0), P(1, 1)), true);

            Assert.ThrowsAny<Exception>(() => surf.Build_BrepFilling(0.01));
            Assert.ThrowsAny<Exception>(() => surf.Build_GeomFilling(0.01));
            // Neither builder added a component or set a surface before throwing.
            Assert.Equal(0, surf.ComponentCount);
            Assert.Null(surf.Surface);
        }

        [Fact]
        public void BoundedSurf_GeomFilling_RefusesFiveCurves()
        {
            var wire = new Obj3D_Wire { Periodic = true };
            // Five points in a periodic wire give five boundary edges. The closed-boundary check
            // passes, but GeomFilling accepts only 3 to 4 curves.
            wire.SetData(Points(P(0, 0), P(2, 0), P(3, 1), P(1, 2), P(-1, 1)));
            var surf = new Obj3D_BoundedSurf();
            surf.AddCurveConstraints(wire.GetBoundaryEdges(), true);

            Assert.True(surf.IsClosedBoundary_GeomFilling(1e-6));
            var ex = Assert.ThrowsAny<Exception>(() => surf.Build_GeomFilling(1e-6));
            Assert.Contains("3 to 4", ex.Message);
        }

        [Fact]
        public void LoftAndPatch_FailingSection_ThrowsItsOwnErrorWithSidesShown()
        {
            var rowsDiffer = new Obj3D_PointAr3();
            // The two sections differ in size (3 by 3 against 2 by 3). Record.Exception returns
            // the thrown object, and IsType requires exactly ArgumentOutOfRangeException.
            rowsDiffer.InsertPointAr2(0, Grid(3, 3));
            rowsDiffer.InsertPointAr2(1, Grid(2, 3, 2));
            Assert.IsType<ArgumentOutOfRangeException>(Record.Exception(() => new Obj3D_LoftSurf().SetData(rowsDiffer)));

            var single = new Obj3D_PointAr3();
            // A single section is not enough for a patch surface and gives
            // InvalidOperationException.
            single.InsertPointAr2(0, Grid(1, 3));
            var one = new Obj3D_PatchSurf { DisplaySidesAboveGeometry = true };
            Assert.IsType<InvalidOperationException>(Record.Exception(() => one.SetData(single)));

            var sections = new Obj3D_PointAr3();
            sections.InsertPointAr2(0, Grid(3, 3));
            sections.InsertPointAr2(1, Grid(1, 3, 2));
            // The middle section is only one row, so the build fails at the second section.
            sections.InsertPointAr2(2, Grid(3, 3, 4));
            var patch = new Obj3D_PatchSurf { DisplaySidesAboveGeometry = true };
            Assert.IsType<InvalidOperationException>(Record.Exception(() => patch.SetData(sections)));
            // After throwing, the patch still holds what it built: Surfaces[1] is the same object
            // as patch[2][2], and patch[1] has two components.
            Assert.Same(patch.Surfaces[1], patch[2][2]);
            Assert.Equal(2, patch[1].ComponentCount);
        }

        [Fact]
        public void ShellFromWires_WithDifferentEdgeCounts_Throws()
        {
            var w1 = new Obj3D_Wire { Periodic = true };
            // The square gives four edges and the triangle three, so the wires cannot be paired
            // edge by edge.
            w1.SetData(Points(P(0, 0), P(1, 0), P(1, 1), P(0, 1)));
            var w2 = new Obj3D_Wire { Periodic = true };
            w2.SetData(Points(P(0, 0, 1), P(1, 0, 1), P(1, 1, 1)));

            var ex = Assert.ThrowsAny<Exception>(() => new Obj3D_Shell().SetDataWires(w1, w2));
            Assert.Contains("number of edges", ex.Message);
        }
    }
}
