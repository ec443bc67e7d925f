/*
 * Builds each kind of geometry through its SetData variants and checks shape, structure and
 * measures on small figures with hand-computable results: unit-spaced grids, squares and lines
 * along the x axis. P, Points and Line are imported by AnalysesTests, so changing their
 * coordinates changes expectations there. Many tests also pin the component layout a creation
 * method leaves behind, such as input points, then curves, then the surface.
 */
using System;
using System.Linq;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Jobs G1-G12: creating and evaluating geometry.</summary>
    public class GeometryCreationTests
    {
        /// <summary>
        /// z defaults to 0, so two-argument calls stay in the xy plane.
        /// </summary>
        internal static Obj3D_Point P(double x, double y, double z = 0) => new Obj3D_Point(x, y, z);

        /// <summary>
        /// Points are added through AddPoint in argument order.
        /// </summary>
        internal static Obj3D_PointAr1 Points(params Obj3D_Point[] pts)
        {
            var ar = new Obj3D_PointAr1();
            foreach (var p in pts)
                ar.AddPoint(p);
            return ar;
        }

        internal static Obj3D_Line Line(Obj3D_Point a, Obj3D_Point b)
        {
            var l = new Obj3D_Line();
            l.SetData(a, b);
            return l;
        }

        /// <summary>
        /// Periodic is set before SetData so the wire closes from the last corner back to the
        /// first; four corners give four edges without repeating the start.
        /// </summary>
        private static Obj3D_Wire ClosedWire(params Obj3D_Point[] corners)
        {
            var w = new Obj3D_Wire { Periodic = true };
            w.SetData(Points(corners));
            return w;
        }

        /// <summary>Degree-2 spline from direct data; poles + degree + 1 = sum of multiplicities.</summary>
        private static Obj3D_Spline Direct(Obj3D_PointAr1 poles, double[] knots, int[] mults)
        {
            var s = new Obj3D_Spline();
            s.SetDataDirect(poles, null, new DoubleArray { Values = knots }, new IntegerArray { Values = mults }, 2);
            return s;
        }

        /// <summary>
        /// Rows run along y and columns along x from x0, with z alternating 0 and 1 by (i + j) % 2
        /// so the grid is not flat; Grid(3, 4) holds 12 points.
        /// </summary>
        internal static Obj3D_PointAr2 Grid(int rows, int cols, double x0 = 0)
        {
            var grid = new Obj3D_PointAr2();
            for (int i = 0; i < rows; i++)
            {
                var row = new Obj3D_PointAr1();
                for (int j = 0; j < cols; j++)
                    row.AddPoint(P(x0 + j, i, (i + j) % 2));
                grid.AddPointAr1(row);
            }
            return grid;
        }

        /// <summary>A flat 2 x 2 B-spline face through the corners of a 2 by 2 square.</summary>
        private static Obj3D_BSplineSurface TwoByTwo()
        {
            // Two rows of two corners interpolated by chord length; the tests treat its U
            // parameters as running from 0 to 1.
            var grid = new Obj3D_PointAr2();
            grid.AddPointAr1(Points(P(0, 0), P(2, 0)));
            grid.AddPointAr1(Points(P(0, 2), P(2, 2)));
            var s = new Obj3D_BSplineSurface();
            s.SetDataInterpolate(grid, ParametrizationType.ChordLength);
            return s;
        }

        [Fact]
        public void G1_Point_CoordinatesDistancesAndEquality()
        {
            var p = new Obj3D_Point();
            p.SetData(3, 4, 0);
            var origin = new Obj3D_Point();

            Assert.Equal(new[] { 3.0, 4, 0 }, new[] { p.X, p.Y, p.Z });
            // A 3-4-5 triangle: distance 5 and squared distance 25.
            Assert.Equal(5, p.Distance(origin), 9);
            Assert.Equal(25, p.DistanceSqr(origin), 9);
            // Offset 0.5 in z: equal within 0.6 but not within 0.5, so the tolerance comparison is
            // strict.
            Assert.True(p.IsEqual(P(3, 4, 0.5), 0.6));
            Assert.False(p.IsEqual(P(3, 4, 0.5), 0.5));
            Assert.True(p.IsValid());
            Assert.False(P(double.NaN, 0).IsValid());
        }

        [Fact]
        public void G2_Curve_SampleMeasureAndConnect()
        {
            var line = Line(P(0, 0), P(10, 0));

            Assert.Equal(10, line.CalcLength(), 6);
            // Three samples spread evenly from start to end: x = 0, 5, 10.
            Assert.Equal(new[] { 0.0, 5, 10 }, line.GetPoints(3).Points.Select(q => q.X).ToArray());
            line.GetEndPoints(out Obj3D_Point start, out Obj3D_Point end);
            Assert.Equal(10, end.X, 6);
            // Relative length 0.3 on a line of length 10 lands at x = 3.
            var rel = line.GetPointsRelLength(new DoubleArray { Values = new[] { 0.3 } });
            Assert.Equal(3, rel[0].X, 6);

            var b = Line(P(10, 0), P(10, 5));
            var far = Line(P(50, 0), P(60, 0));
            var curves = new Obj3D_CurveAr1();
            curves.AddCurve(b);
            curves.AddCurve(far);
            // The result starts with the given edge and adds b, which shares (10,0); far touches
            // neither.
            Assert.True(new Obj3D[] { line, b }.SequenceEqual(curves.GetConnectedEdges(line).Components));
            // AddCurve owns b, while line was never added anywhere, so its Parent is null.
            Assert.Equal(new Obj3DContainer[] { null, curves }, new[] { line.Parent, b.Parent });
        }

        [Fact]
        public void G3_SplineInterpolation_PeriodicDropsRepeatedEndPoint_SinglePointIsDegenerated()
        {
            var pts = Points(P(0, 0), P(1, 1), P(2, 0), P(0, 0));
            var closed = new Obj3D_Spline { Periodic = true };
            closed.SetDataInterpolation(pts);
            // The closing point equal to the first is removed from pts itself, leaving 3.
            Assert.Equal(3, pts.PointCount);
            Assert.True(closed.HasShape);

            var single = new Obj3D_Spline();
            single.SetDataInterpolation(Points(P(1, 2, 3)));
            // Even a single point yields a shape, classed as an edge.
            Assert.Equal(ShapeType.EDGE, single.GetShapeType());
        }

        [Fact]
        public void G3_SplineDirectAndComposed_JoinPolesAndKnots()
        {
            var a = Direct(Points(P(0, 0), P(1, 1), P(2, 0)), new[] { 0.0, 1 }, new[] { 3, 3 });
            var b = Direct(Points(P(2, 0), P(3, -1), P(4, 0)), new[] { 5.0, 7 }, new[] { 3, 3 });
            Assert.Equal(2, a.KnotCt);
            Assert.Equal(1, a.Poles[1].X, 9);

            var joined = new Obj3D_Spline();
            joined.SetDataComposed(a, b);

            Assert.Equal(5, joined.Poles.PointCount);
            // The poles share the joint (2,0): 3 + 3 - 1 = 5; b's knot span of length 2 is moved
            // to start at a's end, giving knots 0, 1, 3.
            Assert.Equal(new[] { 0.0, 1, 3 }, joined.Knots().Values);
        }

        [Fact]
        public void G4_SplitReverseAndReparametrize()
        {
            var line = Line(P(0, 0), P(10, 0));
            // Parameters 0.25 to 0.75 of a line of length 10 keep length 5.
            Assert.Equal(5, line.SplittedParametricNormalized(0.25, 0.75).CalcLength(), 6);
            Assert.Null(line.ToBSpline_Cast());

            // Four poles, knots 2, 3, 6 with multiplicities 3, 1, 3: 4 + 2 + 1 = 7.
            var spline = Direct(Points(P(0, 0), P(1, 1), P(2, 0), P(3, 1)), new[] { 2.0, 3, 6 }, new[] { 3, 1, 3 });
            var reversed = Direct(Points(P(0, 0), P(1, 1), P(2, 0), P(3, 1)), new[] { 2.0, 3, 6 }, new[] { 3, 1, 3 });
            reversed.ReverseCurveOrientation();
            reversed.GetEndPoints(out Obj3D_Point start, out _);
            // Once reversed, the curve starts at the last pole (3,1).
            Assert.Equal(3, start.X, 6);
            // Splitting at knots 0, 1, 2 gives the two spans; asking for knot 1 alone gives
            // nothing.
            Assert.Equal(2, spline.SplittedByKnots(new IntegerArray { Values = new[] { 0, 1, 2 } }).ComponentCount);
            Assert.Equal(0, spline.SplittedByKnots(new IntegerArray { Values = new[] { 1 } }).ComponentCount);
            Assert.True(spline.ToBSpline_Cast().IsShapeSame(spline));

            spline.Reparametrize(0, 1);
            // Mapping domain 2..6 onto 0..1 moves the inner knot to (3 - 2) / (6 - 2) = 0.25.
            Assert.Equal(new[] { 0.0, 0.25, 1 }, spline.Knots().Values);
            Assert.True(spline.GetParametricDomain(out double first, out double last));
            Assert.Equal(new[] { 0.0, 1 }, new[] { first, last });

            var through = new Obj3D_Spline();
            through.SetDataInterpolation(Points(P(0, 0), P(1, 0), P(2, 0)));
            // The spline through (0,0)..(2,0) is straight, so extending it to (5,0) keeps it on
            // the x axis with length 5.
            through.ExtendToPoint(P(5, 0), 1, true);
            through.GetEndPoints(out _, out Obj3D_Point end);
            Assert.Equal(5, end.X, 9);
            Assert.Equal(5, through.CalcLength(), 6);
        }

        [Fact]
        public void G5_BoundedPlane_AddsPointsCurvesAndFace()
        {
            var plane = new Obj3D_BoundedPlane();
            var corners = Points(P(0, 0), P(10, 0), P(10, 10), P(0, 10));
            plane.SetData(corners);

            // SetData keeps the corner array itself as the first component, then the edge curves,
            // then the face.
            Assert.True(new Obj3D[] { corners, plane.Curves, plane.Surface }.SequenceEqual(plane.Components));
            Assert.Equal(4, plane.Curves.ComponentCount);
            Assert.Equal(100, plane.Surface.CalcArea(), 6);
            Assert.Equal(4, plane.Surface.GetBoundaryEdges().ComponentCount);

            var byEdges = new Obj3D_BoundedPlane();
            // The first edge alone throws, yet it is kept: after two more edges the open chain is
            // closed by a fourth curve back to (0,0,1), giving a 4 by 1 face of area 4.
            Assert.Contains("bounded plane", Assert.ThrowsAny<System.Exception>(() => byEdges.SetDataEdge(Line(P(0, 0, 1), P(4, 0, 1)))).Message);
            byEdges.SetDataEdge(Line(P(4, 0, 1), P(4, 1, 1)));
            byEdges.SetDataEdge(Line(P(4, 1, 1), P(0, 1, 1)));

            Assert.True(new Obj3D[] { byEdges.Curves, byEdges.Surface }.SequenceEqual(byEdges.Components));
            Assert.Equal(4, byEdges.Curves.ComponentCount);
            Assert.Equal(4, byEdges.Surface.CalcArea(), 6);
        }

        [Fact]
        public void G5_Face_UnboundedPlaneAndFaceTrimmedByWire()
        {
            var plane = new Obj3D_Face();
            // The plane 0x + 0y + 1z - 2 = 0 is z = 2, so every point on it has z = 2.
            plane.SetDataUnboundedPlane(0, 0, 1, -2);
            Assert.Equal(2, plane.GetPointIso(3, 4).Z, 9);

            var trimmed = new Obj3D_Face();
            // A right triangle with legs 4 and 3 on that plane: area 6.
            trimmed.SetData(plane, ClosedWire(P(0, 0, 2), P(4, 0, 2), P(4, 3, 2)));
            Assert.Equal(6, trimmed.CalcArea(), 6);
        }

        [Fact]
        public void G6_Face_Evaluation()
        {
            var face = new Obj3D_Face();
            face.SetDataBoundedPlane(ClosedWire(P(0, 0), P(10, 0), P(10, 10), P(0, 10)));

            Assert.Equal(1, face.GetWires().ComponentCount);
            Assert.True(face.GetOuterWire().HasShape);
            Assert.NotNull(face.GetEdge(3));
            // Edges are indexed 0 to 3; index 4 is out of range and gives null.
            Assert.Null(face.GetEdge(4));
            Assert.False(face.IsRotational());
            Assert.Equal(0, face.GetPointIso(1, 2).Z, 9);
            Assert.Same(face, face.GetFaces()[0]);
            // A vertical segment through (1,1) crosses the face once, at z = 0.
            Assert.True(face.Intersects(Line(P(1, 1, -1), P(1, 1, 1)), 1e-7, out var hits));
            Assert.True(Assert.Single(hits.Points).IsEqual(P(1, 1, 0)));
        }

        [Fact]
        public void G7_ExtendTriangulation_RepeatsMesh_ExtendGrowsBSplineFaceOnly()
        {
            var face = ObjectTreeTests.Square(10);
            var holder = new Obj3D();
            holder.AddComponent(face);
            // Triangulating through the holder gives the face a mesh whose triangle count is the
            // baseline.
            holder.UpdateTriangulation(DisplayQuality.Low);
            int triangles = face.GetNbTriangles();
            var shift = new SceneTransformation();
            shift.SetTranslation(10, 0, 0);

            // Three repetitions of the mesh triple the triangle count.
            face.ExtendTriangulation(shift, 3);
            face.ExtendByLength(5, 1, true, true);

            Assert.Equal(3 * triangles, face.GetNbTriangles());
            // ExtendByLength leaves this face's area at 100, unlike the B-spline faces below.
            Assert.Equal(100, face.CalcArea(), 6);

            var byLength = TwoByTwo();
            byLength.ExtendByLength(1, 1, true, true);
            var byParam = TwoByTwo();
            byParam.ExtendByParam(0.5, true, true);
            // Both kinds of extension grow the 2 by 2 square's area from 4 to 6.
            Assert.Equal(6, byLength.CalcArea(), 6);
            Assert.Equal(6, byParam.CalcArea(), 6);
        }

        [Fact]
        public void G8_BSplineSurface_FromGrid_AndParametricView()
        {
            var surface = new Obj3D_BSplineSurface();
            surface.SetDataInterpolate(Grid(3, 4), ParametrizationType.ChordLength);
            // Interpolating a 3 by 4 grid gives 12 poles in all.
            Assert.Equal(12, surface.NbUPoles * surface.NbVPoles);
            Assert.True(surface.SetPole(0, 0, P(0, 0, 5)));
            Assert.Equal(5, surface.GetPole(0, 0).Z, 9);

            Obj3D view = surface.GetBSplineParametric();

            Assert.Equal(new[] { "Poles", "U-polygons", "V-polygons", "U-knots", "V-knots" }, view.Components.Select(c => c.Name));
            // The Poles group has NbVPoles entries, V-polygons one per U pole, and U-knots one per
            // U knot.
            Assert.Equal(surface.NbVPoles, view[0].ComponentCount);
            Assert.Equal(surface.NbUPoles, view[2].ComponentCount);
            Assert.Equal(surface.UKnots.Length, view[3].ComponentCount);

            var square = TwoByTwo();
            var before = square.GetPointIso(0.3, 0.7);
            // Inserting a knot at 0.5 once adds a U pole, 2 to 3, without changing the shape, so
            // the point at (0.3, 0.7) stays put.
            Assert.True(square.InsertUKnotAt(0.5, 1));
            Assert.Equal(new[] { 0.0, 0.5, 1 }, square.UKnots.Values);
            Assert.Equal(3, square.NbUPoles);
            Assert.Equal(0, before.Distance(square.GetPointIso(0.3, 0.7)), 9);
        }

        [Fact]
        public void G9_BoundedSurf_ChecksClosureAndFillsFourBoundaries()
        {
            var edges = ClosedWire(P(0, 0), P(4, 0), P(4, 4), P(0, 4)).GetBoundaryEdges();
            var surf = new Obj3D_BoundedSurf();
            surf.AddCurveConstraints(edges, true);
            // A point constraint at height 1 above the middle of the 4 by 4 square.
            surf.AddPointConstraint(P(2, 2, 1));
            Assert.True(surf.IsClosedBoundary_BrepFilling());

            surf.Build_GeomFilling(1e-3);

            // Layout after building: point constraints, then the four curves, then the surface.
            Assert.Equal(3, surf.ComponentCount);
            Assert.IsType<Obj3D_PointAr1>(surf[0]);
            Assert.Equal(4, surf[1].ComponentCount);
            Assert.Same(surf.Surface, surf[2]);
            Assert.True(surf.Surface.HasShape);

            Obj3D_BoundedSurf Rectangle()
            {
                var lines = new Obj3D_CurveAr1();
                // Four lines around a 2 by 3 rectangle, each ending where the next starts.
                foreach (var (a, b) in new[] { (P(0, 0), P(2, 0)), (P(2, 0), P(2, 3)), (P(2, 3), P(0, 3)), (P(0, 3), P(0, 0)) })
                    lines.AddCurve(Line(a, b));
                var bounded = new Obj3D_BoundedSurf();
                bounded.AddCurveConstraints(lines, true);
                return bounded;
            }
            var geomFilled = Rectangle();
            var brepFilled = Rectangle();
            Assert.True(geomFilled.IsClosedBoundary_GeomFilling(1e-3));
            geomFilled.Build_GeomFilling(1e-3);
            brepFilled.Build_BrepFilling(1e-3);
            // Both filling methods cover 2 × 3 = 6.
            Assert.Equal(6, geomFilled.Surface.CalcArea(), 6);
            Assert.Equal(6, brepFilled.Surface.CalcArea(), 6);
            Assert.Equal(4, brepFilled.Surface.GetBoundaryEdges().ComponentCount);
        }

        [Fact]
        public void G10_LoftSurf_FromGrid_AddsPointsCurvesAndFace()
        {
            var loft = new Obj3D_LoftSurf();
            var grid = Grid(3, 4);
            grid.Name = "Hull";

            Assert.True(loft.SetData(grid));

            // The loft takes the grid's name.
            Assert.Equal("Hull", loft.Name);
            Assert.Equal(3, loft.ComponentCount);
            Assert.Same(grid, loft[0]);
            // One curve per grid row: 3.
            Assert.Equal(3, loft.Curves.ComponentCount);
            Assert.True(((Obj3D)loft.Surfaces[0]).HasShape);
            // An empty grid makes SetData fail.
            Assert.False(new Obj3D_LoftSurf().SetData(new Obj3D_PointAr2()));
        }

        [Fact]
        public void G10_LoftSurf_FromSections_SplitsOneSurfacePerSide()
        {
            var sections = new Obj3D_PointAr3();
            sections.InsertPointAr2(0, Grid(3, 4));
            sections.InsertPointAr2(1, Grid(3, 4));
            var loft = new Obj3D_LoftSurf();

            Assert.True(loft.SetData(sections));

            Assert.Equal(2, loft.Surfaces.ComponentCount);
            Assert.Equal(2, loft.Curves.ComponentCount);
        }

        [Fact]
        public void G10_PatchSurf_SewsOneSurfacePerSection()
        {
            var sections = new Obj3D_PointAr3();
            sections.InsertPointAr2(0, Grid(3, 3));
            // The second grid starts at x = 2, where the first ends, and its z values match along
            // that column, so the sections share an edge.
            sections.InsertPointAr2(1, Grid(3, 3, 2));
            var patch = new Obj3D_PatchSurf();

            patch.SetData(sections);

            Assert.Equal(2, patch.Surfaces.ComponentCount);
            var sewn = Assert.IsType<Obj3D_Shell>(patch.Surface);
            // Sewing joins the two faces, leaving 7 free edges instead of 8.
            Assert.Equal(new[] { 2, 7 }, new[] { sewn.Faces.ComponentCount, sewn.GetBoundaryEdges().ComponentCount });
            Assert.Equal(2, patch.Splitted(0, 1).Surfaces.ComponentCount);

            var gapped = new Obj3D_PointAr3();
            gapped.InsertPointAr2(0, Grid(3, 3));
            // Starting at x = 2.05 leaves a 0.05 gap, wider than the 0.01 tolerance, so nothing is
            // sewn and all 8 edges stay free.
            gapped.InsertPointAr2(1, Grid(3, 3, 2.05));
            patch.Tolerance = 0.01;
            patch.SetData(gapped);
            Assert.Equal(new[] { 2, 3 }, new[] { patch.Surfaces.ComponentCount, patch.ComponentCount });
            Assert.Equal(8, patch.Surface.GetBoundaryEdges().ComponentCount);
            // Splitted keeps the unsewn result as well.
            Assert.Equal(8, patch.Splitted(0, 1).Surface.GetBoundaryEdges().ComponentCount);
        }

        [Fact]
        public void G11_Shell_FromFacesSewnFacesAndWires_KeepsFaceNames()
        {
            var faces = new Obj3D();
            faces.AddComponent(ObjectTreeTests.Square(1, "Bottom"));
            faces.AddComponent(ObjectTreeTests.Square(2, "Top"));
            var shell = new Obj3D_Shell();
            var sewn = new Obj3D_Shell();
            var ruled = new Obj3D_Shell();

            shell.SetData(faces);
            // Quads of 2 by 3 and 1 by 3 share the edge at x = 2: 7 free edges, area 9.
            sewn.SetData(OperationsTests.Group(OperationsTests.Quad(P(0, 0), P(2, 0), P(2, 3), P(0, 3)), OperationsTests.Quad(P(2, 0), P(3, 0), P(3, 3), P(2, 3))), 1e-3);
            // Ruled between two wires of length 2, one apart in z, each made of two segments: two
            // faces, area 2.
            ruled.SetDataWires(OperationsTests.Wire(P(0, 0), P(1, 0), P(2, 0)), OperationsTests.Wire(P(0, 0, 1), P(1, 0, 1), P(2, 0, 1)));

            Assert.Equal(new[] { "Bottom", "Top" }, shell.Faces.Components.Select(f => f.Name));
            // Squares of side 1 and 2 add up to 1 + 4 = 5.
            Assert.Equal(5, shell.CalcArea(), 6);
            Assert.Same(shell.Faces, shell.GetFaces());
            Assert.Equal(new[] { 2, 7 }, new[] { sewn.Faces.ComponentCount, sewn.GetBoundaryEdges().ComponentCount });
            Assert.Equal(9, sewn.CalcArea(), 6);
            Assert.Equal(new[] { 2, 7 }, new[] { ruled.Faces.ComponentCount, ruled.GetBoundaryEdges().ComponentCount });
            Assert.Equal(2, ruled.CalcArea(), 6);
        }

        [Fact]
        public void G12_Solid_FromCubeFaces_SphereWithFacesAndCreateSphere()
        {
            var cube = new Obj3D_Solid();
            // The six faces of a 2-cube sewn into a solid: volume 8, centre (1,1,1).
            cube.SetData(OperationsTests.Group(OperationsTests.Box(2)), 1e-3);
            // The ref values are passed in as zero.
            double volume = 0, ix = 0, iy = 0, iz = 0;
            cube.CalcGeomProps(ref volume, out var centre, ref ix, ref iy, ref iz);
            Assert.Equal(6, cube.Faces.ComponentCount);
            Assert.Equal(8, volume, 9);
            // Coordinates are rounded to 9 places before the exact comparison.
            Assert.Equal(new[] { 1.0, 1, 1 }, new[] { centre.X, centre.Y, centre.Z }.Select(c => Math.Round(c, 9)));

            var sphere = new Obj3D_Sphere();
            sphere.SetData(P(1, 2, 3), 2);
            Assert.True(sphere.HasShape);
            Assert.Equal(1, sphere.GetShell().ComponentCount);

            var withFaces = new Obj3D_SolidWithFaces();
            // Wrapping lists the sphere's face group, then the sphere itself, and names the result
            // Solid.
            withFaces.SetData(sphere);
            Assert.Equal("Solid", withFaces.Name);
            Assert.True(new Obj3D[] { sphere.Faces, sphere }.SequenceEqual(withFaces.Components));

            // CreateSphere returns a new object named Sphere.
            Obj3D created = sphere.CreateSphere(P(0, 0, 0), 1);
            Assert.Equal("Sphere", created.Name);
            Assert.True(created.HasShape);
        }
    }
}
