/*
 * Splits closed faces, such as periodic surfaces, in every component of a container. Each divided
 * result that has a shape is collected into a new flat container. Names and properties are carried
 * over from the source object.
 */
namespace TelneVex.Operations
{
    public class ShapeUpgrade
    {
        /// <summary>
        /// Components are visited recursively, but the results are added flat. Objects without a
        /// shape are left out.
        /// </summary>
        public Obj3DContainer DivideClosedFaces(Obj3DContainer container)
        {
            var ret = new Obj3DContainer();
            foreach(var c in container.ComponentsRecursive)
            {
                var divided = DivideClosedFaces(c);
                if(divided.HasShape)
                {
                    ret.AddComponent2(divided, false);
                }
            }
            return ret;
        }

        private Obj3D DivideClosedFaces(Obj3D o)
        {
            Obj3D ret = o;
            try
            {
                if(o.HasShape)
                {
                    var divider = new global::ShapeUpgrade.ShapeUpgrade_ShapeDivideClosed(o.Shape);
                    // Each closed face is split with one split point.
                    divider.SetNbSplitPoints(1);
                    if(divider.Perform())
                    {
                        // If Perform returns false, the original object is returned unchanged.
                        ret = Topology.CreateObj3D(divider.Result(), true, false, false, false);
                        ret.CopyProperties(o);
                        if(o is Obj3D_Face)
                        {
                            foreach(var face in ret)
                            {
                                face.RenameBy(o);
                            }
                        }
                        else if(o is IFaces)
                        {
                            // The divider's history and the history of building the new object are
                            // merged, so properties can be mapped from the original faces to the
                            // faces that were split.
                            var history = new BRepTools.BRepTools_History();
                            history.Merge(divider.GetContext().History());
                            history.Merge(ret.BRepHistory);

                            GeometryMapping.MapPropertiesOfModified(history, o, ret);
                        }
                    }
                }
            }
            catch
            {
                // A failure is passed on, so an unsplit or half-prepared object is never taken
                // for a divided one.
                throw;
            }

            return ret;
        }
    }
}
