using System.Collections.Generic;
using AIS;
using BRepAdaptor;
using BRepBuilderAPI;
using gp;
using Graphic3d;
using Quantity;
using TelneVex.Operations;
using TopoDS;

namespace TelneVex
{
    /// <summary>
    /// A section plane of the view, optionally drawn as a rectangle in the plane.
    /// </summary>
    public class ClippingPlane
    {
        private gp_Pln plane;

        /// <summary>
        /// Creates the clip plane switched off; OCCViewer.UpdateClippingPlane switches it on.
        /// </summary>
        public ClippingPlane()
        {
            Graphic3d_ClipPlane = new Graphic3d_ClipPlane();
            Graphic3d_ClipPlane.SetOn(false);
        }

        internal Graphic3d_ClipPlane Graphic3d_ClipPlane { get; private set; }

        /// <summary>
        /// The displayed plane, or null when the plane is not drawn.
        /// </summary>
        internal AIS_InteractiveObject AisObject { get; set; }

        /// <summary>
        /// Edge colour of the displayed plane; it applies to the current AisObject.
        /// </summary>
        public Quantity_Color EdgeColor
        {
            set
            {
                Graphic3d_AspectFillArea3d aspect = AisObject.Attributes().ShadingAspect().Aspect();
                aspect.SetEdgeColor(value);
                aspect.SetEdgeOn();
            }
        }

        /// <summary>
        /// Sets the equation of the clip plane.
        /// </summary>
        public void SetPlane(gp_Pln aPlane)
        {
            plane = aPlane;
            Graphic3d_ClipPlane.SetEquation(aPlane);
        }

        /// <summary>
        /// Rebuilds AisObject as the rectangle u1..u2 by v1..v2 in the plane's own (u, v)
        /// coordinates.
        /// </summary>
        public void UpdateAisClipPlane(double u1, double u2, double v1, double v2)
        {
            // The (u, v) parameters of a face on the plane are its in-plane coordinates.
            BRepAdaptor_Surface surface = new BRepAdaptor_Surface(new BRepBuilderAPI_MakeFace(plane).Face());
            gp_Pnt[] corners = { surface.Value(u1, v1), surface.Value(u2, v1), surface.Value(u2, v2), surface.Value(u1, v2) };

            List<TopoDS_Shape> edges = new List<TopoDS_Shape>();
            for (int i = 0; i < corners.Length; i++)
                edges.Add(Topology.MakeEdge(corners[i], corners[(i + 1) % corners.Length]));

            AisObject = new AIS_Shape(new BRepBuilderAPI_MakeFace(Topology.MakeWire(edges), true).Face());
        }
    }
}
