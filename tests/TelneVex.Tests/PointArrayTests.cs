/*
 * Pins down the nested point containers: Obj3D_PointAr1 holds a row of points, Obj3D_PointAr2 a
 * grid of rows, and Obj3D_PointAr3 a list of grids, called sections. The Row and Section helpers
 * build fixtures in which two sections are adjacent exactly when one section's x1 equals the next
 * section's x0. The tests cover indexers that grow the container, copy semantics, shared point
 * instances in derived arrays, and how Obj3D_LoftSurf.CheckAdjacency reorders sections into a
 * chain. FirstX identifies each section after reordering, because every fixture starts at a
 * different x.
 */
using System;
using System.Linq;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Structure and adjacency rules of Obj3D_PointAr1/2/3.</summary>
    public class PointArrayTests
    {
        /// <summary>
        /// Builds a row along the x axis, with y and z both 0.
        /// </summary>
        private static Obj3D_PointAr1 Row(params double[] xs)
        {
            var row = new Obj3D_PointAr1();
            foreach (double x in xs)
                row.AddPoint(new Obj3D_Point(x, 0, 0));
            return row;
        }

        /// <summary>Two rows (y = 0 and y = 1) from x0 to x1.</summary>
        private static Obj3D_PointAr2 Section(double x0, double x1)
        {
            var grid = new Obj3D_PointAr2();
            // Row y = 0 then row y = 1; each row runs from x0 to x1, so every row of a section
            // starts at x0 and ends at x1.
            for (int y = 0; y < 2; y++)
            {
                var row = new Obj3D_PointAr1();
                row.AddPoint(new Obj3D_Point(x0, y, 0));
                row.AddPoint(new Obj3D_Point(x1, y, 0));
                grid.AddPointAr1(row);
            }
            return grid;
        }

        /// <summary>
        /// Reads the first point of the first row, which is the section's x0.
        /// </summary>
        private static double FirstX(Obj3D_PointAr2 section) => section[0][0].X;

        [Fact]
        public void Ar1_PointsIsACopy_RemovePointAtShifts()
        {
            var row = Row(0, 1, 2);
            // Points returns a copy, so this Add is lost: the row keeps its 3 points, and after
            // RemovePointAt(0) it holds 2, starting at x = 1.
            row.Points.Add(new Obj3D_Point());
            row.RemovePointAt(0);

            Assert.Equal(2, row.PointCount);
            Assert.Equal(1, row[0].X);
            // The points that remain still report the row as their Parent.
            Assert.Same(row, row[0].Parent);
        }

        [Fact]
        public void Ar2_ReadingBeyondEndGrowsGrid_SettingInsertsRow()
        {
            var grid = new Obj3D_PointAr2();
            // Reading index 2 of an empty grid creates rows 0, 1 and 2, so the grid grows to 3
            // empty rows.
            Assert.Equal(0, grid[2].PointCount);
            Assert.Equal(3, grid.ComponentCount);

            var row = Row(7);
            // Setting index 0 inserts the row in front of the others instead of replacing row 0,
            // which takes the count from 3 to 4.
            grid[0] = row;
            Assert.Equal(4, grid.ComponentCount);
            Assert.Same(row, grid[0]);
        }

        [Fact]
        public void Ar2_InsertPointCreatesMissingRows()
        {
            var grid = new Obj3D_PointAr2();
            // Inserting into row 1 of an empty grid creates rows 0 and 1 first.
            grid.InsertPoint(1, 0, new Obj3D_Point(5, 0, 0));

            Assert.Equal(2, grid.ComponentCount);
            Assert.Equal(5, grid.GetPoint(1, 0).X);
        }

        [Fact]
        public void HasPoints_NeedsAPointInTheFirstRowOrSection()
        {
            var grid = new Obj3D_PointAr2();
            // HasPoints looks only at the first row: it is false for an empty grid and for a grid
            // whose only row is empty, and it becomes true once row 0 has a point.
            Assert.False(grid.HasPoints());
            grid.AddPointAr1(new Obj3D_PointAr1());
            Assert.False(grid.HasPoints());
            grid[0].AddPoint(new Obj3D_Point());
            Assert.True(grid.HasPoints());

            var sections = new Obj3D_PointAr3();
            Assert.False(sections.HasPoints());
            sections.AddComponent(grid);
            // A set of sections counts as having points as soon as its first section does.
            Assert.True(sections.HasPoints());
        }

        [Fact]
        public void Ar2_IsAdjacentBefore_ComparesRowEndsWithRowStarts()
        {
            // Section(0,1) ends every row at x = 1, and Section(1,2) starts every row there, so
            // they are adjacent; Section(2,3) starts at x = 2, so it is not.
            Assert.True(Section(0, 1).IsAdjacentBefore(Section(1, 2)));
            Assert.False(Section(0, 1).IsAdjacentBefore(Section(2, 3)));

            var oneRow = new Obj3D_PointAr2();
            oneRow.AddPointAr1(Row(1, 2));
            // A two-row section compared with a one-row section is expected to throw instead of
            // returning false.
            Assert.ThrowsAny<Exception>(() => Section(0, 1).IsAdjacentBefore(oneRow));
        }

        [Fact]
        public void GetFirstPoints_IsOneDimensionLowerAndSharesPoints()
        {
            var section = Section(3, 4);
            // For a grid, GetFirstPoints yields a row made of each row's first point; these are
            // the same instances, and their Parent is still the original row.
            var firstOfRows = (Obj3D_PointAr1)section.GetFirstPoints();
            Assert.Equal(2, firstOfRows.PointCount);
            Assert.Same(section[1][0], firstOfRows[1]);
            Assert.Same(section[1], firstOfRows[1].Parent);

            var sections = new Obj3D_PointAr3();
            sections.AddComponent(Section(0, 1));
            sections.AddComponent(section);
            // For sections, the result is a grid of each section's first row; the second entry
            // comes from Section(3,4), so its first x is 3.
            var firstOfSections = (Obj3D_PointAr2)sections.GetFirstPoints();
            Assert.Equal(2, firstOfSections.ComponentCount);
            Assert.Equal(3, firstOfSections[1][0].X);
        }

        [Fact]
        public void Ar3_GetExchanged_SwapsRowAndPointIndex()
        {
            var sections = new Obj3D_PointAr3();
            sections.AddComponent(Section(0, 1));

            // The exchanged copy swaps the row index and the point index but keeps the same point
            // objects.
            var exchanged = sections.GetExchanged_i_n();

            for (int i = 0; i < 2; i++)
                for (int n = 0; n < 2; n++)
                    Assert.Same(sections[0][i][n], exchanged[0][n][i]);
        }

        [Fact]
        public void LoftCheckAdjacency_ReordersSectionsIntoAChain()
        {
            var s1 = Section(0, 1);
            var s2 = Section(1, 2);
            var s3 = Section(2, 3);
            var sections = new Obj3D_PointAr3();
            sections.AddComponent(s2);
            sections.AddComponent(s3);
            sections.AddComponent(s1);

            // The input order s2, s3, s1 (first x = 1, 2, 0) is expected to come out as the chain
            // 0, 1, 2.
            new Obj3D_LoftSurf().CheckAdjacency(sections);

            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, sections.Components.Cast<Obj3D_PointAr2>().Select(FirstX));
        }

        [Fact]
        public void LoftCheckAdjacency_PullsAFittingSectionForward()
        {
            var sections = new Obj3D_PointAr3();
            sections.AddComponent(Section(0, 1));
            sections.AddComponent(Section(2, 3));
            sections.AddComponent(Section(1, 2));

            // Here the first section already fits; the section starting at x = 1 is pulled ahead
            // of the one starting at x = 2.
            new Obj3D_LoftSurf().CheckAdjacency(sections);

            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, sections.Components.Cast<Obj3D_PointAr2>().Select(FirstX));
        }
    }
}
