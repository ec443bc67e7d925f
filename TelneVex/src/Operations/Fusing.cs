using TopTools;
using BOPAlgo;


namespace TelneVex.Operations
{
    /// <summary> Fuses multiple objects. </summary>
    public class Fusing : BooleanOp
    {

        /// <summary> Performs fusing of multiple objects. </summary>
        /// <param name="objects"> Objects for the boolean operation. </param>
        /// <returns> Fused object. </returns>
        public Obj3D Fuse(Obj3DContainer objects)
        {
            if (objects == null)
            {
                return null;
            }

            // Instances are expanded so every component carries its own shape before fusing.
            var all = Topology.GetWithInstances(new Obj3D() { Components = objects.Components });

            // default invalid case
            Obj3D result = null;

            if (all.ComponentCount > 1)
            {
                // The first object is the argument and all others are tools of the fuse.
                var arguments = new TopTools_ListOfShape();
                if (all[0].HasShape)
                {
                    arguments.Append(all[0].Shape);
                }

                var tools = new TopTools_ListOfShape();
                for (int i = 1; i < all.ComponentCount; i++) // also don't collect undefined shape (geom obj)
                {
                    if (all[i].HasShape)
                    {
                        tools.Append(all[i].Shape);
                    }
                }

                // Needs at least one shape on each side; otherwise the result stays null.
                if (arguments.Size() > 0 && tools.Size() > 0) // else attempt would crash
                {
                    result = Topology.CreateObj3D(
                        DoOperation(BOPAlgo_Operation.BOPAlgo_FUSE, arguments, tools), true, false, false, false);
                    // Face properties of the inputs are carried onto the fused result.
                    MapFaceProperties(all, result);
                }
            }
            else if (all.ComponentCount == 1) // valid, but nothing do to
            {
                // A single object is returned as is, without a copy.
                result = all[0];
            }

            return result;
        }
    }
}
