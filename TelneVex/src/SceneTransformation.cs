/*
 * Wraps an OpenCASCADE gp_Trsf holding a rigid or similarity transformation. The Set methods
 * replace the current form with a translation, rotation, scale or mirror, and Multiply and
 * PreMultiply compose in place, while Multiplied returns a new object. TransformShape applies the
 * result through BRepBuilderAPI_Transform and keeps the operation in _operation. TopLoc_Location
 * and Geom_Transformation are built fresh from Gp_Trsf on each access. After Dispose, Gp_Trsf is
 * null and only ToString still works.
 */
using gp;
using OCCExt;
using System;

namespace TelneVex
{
    public class SceneTransformation : Transformation, IDisposable
    {
        bool disposed = false;

        internal gp_Trsf Gp_Trsf { get; set; } = new gp_Trsf();

        /// <summary>
        /// A new object on each read, so later changes to Gp_Trsf do not affect locations obtained
        /// earlier.
        /// </summary>
        internal TopLoc.TopLoc_Location TopLoc_Location => new TopLoc.TopLoc_Location(Gp_Trsf);

        internal Geom.Geom_Transformation Geom_Transformation => new Geom.Geom_Transformation(Gp_Trsf);

        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (Gp_Trsf != null)
                    {
                        Gp_Trsf.Dispose();
                        Gp_Trsf = null;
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

        public void Transforms(ref double x, ref double y, ref double z)
        {
            Gp_Trsf.Transforms(ref x, ref y, ref z);
        }

        public void Multiply(SceneTransformation trans)
        {
            // Computes this times trans, so when transforming points trans is applied first;
            // PreMultiply computes trans times this, so trans is applied last.
            Gp_Trsf.Multiply(trans.Gp_Trsf);
        }

        public SceneTransformation Multiplied(SceneTransformation trans)
        {
            var newTrans = new SceneTransformation();
            newTrans.Gp_Trsf = Gp_Trsf.Multiplied(trans.Gp_Trsf);

            return newTrans;
        }

        public void PreMultiply(SceneTransformation trans)
        {
            Gp_Trsf.PreMultiply(trans.Gp_Trsf);
        }

        public void SetTranslation(double x, double y, double z)
        {
            Gp_Trsf.SetTranslation(new gp_Vec(x, y, z));
        }

        public void SetTranslation(Obj3D_Point p1, Obj3D_Point p2)
        {
            // A translation that carries p1 onto p2.
            Gp_Trsf.SetTranslation(p1.Gp_Pnt, p2.Gp_Pnt);
        }

        public void SetRotation(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z, double angle)
        {
            Gp_Trsf.SetRotation(GetAx1(p1_x, p1_y, p1_z, p2_x, p2_y, p2_z), angle);
        }

        public void SetRotation(Obj3D_Point p1, Obj3D_Point p2, double angle)
        {
            Gp_Trsf.SetRotation(GetAx1(p1, p2), angle);
        }

        public void SetScale(double x, double y, double z, double factor)
        {
            Gp_Trsf.SetScale(new gp_Pnt(x, y, z), factor);
        }

        public void SetScale(Obj3D_Point p, double factor)
        {
            Gp_Trsf.SetScale(p.Gp_Pnt, factor);
        }

        public void SetMirrorPoint(double x, double y, double z)
        {
            // A point mirror, that is, central symmetry through the given point.
            Gp_Trsf.SetMirror(new gp_Pnt(x, y, z));
        }

        public void SetMirrorPoint(Obj3D_Point p)
        {
            Gp_Trsf.SetMirror(p.Gp_Pnt);
        }

        public void SetMirrorAxis(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z)
        {
            Gp_Trsf.SetMirror(GetAx1(p1_x, p1_y, p1_z, p2_x, p2_y, p2_z));
        }

        public void SetMirrorAxis(Obj3D_Point p1, Obj3D_Point p2)
        {
            Gp_Trsf.SetMirror(GetAx1(p1, p2));
        }

        public void SetMirrorPlane(double p1_x, double p1_y, double p1_z, double p2_x, double p2_y, double p2_z)
        {
            // The main direction of the gp_Ax2 runs from p1 toward p2, so the mirror plane passes
            // through p1 perpendicular to that direction.
            Gp_Trsf.SetMirror(new gp_Ax2(new gp_Pnt(p1_x, p1_y, p1_z), GetDir(p1_x, p1_y, p1_z, p2_x, p2_y, p2_z)));
        }

        public void SetMirrorPlane(Obj3D_Point p1, Obj3D_Point p2)
        {
            Gp_Trsf.SetMirror(new gp_Ax2(p1.Gp_Pnt, GetDir(p1, p2)));
        }

        /// <summary>
        /// Sets the general transformation
        /// </summary>
        public void SetTransformation(Obj3D_Point fromPnt, Obj3D_Point fromDir, Obj3D_Point toPnt, Obj3D_Point toDir)
        {
            // Multiplied applies its right operand first, so the chain moves fromPnt to the
            // origin, rotates, then moves the origin to toPnt. For example, fromPnt (1,0,0), toPnt
            // (0,0,5) and equal directions give a pure translation by (-1,0,5).
            var trsfLoc = new gp_Trsf();
            trsfLoc.SetTranslation(fromPnt.Gp_Pnt, new gp_Pnt()); // Transformation to origin

            // The quaternion is the rotation that turns the fromDir vector onto the toDir vector.
            var Q = new gp_Quaternion(new gp_Vec(fromDir.Gp_Pnt.XYZ()), new gp_Vec(toDir.Gp_Pnt.XYZ()));
            var trsfRot = new gp_Trsf();
            trsfRot.SetRotation(Q);

            var trsfGlob = new gp_Trsf();
            trsfGlob.SetTranslation(new gp_Pnt(), toPnt.Gp_Pnt);

            Gp_Trsf = trsfGlob.Multiplied(trsfRot.Multiplied(trsfLoc));
        }

        public bool GetRotation(out Obj3D_Point vector, out double angle)
        {
            angle = 0.0;
            vector = new Obj3D_Point();
            bool rotation = false;

            gp_XYZ axis = new gp_XYZ();

            // When there is no rotation, vector stays at its default coordinates and the method
            // returns false.
            if (Gp_Trsf.GetRotation(ref axis, ref angle))
            {
                rotation = true;
                vector.SetData(axis.X(), axis.Y(), axis.Z());
            }

            return rotation;
        }

        public Obj3D_Point GetTranslation()
        {
            return new Obj3D_Point(Gp_Trsf.TranslationPart());
        }

        internal override bool TransformShape(TopoDS.TopoDS_Shape s)
        {
            _operation = new BRepBuilderAPI.BRepBuilderAPI_Transform(s, Gp_Trsf);
            return _operation.IsDone();
        }

        public GeneralTransformation ToGeneralTransformation()
        {
            var trans = new GeneralTransformation();
            // Replaces the default Gp_GTrsf created by the constructor with one converted from
            // this transformation.
            trans.Gp_GTrsf = new gp_GTrsf(Gp_Trsf);
            return trans;
        }

        public override string ToString()
        {
            string result = string.Empty;
            if (Gp_Trsf != null)
            {
                result = Gp_Trsf.Form() + "";

                gp_XYZ axis = new gp_XYZ();
                double angle = 0.0;

                if (Gp_Trsf.GetRotation(ref axis, ref angle))
                {
                    result = result + "Rotation: " + angle + " degree around (" + axis.X() + ", " + axis.Y() + ", " + axis.Z() + ")";
                }

                result = result + Gp_Trsf;
            }

            return result;
        }
    }
}
