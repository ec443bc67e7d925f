using TelneVex.Operations;
using TopoDS;

namespace TelneVex
{
    /// <summary>
    /// Base of shapes made of faces (Obj3D_Shell, Obj3D_Solid). Faces holds one Obj3D_DerivedFace
    /// per face of the shape; it is not a component of this object.
    /// </summary>
    public abstract class Obj3D_FaceComposite : Obj3D_Triangulated, IFaces
    {
        /// <summary>
        /// The faces of the current shape, rebuilt whenever the shape is set.
        /// </summary>
        public Obj3D_Faces Faces { get; } = new Obj3D_Faces();

        protected Obj3D_FaceComposite()
        {
        }

        /// <summary>
        /// Sets Error when the new shape is not valid, and derives the faces anew, so Faces is up
        /// to date right after the shape is set.
        /// </summary>
        protected override void SetShape(TopoDS_Shape aShape)
        {
            base.SetShape(aShape);

            Error = Topology.NotNull(aShape) && !Topology.IsValidShape(aShape);

            // The old faces are detached first, so they are no longer drawn or registered.
            Faces.RemoveComponents(true, false);
            foreach (TopoDS_Face f in Topology.DeriveFaces(aShape))
                Faces.AddFace(new Obj3D_DerivedFace { Shape = f, DerivedFromObj3D = this });
        }
    }
}
