/*
 * Projects a curve shape along surface normals onto each face of a surface, one face at a time.
 * The result collects every successful per-face projection as a component. The public properties
 * are read on each call, so changing them affects later projections.
 */
namespace TelneVex.Operations
{
    public class Projecting
    {
        public double Tol3D { get; set; }
        public double Tol2D { get; set; }
        public Continuity InternalContinuity { get; set; }
        public int MaxDegree { get; set; }
        public int MaxSeg { get; set; }
        public double MaxDist { get; set; }

        public Projecting()
        {
            Tol3D = 1e-4;
            // The 2D tolerance is the square of the 3D tolerance, so the default of 1e-4 gives
            // 1e-8.
            Tol2D = System.Math.Pow(Tol3D, 2);
            InternalContinuity = Continuity.C2;
            MaxDegree = 14;
            MaxSeg = 16;
            // This value is passed unchanged to SetMaxDistance for every face.
            MaxDist = -1; 
        }

        /// <summary>
        /// If either shape is null, the surface object itself is returned instead of a projection.
        /// Faces whose projection fails are skipped without notice, so the result can have fewer
        /// components than the surface has faces, or none at all.
        /// </summary>
        public Obj3D ProjectCurveOnSurf(Obj3D_Curve curve, ISurface surf)
        {
            var surfObj3D = surf.GetObj3D();

            var shape = curve.Shape;
            if (Topology.IsNull(surfObj3D.Shape) || Topology.IsNull(shape))
            {
                return surfObj3D;
            }

            var ret = new Obj3D { Name = "Projected curves" };

            foreach (var face in surf.GetFaces())
            {
                // A new builder is made for each face, so a failure on one face does not discard
                // the results from the others.
                var curveproject = new BRepOffsetAPI.BRepOffsetAPI_NormalProjection(face.Shape);
                curveproject.SetMaxDistance(MaxDist);
                curveproject.SetParams(Tol3D, Tol2D, (GeomAbs.GeomAbs_Shape)InternalContinuity, MaxDegree, MaxSeg);
                curveproject.Add(shape);
                curveproject.Build();

                if (!curveproject.IsDone())
                {
                    continue;
                }

                ret.AddComponent(Topology.CreateObj3D(curveproject.Projection(), true, false, false, false));
            }

            return ret;
        }
    }
}
