/*
 * Builds a face whose boundary is a closed wire. The wire comes from a point array, from an added
 * edge, or from a wire passed in. Each SetData variant stores its input and then calls
 * SetDataInternal. SetDataInternal copies the wire's curves, attaches points, curves and the face
 * as child components, and only then asks the face builder for the face. If face building fails,
 * the face is flagged and an exception is thrown, but the components stay attached.
 */
using System;
using BRepBuilderAPI;
using gp;
using TopoDS;

namespace TelneVex
{
    /// <summary>
    /// Planar Surface which is derived from a bounded curve.
    /// </summary>
    public class Obj3D_BoundedPlane: Obj3D
    {
        /// <summary>
        /// Points defining the boundary of the surface.
        /// </summary>
        public Obj3D_PointArray Points
        {
            get; private set;
        }
        
        /// <summary>
        /// Curves of the bounding wire.
        /// </summary>
        public Obj3D_CurveAr1 Curves
        {
            get;
            private set;
        }

        public Obj3D_Face Surface
        {
            get;
            private set;
        }

        /// <summary>
        /// Owned wire that the point-based and edge-based setters fill; SetDataWire swaps in the
        /// caller's wire instead.
        /// </summary>
        Obj3D_Wire wire = new Obj3D_Wire();
        
        /// <summary>
        /// Creates a planar surface, which is bounded by a curve.
        /// </summary>
        public Obj3D_BoundedPlane()
        {
            Surface = new Obj3D_Face();
            // Marks the owned wire as closed so that the point-based setters produce a loop a face
            // can fill.
            wire.Periodic = true;
        }
        
        public void SetData(Obj3D_PointAr1 points)
        {
            Points = points;
            wire.SetData(points);
            SetDataInternal();
        }

        public void SetData(Obj3D_PointAr2 points)
        {
            Points = points;
            wire.SetData(points);
            SetDataInternal();
        }

        public void SetDataEdge(Obj3D_Edge edge)
        {
            // Adds to the wire that is already there, so repeated calls collect edges into one
            // boundary; Points is not updated by this path.
            wire.AddCurve(edge);
            wire.BuildClosedWire();
            SetDataInternal();
        }

        public void SetDataWire(Obj3D_Wire wire)
        {
            Points = wire.Points;
            // Replaces the owned wire, so the Periodic setting made in the constructor does not
            // carry over to this wire.
            this.wire = wire;
            SetDataInternal();
        }

        private void SetDataInternal()
        {
            Curves = wire.Curves;
            
            AddComponent(Points);
            AddComponent(Curves);
            
            // Attached before the face is built, so a failed build still leaves the flagged, empty
            // face in the component tree.
            AddComponent(this.Surface);
            // A false second argument lets the builder find a surface for the wire without forcing
            // it to be a plane.
            BRepBuilderAPI_MakeFace faceBuilder = new BRepBuilderAPI_MakeFace(wire.TopoDS_Wire, false);
            
            if (faceBuilder.IsDone())
            {
                Surface.Shape = faceBuilder.Face();
            }
            else
            {
                BRepBuilderAPI_FaceError err = faceBuilder.Error();
                Surface.Error = true;
                throw new Exception("Could not create bounded plane! " + err);
            }
        }
    }
}
