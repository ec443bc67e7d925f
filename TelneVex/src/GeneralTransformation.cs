/*
 * Wraps an OpenCASCADE general transformation held in Gp_GTrsf, which can take non-uniform forms
 * such as an axial affinity. The SetScaleAxis overloads configure it, and TransformShape then
 * applies it to a shape through BRepBuilderAPI_GTransform, keeping that operation in the inherited
 * _operation field. Dispose releases the native object and sets the property to null, so every
 * call after disposal except ToString dereferences null.
 */
using gp;
using OCCExt;
using System;

namespace TelneVex
{
    public class GeneralTransformation : Transformation, IDisposable
    {
        bool disposed = false;

        /// <summary>
        /// Created with each instance; SceneTransformation.ToGeneralTransformation replaces it with
        /// a converted copy.
        /// </summary>
        internal gp_GTrsf Gp_GTrsf { get; set; } = new gp_GTrsf();

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (Gp_GTrsf != null)
                    {
                        Gp_GTrsf.Dispose();
                        Gp_GTrsf = null;
                    }
                }

                // Note disposing has been done.
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void SetScaleAxis(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z, double factor)
        {
            // The axis is built from p1 toward p2 by the inherited GetAx1, and SetAffinity
            // overwrites whatever form the transformation had before.
            Gp_GTrsf.SetAffinity(GetAx1(p1_x, p1_y, p1_z, p2_x, p2_y, p2_z), factor);
        }

        public void SetScaleAxis(Obj3D_Point p1, Obj3D_Point p2, double factor)
        {
            Gp_GTrsf.SetAffinity(GetAx1(p1, p2), factor);
        }

        internal override bool TransformShape(TopoDS.TopoDS_Shape s)
        {
            _operation = new BRepBuilderAPI.BRepBuilderAPI_GTransform(s, Gp_GTrsf);
            return _operation.IsDone();
        }

        public override string ToString()
        {
            string result = string.Empty;
            if (Gp_GTrsf != null)
            {
                // Appending an empty string turns the form enum value into its name.
                result = Gp_GTrsf.Form() + "";
            }

            return result;
        }
    }
}
