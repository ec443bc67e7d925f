/*
 * Builds a filled surface from edge and point constraints. Callers register curve constraints
 * (edge, optional supporting face, continuity and whether the edge bounds the patch) and point
 * constraints, then call one of the two Build methods. Each build first checks that the bounding
 * edges form a closed wire, then adds the points and curves as children before running either
 * BRepOffsetAPI_MakeFilling or GeomFill_ConstrainedFilling. The resulting face is stored in
 * Surface. The BRep variant checks the result against the tolerance and throws on failure, while
 * the GeomFill variant accepts exactly three or four curve constraints. Nothing in this class
 * removes constraints once added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVex
{
    public class Obj3D_BoundedSurf : Obj3D
    {
        /// <summary>
        /// Rebuilt on every access, so each read returns a new array holding the constraint edges
        /// in the order they were added.
        /// </summary>
        public Obj3D_CurveAr1 Curves
        {
            get
            {
                var curves = new Obj3D_CurveAr1();
                foreach (var curve in CurveConstraints)
                {
                    curves.AddComponent(curve.Edge);
                }
                return curves;
            }
        }

        public Obj3D_Face Surface { get; private set; }

        /// <summary>
        /// Components that are not edges are skipped silently.
        /// </summary>
        public void AddCurveConstraints(Obj3D_CurveAr1 edges, bool isBound)
        {
            foreach (var v in edges)
            {
                var e = v as Obj3D_Edge;
                if (e != null)
                {
                    AddCurveConstraint(e, isBound);
                }
            }
        }

        public void AddCurveConstraint(Obj3D_Edge edge, bool isBound)
        {
            // A null edge is ignored; the constraint gets C0 continuity and no supporting face.
            if (edge != null)
            {
                CurveConstraints.Add(new CurveConstraint
                {
                    Edge = edge,
                    Continuity = GeomAbs.GeomAbs_Shape.GeomAbs_C0,
                    IsBound = isBound
                });
            }
        }

        public void AddCurveConstraint(Obj3D_Edge edge, Obj3D_Face f, Continuity continuity, bool isBound)
        {
            // A null face leaves Face null, so BrepFilling later adds this edge without a face.
            var face = f != null ? f.TopoDS_Face : null;
            if (edge != null)
            {
                // The cast passes the Continuity value straight through, so its numeric values
                // must line up with GeomAbs_Shape.
                CurveConstraints.Add(new CurveConstraint
                {
                    Edge = edge,
                    Face = face,
                    Continuity = (GeomAbs.GeomAbs_Shape)continuity,
                    IsBound = isBound
                });
            }
        }

        public void AddPointConstraint(Obj3D_Point p)
        {
            if (p != null)
            {
                PointConstraints.Add(p);
            }
        }

        /// <summary>
        /// Only constraints flagged IsBound contribute edges to the wire tested here.
        /// </summary>
        public bool IsClosedBoundary_BrepFilling()
        {
            return BRep.BRep_Tool.IsClosed(BoundaryWire_WithoutTol(CurveConstraints));
        }

        /// <summary>
        /// Here the bound edges are reordered and joined within tolerance before closure is tested,
        /// so edges supplied out of sequence can still count as closed.
        /// </summary>
        public bool IsClosedBoundary_GeomFilling(double tolerance)
        {
            return BRep.BRep_Tool.IsClosed(BoundaryWire_WithTol(CurveConstraints, tolerance));
        }

        /// <summary>
        /// Creates a surface from boundary conditions using BRepOffsetAPI_MakeFilling
        /// </summary>
        public void Build_BrepFilling(double tolerance, bool anisotrop = false, Obj3D_Face initialFace = null)
        {
            // The lambda runs only after Build has confirmed a closed boundary.
            Build(() =>
            {
                var points = PointConstraints.Select(p => p.Gp_Pnt);
                var face = initialFace != null ? initialFace.TopoDS_Face : null;

                var shape = BrepFilling(points,
                    CurveConstraints, face,
                    anisotrop, tolerance);

                return new Obj3D_Face { Shape = shape };
            }, IsClosedBoundary_BrepFilling);
        }

        /// <summary>
        /// The surface uses every curve constraint, bound or not, while the closure check looks
        /// only at the bound ones.
        /// </summary>
        public void Build_GeomFilling(double tolerance)
        {
            Build(() =>
            {
                var surface = GeomFilling(CurveConstraints);

                return new Obj3D_Face { Geom_Surface = surface };
            }, () => IsClosedBoundary_GeomFilling(tolerance));
        }

        /// <summary>
        /// Shared by both build paths and filled only by the Add methods.
        /// </summary>
        List<Obj3D_Point> PointConstraints = new List<Obj3D_Point>();
        List<CurveConstraint> CurveConstraints = new List<CurveConstraint>();

        /// <summary>
        /// A failed closure check throws before any child is added. Otherwise points (if any) and
        /// curves are added before buildfunc runs, so an exception from buildfunc leaves those
        /// children attached and Surface unchanged.
        /// </summary>
        private void Build(Func<Obj3D_Face> buildfunc, Func<bool> isclosedboundaryfunc)
        {
            if (!isclosedboundaryfunc())
            {
                throw new Exception("Tried to build a bounded surface with a not closed wire!");
            }

            if (PointConstraints.Count > 0)
            {
                var points = new Obj3D_PointAr1();
                foreach (var p in PointConstraints)
                {
                    points.AddComponent(p);
                }
                AddComponent(points);
            }

            AddComponent(Curves);
            Surface = buildfunc();
            AddComponent(Surface);
        }

        private static TopoDS.TopoDS_Shape BrepFilling(IEnumerable<gp.gp_Pnt> pointconstraints, IEnumerable<CurveConstraint> curveconstraints,
            TopoDS.TopoDS_Face initialface, bool anisotrop, double tol)
        {
            // The positional arguments follow the MakeFilling constructor: degree, points per
            // curve, iterations and anisotropy, then 2D, 3D, angular and curvature tolerances,
            // maximum degree and maximum segment count. The caller's tol is not passed in; it is
            // used only to check the result.
            var builder = new BRepOffsetAPI.BRepOffsetAPI_MakeFilling(3, 10, 2,
                anisotrop,
                1.0e-5, 1.0e-4, 1e-02, 0.1, 8, 9);

            // An initial face is optional and, when given, serves as the starting surface for the
            // fill.
            if (Operations.Topology.NotNull(initialface))
            {
                builder.LoadInitSurface(initialface);
            }

            foreach (var constraint in curveconstraints)
            {
                // Edges that carry a supporting face use the overload that applies continuity
                // relative to that face.
                if (Operations.Topology.NotNull(constraint.Face))
                {
                    builder.Add(constraint.Edge.TopoDS_Edge, constraint.Face, constraint.Continuity, constraint.IsBound);
                }
                else
                {
                    builder.Add(constraint.Edge.TopoDS_Edge, constraint.Continuity, constraint.IsBound);
                }
            }

            foreach (var p in pointconstraints)
            {
                builder.Add(p);
            }

            builder.Build();

            // A failed build yields null here instead of throwing; the checks below decide whether
            // it is rejected.
            var bspl = builder.IsDone() ? builder.Shape() : null;

            // The && binds tighter than ||, so the tolerance limit applies only when
            // GetToleranceMax succeeds. With tol 0.01, for example, a maximum shape tolerance of
            // 0.02 still passes.
            if (!Operations.Topology.IsValidShape(bspl) ||
                Operations.Topology.GetToleranceMax(bspl, out var toltest) && toltest > 2.0 * tol) // 2.0 is uncommon
            {
                throw new Exception("Bounded surface is not valid!");
            }

            // G0Error is the largest distance between the filled surface and its constraints.
            if (builder.G0Error() > tol)
            {
                throw new Exception("G0Error: The maximum distance between the bounded surface and the constraints is too high!");
            }

            // Only the bound edges are rechecked against the surface's own vertices.
            var edges = BoundaryConstraintsTopoEdges(curveconstraints);
            if (!CheckSurfacePoints(Operations.Topology.DeriveVertices(bspl, true), edges, tol))
            {
                throw new Exception("G0Error2: The maximum distance between the boundary points of the bounded surface and the constraints is too high!");
            }

            return bspl;
        }

        private static Geom.Geom_BSplineSurface GeomFilling(IEnumerable<CurveConstraint> curveconstraints)
        {
            // Boundaries follow the order in which the constraints were added, and that order is
            // passed on to Init.
            var boundaries = new List<GeomFill.GeomFill_Boundary>();

            foreach (var curveconstraint in curveconstraints)
            {
                boundaries.Add(ConvertConstraint(curveconstraint.Edge.TopoDS_Edge, curveconstraint.Face));
            }

            var numconstraints = boundaries.Count;

            // The arguments are the maximum degree and maximum segment count of the filling.
            var f = new GeomFill.GeomFill_ConstrainedFilling(8, 2);

            // The count is checked only after every edge has been converted.
            switch (numconstraints)
            {
                case 3:
                    f.Init(boundaries[0], boundaries[1], boundaries[2]);
                    break;
                case 4:
                    f.Init(boundaries[0], boundaries[1], boundaries[2], boundaries[3]);
                    break;
                default:
                    throw new Exception($"Tried to define {numconstraints} boundary constraints. GeomFill_ConstrainedFilling supports only 3 to 4.");
            }

            return f.Surface();
        }

        private static GeomFill.GeomFill_Boundary ConvertConstraint(TopoDS.TopoDS_Edge edge, TopoDS.TopoDS_Face face)
        {
            // Without a face, the edge's 3D curve is trimmed to the parameter range a..b that
            // BRep_Tool.Curve writes back through the references.
            if (Operations.Topology.IsNull(face))
            {
                var a = 0.0;
                var b = 0.0;
                return new GeomFill.GeomFill_SimpleBound(new GeomAdaptor.GeomAdaptor_Curve(BRep.BRep_Tool.Curve(edge, ref a, ref b), a, b), Precision.Precision.Approximation(), Precision.Precision.Angular());
            }
            else
            {
                // With a face, the boundary is the edge's 2D curve on that face, so the fill can
                // follow the face.
                var surface = new BRepAdaptor.BRepAdaptor_Surface(face);
                return new GeomFill.GeomFill_BoundWithSurf(
                    new Adaptor3d.Adaptor3d_CurveOnSurface(new BRepAdaptor.BRepAdaptor_Curve2d(edge, face), surface), Precision.Precision.Approximation(), Precision.Precision.Angular()); 
            }
        }

        private static IEnumerable<TopoDS.TopoDS_Edge> BoundaryConstraintsTopoEdges(IEnumerable<CurveConstraint> constraints)
        {
            return BoundaryConstraintsEdges(constraints).Select(e => e.TopoDS_Edge);
        }

        private static IEnumerable<Obj3D_Edge> BoundaryConstraintsEdges(IEnumerable<CurveConstraint> constraints)
        {
            // The query is lazy and is evaluated again each time it is enumerated.
            return constraints.Where(c => c.IsBound).Select(c => c.Edge);
        }

        private static TopoDS.TopoDS_Wire BoundaryWire_WithoutTol(IEnumerable<CurveConstraint> constraints)
        {
            return Operations.Topology.MakeWire(BoundaryConstraintsTopoEdges(constraints));
        }

        private static TopoDS.TopoDS_Wire BoundaryWire_WithTol(IEnumerable<CurveConstraint> constraints, double tolerance)
        {
            var wire = new Obj3D_Wire();
            wire.BuildWireReordered(new Obj3D_CurveAr1 { Components = new List<Obj3D>(BoundaryConstraintsEdges(constraints)) }, tolerance);
            return wire.TopoDS_Wire;
        }

        /// <summary>
        /// Returns false at the first constraint whose vertices fail IsAnyNear against the surface
        /// vertices within tol; with no constraints it returns true.
        /// </summary>
        private static bool CheckSurfacePoints(IEnumerable<TopoDS.TopoDS_Vertex> surfaceboundarypoints, IEnumerable<TopoDS.TopoDS_Shape> boundaryconstraints, double tol)
        {
            var surfacecompound = Operations.Topology.MakeCompound(surfaceboundarypoints);
            foreach (var constraintShape in boundaryconstraints)
            {
                var constraintcompound =
                    Operations.Topology.MakeCompound(Operations.Topology.DeriveVertices(constraintShape, true));
                if (!Analyses.MinDistHelper.IsAnyNear(constraintcompound, surfacecompound, tol))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Being a struct, each list entry is a value copy, while the Edge and Face references
        /// inside it are shared.
        /// </summary>
        struct CurveConstraint
        {
            public Obj3D_Edge Edge { get; set; }
            public TopoDS.TopoDS_Face Face { get; set; }
            public GeomAbs.GeomAbs_Shape Continuity { get; set; }
            public bool IsBound { get; set; }
        }
    }
}
