using TopAbs;
using TopoDS;

using BRepBuilderAPI;


namespace TelneVex.Operations
{
    /// <summary> Assembles surfaces with a common boundary to a surface with the smallest number of macro edges possible. It can either sew them incrementally or directly with a certain tolerance. </summary>
    public class Sewing
    {
        private BRepBuilderAPI_Sewing Sewer = null;

        /// <summary> Optional: Sets, whether open or free edges should be created or not. </summary>
        public bool NonManifoldProcessing { get; set; }


        /// <summary> Optional: Performs sewing iteratively (upwards). Start with a lower tolerance and try to reach the target tolerance continuously. </summary>
        public bool IncrementalSewing { get; set; }



        private TopoDS_Shape PerformNormal(Obj3DContainer geomToSew, double tolerance)
        {
            // Each call replaces Sewer, so SewFaces reads the history of the last sewing run.
            Sewer = new BRepBuilderAPI_Sewing(tolerance, true, true, true, NonManifoldProcessing);
            foreach (var geom in geomToSew)
            {
                Sewer.Add(geom.Shape);
            }
            Sewer.Perform();
            return Sewer.SewedShape();
        }


        /// <summary>
        /// Tries a fifth of the target tolerance first and redoes with the full value if that
        /// fails.
        /// </summary>
        private TopoDS_Shape PerformIncremental(Obj3DContainer geomToSew, double tolerance)
        {
            // Results will basically look the same no matter where we start and where we stop. They'll basically be just the same as they would be when requjesting the maximum tolerance right away. However, the tolerance is not always reached, sometimes there are very small gaps left. It should be better to just request an erally low tolerance and distribute the rest to other failing edges with a tolerance which will steadily increase then.

            // Starting tolerance: 
            double tol = tolerance / 5;

            // first try:
            TopoDS_Shape result = PerformNormal(geomToSew, tol);

            // A compound result means the faces were not joined into one shell or solid, so the
            // run counts as failed.
            bool redo = Topology.IsNull(result) || result.ShapeType() == TopAbs_ShapeEnum.TopAbs_COMPOUND;

            // higher value has been needed (rather at the contour edges of the fillet, too ambitious with low values), we do two is better than just one
            if (!redo)
            {
                Topology.GetToleranceMax(result, out double maxTol);
                // The sewn shape needing more than the requested tolerance also triggers the
                // second run.
                if (maxTol > tol)
                {
                    redo = true;
                }
            }

            if (redo)
            {
                result = PerformNormal(geomToSew, tolerance);
            }

            return result;
        }


        /// <summary> Starts a sewing to which shapes are added one by one. </summary>
        /// <param name="tolerance"> Union tolerance. </param>
        public void Init(double tolerance)
        {
            Sewer = new BRepBuilderAPI_Sewing(tolerance, true, true, true, NonManifoldProcessing);
        }

        /// <summary> Adds the shape of the object to the sewing. </summary>
        public void Add(Obj3D o)
        {
            Add(o.Shape);
        }

        /// <summary> Adds a shape to the sewing; without Init, the sewing starts with a tolerance of 1e-6. </summary>
        public void Add(TopoDS_Shape shape)
        {
            if (Sewer == null)
                Init(1e-6);
            Sewer.Add(shape);
        }

        /// <summary> Sews the added shapes. </summary>
        /// <returns> Sewed shape object. </returns>
        public Obj3D Perform()
        {
            Sewer.Perform();
            return Topology.CreateObj3D(Sewer.SewedShape());
        }


        /// <summary> Performs sewing of the content of the surface object. </summary>
        /// <param name="surfacesObj"> Container that contains surfaces to sew together. </param>
        /// <param name="tolerance"> Union tolerance. </param>
        /// <returns> Sewed faces object. </returns>
        public Obj3D SewFaces(Obj3D surfacesObj, double tolerance)
        {
            // Only surfaces are sewn; instances are expanded so each carries its own shape.
            var geomToSew = new TelneVex.Filter.SurfacesInFilter().Filter(surfacesObj);
            geomToSew = Topology.GetWithInstances(
                new Obj3D() { Components = geomToSew.Components });


            var result = Topology.CreateObj3D(
                IncrementalSewing ? PerformIncremental(geomToSew, tolerance) : PerformNormal(geomToSew, tolerance),
                true, false, false, false);


            // Properties are mapped through the history of whichever sewing run produced the
            // result.
            GeometryMapping.MapPropertiesOfModified(Sewer.GetContext().History(), geomToSew, result);


            return result;
        }
    }
}
