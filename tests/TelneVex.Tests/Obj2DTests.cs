/*
 * Tests the 2D geometry types: points, one- and two-level point arrays, lines and splines. They
 * cover creating, measuring and splitting, how deep copies go, adjacency checks, lifting onto the
 * z = 0 plane in 3D, and the error cases. The Row helper takes coordinates as flat x, y pairs, and
 * Line builds a line through two points. Equality checks on doubles use a precision in decimal
 * places.
 */
using System;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>2D points, point arrays and curves (jobs D1-D3) and their copy and adjacency rules.</summary>
    public class Obj2DTests
    {
        /// <summary>
        /// Reads the values in pairs; the loop requires i + 1 &lt; length, so an odd trailing value
        /// is ignored and Row() gives an empty array.
        /// </summary>
        private static Obj2D_PointAr1 Row(params double[] xy)
        {
            var row = new Obj2D_PointAr1();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                row.AddPoint(new Obj2D_Point(xy[i], xy[i + 1]));
            return row;
        }

        private static Obj2D_Line Line(double x1, double y1, double x2, double y2)
        {
            var l = new Obj2D_Line();
            l.SetData(new Obj2D_Point(x1, y1), new Obj2D_Point(x2, y2));
            return l;
        }

        [Fact]
        public void D1_PointsAndArrays_HoldAndMeasure()
        {
            var p = new Obj2D_Point(3, 4);
            var row = Row(0, 0, 2, 0);
            // Inserting at index 1 gives (0,0), (3,4), (2,0). Close then appends the first point
            // object again, which makes four points with row[3] being the same object as row[0].
            row.InsertPoint(1, p);
            row.Close();

            // The point (3,4) is 5 from the origin, checked to 9 decimal places.
            Assert.Equal(5, p.Distance(new Obj2D_Point(0, 0)), 9);
            Assert.Equal(4, row.PointCount);
            Assert.Same(row[0], row[3]);
            Assert.Equal(3, row.GetPoint(1).X);
        }

        [Fact]
        public void D2_Line_SamplesSplitsAndReportsOverlap()
        {
            var line = Line(0, 0, 2, 0);

            // Three samples over x from 0 to 2 include both ends, so they fall at x = 0, 1 and 2.
            var pts = line.GetPoints(3);
            // The normalized range 0.5 to 1.0 keeps the second half, so the piece starts at x = 1.
            var half = line.SplittedParametricNormalized(0.5, 1.0);

            Assert.Equal(3, pts.PointCount);
            Assert.Equal(1, pts[1].X, 9);
            Assert.Equal(2, pts[2].X, 9);
            Assert.Equal(1, half.GetPointNormalized(0).X, 9);

            // The lines from 0 to 4 and from 1 to 6 lie on the same axis. They have no crossing
            // points, and the overlap from 1 to 4 is reported as a segment on each line.
            Assert.True(Line(0, 0, 4, 0).IntersectionAndTangentialSegments(Line(1, 0, 6, 0), out var crossings, out var onThis, out var onOther, 1e-7));
            Assert.Equal(0, crossings.PointCount);
            foreach (var segment in new[] { onThis[0], onOther[0] })
            {
                Assert.True(segment.GetPointNormalized(0).IsEqual(new Obj2D_Point(1, 0)));
                Assert.True(segment.GetPointNormalized(1).IsEqual(new Obj2D_Point(4, 0)));
            }
        }

        [Fact]
        public void D3_LiftsPointsAndEdgesOntoZ0()
        {
            // Lifting to 3D keeps X and Y and sets Z to 0.
            var pts = Row(1, 2, 3, 4).ConvertToObj3D();
            var edge = Line(0, 0, 0, 5).ConvertToObj3D();

            Assert.Equal(2, pts.PointCount);
            Assert.Equal(3, pts[1].X);
            Assert.Equal(4, pts[1].Y);
            Assert.Equal(0, pts[1].Z);
            Assert.Equal(5, edge.GetPointNormalized(1).Y, 9);
            Assert.Equal(0, edge.GetPointNormalized(1).Z, 9);
        }

        [Fact]
        public void D3_EdgeOnSurface_KeepsLengthOfUvCurve()
        {
            var face = new Obj3D_Face();
            face.SetDataUnboundedPlane(0, 0, 1, 0);

            // The UV segment from (0,0) to (3,4) has length 5, and the edge it produces on the
            // plane keeps that length and lies at z = 0.
            var edge = face.GetEdgeOnSurface(Line(0, 0, 3, 4));

            Assert.Equal(5, edge.GetPointNormalized(0).Distance(edge.GetPointNormalized(1)), 6);
            Assert.Equal(0, edge.GetPointNormalized(1).Z, 9);
        }

        [Fact]
        public void Point_CopyDeepIsIndependent_NegateChangesSharedGeometry()
        {
            var p = new Obj2D_Point(1, 2);
            var row = Row();
            row.AddPoint(p);
            // CopyDeep gets its own geometry. Negate changes p in place, and since the row holds
            // the same object it sees (-1,-2) while deep keeps 1.
            var deep = (Obj2D_Point)p.CopyDeep();

            p.Negate();

            Assert.Equal(-1, row[0].X);
            Assert.Equal(-2, row[0].Y);
            Assert.Equal(1, deep.X);
        }

        [Fact]
        public void Point_WithoutGeometry_ReadsZeroAndIsValid()
        {
            // A point built without coordinates reads X as 0 and still counts as valid.
            var p = new Obj2D_Point();
            Assert.Equal(0, p.X);
            Assert.True(p.IsValid());
        }

        [Fact]
        public void Point_IsEqual_IsStrictAtTolerance()
        {
            var p = new Obj2D_Point(0, 0);
            // The tolerance test is strict: 0.09 is inside 0.1, but a distance of exactly 0.1 is
            // not equal.
            Assert.True(p.IsEqual(new Obj2D_Point(0.09, 0), 0.1));
            Assert.False(p.IsEqual(new Obj2D_Point(0.1, 0), 0.1));
        }

        [Fact]
        public void Ar1_CopyIsShallow_CopyDeepIsDeep()
        {
            var row = Row(1, 1, 2, 2);
            var shallow = row.Copy();
            var deep = (Obj2D_PointAr1)row.CopyDeep();

            row[0].Negate();

            Assert.Same(row[0], shallow[0]);
            Assert.Equal(-1, shallow[0].X);
            Assert.Equal(1, deep[0].X);
            Assert.Equal(2, deep.PointCount);
        }

        [Fact]
        public void Ar1_CloseOnEmptyArray_DoesNothing()
        {
            var row = Row();
            // Close on an empty array adds nothing.
            row.Close();
            Assert.False(row.HasPoints());
        }

        [Fact]
        public void Ar1_IsAdjacentBefore_ComparesLastWithFirst()
        {
            var a = Row(0, 0, 1, 0);
            // Only the last point of a, (1,0), is compared with the first point of the other
            // array.
            Assert.True(a.IsAdjacentBefore(Row(1, 0, 2, 0), 1e-6));
            Assert.False(a.IsAdjacentBefore(Row(0, 0, 1, 0), 1e-6));
        }

        [Fact]
        public void Ar2_ReadBeyondEndGrows_SetterInserts()
        {
            var grid = new Obj2D_PointAr2();
            // Reading an index past the end grows the array and returns an empty row, not an
            // exception; assigning to an index inserts the given row object.
            Assert.False(grid[2].HasPoints());
            var row = Row(5, 5);
            grid[0] = row;

            Assert.Same(row, grid.GetPointAr1(0));
            Assert.False(grid.GetPointAr1(3).HasPoints());
            Assert.True(grid.HasPoints());
        }

        [Fact]
        public void Ar2_ConcatPoints_SkipsFirstPointOfLaterRows()
        {
            var grid = new Obj2D_PointAr2();
            grid.AddPointAr1(Row(0, 0, 1, 0, 2, 0));
            grid.AddPointAr1(Row(2, 0, 3, 0, 4, 0, 5, 0));

            // The rows hold 3 and 4 points. The second row's first point is dropped, giving 3 + 3
            // = 6 points with x running 0 to 5, so index 3 has x = 3.
            var all = grid.ConcatPoints();

            Assert.Equal(6, all.PointCount);
            Assert.Equal(3, all[3].X);
        }

        [Fact]
        public void Ar2_IsAdjacentBefore_ChecksEveryRow_ThrowsOnRowCountMismatch()
        {
            var a = new Obj2D_PointAr2();
            a.AddPointAr1(Row(0, 0, 1, 0));
            a.AddPointAr1(Row(0, 1, 1, 1));
            var b = new Obj2D_PointAr2();
            b.AddPointAr1(Row(1, 0, 2, 0));
            b.AddPointAr1(Row(1, 5, 2, 5));

            // The first rows join at (1,0), but the second rows end at (1,1) and start at (1,5),
            // so the check fails. A count of 2 rows against 0 throws exactly Exception.
            Assert.False(a.IsAdjacentBefore(b));
            Assert.Throws<Exception>(() => a.IsAdjacentBefore(new Obj2D_PointAr2()));
        }

        [Fact]
        public void Ar2_ShareBoundaryPoints_MovesNextRowStartOntoRowEnd()
        {
            var grid = new Obj2D_PointAr2();
            grid.AddPointAr1(Row(0, 0, 1, 0));
            grid.AddPointAr1(Row(1.5, 0.5, 3, 0));

            // The second row's start (1.5, 0.5) is moved onto the end of the first row, (1,0).
            grid.ShareBoundaryPoints();

            Assert.Equal(1, grid.GetPoint(1, 0).X);
            Assert.Equal(0, grid.GetPoint(1, 0).Y);
        }

        [Fact]
        public void Ar2_Copy_SharesRows()
        {
            var grid = new Obj2D_PointAr2();
            grid.AddPointAr1(Row(0, 0));
            // Copy on a two-level array shares the row objects themselves.
            Assert.Same(grid[0], grid.Copy()[0]);
        }

        [Fact]
        public void Line_SetDataFromArray_NeedsExactlyTwoPoints()
        {
            // Three points are passed where exactly two are needed; the type must be exactly
            // ArgumentException, and the message includes the count.
            var ex = Assert.Throws<ArgumentException>(() => new Obj2D_Line().SetData(Row(0, 0, 1, 1, 2, 2)));
            Assert.Contains("3", ex.Message);
        }

        [Fact]
        public void Line_CoincidentPoints_LeaveNoCurve()
        {
            var line = new Obj2D_Line();
            line.SetData(new Obj2D_Point(1, 1), new Obj2D_Point(1, 1));
            // Coincident points leave no curve, so both sampling and splitting return null.
            Assert.Null(line.GetPoint(0));
            Assert.Null(line.SplittedParametric(0, 1));
        }

        [Fact]
        public void Spline_Approximation_RefusesPeriodicAndTangents_UntilFreed()
        {
            Assert.Throws<Exception>(() => new Obj2D_Spline { Periodic = true }.SetDataApproximation(Row(0, 0, 1, 1, 2, 0)));
            var s = new Obj2D_Spline();
            s.LoadTangents(new Obj2D_Point(1, 0), null);
            Assert.Throws<Exception>(() => s.SetDataApproximation(Row(0, 0, 1, 1, 2, 0)));

            // Interpolating and then loading two null tangents clears the block, after which
            // approximation succeeds.
            s.SetDataInterpolation(Row(0, 0, 1, 1, 2, 0));
            s.LoadTangents(null, null);
            s.SetDataApproximation(Row(0, 0, 1, 1, 2, 0));
            Assert.NotNull(s.Poles);
        }

        [Fact]
        public void Spline_TooFewPoints_ThrowsAndLeavesNoCurve()
        {
            var s = new Obj2D_Spline();
            // One point is too few to interpolate, and Poles stays null after the throw.
            var ex = Assert.Throws<Exception>(() => s.SetDataInterpolation(Row(0, 0)));
            Assert.Contains("Too less points", ex.Message);
            Assert.Null(s.Poles);
        }

        [Fact]
        public void Spline_SplittedByKnots_RejectsIndexBeyondKnots()
        {
            var s = new Obj2D_Spline();
            s.SetDataInterpolation(Row(0, 0, 1, 1, 2, 0));
            // KnotCt is one past the last valid knot index.
            Assert.Throws<Exception>(() => s.SplittedByKnots(0, s.KnotCt));
        }

        [Fact]
        public void Spline_AcceptsOnlyBSplineCurves()
        {
            // Converting a line gives a spline with poles, and splitting that spline returns
            // exactly Obj2D_Spline.
            var spline = Line(0, 0, 1, 0).ConvertToBSpline();
            Assert.NotNull(spline.Poles);
            Assert.IsType<Obj2D_Spline>(spline.SplittedParametric(0, 0.5));
        }
    }
}
