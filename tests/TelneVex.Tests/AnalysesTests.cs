/*
 * Builds small shapes with helpers imported statically from GeometryCreationTests and
 * OperationsTests, then checks each query against values worked out by hand. Failure paths are
 * part of the contract: MinDist answers -1 or null for an object without shape, and
 * Extrema_CC.SetData answers false.
 */
using System.Linq;
using TelneVex.Analyses;
using Xunit;
using static TelneVex.Tests.GeometryCreationTests;

namespace TelneVex.Tests
{
    /// <summary>Distances, extrema, face intersection checks and measures (jobs A1-A3) and their failure values.</summary>
    public class AnalysesTests
    {
        /// <summary>
        /// Builds a bounded plane from the corners, taken in order around the outline, and keeps
        /// only its Surface face.
        /// </summary>
        private static Obj3D_Face Poly(params Obj3D_Point[] corners)
        {
            var plane = new Obj3D_BoundedPlane();
            plane.SetData(Points(corners));
            return plane.Surface;
        }

        /// <summary>
        /// Axis-aligned rectangle in z = 0 with one corner at the origin; Rect(2, 3) has area 6.
        /// </summary>
        private static Obj3D_Face Rect(double w, double h) => Poly(P(0, 0), P(w, 0), P(w, h), P(0, h));

        /// <summary>
        /// Parts keep their argument order, so their positions are the indices BOPCheck reports.
        /// </summary>
        private static Obj3DContainer Container(params Obj3D[] parts)
        {
            var c = new Obj3DContainer();
            foreach (var o in parts) c.AddComponent(o);
            return c;
        }

        [Fact]
        public void A1_MinDist_NearestPointsOfTwoObjects_ReachesInsideFace()
        {
            var md = new MinDist();
            var a = P(1, 1, 5);
            var square = Rect(2, 2);

            // Point (1,1,5) lies above the interior of the 2 by 2 square, so the nearest point is
            // its foot (1,1,0), the distance is 5 and the face parameters are (1,1).
            Assert.Equal(5, md.GetDistance(a, square), 9);
            Assert.True(md.GetPointOn2(a, square).IsEqual(P(1, 1, 0)));
            Assert.Equal(1, md.GetPointOn1(a, square).X, 9);
            Assert.Equal(new[] { 1.0, 1 }, new[] { md.GetParamOnFace2(a, square).X, md.GetParamOnFace2(a, square).Y });
        }

        [Fact]
        public void A1_ExtremaCC_ReportsSolutionsOfTwoEdges()
        {
            var ex = new Extrema_CC();
            // Two horizontal segments 2 apart: parallel, minimum squared distance 2² = 4, and
            // solution 1 has its second point on y = 2.
            Assert.True(ex.SetData(Line(P(0, 0), P(2, 0)), Line(P(0, 2), P(2, 2))));

            Assert.True(ex.IsParallel());
            Assert.True(ex.GetNbSolutions() >= 1);
            Assert.Equal(4, ex.GetMinSquareDistance(), 6);
            Assert.Equal(1, ex.GetMinSquareDistanceSolution());
            Assert.Equal(2, ex.GetPointOn2(1).Y, 9);
        }

        [Fact]
        public void A2_BOPCheck_PairsComponentsWhoseFacesCross_FarApartGivesFalse()
        {
            // Vertical square at x = 1 spanning z from -1 to 1 cuts through the flat square at z =
            // 0; far lies clear of both.
            var upright = Poly(P(1, -1, -1), P(1, 3, -1), P(1, 3, 1), P(1, -1, 1));
            var far = Poly(P(10, 10), P(11, 10), P(11, 11), P(10, 11));

            Assert.True(new BOPCheck().CheckFaceIntersection(Container(Rect(2, 2), upright, far), out var i1, out var i2));
            // Only the pair (0, 1), the flat square and upright, is reported; far at index 2
            // appears in neither map.
            Assert.Equal(new[] { 0, 1 }, new[] { Assert.Single(i1.Values), Assert.Single(i2.Values) });
            Assert.False(new BOPCheck().CheckFaceIntersection(Container(Rect(2, 2), far), out i1, out i2));
            Assert.Equal(0, i1.Length);
            // The two-container overload compares parts of the first container against parts of
            // the second.
            Assert.True(new BOPCheck().CheckFaceIntersection(Container(Rect(2, 2)), Container(upright), out i1, out i2));
            Assert.False(new BOPCheck().CheckFaceIntersection(Container(Rect(2, 2)), Container(far), out i1, out i2));
        }

        [Fact]
        public void A3_Measures_LengthAndArea()
        {
            Assert.Equal(5, Line(P(0, 0), P(3, 4)).CalcLength(), 9);
            Assert.Equal(6, Rect(2, 3).CalcArea(), 9);
            var surface = new Obj3D_Surface();
            // CopyShape gives the plain surface the rectangle's shape, so the area carries over.
            surface.CopyShape(Rect(2, 3));
            Assert.Equal(6, surface.CalcArea(), 9);
        }

        [Fact]
        public void A3_ContainsPoint_CountsBoundaryAsInside()
        {
            var sphere = new Obj3D_Sphere();
            sphere.SetData(P(0, 0, 0), 1);

            var cube = new Obj3D_Solid();
            cube.SetData(OperationsTests.Group(OperationsTests.Box(2)), 1e-3);

            Assert.True(sphere.ContainsPoint(P(0, 0, 0), 1e-3));
            // 1.0005 lies 5e-4 outside the unit sphere, within the 1e-3 tolerance, so it counts as
            // inside.
            Assert.True(sphere.ContainsPoint(P(1.0005, 0, 0), 1e-3));
            Assert.False(sphere.ContainsPoint(P(5, 0, 0), 1e-3));
            // Box(2) spans 0 to 2 on each axis: the centre, a face point and an edge point count
            // as inside, (5,5,5) does not.
            Assert.Equal(new[] { true, true, true, false }, new[] { P(1, 1, 1), P(2, 1, 1), P(2, 0, 1), P(5, 5, 5) }.Select(p => cube.ContainsPoint(p, 1e-3)));
        }

        [Fact]
        public void MinDist_ObjectWithoutShape_GivesMinusOneAndNull()
        {
            var md = new MinDist();
            var empty = new Obj3D();

            // A plain Obj3D has no shape: distances and parameters give -1, point and
            // face-parameter results give null.
            Assert.Equal(-1, md.GetDistance(P(0, 0), empty));
            Assert.Null(md.GetPointOn1(P(0, 0), empty));
            Assert.Equal(-1, md.GetParamOnEdge1(empty, P(0, 0)));
            Assert.Null(md.GetParamOnFace2(P(0, 0), empty));
        }

        [Fact]
        public void MinDist_ParamOnEdge_NearestAtLineEnd()
        {
            var line = Line(P(0, 0), P(4, 0));
            double u = new MinDist().GetParamOnEdge1(line, P(10, 0));
            // (10,0) lies beyond the end at x = 4, so the parameter found must map to the same
            // point as normalized parameter 1.
            Assert.Equal(line.GetPointNormalized(1).X, line.GetPoint(u).X, 6);
        }

        [Fact]
        public void ExtremaCC_EdgeWithoutShape_ReturnsFalse()
        {
            // A new edge has no shape, so SetData fails instead of throwing.
            Assert.False(new Extrema_CC().SetData(new Obj3D_Edge(), Line(P(0, 0), P(1, 0))));
        }
    }
}
