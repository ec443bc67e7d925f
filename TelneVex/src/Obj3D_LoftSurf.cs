/*
 * Turns grids of points into lofted surfaces and keeps the points, curves and surfaces as child
 * components. A 2D array is interpolated into one B-spline surface. A 3D array holds one 2D grid
 * per section; it is joined into a single grid, interpolated once, and then split back into one
 * surface and one set of curve pieces per section. SetData first runs SetDataInitPoints, which
 * resets the stored state, and then SetDataInternal. The finally block of SetDataInternal calls
 * AddComponents, so whatever was built gets attached even when lofting throws. Bezier, plate and
 * per-section variants and the adjacency reordering are separate helpers.
 */
using gp;
using System;
using System.Collections.Generic;
using TColgp;

namespace TelneVex
{
    public class Obj3D_LoftSurf : Obj3D
    {
        protected Obj3D_PointArray points;
        protected Obj3D_Curves curves;
        protected Obj3D_Surfaces surfaces;

        /// <summary>
        /// One placeholder per section of a 3D input, holding that section's names; RenameSides
        /// uses it to give the sides their names back.
        /// </summary>
        protected Obj3DContainer sides;

        public Obj3D_PointArray Points 
        { 
            get
            {
                return points;
            }
        }

        public Obj3D_Curves Curves
        {
            get
            {
                return curves;
            }
        }

        public Obj3D_Surfaces Surfaces
        {
            get
            {
                return surfaces;
            }
        }

        /// <summary>
        /// Cast directly to the library's parametrization enum in LoftBSplineSurface, so its
        /// numeric values must match that enum.
        /// </summary>
        public ParametrizationType ParametrizationType { get; set; }

        /// <summary>
        /// Resets the points and surfaces for a new call. The object takes its name from the points
        /// only when it has no name yet and the points carry a non-default one. The result is
        /// always true.
        /// </summary>
        private bool SetDataInit(Obj3D_PointArray points)
        {
            this.points = points;
            surfaces = new Obj3D_Surfaces();
            
            if (this.Name == string.Empty && !points.IsDefaultName())
            {
                this.RenameBy(points);        
            }
            return true;
        }
        
        /// <summary>
        /// When true and the input is 3D, AddComponents groups each section's points, curves and
        /// surface into its own child; otherwise it attaches them as three flat components.
        /// </summary>
        public bool IsAddFacesSeparately { get; set; } = true;

        /// <summary>
        /// A false result means the array had no points; points, surfaces and curves have still
        /// been reset by then.
        /// </summary>
        public bool SetData(Obj3D_PointAr2 points)
        {
            if (!SetDataInitPoints(points)) 
            {
                return false;
            }
            
            SetDataInternal(points);
            return true;
        }

        public bool SetDataInitPoints(Obj3D_PointAr2 points)
        {
            SetDataInit(points);
            // A flat curve list, so AddCurve files every curve into one list for 2D input.
            curves = new Obj3D_CurveAr1();
            return points.HasPoints();
        }

        /// <summary>
        /// The finally block attaches the points and any curves or surface already made before an
        /// exception propagates to the caller.
        /// </summary>
        protected virtual void SetDataInternal(Obj3D_PointAr2 pointAr2)
        {
            try
            {
                curves = pointAr2.CreateCurves();
                this.AddSurface(LoftBSplineSurface(pointAr2));
            }
            finally
            {
                AddComponents();
            }
        }

        public bool SetData(Obj3D_PointAr3 points)
        {
          if (!SetDataInitPoints(points)) 
          {
            return false;
          }
          SetDataInternal(points);
          return true;
        }

        public bool SetDataInitPoints(Obj3D_PointAr3 points)
        {
            SetDataInit(points);
            // A two-level curve list, so AddCurve can file the split curve pieces per section.
            curves = new Obj3D_CurveAr2();
            // Records the names of every section now, because AddSide and SetDefaultName later
            // overwrite the names on the point arrays themselves.
            sides = new Obj3DContainer();
            foreach (Obj3D_PointAr2 ar2 in points)
            {
                sides.AddComponent(new Obj3D()
                {
                    Name = ar2.Name,
                    ShortName = ar2.ShortName,
                    Caption = ar2.Caption
                });
            }
            return points.HasPoints();
        }
        
        /// <summary>
        /// Unlike the 2D path, a 3D input is not lofted per section; one surface is built for the
        /// joined grid and split at the section borders.
        /// </summary>
        protected virtual void SetDataInternal(Obj3D_PointAr3 pointAr3)
        {
            try
            {
                CreateOneBSplineSurfaceAndSplitIt(pointAr3);
            }
            finally
            {
                AddComponents();
            }
        }
        
        /// <summary>
        /// Adds the geometry bottom up.
        /// </summary>
        protected void AddComponents()
        {
            // Per-section grouping needs points to index sections, so it only applies to a 3D
            // array.
            if (IsAddFacesSeparately && points is Obj3D_PointAr3)
            {
                for (int i = 0; i < points.ComponentCount; i++)
                {
                    AddSide(i);    
                }
            }
            else
            {
                // Debug builds also show the first points of the array, renamed per side when they
                // form a 2D array.
                if (TelneVex_State.DEBUG_OBJ3D && points != null)
                {
                    var pointsOrigin = points.GetFirstPoints();
                    AddComponent(pointsOrigin);
                    if (pointsOrigin is Obj3D_PointAr2)
                    {
                        RenameSides(pointsOrigin);
                    }
                }
                
                AddComponent(points);
                AddComponent(curves);
                // Only the first surface is attached here; with split surfaces from a 3D input,
                // the rest appear only through the per-side branch.
                if (surfaces.HasComponents())
                {
                    AddComponent(surfaces[0]);
                }
                
                // After adding the components the component names can be changed ("Side01" ...)
                if (points is Obj3D_PointAr3)
                {
                    RenameSides(points);
                    RenameSides(curves);
                }
            }
        }
        
        /// <summary>
        /// Pairs the i-th section's points with the i-th curve set and surface when those exist,
        /// passing null otherwise, so sections beyond the built results still get a group.
        /// </summary>
        private void AddSide(int i)
        {
            Obj3D_PointArray pTemp = (Obj3D_PointArray)points[i];

            Obj3D curvesTemp = null;
            if (curves.ComponentCount > i)
            {
                curvesTemp = curves[i];
            }

            Obj3D surfaceTemp = null;
            if (surfaces.ComponentCount > i)
            {
                surfaceTemp = surfaces[i];
            }

            this.AddSide(pTemp, curvesTemp, surfaceTemp);
        }

        /// <summary>
        /// Creates a group child named after the section and moves the section's points, curves and
        /// surface under it. It then resets the names of the points and curves, because the group
        /// now carries the section's name.
        /// </summary>
        private void AddSide(Obj3D_PointArray points, Obj3D curves, Obj3D surface)
        {
            Obj3D sideComp = new Obj3D();
            sideComp.SetName(points.Name, points.ShortName, points.Caption);
            AddComponent(sideComp);

            points.SetDefaultName();
            
            if (TelneVex_State.DEBUG_OBJ3D)
            {
                sideComp.AddComponent(points.GetFirstPoints());
            }
            sideComp.AddComponent(points);
            sideComp.AddComponent(curves);
            sideComp.AddComponent(surface);
            
            curves?.SetDefaultName();
        }

        private void RenameSides(Obj3D composite)
        {
            composite.RenameComponentsAccordingOriginalIndex(this.sides);
        }

        /// <summary>
        /// Tries each section as the chain start. Before each retry the first section is moved to
        /// the end. The loop stops at the first start for which CheckAdjacencyWithGivenStartElement
        /// succeeds, so at most ComponentCount attempts are made. The array is left reordered in
        /// place, even when no start works.
        /// </summary>
        public void CheckAdjacency(Obj3D_PointAr3 pointAr3)
        {
            for (int i = 0; i < pointAr3.ComponentCount; i++)
            {
                bool found = this.CheckAdjacencyWithGivenStartElement(pointAr3);
                if (found)
                {
                    break;
                }
                // Rotates the array by one, e.g. sections A,B,C become B,C,A for the next attempt.
                Obj3D_PointAr2 temp = pointAr3[0];
                pointAr3.Components.RemoveAt(0);
                pointAr3.AddComponent2(temp, false);
            }
        }

        /// <summary>
        /// This function checks whether there exists a possible chain
        /// with a given start element. Result: if the start element is
        /// wrong then the chain cannot be built.
        /// </summary>
        private bool CheckAdjacencyWithGivenStartElement(Obj3D_PointAr3 pointAr3)
        {
            const bool foundNothing = false;
            // Greedy pass over neighbouring pairs: when section j+1 does not follow section j, the
            // first later section that does is moved to position j+1. A failed search returns
            // false at once, with the sections before j already reordered.
            for (int j = 0; j < pointAr3.ComponentCount - 1; j++)
            {
                Obj3D_PointAr2 actEle = pointAr3[j];
                
                // If the direct neighbour immediately fits, there is no need
                // to search through the whole list of elements
                if (!actEle.IsAdjacentBefore(pointAr3[j+1]))
                {
                    bool replaced = false;
                    // Check all elements whether there exists a fitting element
                    for (int i = j + 2; i < pointAr3.ComponentCount; i++)
                    {
                        Obj3D_PointAr2 temp = pointAr3[i];
                        if (actEle.IsAdjacentBefore(temp))
                        {
                            // Removed before the insert, so the sections from j+1 onward shift by
                            // one and none is duplicated.
                            pointAr3.Components.RemoveAt(i);
                            pointAr3.InsertPointAr2(j+1, temp);
                            replaced = true;
                            break;
                        }
                    }
                    // If nothing has been found return the associated flag
                    if (!replaced)
                    {
                        return foundNothing;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Transforms an 3D-Array into an 2D-Array
        /// Par2 of the 3D-Array will be point 0 .. n of this 2D-Array
        /// point 0 .. n of par2 of the 3D-Array will be saved in point0 .. n of this 2D-Array too
        /// </summary>
        /// <param name="pointAr3">3D-Array to transform from</param>
        private Obj3D_PointAr2 Transform3D_into_2DArray(Obj3D_PointAr3 pointAr3)
        {
            // Joins the sections along the row direction. Row j of the result is row j of every
            // section in turn, and each section after the first drops its first point. For
            // example, 3 sections with 4 points per row give 4+3+3 = 10 points per row.
            Obj3D_PointAr2 ar2 = new Obj3D_PointAr2();

            for (int j = 0; j < pointAr3[0].ComponentCount; j++) // 2D-Array xyz parameter: par2.ComponentCount
            {
                int part2index = -1;
                for (int i = 0; i < pointAr3.ComponentCount; i++) // 3D-Array parameter: par3.ComponentCount
                {
                    // A section's first point repeats the previous section's last point, so only
                    // the first section keeps index 0.
                    int k = 1;
                    if (i == 0)
                    {
                        k = 0;
                    }
                    for (; k < pointAr3[i][j].PointCount; k++) //2D-Array size pro 3D-Array parameter
                    {
                        part2index += 1;
                        ar2.InsertPoint(j, part2index, pointAr3[i][j][k]);
                    }
                }
            }
            return ar2;
        }
        
        private void CreateBSplineSurfaces(Obj3D_PointAr3 pointAr3)
        {
            // Lofts each section separately and adds its four iso-curves, so neighbouring surfaces
            // are not joined into one.
            foreach (Obj3D_PointAr2 ar2 in pointAr3)
            {
                var surface = LoftBSplineSurface(ar2);
                AddSurface(surface);
                CreateBoundingCurvesOfSurface(surface);
            }
        }
        
        /// <summary>
        /// Experiment: Create two surfaces for each section.
        /// </summary>
        private void CreateBSplineSurfaces2(Obj3D_PointAr3 pointAr3)
        {
            foreach (Obj3D_PointAr2 ar2 in pointAr3)
            {
                CreateBSplineSurfaces(DividePointArray(ar2));
            }
        }

        /// <summary>
        /// Divides a point array for every small pair
        /// </summary>
        private Obj3D_PointAr3 DividePointArray(Obj3D_PointAr2 ar2)
        {
            // Makes one array of two consecutive rows per neighbouring pair; e.g. 4 rows give 3
            // arrays: (0,1), (1,2), (2,3).
            var ar3 = new Obj3D_PointAr3();
            for (int i = 0; i < ar2.ComponentCount-1; i++)
            {
                var tmp = new Obj3D_PointAr2();
                tmp[0] = ar2[i];
                tmp[1] = ar2[i+1];
                ar3.AddComponent(tmp);
            }
            return ar3;
        }
     
        private void CreatePlateSurface(Obj3D_PointAr3 pointAr3)
        {
            foreach (Obj3D_PointAr2 ar2 in pointAr3)
            {
                AddSurface(CreatePlateSurface(ar2));
            }
        }

        private Geom.Geom_BSplineSurface CreatePlateSurface(Obj3D_PointAr2 ar2)
        {
            GeomPlate.GeomPlate_BuildPlateSurface buildToolForPlateSurf = new GeomPlate.GeomPlate_BuildPlateSurface();
            buildToolForPlateSurf.Init();
            // Inner and outer rows together cover every row of a grid with more than two rows, and
            // each point becomes a constraint the plate must pass through (order 0). A single-row
            // grid yields no outer rows and so no constraints.
            foreach (Obj3D_PointAr1 ar1 in GetInnerPoints(ar2))
            {
                CreatePointConstraintsOnPlateSurface(buildToolForPlateSurf, ar1);
            }
            foreach (Obj3D_PointAr1 ar1 in GetOuterPoints(ar2))
            {
                CreatePointConstraintsOnPlateSurface(buildToolForPlateSurf, ar1);
            }
            buildToolForPlateSurf.Perform();
            // The plate result is approximated into a B-spline surface, which is what is returned.
            GeomPlate.GeomPlate_MakeApprox makeToolApproxPlateSurf = new GeomPlate.GeomPlate_MakeApprox(
                buildToolForPlateSurf.Surface(), 0.0001, 100, 8, 10);
            
            return makeToolApproxPlateSurf.Surface();
        }

        /// <summary>
        /// Only for test. 
        /// </summary>
        private void CreatePlateSurface2(Obj3D_PointAr3 pointAr3)
        {
            CreatePlateSurface(pointAr3.GetExchanged_i_n());
        }

        private void CreatePointConstraintsOnPlateSurface(GeomPlate.GeomPlate_BuildPlateSurface surfaceBuilder, Obj3D_PointAr1 ar1)
        {
            foreach (Obj3D_Point point in ar1)
            {
                surfaceBuilder.Add(new GeomPlate.GeomPlate_PointConstraint(point.Gp_Pnt, 0));
            }
        }

        /// <summary>
        /// Returns a new array holding the first and last rows when there are at least two rows,
        /// and an empty one otherwise.
        /// </summary>
        public Obj3D_PointAr2 GetOuterPoints(Obj3D_PointAr2 ar2)
        {
            var temp = new Obj3D_PointAr2();
            if (ar2.ComponentCount > 1)
            {
                temp[0] = ar2[0];
                temp[1] = ar2[ar2.ComponentCount - 1];
                return temp;
            }
            return temp;
        }

        /// <summary>
        /// Returns the rows between the first and the last, renumbered from 0; e.g. 5 rows give
        /// rows 1, 2 and 3 at indices 0, 1 and 2. It is empty for two rows or fewer.
        /// </summary>
        public Obj3D_PointAr2 GetInnerPoints(Obj3D_PointAr2 ar2)
        {
            var temp = new Obj3D_PointAr2();
            if (ar2.ComponentCount > 2)
            {
                for (int i = 0; i < ar2.ComponentCount - 2; i++)
                {
                    temp[i] = ar2[i + 1];
                }
                return temp;
            }
            return temp;
        }

        /// <summary>
        /// As alternative to BSpline surface this method is used.
        /// Calculations of bezier surfaces are faster.
        /// </summary>
        private void CreateBezierSurface(Obj3D_PointAr3 pointAr3)
        {
            foreach (Obj3D_PointAr2 ar2 in pointAr3)
            {
                int rows = ar2.ComponentCount;
                int columns = ar2[0].ComponentCount;
                
                // Grids of up to 25 columns keep every column; wider grids keep a thinned set of
                // control points per row.
                int diff = 1;
                int count = columns;
                
                if (columns > 25) // 2023.1 Limitation
                {
                    // For example, 50 columns give diff = 47/23+1 = 3 and count = 50/3+1 = 17.
                    // That count is column 0 plus the 16 columns where j % 3 == 2 (2, 5, ..., 47).
                    diff = (columns - 3) / 23 + 1;
                    count = columns / diff + 1;
                }

                TColgp.TColgp_Array2OfPnt points_Temp =
                    new TColgp.TColgp_Array2OfPnt(1, rows, 1, count);

                gp.gp_Pnt gpptemp;
                for (int i = 0; i < rows; i++)
                {
                    int counter = 0;
                    for (int j = 0; j < columns; j++)
                    {
                        if (j == 0 || j == columns ||  (j % diff == diff - 1)) 
                        {
                            counter++;
                            gpptemp = ar2.GetPoint(i, j).Gp_Pnt;
                            points_Temp.SetValue(i + 1, counter, gpptemp);
                        }
                    }
                }

                // The Bezier degree in each direction is one less than the number of control
                // points kept in that direction.
                Geom.Geom_BezierSurface surface = new Geom.Geom_BezierSurface(points_Temp);
                AddSurface(surface);
                CreateBoundingCurvesOfSurface(surface);
            }
        }

        public void testBezierSurface()
        {
            // Fixed 3 by 2 control grid, giving a Bezier surface of degree 2 by 1; it is added
            // without bounding curves.
            TColgp_Array2OfPnt points_Temp =
                new TColgp_Array2OfPnt(1, 3, 1, 2);
            
            points_Temp.SetValue(1, 1, new gp_Pnt(0,0, 0));
            points_Temp.SetValue(1, 2, new gp_Pnt(2,3, 1));
            points_Temp.SetValue(2, 1, new gp_Pnt(3,2, 1));
            points_Temp.SetValue(2, 2, new gp_Pnt(1,2, 1));
            points_Temp.SetValue(3, 1, new gp_Pnt(2,5, 1));
            points_Temp.SetValue(3, 2, new gp_Pnt(3,7, 3));

            Geom.Geom_BezierSurface surface = new Geom.Geom_BezierSurface(points_Temp);
            
            AddSurface(surface);                
        }
        
        /// <summary>
        /// Important! The option "Add faces separately" should be set true to get the splitted surfaces.
        /// </summary>
        private void CreateOneBSplineSurfaceAndSplitIt(Obj3D_PointAr3 pointAr3)
        {
            // The joined grid and its curves are what get split below.
            var array2D = Transform3D_into_2DArray(pointAr3);
            
            var baseSurface = LoftBSplineSurface(array2D);
            var baseCurves = array2D.CreateCurves();

            // Section borders as positions in a joined row, starting at 0; e.g. three sections of
            // 4 points per row give 0, 3, 6, 9.
            List<int> knots = new List<int>();
            knots.Add(0);
            
            int knot = 0;
            for (int i = 0; i < pointAr3.ComponentCount; i ++)
            {
                // Each section adds its point count minus one, because its first point is shared
                // with the previous section; only row 0 is read, so every row is expected to have
                // the same length.
                knot += pointAr3[i][0].PointCount - 1;
                knots.Add(knot);
            }

            // Curves are split before surfaces; both use the same border positions, so side k gets
            // the matching piece of each.
            SplitCurves(baseCurves, knots);
            SplitSurface(baseSurface, knots);
        }

        private void SplitSurface(Geom.Geom_BSplineSurface bsSurface, List<int> splitKnots)
        {
            for (int k = 0; k < splitKnots.Count - 1; k++)
            {
                // Shifted by one for the split call; e.g. the borders 0, 3, 6, 9 give the knot
                // ranges (1,4), (4,7) and (7,10), producing one surface per section, in order.
                var fromKnot = splitKnots[k] + 1;
                var toKnot = splitKnots[k + 1] + 1;
                
                var surface = GeomConvert.GeomConvert.SplitBSplineSurface(bsSurface, 
                    fromKnot, toKnot, false);
                this.AddSurface(surface);
            }
        }

        private void SplitCurves(Obj3D_CurveAr1 curves, List<int> splitKnots)
        {
            foreach (Obj3D compTemp in curves)
            {
                Obj3D_Curve curveTemp = (Obj3D_Curve)compTemp;
                if (curveTemp is Obj3D_Spline)
                {
                    // Each spline is split at the section borders, and its k-th piece goes to side
                    // k, so every side collects its own piece of every curve.
                    List<Obj3D_Spline> result = ((Obj3D_Spline)curveTemp).Split(splitKnots);
                    for (int k = 0; k < result.Count; k++)
                    {
                        AddCurve(result[k], k);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a geometric surface or a topological face in an Obj3D_Face; both overloads end in
        /// the ISurface overload, which appends to surfaces.
        /// </summary>
        protected void AddSurface(Geom.Geom_Surface geomSurf)
        {
            this.AddSurface(new Obj3D_Face()
            {
                Geom_Surface = geomSurf,
            });
        }

        protected void AddSurface(TopoDS.TopoDS_Face face)
        {
            this.AddSurface(new Obj3D_Face()
            {
                Shape = face,
            });
        }
        
        protected void AddSurface(ISurface oSurf)
        {
            surfaces.AddComponent(oSurf.GetObj3D());
        }
        
        /// <summary>
        /// With a flat list, sideIndex is ignored. With a per-section list, one new list is added
        /// when sideIndex is just past the end, so callers pass indices counting up from 0 without
        /// gaps.
        /// </summary>
        protected void AddCurve(Obj3D_Curve curve, int sideIndex)
        {
            Obj3D_CurveAr1 ar1 = null;
            if (curves is Obj3D_CurveAr1)
            {
                ar1 = (Obj3D_CurveAr1)curves;
            }
            else if (curves is Obj3D_CurveAr2)
            {
                if (curves.ComponentCount < sideIndex+1)
                {
                    ((Obj3D_CurveAr2)curves).AddCurves(new Obj3D_CurveAr1());
                }
                ar1 = (Obj3D_CurveAr1)curves[sideIndex];    
            }

            curve.SetDefaultName();
            
            ar1.AddCurve(curve);
        }
        
        /// <summary>
        /// Adds iso-curves at parameter 0 and 1 in each direction to curves; they lie on the
        /// surface edge only where its parameter range runs from 0 to 1.
        /// </summary>
        private void CreateBoundingCurvesOfSurface(Geom.Geom_Surface surface)
        {
            curves.AddComponent(new Obj3D_Edge()
            {
                Name = "Curve u0",
                ShortName = "C00",
                Geom_Curve = surface.UIso(0),
            });
            curves.AddComponent(new Obj3D_Edge()
            {
                Name = "Curve u1",
                ShortName = "C01",
                Geom_Curve = surface.UIso(1),
            });

            curves.AddComponent(new Obj3D_Edge()
            {
                Name = "Curve v0",
                ShortName = "C10",
                Geom_Curve = surface.VIso(0),
            });
            curves.AddComponent(new Obj3D_Edge()
            {
                Name = "Curve v1",
                ShortName = "C11",
                Geom_Curve = surface.VIso(1),
            });
        }

        private Geom.Geom_BSplineSurface LoftBSplineSurface(Obj3D_PointAr2 pointAr2)
        {
            // The array built from the grid is disposed once interpolation has finished with it.
            using (TColgp.TColgp_Array2OfPnt points_Temp = pointAr2.TColgp_Array2OfPnt)
            {
                GeomAPI.GeomAPI_PointsToBSplineSurface interpolation =
                    new GeomAPI.GeomAPI_PointsToBSplineSurface();
                // Interpolation makes the surface pass through every grid point, using the chosen
                // parametrization.
                interpolation.Interpolate(points_Temp, (Approx.Approx_ParametrizationType)ParametrizationType);

                return interpolation.Surface();
            }
        }

        /// <summary>
        /// Builds a BSpline surface approximating a set of points
        /// </summary>
        /// <param name="Points">points to approximate</param>
        /// <param name="DegMin">Minimum BSpline surface degree <para/>
        /// Default value is usually 3</param>
        /// <param name="DegMax">Maximum BSpline surface degree<para/>
        /// Default value is usually 8</param>
        /// <param name="Continuity">Expected continuity of the resulting surface<para/>
        /// Default value is usually GeomAbs_C2</param>
        /// <param name="Tol3D">The resulting surface will have a deviation from the initial data <para/>
        /// points which is lower than Tol3D <para/>
        /// Default value is usually 1.e-5</param>
        private Geom.Geom_BSplineSurface PointsToBSplineSurface(
            TColgp.TColgp_Array2OfPnt Points,
            int DegMin, int DegMax,
            GeomAbs.GeomAbs_Shape Continuity, double Tol3D)
        {
          // Runs with no extra iterations, cutting on, chord-length parametrization and no squares
          // setting.
          return PointsToBSplineSurface
            (Points, DegMin, DegMax, Continuity, Tol3D,
             0, true, Approx.Approx_ParametrizationType.Approx_ChordLength, false);
        }

        /// <summary>
        /// Fits a surface in two passes. First, all rows are approximated together as curves along
        /// the columns, so they share one knot vector. Then the poles of those row curves are
        /// approximated together along the rows. The second pass's poles, knots and multiplicities,
        /// with the first pass's knots, form the surface.
        /// </summary>
        private Geom.Geom_BSplineSurface PointsToBSplineSurface(
            TColgp.TColgp_Array2OfPnt Points,
            int DegMin, int DegMax, GeomAbs.GeomAbs_Shape Continuity,
            double Tol3D, int iterations, bool cutting,
            Approx.Approx_ParametrizationType parametrizationType, bool squares)
        {
          // Transfer of the array of points into sequences of points
            
          int NPu = Points.LowerRow();
          int NPu1 = Points.UpperRow();
          int NPv = Points.LowerCol();
          int NPv1 = Points.UpperCol();

          // 1 initial tolerance for approximation
          double Tol1 = Tol3D;

          // 2. v2 direction: first sequence of curves
          AppDef.AppDef_MultiLine lines = new AppDef.AppDef_MultiLine(NPv1 - NPv + 1);
          int j, i;
          // One constraint per column, each holding that column's point from every row, so each
          // row becomes one of the curves fitted together.
          for (j = NPv; j <= NPv1; j++)
          {
            AppDef.AppDef_MultiPointConstraint tempLine =
              new AppDef.AppDef_MultiPointConstraint(NPu1 - NPu + 1);

            for (i = NPu; i <= NPu1; i++)
            {
              tempLine.SetPoint(i, Points.Value(i, j));
            }
            lines.SetValue(j, tempLine);
          }
          // approximation of lines of v2
          AppDef.AppDef_BSplineCompute approx1 =
            new AppDef.AppDef_BSplineCompute(DegMin,
                                             DegMax,
                                             Tol3D,
                                             Tol1, iterations, cutting, parametrizationType, squares);

          // Continuity maps to the derivative order kept at the knots, in both directions; any
          // shape beyond C2 is treated as 3.
          int continuityOrder;
          switch(Continuity)
          {
            case GeomAbs.GeomAbs_Shape.GeomAbs_C0: continuityOrder = 0; break;
            case GeomAbs.GeomAbs_Shape.GeomAbs_G1:
            case GeomAbs.GeomAbs_Shape.GeomAbs_C1: continuityOrder = 1; break;
            case GeomAbs.GeomAbs_Shape.GeomAbs_G2:
            case GeomAbs.GeomAbs_Shape.GeomAbs_C2: continuityOrder = 2; break;
            default: continuityOrder = 3; break;
          }
          approx1.SetContinuity(continuityOrder);

          // A tolerance of zero or less means exact interpolation through the points instead of
          // approximation.
          if (Tol3D <= 0)
          {
            approx1.Interpol(lines);
          }
          else
          {
            approx1.Perform(lines);
          }

          AppParCurves.AppParCurves_MultiBSpCurve bsplines = approx1.Value();

          int Deg2 = bsplines.Degree();

          // Intermediate poles - to build surfaces
          TColgp.TColgp_Array1OfPnt poles2 = new TColgp.TColgp_Array1OfPnt(1, bsplines.NbPoles());
          TColStd.TColStd_Array1OfReal knots2 = bsplines.Knots();
          TColStd.TColStd_Array1OfInteger mults2 = bsplines.Multiplicities();

          // 2. Direction v1 - Second sequence of curves
          int nbRows = NPu1 - NPu + 1;
          AppDef.AppDef_MultiLine lines2 = new AppDef.AppDef_MultiLine(nbRows);
          // Row j's curve poles become constraint j, so the second pass fits one curve per pole
          // index across all rows.
          for (j = 1; j <= nbRows; j++)
          {
            bsplines.Curve(j, ref poles2);
            AppDef.AppDef_MultiPointConstraint tempLine2 =
              new AppDef.AppDef_MultiPointConstraint(poles2.Upper());

            for (i = 1; i <= poles2.Upper(); i++)
            {
              tempLine2.SetPoint(i, poles2.Value(i));
            }
            lines2.SetValue(j, tempLine2);
          }

          // approximation of lines of v1
          AppDef.AppDef_BSplineCompute approx2 =
            new AppDef.AppDef_BSplineCompute(DegMin,
                                             DegMax,
                                             Tol3D,
                                             Tol1, iterations, cutting, parametrizationType, squares);
          approx2.SetContinuity(continuityOrder);

          if (Tol3D <= 0)
          {
            approx2.Interpol(lines2);
          }
          else
          {
            approx2.Perform(lines2);
          }

          AppParCurves.AppParCurves_MultiBSpCurve bsplines2 = approx2.Value();

          int Deg1 = bsplines2.Degree();

          //  2. direction u2 - poles
          TColgp.TColgp_Array1OfPnt poles1 = new TColgp.TColgp_Array1OfPnt(1, bsplines2.NbPoles());
          TColStd.TColStd_Array1OfReal knots1 = bsplines2.Knots();
          TColStd.TColStd_Array1OfInteger mults1 = bsplines2.Multiplicities();

          // surface poles
          TColgp.TColgp_Array2OfPnt poles = new TColgp.TColgp_Array2OfPnt(1, poles1.Upper(), 1, poles2.Upper());
          // Pole i of the first pass becomes column i of the surface's poles, holding the poles of
          // the second pass's curve i.
          for (i = 1; i <= poles2.Upper(); i++)
          {
            bsplines2.Curve(i, ref poles1);
            for (int ii = 1; ii <= poles1.Upper(); ii++)
            {
              poles.SetValue(ii, i, poles1.Value(ii));
            }
          }

          // the surface
          return new Geom.Geom_BSplineSurface(poles, knots1, knots2, mults1, mults2, Deg1, Deg2);
        }
    }
}
