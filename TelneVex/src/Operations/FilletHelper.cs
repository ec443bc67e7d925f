/*
 * Builds variable-radius fillets on a shape from FilletDefinitions, each giving edges, a start and
 * end vertex and pairs of relative position u and radius r. RunFilleting makes one configuration
 * with the definitions in the given order and, if any contour is closed, further configurations
 * with the definitions rotated. For each configuration the definitions become per-contour u–r
 * laws, which are deduplicated, padded to u 0 and 1, densified, scaled to contour length and set
 * as radii before building. The only built configuration wins; failing that, the valid built shape
 * with the lowest maximum tolerance wins. CreateResultGeom then wraps the chosen result and
 * gathers the fillet faces and the modified original faces, and CreateDbgGeom draws each
 * configuration's contours.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using gp;

using TopTools;
using TopoDS;
using TopAbs;
using TColgp;

using BRepTools;
using BRepFilletAPI;
using BRepBuilderAPI;


namespace TelneVex.Operations
{

    internal static partial class FilletHelper
    {

        /// <summary>
        /// Order matters: contours must exist in every filleter before definitions can be matched
        /// to them, and only built filleters can be compared. On false, filleter is null; configs
        /// is returned either way so CreateDbgGeom can show what each attempt did.
        /// </summary>
        public static bool RunFilleting(
            TopoDS_Shape s,
            List<FilletDefinition> definitions,
            out BRepFilletAPI_MakeFillet filleter,
            out FilletConfig[] configs)
        {
            configs = CreateConfigs(s, definitions);
            Perform(configs);
            return BestSolution(configs, out filleter);
        }


        /// <summary>
        /// Loads each configuration's definitions into its filleter and builds those that took
        /// all their definitions.
        /// </summary>
        static void Perform(FilletConfig[] configs)
        {
            foreach (var config in configs)
            {
                // A configuration whose definitions fail to convert is never built, so its IsDone
                // stays false and BestSolution drops it.
                if (DefinitionsToFilleter(config.Filleter, config.Definitions))
                    config.Filleter.Build();
            }
        }


        /// <summary>
        /// Expects a filleter chosen by RunFilleting. The filleted geometry is made first because
        /// both face sets are synced against its history.
        /// </summary>
        public static void CreateResultGeom(
            Obj3D original,
            BRepFilletAPI_MakeFillet filleter,
            out Obj3D resultgeom, out Obj3D_Faces newfaces, out Obj3D_Faces modfaces)
        {
            resultgeom = GetFilletedGeom(original, filleter);
            newfaces = GetNewFaces(filleter, resultgeom);
            modfaces = GetModifiedFaces(filleter, original, resultgeom);
        }


        public static Obj3D CreateDbgGeom(FilletConfig[] configs)
        {
            var dbg = new Obj3D()
            {
                Name = "DEBUG: Fillet configurations"
            };
            foreach (var config in configs)
            {
                // Each configuration becomes one sub-object, so rotated attempts can be compared
                // side by side.
                dbg.AddComponent(
                    Dbg_GetContourGeom(
                        config.Filleter, config.Definitions));
            }
            return dbg;
        }


        static bool DefinitionsToFilleter(
            BRepFilletAPI_MakeFillet filleter,
            IEnumerable<FilletDefinition> definitions)
        {
            // A single failed definition aborts the whole configuration, and no radius is set on
            // any contour.
            bool success = ConvertDefinitions(
                filleter, definitions, out var urpairs_global);
            if (!success)
            {
                return false;
            }
            // Each contour receives one combined u–r array built from all definitions that share
            // that contour.
            foreach (var ur in PostProcessRadii(filleter, urpairs_global))
            {
                filleter.SetRadiusDirect(ur.Value, ur.Key, 0);
            }
            return success;
        }


        static void InitContours(
            BRepFilletAPI_MakeFillet filleter,
            IEnumerable<FilletDefinition> definitions)
        {
            // Reset clears contours left from earlier use, so the contour ids queried later come
            // only from these edges.
            filleter.Reset();
            foreach (var d in definitions)
            {
                foreach (var edge in d.Edges)
                {
                    filleter.Add(edge);
                }
            }
        }


        #region ConvertDefinitions

        static bool ConvertDefinitions(
            BRepFilletAPI_MakeFillet filleter,
            IEnumerable<FilletDefinition> definitions,
            out Dictionary<int, List<gp_Pnt2d>> urpairs_global)
        {
            bool success = true;

            urpairs_global = new Dictionary<int, List<gp_Pnt2d>>();

            foreach (var definition in definitions)
            {
                // The short-circuit stops adding definitions after the first failure; the
                // remaining ones are skipped.
                success = success &&
                    AddDefinition(filleter, urpairs_global, definition);
            }

            // Having no contour means there is nothing to fillet, which also counts as failure.
            success = success && filleter.NbContours() != 0;

            return success;
        }


        /// <summary>
        /// Fails when the edges span several contours, when a vertex position or u value is
        /// invalid, or when the radius contradicts an earlier definition on the same contour.
        /// </summary>
        static bool AddDefinition(
            BRepFilletAPI_MakeFillet filleter,
            Dictionary<int, List<gp_Pnt2d>> urpairs_global,
            FilletDefinition definition) =>

                TryGetContour(filleter, definition.Edges, out var contourid) &&
                TryGetURPairs(filleter, contourid, definition, out var urpairs) &&
                TryAddURPairs(urpairs_global, contourid, urpairs);


        static bool TryGetContour(
            BRepFilletAPI_MakeFillet filleter,
            IEnumerable<TopoDS_Edge> edges,
            out int contourid)
        {
            // Zero is treated as "no contour". Every edge must report the same non-zero id, so an
            // empty edge list or an edge in another contour gives false.
            contourid = 0;
            foreach (var e in edges)
            {
                int c = filleter.Contour(e);
                bool sameasbefore = c != 0 &&
                    (contourid == 0 || c == contourid);
                contourid = c;
                if (!sameasbefore)
                {
                    return false;
                }
            }
            return contourid != 0;
        }


        static bool TryGetURPairs(
            BRepFilletAPI_MakeFillet filleter,
            int contour_id,
            FilletDefinition definition,
            out List<gp_Pnt2d> urpairs)
        {

            // >>> WARNING: This method is difficult to understand as it must deal with quite some special cases. It seemed unnecessary elegant to try to rewrite it and provide a simpler solution, since OCC's method RelativeAbscissa() returns relative abscissa and not relative abscissa w.r.t. start vertice of whole contour. Therefore, specific methods in this algorithm take abscissa boundaries into account for queried objects, and convert the passed possibly shifted abscissa boundaries to standard boundaries in the end, in order to create a proper [u; r] distribution.

            urpairs = new List<gp_Pnt2d>();

            bool success = true;

            // The lowest relative abscissa among all vertices of the definition's edges is later
            // compared with the start/end bounds to detect wrap-around.
            var abscissas = new List<double>();
            foreach (var e in definition.Edges)
            {
                foreach (var v in Topology.DeriveVertices(e, false))
                {
                    double abscissa = -1;
                    // Once a lookup fails, later vertices are no longer queried and -1 is stored
                    // for them; the check below then returns false.
                    success = success &&
                        TryGetRelAbscissa(filleter, contour_id, v, e, out abscissa);
                    abscissas.Add(abscissa);
                }
            }
            abscissas.Sort();

            double first_vert_abscissa = -1;
            double last_vert_abscissa = -1;
            if (!(success &&
                TryGetRelAbscissa(filleter, contour_id, definition.Start,
                    definition.Edges.First(), out first_vert_abscissa) &&
                TryGetRelAbscissa(filleter, contour_id, definition.End,
                    definition.Edges.Last(), out last_vert_abscissa)))
            {
                return false;
            }

            // Example on a closed contour: start at 0.8, end at 0.2, with the edges crossing the
            // seam so a vertex sits at 0. The bound is 0.2, the lowest vertex is 0, so
            // overperiodic is true.
            double u_bound_min = Math.Min(first_vert_abscissa, last_vert_abscissa);

            // If not equal, we know we have overlapping abscissa boundaries
            bool overperiodic = !(abscissas[0] == u_bound_min);

            // Continuing the example, the end 0.2 is not above the bound and becomes 1.2, so the
            // span runs upward from 0.8 to 1.2 across the seam; any u of 1 or more is moved back
            // by 1, so 1.0 becomes 0.0.
            Func<double, double> centeredvertabscissa = u =>
                overperiodic && u <= u_bound_min ? u + 1 : u;
            Func<double, double> standardize = u =>
                overperiodic && u >= 1 ? u - 1 : u;

            first_vert_abscissa = centeredvertabscissa(first_vert_abscissa);
            last_vert_abscissa = centeredvertabscissa(last_vert_abscissa);

            bool valid_u = true;

            for (int i = 1; i <= definition.UR_pairs.Size(); i++)
            {
                gp_Pnt2d ur = definition.UR_pairs.Value(i);

                double rel_u = ur.X();
                // rel_u is mapped by LinPol onto the span from the start abscissa to the end
                // abscissa, so the definition's own 0 and 1 land on its start and end vertices.
                double abs_u = MathFunctions.LinPol(rel_u,
                    first_vert_abscissa, last_vert_abscissa);

                // lie relative abscissa inside the possibly overperiodic range, we need to fit it into the standard interval [0; 1] for further processing:
                abs_u = standardize(abs_u);

                // Every pair is still added, but one rel_u outside [0, 1] makes the whole
                // definition fail.
                valid_u = valid_u && 0 <= rel_u && rel_u <= 1;
                urpairs.Add(new gp_Pnt2d(abs_u, ur.Y()));
            }

            return valid_u;
        }


        static bool TryGetRelAbscissa(
            BRepFilletAPI_MakeFillet filleter,
            int contour_id,
            TopoDS_Vertex v,
            TopoDS_Edge parentedge,
            out double relabscissa)
        {

            // >>> careful! for open contours, this method does not perform tolerance checks and returns 0 and 1 for first and last vertice although they have parameters lower/higher than wires' boundaries (for open contours)

            var standardbounds = new List<double> { 0, 1 };

            // -1 is treated as "vertex not on this contour" by the final check.
            relabscissa = filleter.RelativeAbscissa(contour_id, v);

            // On a closed contour the seam vertex has both 0 and 1 as positions. The parent edge
            // decides which is meant: the first edge gives 0, the last edge gives 1.
            if (filleter.Closed(contour_id) &&
                standardbounds.Contains(relabscissa))
            {

                int nedges = filleter.NbEdges(contour_id);
                // With a single edge, the first edge is also the last, so the seam position cannot
                // be resolved.
                if (nedges == 1)
                {
                    return false;
                }

                int edgeindex = -1;
                for (int i = 1; i <= nedges; i++)
                {
                    TopoDS_Edge e = filleter.Edge(contour_id, i);
                    if (parentedge.IsSame(e))
                    {
                        edgeindex = i;
                        break;
                    }
                }

                if (edgeindex == 1) // first edge
                {
                    relabscissa = 0; // first boundary 
                }
                else if (edgeindex == nedges) // last edge
                {
                    relabscissa = 1; // last boundary
                }
                else
                {
                    // Also reached when the parent edge is not found, which leaves edgeindex at
                    // -1.
                    return false;
                }
            }

            return relabscissa != -1;
        }


        static bool TryAddURPairs(
            Dictionary<int, List<gp_Pnt2d>> urpairs_global,
            int contourid, List<gp_Pnt2d> urpairs)
        {
            if (urpairs_global.TryGetValue(contourid, out var existing_urpairs))
            {

                // Values are compared at three decimals. Equal u with differing r is a conflict,
                // so two definitions meeting at a shared vertex must agree on the radius there.
                Func<gp_Pnt2d, gp_Pnt2d, bool> unequal_r_at_u = (pair1, pair2) =>
                        Rounded(pair1.X()) == Rounded(pair2.X()) &&
                        !(Rounded(pair1.Y()) == Rounded(pair2.Y()));

                if (existing_urpairs.Exists(existing_pair =>
                        urpairs.Exists(new_pair =>
                            unequal_r_at_u(existing_pair, new_pair))))
                {
                    return false;
                }

                // This is the same list as existing_urpairs. Exact duplicates are kept here and
                // removed later by PrepareSortedUnique.
                urpairs_global[contourid].AddRange(urpairs);
                return true;
            }
            else
            {
                urpairs_global.Add(contourid, urpairs);
                return true;
            }
        }
        #endregion ConvertDefinitions


        #region PostProcessRadii

        static Dictionary<int, TColgp_Array1OfPnt2d> PostProcessRadii(
            BRepFilletAPI_MakeFillet filleter,
            Dictionary<int, List<gp_Pnt2d>> urpairs_global)
        {
            var radii = new Dictionary<int, TColgp_Array1OfPnt2d>();
            foreach (var pair in urpairs_global)
            {
                // Each contour's u values are relative to that contour, so each is scaled by that
                // contour's own length.
                TColgp_Array1OfPnt2d contoururpairs = PostProcessContourUrPairs(
                    pair.Value, filleter.Length(pair.Key));

                radii.Add(pair.Key, contoururpairs);
            }
            return radii;
        }


        static TColgp_Array1OfPnt2d PostProcessContourUrPairs(
            List<gp_Pnt2d> urpairs, double contourlen)
        {
            // Steps run innermost first: dedupe and sort, pad to u 0 and 1, insert intermediate
            // samples, then scale u by length.
            List<gp_Pnt2d> absurpairs = RelToAbsAbscissa(
                PrepareUDistrib(
                    PrepareStartEnd(
                        PrepareSortedUnique(urpairs))),
                            contourlen);
            // The OCC array is 1-based, hence the index shift.
            var contoururpairs = new TColgp_Array1OfPnt2d(1, absurpairs.Count);
            for (int i = 0; i < absurpairs.Count; i++)
            {
                contoururpairs.SetValue(i + 1, absurpairs[i]);
            }
            return contoururpairs;
        }


        static List<gp_Pnt2d> PrepareSortedUnique(List<gp_Pnt2d> urpairs)
        {
            // Grouping by u rounded to three decimals keeps the first pair added for each u, so
            // its r wins; sorting then orders by the unrounded u.
            return urpairs.

                // creates unique list
                GroupBy(p => Rounded(p.X())).
                Select(group => group.First()).
                OrderBy(p => p.X()). // sort

                // create new list with optimized u values
                ToList();
        }


        static List<gp_Pnt2d> PrepareStartEnd(
            List<gp_Pnt2d> sorted_urpairs)
        {
            var startendpair = new List<gp_Pnt2d>();
            // The added end points copy the nearest radius, giving a constant radius from the
            // contour start to the first given u and from the last given u to the contour end.
            if (sorted_urpairs[0].X() != 0)
            {
                // first pair is equal to end pair, and overperiodic pair has been discarded because it is new: we glue r from end pair to the new start
                startendpair.Add(new gp_Pnt2d(0, sorted_urpairs[0].Y()));
            }
            startendpair.AddRange(sorted_urpairs);
            if (sorted_urpairs[sorted_urpairs.Count - 1].X() != 1)
            {
                startendpair.Add(new gp_Pnt2d(1,
                    sorted_urpairs[sorted_urpairs.Count - 1].Y()));
            }

            return startendpair;
        }


        static List<gp_Pnt2d> PrepareUDistrib(
            List<gp_Pnt2d> sorted_urpairs)
        {
            const double delta_u = 0.05;

            var udistributed = new List<gp_Pnt2d>();
            udistributed.Add(sorted_urpairs[0]); // initialize with first one

            // Between neighbours, (int)(gap / 0.05) samples are inserted at equal fractions.
            // Example: u 0 to 0.12 gives (int)2.4 = 2 samples, at one third and two thirds of the
            // way, u 0.04 and 0.08, with r interpolated the same way.
            for (int i = 0; i < sorted_urpairs.Count - 1; i++)
            {
                gp_Pnt2d from = sorted_urpairs[i];
                gp_Pnt2d to = sorted_urpairs[i + 1];

                // add intermediate values
                int iterations = (int)((to.X() - from.X()) / delta_u);
                for (int j = 1; j <= iterations; j++)
                {
                    double param = j / (iterations + 1.0);

                    double u = MathFunctions.LinPol(param, from.X(), to.X());
                    double r = MathFunctions.LinPol(param, from.Y(), to.Y());

                    udistributed.Add(new gp_Pnt2d(u, r));
                }
                // The original end point of each gap is kept, so every given pair stays in the
                // law.
                udistributed.Add(to); // also add complete data
            }

            return udistributed;
        }


        static List<gp_Pnt2d> RelToAbsAbscissa(
            List<gp_Pnt2d> rel_urpairs,
            double contourlen)
        {

            // convert u to absolute abscissa:

            List<gp_Pnt2d> optimizedurpairs = new List<gp_Pnt2d>();

            foreach (gp_Pnt2d p in rel_urpairs)
            {
                // Example: contour length 200 and u 0.04 give an absolute abscissa of 8; r stays
                // unchanged.
                optimizedurpairs.Add(new gp_Pnt2d(
                    p.X() * contourlen, p.Y()));
            }

            return optimizedurpairs;
        }
        #endregion PostProcessRadii


        #region RunFilleting

        static FilletConfig CreateConfig(
            TopoDS_Shape s,
            List<FilletDefinition> definitions)
        {
            // Contours are set up here, once per configuration; radii are added later in Perform.
            var config = new FilletConfig(s, definitions);
            InitContours(config.Filleter, definitions);
            return config;
        }



        static FilletConfig[] CreateConfigs(
            TopoDS_Shape s,
            List<FilletDefinition> definitions)
        {
            var configs = new List<FilletConfig>();
            configs.Add(CreateConfig(s, definitions));
            // Only the unshifted configuration is checked for closed contours.
            if (HasClosedContour(configs[0].Filleter))
            {
                configs.AddRange(
                    CreateShiftedConfigs(s, definitions));
            }
            // BRepFilletAPI_MakeFillet needs the first fillet start at the contour's start for closed contours, which may become closed after removing edges. As we don't know where we will have edges removed, we need to sometimes shift the fillet starts ourselves.
            return configs.ToArray();
        }


        static FilletConfig[] CreateShiftedConfigs(
            TopoDS_Shape s,
            List<FilletDefinition> definitions)
        {
            // Example: definitions A, B, C give the extra orders B, C, A and C, A, B; together
            // with the unshifted config that makes three attempts.
            int nreq = definitions.Count - 1;
            var configs = new FilletConfig[nreq]; // overperiodic sol is not interesting
            for (int i = 0; i < nreq; i++)
            {
                var shifteddefs = new List<FilletDefinition>(definitions);
                // shift left by i + 1 (first config is not shifted):
                for (int j = 0; j < i + 1; j++)
                {
                    // Moving the head to the tail once per pass rotates the list left by i + 1.
                    shifteddefs.Add(shifteddefs[0]);
                    shifteddefs.RemoveAt(0);
                }
                configs[i] = CreateConfig(s, shifteddefs);
            }
            return configs;
        }


        static bool BestSolution(
            IEnumerable<FilletConfig> filletconfigs,
            out BRepFilletAPI_MakeFillet filleter)
        {

            // filter results:
            filleter = null;
            // Where is lazy, so IsDone and later filters are re-evaluated each time this sequence
            // is enumerated.
            filletconfigs = filletconfigs.Where(
                c => c.Filleter.IsDone());

            // Exactly one built configuration is taken as the answer without checking shape
            // validity or tolerance.
            if (HasSingleValid(filletconfigs, out filleter))
            {
                return true;
            }

            bool successful = filletconfigs.Any(c => c.Filleter.IsDone());
            if (!successful)
            {
                return false;
            }

            // With several built configurations, only those whose result shape passes
            // Topology.IsValidShape stay in the running.
            filletconfigs = filletconfigs.Where(
                c => Topology.IsValidShape(c.Filleter.Shape()));
            if (!filletconfigs.Any())
            {
                return false;
            }

            // there are valid solutions, but each with problems. choose the best one (the one with the smallest tolerance resulting from fillet operation).
            filleter = SortGeomQuality(filletconfigs).First().Filleter;
            return true;
        }


        static bool HasSingleValid(
            IEnumerable<FilletConfig> filletconfigs,
            out BRepFilletAPI_MakeFillet filleter)
        {
            // Single throws when there are none or more than one, which the catch turns into
            // false.
            try
            {
                filleter = filletconfigs.Single(
                    c => c.Filleter.IsDone()).Filleter;
                return true;
            }
            catch
            {
                filleter = null;
                return false;
            }
        }


        static bool HasClosedContour(BRepFilletAPI_MakeFillet filleter)
        {
            bool closedcontour = false;
            // Contour ids run from 1 to NbContours; any single closed contour makes the result
            // true.
            for (int i = 1; i <= filleter.NbContours(); i++)
            {
                closedcontour = closedcontour || filleter.Closed(i);
            }
            return closedcontour;
        }


        static IEnumerable<FilletConfig> SortGeomQuality(
            IEnumerable<FilletConfig> filletconfigs) => filletconfigs.OrderBy(
                c =>
                {
                    // Ascending by maximum tolerance, so First in BestSolution takes the lowest.
                    Topology.GetToleranceMax(c.Filleter.Shape(), out double t);
                    return t;
                });
        #endregion RunFilleting


        #region CreateResultGeom

        static Obj3D GetFilletedGeom(
            Obj3D original,
            BRepFilletAPI_MakeFillet filleter)
        {
            var filleted = Topology.CreateObj3D(
                filleter.Shape(), true, false, false, false);

            // Properties of original sub-shapes are carried over to their counterparts in the
            // fillet result via the filleter's modification history.
            GeometryMapping.MapPropertiesOfModified(filleter, original, filleted);

            return filleted;
        }


        static Obj3D_Faces GetNewFaces(
            BRepFilletAPI_MakeFillet filleter,
            Obj3D originalwithfillets)
        {
            var newfaces = new Obj3D_Faces();
            // Surface indices are 1-based; every face produced for every fillet surface is named
            // "Fillet".
            for (int i = 1; i <= filleter.NbSurfaces(); i++)
            {
                foreach (var s in filleter.NewFaces(i).elementsAsList)
                {
                    newfaces.AddFace(new Obj3D_Face()
                    {
                        Name = "Fillet",
                        Shape = s
                    });
                }
            }

            // Matches the separately collected faces with the faces of the filleted geometry
            // through its BRepHistory.
            SyncSeparateFacesWithFilletedGeom(newfaces, originalwithfillets);

            return newfaces;
        }


        static Obj3D_Faces GetModifiedFaces(
            BRepFilletAPI_MakeFillet filleter,
            Obj3D original,
            Obj3D originalwithfillets)
        {
            var modfaces = new Obj3D_Faces();
            // Modified can return other shape types; only faces are kept and cast.
            foreach (var f in Topology.DeriveFaces(original.Shape, false))
            {
                foreach (var s in
                    filleter.Modified(f).elementsAsList)
                {
                    if (s.ShapeType() == TopAbs_ShapeEnum.TopAbs_FACE)
                    {
                        modfaces.AddFace(new Obj3D_Face()
                        {
                            Shape = OCCExt.OCCExt_TopoDSCast.ToFace(s)
                        });
                    }
                }
            }

            GeometryMapping.MapPropertiesOfModified(filleter, original, modfaces);
            SyncSeparateFacesWithFilletedGeom(modfaces, originalwithfillets);

            return modfaces;
        }


        static void SyncSeparateFacesWithFilletedGeom(
            Obj3D_Faces separatefaces, Obj3D originalwithfillets)
        {
            GeometryMapping.MapShapeOfModifiedBackToOriginal(
                originalwithfillets.BRepHistory,
                separatefaces,
                originalwithfillets);
        }
        #endregion CreateResultGeom


        #region Dbg_GetContourGeom

        static Obj3D Dbg_GetContourGeom(
            BRepFilletAPI_MakeFillet filleter,
            IEnumerable<FilletDefinition> definitions)
        {
            var obj = new Obj3D()
            {
                Name = "DEBUG: Fillet contours"
            };

            // Runs the conversion only to get the per-contour u–r lists; the success flag is
            // ignored so partial results still show, and no radius is set.
            ConvertDefinitions(filleter, definitions,
                out var global_urpairs);

            foreach (var pair in global_urpairs)
            {
                int contour_id = pair.Key;
                var contourObj = new Obj3D()
                {
                    Name = $"Contour: {contour_id} ; " +
                        $"IsClosed: {filleter.Closed(contour_id)}"
                };
                obj.AddComponent(contourObj);

                contourObj.AddComponent(
                    Dbg_GetContourEdges(filleter, contour_id));
                contourObj.AddComponent(
                    Dbg_GetContourPoints(filleter,
                        contour_id, pair.Value));
            }

            try
            {
                // The try/catch keeps a failing IsDone or Shape call from losing the contour
                // geometry collected above.
                if (filleter.IsDone()) // not always done in some cases we never know...
                {
                    obj.AddComponent(
                        Topology.CreateObj3D(
                            filleter.Shape(), true, false, true, false));
                }
            }
            catch { }

            return obj;
        }


        static Obj3D Dbg_GetContourEdges(
            BRepFilletAPI_MakeFillet filleter, int contour_id)
        {
            var edgesObj = new Obj3D() { Name = "Contour edges" };
            int nedges = filleter.NbEdges(contour_id);
            for (int i = 1; i <= nedges; i++)
            {
                edgesObj.AddComponent(
                    Topology.CreateObj3D(
                        filleter.Edge(contour_id, i),
                        true, false, false, false));
            }
            return edgesObj;
        }


        static Obj3D Dbg_GetContourPoints(
            BRepFilletAPI_MakeFillet filleter,
            int contour_id,
            List<gp_Pnt2d> urpairs)
        {
            var pointsObj = new Obj3D() { Name = "Contour vertices" };

            // there might be multiple corresponding r-values, but we just want to show u-values.
            List<gp_Pnt2d> uniquelist = PrepareSortedUnique(urpairs);

            // Vertices are taken from every contour edge rather than from the contour ends, so
            // inner vertices also appear.
            int nedges = filleter.NbEdges(contour_id);

            for (int i = 1; i <= nedges; i++)
            {
                // derive vertices for edges is appropriate, 
                // contour vertices only lead to start and end vertices
                TopoDS_Edge edge = filleter.Edge(contour_id, i);

                foreach (var v in Topology.DeriveVertices(edge, false))
                {
                    double u = filleter.RelativeAbscissa(contour_id, v);

                    // look for u in the list of u values:
                    int index = uniquelist.FindIndex(
                        p => Rounded(p.X()) == Rounded(u));

                    if (index != -1)
                    {
                        double abscissa = filleter.Abscissa(contour_id, v);

                        var p = new Obj3D_Point(v)
                        {
                            Name = $"u = {u:f3} ; " +
                                $"r = {uniquelist[index].Y():f3} ; " +
                                $"abs = {abscissa:f3}"
                        };

                        pointsObj.AddComponent(p);
                    }
                }
            }

            return pointsObj;
        }
        #endregion Dbg_GetContourGeom


        /// <summary>
        /// Three decimals act as the equality tolerance for u and r: 0.12349 and 0.1234 both become
        /// 0.123 and count as equal.
        /// </summary>
        static double Rounded(double val) => Math.Round(val, 3);
    }
}
