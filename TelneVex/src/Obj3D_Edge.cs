namespace TelneVex
{
    using System;
    using System.Linq;

    public class Obj3D_Edge : Obj3D_Curve
    {
        #region Methods

        /// <summary>
        /// Null when the shape is not an edge, depending on the cast.
        /// </summary>
        internal TopoDS.TopoDS_Edge TopoDS_Edge => OCCExt.OCCExt_TopoDSCast.ToEdge(Shape);

        internal Geom.Geom_Curve Geom_Curve
        {
            get => Operations.Topology.GetCurve(TopoDS_Edge, false);
            // Setting the curve replaces the shape with a new edge over the curve's full parameter
            // range; any trimming or tolerance of the earlier edge is lost.
            set => Shape = value == null ? null : Operations.Topology.MakeEdge(value);
        }

        public void ReverseCurveOrientation()
        {
            // The reversed curve goes through the setter, so the edge is rebuilt rather than
            // reoriented.
            Geom_Curve = Geom_Curve.Reversed();
        }

        protected override bool SupportsShapeType(TopAbs.TopAbs_ShapeEnum shapeType)
        {
            return shapeType == TopAbs.TopAbs_ShapeEnum.TopAbs_EDGE;
        }

        /// <summary>
        /// A degenerated edge has no 3D extent, so it is never retriangulated.
        /// </summary>
        protected override bool NeedsRetriangulation(TriangulationParameters newParameters)
        {
            return base.NeedsRetriangulation(newParameters) && !IsDegenerated();
        }

        /// <summary>
        /// Gets ordered POINTS on curve at equidistant positions
        /// </summary>
        /// <param name="count">Number of points</param>
        public Obj3D_PointAr1 GetPoints(int count)
        {
            Obj3D_PointAr1 points;
            if (IsDegenerated())
            {
                points = GetBoundaryPoints();
            }
            else
            {
                points = new Obj3D_PointAr1();

                var incr = 0.0;
                if (count != 1)
                {
                    incr = 1.0 / (count - 1);
                }

                for (int i = 0; i < count; i++)
                {
                    points.AddPoint(GetPointNormalized(i * incr));
                }
            }

            return points;
        }

        /// <summary>
        /// Gets ordered points on curve at known isoparams
        /// </summary>
        public Obj3D_PointAr1 GetPointsIso(DoubleArray vals)
        {
            Obj3D_PointAr1 points;

            if (IsDegenerated())
            {
                points = GetBoundaryPoints();
            }
            else
            {
                points = new Obj3D_PointAr1();

                foreach (var isoval in vals.Values)
                {
                    points.AddPoint(GetPoint(isoval));
                }
            }

            return points;
        }

        /// <summary>
        /// relLengths are fractions of the total arc length from the edge start, e.g. 0.5 on a 10
        /// mm edge gives the point 5 mm along. The result of the parameter search is ignored, so a
        /// failed search leaves iso at 0.
        /// </summary>
        public Obj3D_PointAr1 GetPointsRelLength(DoubleArray relLengths)
        {
            Obj3D_PointAr1 points;

            if (IsDegenerated())
            {
                points = GetBoundaryPoints();
            }
            else
            {
                GetParametricDomain(out var first, out var last);
                var length = CalcLength();
                var curve = Geom_Curve;

                points = new Obj3D_PointAr1();

                foreach (var rel in relLengths.Values)
                {
                    double iso = 0;
                    OCCExt.OCCExt_GCPnts.GetCurveParamAtDistance(curve, first, length * rel, ref iso);
                    points.AddPoint(GetPoint(iso));
                }
            }

            return points;
        }

        /// <summary>
        /// Returns the point at a given iso parameter
        /// </summary>
        /// <param name="u">Iso parameter on the curve</param>
        public Obj3D_Point GetPoint(double u)
        {
            var curve = Geom_Curve;
            if (curve != null)
            {
                // u is a raw curve parameter and is not limited to the edge's range.
                return new Obj3D_Point(curve.Value(u));
            }

            return null;
        }

        /// <summary>
        /// Returns the point on the (ordered) normalized discretized interval [0, 1] at parameter u.
        /// </summary>
        /// <param name="u">Isoparameter [0, 1] relative over edge parameter range.</param>
        public Obj3D_Point GetPointNormalized(double u)
        {
            var edge = TopoDS_Edge;

            if (edge != null)
            {
                var first = 0.0;
                var last = 0.0;

                // Uses the edge's own trimmed range, not the range of the underlying curve.
                var curve = BRep.BRep_Tool.Curve(edge, ref first, ref last);

                if (curve != null)
                {
                    return new Obj3D_Point(curve.Value(MathFunctions.LinPol(u, first, last)));
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the parameters first and last to the edge start and end parameter.
        /// </summary>
        public bool GetParametricDomain(out double first, out double last)
        {
            first = -1.0;
            last = -1.0;
            return !BRep.BRep_Tool.Curve(TopoDS_Edge, ref first, ref last).IsNull();
        }

        /// <summary>
        /// iso value of 0 is edge start iso, while 1 is edge end iso
        /// </summary>
        public double GetIsoParam(double uNormalized)
        {
            GetParametricDomain(out double first, out double last);

            return MathFunctions.LinPol(uNormalized, first, last);
        }

        /// <summary>
        /// returns parameter of point p projected onto the curve at this edge
        /// </summary>
        public double GetProjectedPointParam(Obj3D_Point p)
        {
            // The result is the parameter of the closest point; the projection is not limited to
            // the point's own side of the edge.
            return new Analyses.MinDistHelper(Shape, p.Shape).GetParamOnEdge1(1);
        }

        public DoubleArray GetProjectedPointsParams(Obj3D_PointAr1 pts)
        {
            var values = new DoubleArray(pts.PointCount);
            for (int i = 0; i < pts.PointCount; i++)
            {
                values[i] = GetProjectedPointParam(pts[i]);
            }

            return values;
        }

        /// <summary>
        /// Computes the point at parameter uDistance, so that the distance between the point at parameter uDistance and 
        /// the point at parameter u equals distance.
        /// </summary>
        /// <param name="u">Parameter on the curve</param>
        /// <param name="distance">Distance to point at parameter u</param>
        /// <param name="uDistance">Result parameter</param>
        public bool GetParamAtDistance(double u, double distance, out double uDistance)
        {
            double tmp = -1.0;
            var res = OCCExt.OCCExt_GCPnts.GetCurveParamAtDistance(Geom_Curve, u, distance, ref tmp);
            uDistance = tmp;
            return res;
        }

        /// <summary>
        /// Returns null when the kernel cannot place count points evenly by arc length.
        /// </summary>
        public DoubleArray GetEquidistantParams(int count)
        {
            var first = 0.0;
            var last = 0.0;
            GetParametricDomain(out first, out last);

            var params_ = new TColStd.TColStd_Array1OfReal();

            if (!OCCExt.OCCExt_GCPnts.GetUniformCurveParams(Geom_Curve, first, last, count, ref params_))
            {
                return null;
            }

            return new DoubleArray(params_);
        }

        /// <summary>
        /// Each value is the arc length from the edge start divided by the total, e.g. a parameter
        /// halfway along by length gives 0.5. A zero-length edge divides by zero.
        /// </summary>
        public DoubleArray GetRelativeLengths(DoubleArray isoParams)
        {
            var first = 0.0;
            var last = 0.0;
            GetParametricDomain(out first, out last);

            var length = CalcLength();
            var curve = Geom_Curve;

            var normLengths = new DoubleArray(isoParams.Length);

            for (int i = 0; i < isoParams.Length; i++)
            {
                normLengths[i] = OCCExt.OCCExt_GCPnts.GetCurveLength(curve, first, isoParams[i]) / length;
            }

            return normLengths;
        }

        /// <summary>
        /// Calculates the length along a curve from parameters
        /// </summary>
        public double CalcLength(double param1, double param2)
        {
            return OCCExt.OCCExt_GCPnts.GetCurveLength(Geom_Curve, param1, param2);
        }

        /// <summary>
        /// Splits an edge using the parameters (iso) of the given edge at the given points.
        /// </summary>
        public Obj3D_Edge SplittedByPoints(Obj3D_Point p1, Obj3D_Point p2)
        {
            var u1 = GetProjectedPointParam(p1);
            var u2 = GetProjectedPointParam(p2);

            return SplittedParametric(u1, u2);
        }

        /// <summary>
        /// Splits an edge at the given parameters (iso).
        /// </summary>
        public Obj3D_Edge SplittedParametric(double u1, double u2)
        {
            return GetSplittedCurve(u1, u2, false);
        }

        /// <summary>
        /// Splits an edge using normalized parameters.
        /// See also GetParametricDomain.
        /// </summary>
        public Obj3D_Edge SplittedParametricNormalized(double u1, double u2)
        {
            return GetSplittedCurve(u1, u2, true);
        }

        private Obj3D_Edge GetSplittedCurve(double u1, double u2, bool normalized)
        {
            if (HasShape)
            {
                double first, last;

                // If the domain cannot be read, normalized values are used unchanged as raw
                // parameters.
                if (normalized && GetParametricDomain(out first, out last))
                {
                    u1 = MathFunctions.LinPol(u1, first, last);
                    u2 = MathFunctions.LinPol(u2, first, last);
                }

                var c = Geom.Geom_BSplineCurve.DownCast(Geom_Curve);
                if (c.IsNull())
                {
                    return new Obj3D_Edge { Geom_Curve = new Geom.Geom_TrimmedCurve(Geom_Curve, u1, u2) };
                }

                return new Obj3D_Spline { Geom_Curve = GeomConvert.GeomConvert.SplitBSplineCurve(c, u1, u2, gp.gp.Resolution()) };
            }

            return null;
        }

        /// <summary>
        /// continuity and after are passed to the kernel extension: after extends from the end,
        /// otherwise from the start. An edge without a shape is left as it is.
        /// </summary>
        public void ExtendToPoint(Obj3D_Point point, int continuity, bool after)
        {
            if (Operations.Topology.NotNull(TopoDS_Edge))
            {
                Shape = Operations.Topology.ExtendToPoint(TopoDS_Edge, point.Gp_Pnt, continuity, after);
            }
        }

        /// <summary>
        /// Computes the tangent at parameter u
        /// </summary>
        public Obj3D_Point GetTangent(double u)
        {
            var P = new gp.gp_Pnt();
            var T = new gp.gp_Vec();
            Geom_Curve.D1(u, ref P, ref T);

            // The first derivative is not normalized; its length depends on how the curve is
            // parameterized.
            return new Obj3D_Point(T.XYZ());
        }

        public Obj3D_Point GetTangentNormalized(double u)
        {
            return GetTangent(GetIsoParam(u));
        }

        /// <summary>
        /// Checks whether any of the boundary points is near other shape
        /// </summary>
        public  bool IsNearBoundaryPoints(Obj3D obj, double maxDistance)
        {
            return Relations.NearEdgeByBoundaryPointsRelation.IsNear(TopoDS_Edge, obj.Shape, maxDistance);
        }

        /// <summary>
        /// If the edge has a shape and has a bspline curve this method converts the C0 spline to a C1 spline
        /// </summary>
        public void ConvertC0BSplineToC1BSpline(double tolerance)
        {
            // The kernel hands the converted curve back through the reference; it becomes this
            // edge's curve.
            if (Operations.Topology.IsBSpline(TopoDS_Edge))
            {
                var bspline = Geom.Geom_BSplineCurve.DownCast(Geom_Curve);
                GeomConvert.GeomConvert.C0BSplineToC1BSplineCurve(ref bspline, tolerance);
                Geom_Curve = bspline;
            }
        }

        /// <summary>
        /// If the edge has a shape, the shape is converted to the B spline representation
        /// </summary>
        public Obj3D_Spline ToBSpline_Convert()
        {
            return new Obj3D_Spline { Shape = Operations.Topology.ConvertToBSpline(TopoDS_Edge) };
        }

        /// <summary>
        /// Returns null for non-spline edges; otherwise the new object shares this edge's shape
        /// instead of copying it.
        /// </summary>
        public Obj3D_Spline ToBSpline_Cast()
        {
            if (!Operations.Topology.IsBSpline(TopoDS_Edge))
            {
                return null;
            }

            return new Obj3D_Spline { Name = Name, Shape = Shape };
        }

        private bool IsDegenerated()
        {
            return BRep.BRep_Tool.Degenerated(TopoDS_Edge);
        }

        #endregion Methods

        #region Overrides

        public override string ToString()
        {
            var result = base.ToString();
            result += ", ";

            if (IsDegenerated())
            {
                result += "degenerated";
            }
            else
            {
                if (Operations.Topology.GetCurveType(TopoDS_Edge, out var ctype))
                {
                    result += ctype.ToString().Replace("GeomAbs_", "");
                }
                else
                {
                    result += "no curve";
                }
            }

            return result;
        }

        #endregion Overrides
    }
}
