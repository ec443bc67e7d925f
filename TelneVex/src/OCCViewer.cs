/*
 * Wraps an OpenGL 3D viewer and its single view for a Windows Forms host. The constructor builds
 * the driver, viewer, view, clipping plane, trihedron and view cube. InitViewer must then bind the
 * view to a native window handle before coordinate conversions, printing or image capture work.
 * Most camera moves pass through PerformHandlingImmediateUpdate, which sets the view's
 * immediate-update flag for one change and then restores it. Selection, display and helper
 * graphics go through the assigned OCCObjectManager's AIS context, so that manager must be set
 * first. Image export renders off-screen with line widths scaled to the target size, then converts
 * the pixels for the clipboard or the printer.
 */
using OccDisplayMode = TelneVex.DisplayMode;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using LogThis;
using V3d;
using gp;
using TopAbs;
using AIS;
using Prs3d;
using Aspect;
using Graphic3d;
using OpenGl;
using WNT;
using Quantity;
using Geom;
using TCollection;
using Font;
using Bnd;
using Image;

namespace TelneVex
{
    public class OCCViewer : IDisposable
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so any later Dispose call does nothing.
        /// </summary>
        private bool disposed;

        #region internal state

        /// <summary>
        /// The one view this class draws into; CreateNewView replaces it and Dispose sets it to
        /// null.
        /// </summary>
        private V3d_View view;
        private V3d_Viewer viewer;
        /// <summary>
        /// Native window wrapper the view renders into; InitViewer and CreateNewView replace it and
        /// dispose the previous one. Printing and image capture read its size and ratio, so they
        /// need a bound window.
        /// </summary>
        private WNT_Window window;
        private OpenGl_GraphicDriver graphicDriver;

        /// <summary>
        /// Pivot of the current mouse rotation: the picked surface point or, failing that, the
        /// bounding-box centre; set by StartRotationScreenAxes.
        /// </summary>
        private gp_Pnt _rotCenter;
        /// <summary>
        /// Screen position where the rotation drag began; ContinueRotationScreenAxes measures every
        /// step from here, not from the previous mouse event.
        /// </summary>
        private int _xRotStart;
        private int _yRotStart;

        #endregion

        #region internal properties

        internal V3d_Viewer Viewer
        {
            get
            {
                return viewer;
            }
        }

        internal V3d_View View
        {
            get
            {
                return view;
            }
        }

        internal OCCObjectManager ObjectManager
        {
            get
            {
                return objectManager;
            }

            set
            {
                objectManager = value;
            }
        }

        /// <summary>
        /// Counter of batched scene changes; while it is above zero Update skips redrawing, so code
        /// that raises it must lower it again to get redraws back.
        /// </summary>
        internal int SceneUpdatesInProgress { get; set; }

        internal AIS_ViewCube ViewCube { get; private set; }

        #endregion

        #region external state

        /// <summary>
        /// Not created here; IsEmpty, the selection methods, UpdateCoordinateSystem and image
        /// capture dereference it, so it must be assigned before they are used.
        /// </summary>
        private OCCObjectManager objectManager;
        /// <summary>
        /// Becomes true at the end of any InitViewer call that does not throw; gates the coordinate
        /// conversion methods.
        /// </summary>
        private bool initialized;

        #endregion

        #region external properties

        public bool Initialized
        {
            get
            {
                return initialized;
            }
        }

        /// <summary>
        /// Lowering the bound leaves the scale alone; raising it above the current scale pulls the
        /// scale up, e.g. Scale 2 with MinScale set to 5 gives Scale 5.
        /// </summary>
        public double MinScale
        {
            get
            {
                return minScale;
            }
            set
            {
                minScale = value;
                if (Scale < minScale)
                {
                    Scale = minScale;
                }
            }
        }

        /// <summary>
        /// Mirror of MinScale: lowering the bound below the current scale pulls the scale down to
        /// it.
        /// </summary>
        public double MaxScale
        {
            get
            {
                return maxScale;
            }
            set
            {
                maxScale = value;
                if (Scale > maxScale)
                {
                    Scale = maxScale;
                }
            }
        }

        /// <summary>
        /// Each read builds a new Camera wrapper around the view's camera; a write passes the
        /// wrapper's underlying camera to the view.
        /// </summary>
        public Camera Camera
        {
            get
            {
                return new Camera(view.Camera());
            }
            set
            {
                view.SetCamera(value.Graphic3d_Camera);
            }
        }

        public int NbMsaaSamples
        {
            get
            {
                return view.RenderingParams().NbMsaaSamples;
            }
            // Writes both the live view's parameters and the viewer's defaults, so this view and
            // any view the viewer creates later use the same sample count.
            set
            {
                view.ChangeRenderingParams().AsReference().NbMsaaSamples = value;
			    Graphic3d_RenderingParams param = viewer.DefaultRenderingParams();
				param.NbMsaaSamples = value;
				viewer.SetDefaultRenderingParams(param);
            }
        }

        /// <summary>
        /// Casts between this enum and the library enum in both directions, so their numeric values
        /// must keep matching.
        /// </summary>
        public ShadingModel ShadingModel
        {
            get
            {
                return (ShadingModel)view.ShadingModel();
            }
            set
            {
                view.SetShadingModel((Graphic3d_TypeOfShadingModel)value); 
            }
        }

        /// <summary>
        /// Colour meant to stand out against the background; used for the trihedron's arrows and
        /// text and for clipping-plane edges. Starts white.
        /// </summary>
        internal Prs3d_Drawer ContrastColorToBackgroundStyle { get; private set; }

        /// <summary>
        /// Starts yellow.
        /// </summary>
        internal Prs3d_Drawer SelectionStyle { get; private set; }

        /// <summary>
        /// Z-layer id written by AddZLayer in the constructor; 0 until then.
        /// </summary>
        internal int FrontLayerID
        {
            get
            { 
                return _frontLayerID;
            }
        }

        #endregion

        /// <summary>
        /// Holds exactly one plane, added and attached to the view in the constructor;
        /// UpdateClippingPlane and IsEmpty loop over it.
        /// </summary>
        private List<ClippingPlane> clippingPlanes = new List<ClippingPlane>();
        /// <summary>
        /// Default zoom bounds enforced by the Scale setter and by the guards in Zoom and
        /// ZoomAtPoint.
        /// </summary>
        private double minScale = 0.1;
        private double maxScale = 10000000;

        /// <summary>
        /// Order matters: the viewer needs the driver, and the view is created from the viewer
        /// before view settings (MSAA, default orientation, clip plane) are applied. The trihedron
        /// and view cube are configured here but only shown later by UpdateCoordinateSystem.
        /// </summary>
        public OCCViewer()
        {
            graphicDriver = new OpenGl_GraphicDriver(new Aspect_DisplayConnection());
            // Turns off the fixed-function OpenGL path so rendering uses the shader-based
            // pipeline.
            graphicDriver.ChangeOptions().ffpEnable = false;

            viewer = new V3d_Viewer(graphicDriver);
            viewer.SetComputedMode(false);
            viewer.SetDefaultLights();

            // Configure rendering for transparency
			var renderParams = viewer.DefaultRenderingParams();
            // Implement OIT: https://dev.opencascade.org/doc/overview/html/occt_user_guides__3d_rendering.html#occt_visu_3d_1_4_transp
            renderParams.TransparencyMethod = Graphic3d_RenderTransparentMethod.Graphic3d_RTM_BLEND_OIT;
			viewer.SetDefaultRenderingParams(renderParams);

            ContrastColorToBackgroundStyle = new Prs3d_Drawer();
            ContrastColorToBackgroundStyle.SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE));
            SelectionStyle = new Prs3d_Drawer();
            SelectionStyle.SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_YELLOW));

            view = viewer.CreateView();
            // Goes through the property setter, so the viewer's defaults also get 4 samples.
            NbMsaaSamples = 4;
            // Stores an axonometric orientation and the minimum scale as the view's defaults,
            // which ResetView later restores.
            SetViewDefault(); // = ViewAxo();

            // The new layer's id is written into _frontLayerID through the ref argument.
            Viewer.AddZLayer(ref _frontLayerID);
            // The plane is attached once here; UpdateClippingPlane afterwards only repositions it
            // and switches it on or off.
            clippingPlanes.Add(new ClippingPlane());
            View.AddClipPlane(clippingPlanes[0].Graphic3d_ClipPlane);

            _rotCenter = new gp_Pnt();

            // Origin axes at (0,0,0) with Z as main direction and X as reference direction.
            _coordSysOrigin = new AIS_Trihedron(new Geom_Axis2Placement(new gp_Pnt(0, 0, 0), new gp_Dir(0, 0, 1), new gp_Dir(1, 0, 0)));
            _coordSysOrigin.SetSize(100);
            // Zoom persistence keeps the 100-unit trihedron the same size on screen at any scale.
            _coordSysOrigin.SetTransformPersistence(new Graphic3d_TransformPers(Graphic3d_TransModeFlags.Graphic3d_TMF_ZoomPers));
            // Each axis and its arrow share a colour: X red, Y green, Z blue.
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_XAxis, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_RED));
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_XArrow, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_RED));
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_YAxis, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GREEN));
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_YArrow, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GREEN));
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_ZAxis, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLUE1));
            _coordSysOrigin.SetDatumPartColor(Prs3d_DatumParts.Prs3d_DP_ZArrow, new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLUE1)); 

            ViewCube = new AIS_ViewCube();
            // Size, radii and offset are in pixels: the cube sits 75 pixels in from its anchored
            // screen corner and animates orientation changes over 0.25 seconds.
            ViewCube.SetYup(true);
            ViewCube.SetSize(50);
            ViewCube.SetAxesRadius(2);
            ViewCube.SetAxesConeRadius(4);
            ViewCube.SetBoxEdgeMinSize(2);
            ViewCube.SetBoxFacetExtension(2);
            ViewCube.TransformPersistence().SetOffset2d(new Graphic3d_Vec2i(75));
            ViewCube.SetDuration(0.25);
            ViewCube.SetFontHeight(10);
            // The labels of the +Z and -Z faces are swapped through the temporary strT.
            TCollection_AsciiString strT = ViewCube.BoxSideLabel(V3d_TypeOfOrientation.V3d_Zpos);
            ViewCube.SetBoxSideLabel(V3d_TypeOfOrientation.V3d_Zpos, ViewCube.BoxSideLabel(V3d_TypeOfOrientation.V3d_Zneg));
            ViewCube.SetBoxSideLabel(V3d_TypeOfOrientation.V3d_Zneg, strT);
            // Faces are light grey at 40 percent transparency with bold text.
            ViewCube.Attributes().ShadingAspect().SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_LIGHTGRAY));
            ViewCube.Attributes().ShadingAspect().SetTransparency(0.4);
            ViewCube.Attributes().TextAspect().Aspect().SetTextFontAspect(Font_FontAspect.Font_FontAspect_Bold);
            // Gives the cube its own datum aspects, so the axis label edits below do not change
            // shared defaults.
            ViewCube.Attributes().SetOwnDatumAspects();
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_XAxis).Aspect().SetTextFontAspect(Font_FontAspect.Font_FontAspect_Bold);
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_YAxis).Aspect().SetTextFontAspect(Font_FontAspect.Font_FontAspect_Bold);
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_ZAxis).Aspect().SetTextFontAspect(Font_FontAspect.Font_FontAspect_Bold);
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_XAxis).Aspect().SetFont(ViewCube.Attributes().TextAspect().Aspect().Font());
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_YAxis).Aspect().SetFont(ViewCube.Attributes().TextAspect().Aspect().Font());
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_ZAxis).Aspect().SetFont(ViewCube.Attributes().TextAspect().Aspect().Font());
            // Axis labels use the face-label font two units above the cube font height: 10 + 2 =
            // 12.
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_XAxis).SetHeight(ViewCube.FontHeight() + 2);
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_YAxis).SetHeight(ViewCube.FontHeight() + 2);
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_ZAxis).SetHeight(ViewCube.FontHeight() + 2);
            // Axis labels and axis shafts both use the darker red, green and blue variants.
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_XAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_RED2));
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_YAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GREEN2));
            ViewCube.Attributes().DatumAspect().TextAspect(Prs3d_DatumParts.Prs3d_DP_ZAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLUE2));
            ViewCube.Attributes().DatumAspect().ShadingAspect(Prs3d_DatumParts.Prs3d_DP_XAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_RED2));
            ViewCube.Attributes().DatumAspect().ShadingAspect(Prs3d_DatumParts.Prs3d_DP_YAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GREEN2));
            ViewCube.Attributes().DatumAspect().ShadingAspect(Prs3d_DatumParts.Prs3d_DP_ZAxis).SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLUE2));
            // Gold marks the cube part under the mouse.
            ViewCube.DynamicHilightAttributes().ShadingAspect().SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GOLD));
        }

        /// <summary>
        /// Binds the view to the native handle wnd. When that handle is already bound nothing is
        /// rebuilt, so repeated calls only set the initialized flag. On a new handle the old window
        /// is unmapped and disposed, then the handle is wrapped, mapped if needed, set on the view,
        /// drawn once and flagged for a resize.
        /// </summary>
        public bool InitViewer(IntPtr wnd)
        {
            if (TelneVex_State.DEBUG)
            {
                if (this.window == null)
                {
                    Log.LogThis("OCCViewer.InitViewer: window=null", eloglevel.info);
                }
                else
                {
                    Log.LogThis("OCCViewer.InitViewer: window.HWindow()=" + window.HWindow().ToString() + " wnd=" + wnd.ToString(), eloglevel.info);
                }
            }
            if ((this.window == null) || (this.window.HWindow() != wnd))
            {
                // Counts completed steps for the error message: 0 means disposing the old window
                // failed, 1 wrapping the handle, 2 mapping, 3 SetWindow, 4 Redraw, 5
                // MustBeResized.
                int stateIndex = 0;
                try
                {
                    if (TelneVex_State.DEBUG)
                    {
                        Log.LogThis("OCCViewer.InitViewer: Initialize view with new window", eloglevel.info);
                    }

                    if (this.window != null)
                    {
                        this.window.Unmap();
                        this.window.Dispose();
                    }
                    stateIndex++;

                    this.window = new WNT_Window(wnd);
                    stateIndex++;

                    if (!this.window.IsMapped())
                        this.window.Map();
                    stateIndex++;

                    view.SetWindow(this.window);
                    stateIndex++;
                    if (TelneVex_State.DEBUG)
                    {
                        Log.LogThis("OCCViewer.InitViewer: view set on window", eloglevel.info);
                    }

                    this.view.Redraw();
                    stateIndex++;

                    this.view.MustBeResized();
                }
                catch (Exception ex)
                {
                    // Only the inner message is carried over, prefixed with the step count; the
                    // inner exception object is not attached.
                    throw new Exception("OCCViewer.InitViewer: Initialization of view with new window failed (state:" + stateIndex.ToString() + "). " + ex.Message);
                }
            }
            // Reached on both paths, so the flag is true after any call that does not throw.
            this.initialized = true;
            return initialized;
        }

        /// <summary>
        /// Releases in order: object manager, view, the viewer that created it, the graphic driver
        /// the viewer was built on, and finally the window. With disposing false it only records
        /// that disposal happened.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (objectManager != null)
                    { 
                        objectManager.Dispose();
                        objectManager = null;
                    }

                    if (view != null)
                    {
                        view.Remove(); // does not stop the rendering loop; therefore DRAW and AIS objetcs are not removed
                        view.Dispose();
                        view = null;
                    }

                    if (viewer != null)
                    {
                        viewer.Dispose();
                        viewer = null;
                    }
                    
                    if (graphicDriver != null)
                    {
                        graphicDriver.Dispose();
                        graphicDriver = null;
                    }

                    if (window != null)
                    {
                        window.Dispose();
                        window = null;
                    }

                    this.initialized = false;
                }
                this.disposed = true;
            }
        }
        /// <summary>
        /// A second call does nothing because of the disposed flag.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Makes the view adopt the window's current size; needed after the host control is
        /// resized.
        /// </summary>
        public void MustBeResized()
        {
            view.MustBeResized();
        }

        public void Update()
        {
            // viewer.Redraw() calls RedrawImmediate() if the immediate draw mode is enabled (as in CADCenter) or viewer swaps buffers (in standalone projects)
            // RedrawImmediate() renders only the current view, not all views
            // viewer.Redraw() renders all immediate but uses DoubleBuffer for updating all views
            // RedrawImmediate() can be called to update only the current view, e.g. in OCC_Start.FrameTimer
            if (SceneUpdatesInProgress == 0)
            {
                viewer.Redraw();
            }
        }

        public double ZSize
        {
            get
            {
                return view.ZSize();
            }
            set
            {
                view.SetZSize(value);
            }
        }

        /// <summary>
        /// The scene counts as empty when the displayed objects are only helper graphics: trihedron
        /// and view cube count one each, the rotation arrow two, and each shown clipping plane one.
        /// With all of them shown the threshold is 5, so five displayed objects still count as
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                int helpNumberOfInteractiveObjects = 0;
                if (objectManager.AisContext.IsDisplayed(this._coordSysOrigin))
                    helpNumberOfInteractiveObjects++;
                if (objectManager.AisContext.IsDisplayed(this.ViewCube))
                    helpNumberOfInteractiveObjects++;
                if (objectManager.RotArrow.Visible)
                    helpNumberOfInteractiveObjects += 2;
                foreach (var clippingPlane in this.clippingPlanes)
                    if (clippingPlane.AisObject != null)
                        helpNumberOfInteractiveObjects++;
                return (objectManager.DisplayedAISObjectsCt <= helpNumberOfInteractiveObjects);
            }
        }

        /// <summary>
        /// Fits the view to the displayed objects with a 0.01 margin, with immediate update off
        /// while fitting.
        /// </summary>
        public void FitAll()
        {
            PerformHandlingImmediateUpdate(
                () =>
                {
                    view.FitAll(0.01, false);
                },
                false);
        }

        public void WindowFitAll(int Xmin, int Ymin, int Xmax, int Ymax)
        {
            view.WindowFitAll(Xmin, Ymin, Xmax, Ymax);
        }

        public void Place(int x, int y, float zoomFactor)
        {
            view.Place(x, y, zoomFactor);
        }

        /// <summary>
        /// A zoom-out step passes only while Scale is above MinScale and a zoom-in only while it is
        /// below MaxScale; a factor of exactly 1 does nothing.
        /// </summary>
        public void Zoom(double factor, bool update = true)
        {
            if ((factor < 1 && Scale > minScale) || (1 < factor && Scale < maxScale))
                PerformHandlingImmediateUpdate(() => { view.SetZoom(factor); }, update);
        }

        public void StartZoomAtPoint(int Dx, int Dy)
        {
            view.StartZoomAtPoint(Dx, Dy);
        }

        public void ZoomAtPoint(int x1, int y1, int x2, int y2, bool update = true)
        {
            PerformHandlingImmediateUpdate(() => { view.ZoomAtPoint(x1, y1, x2, y2); }, update);
        }

        /// <summary>
        /// Turns a factor into a vertical drag length for the view's pixel-based ZoomAtPoint,
        /// starting at the window corner. Factors above 1 give 100·(f−1) pixels, below 1 give
        /// 100·(f−1)/f, so inverse factors give opposite lengths: 2 yields 100 and 0.5 yields −100.
        /// A factor of 0 or less leaves 0 pixels.
        /// </summary>
        public void ZoomAtPoint(double factor, bool update = true)
        {
            if ((factor < 1 && Scale > minScale) || (1 < factor && Scale < maxScale))
            {
                int pixels = 0;
                if (factor > 1)
                {
                    pixels = (int)(100 * (factor - 1));
                }
                else if (factor > 0)
                {
                    pixels = (int)(100 * (factor - 1) / factor);
                }
                PerformHandlingImmediateUpdate(() => { view.ZoomAtPoint(0, 0, 0, pixels); }, update);
            }
        }

        /// <summary>
        /// Zoom factor is 1 plus drag length over 250 pixels: dx=150, dy=200 has length 250, factor
        /// 2, and zooms in because dy is positive. The same length with dy zero or negative zooms
        /// out by 1/2. A drag with no movement does nothing.
        /// </summary>
        public void ZoomMouseDistance(int x1, int y1, int x2, int y2, bool update = true)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            if ((dx != 0) || (dy != 0))
            {
                double fact = (Math.Sqrt(dx * dx + dy * dy) / 250 + 1);
                if (dy > 0)
                    Zoom(fact, update);
                else
                    Zoom(1 / fact, update);
            }
        }

        public void Pan(int x, int y, bool update = true)
        {
            PerformHandlingImmediateUpdate(() => { view.Pan( x, y); }, update);
        }

        /// <summary>
        /// Pivot is the surface point under the cursor when the object manager picks something
        /// there; otherwise, or with no object manager, the bounding-box centre of the displayed
        /// objects. The rotation marker is moved to the pivot.
        /// </summary>
        public void StartRotationScreenAxes(int screenX, int screenY)
        {
            Obj3D objUnderMouse;
            if ((this.objectManager == null) || (!objectManager.Pick(screenX, screenY, out objUnderMouse, out this._rotCenter)))
                this._rotCenter = new gp_Pnt(GravityPoint());
            if (this.objectManager != null)
                this.objectManager.RotMarker.SetPosition(this._rotCenter);
            PerformHandlingImmediateUpdate(
                () =>
                {
                    // The start flag with zero angles records the current orientation as the base
                    // that ContinueRotationScreenAxes rotates from.
                    view.Rotate(0, 0, 0, this._rotCenter.X(), this._rotCenter.Y(), this._rotCenter.Z(), true); 
                    },
                false);
            // Stored so later steps measure the whole drag from this point.
            this._xRotStart = screenX;
            this._yRotStart = screenY;
        }

        /// <summary>
        /// Angles are totals from the drag start, not increments: 400 pixels is 1 radian, so 200
        /// pixels right gives leftRight 0.5. Screen rows grow downwards, so the Y difference is
        /// reversed and dragging up gives a positive upDown.
        /// </summary>
        public void ContinueRotationScreenAxes(int screenX, int screenY, bool updateViewer)
        {
            double leftRight = (screenX - this._xRotStart) / 400.0;
            double upDown = (this._yRotStart - screenY) / 400.0;
            PerformHandlingImmediateUpdate(
                () => 
                { 
                    view.Rotate(leftRight, upDown, 0, this._rotCenter.X(), this._rotCenter.Y(), this._rotCenter.Z(), false); 
                },
                updateViewer);
        }

        /// <summary>
        /// Sets the rotation axis through (x,y,z) along (vX,vY,vZ) on the view, then turns the view
        /// by angle about it.
        /// </summary>
        public void RotateAroundAxis(double x, double y, double z, double vX, double vY, double vZ, double angle, bool update)
        {
            PerformHandlingImmediateUpdate(
                () => 
                { 
                    view.SetAxis(x, y, z, vX, vY, vZ);
                    view.Rotate(angle);
                },
                update);
        }
                
        /// <summary>
        /// Centre of the displayed objects' bounding box, e.g. corners (0,0,0) and (4,2,6) give
        /// (2,1,3); the origin when the box is void.
        /// </summary>
        private gp_XYZ GravityPoint()
        {
            gp_XYZ min, max;
            GetMinMaxValues(out min, out max);
            return (min + max).Divided(2);
        }

        /// <summary>
        /// Front, back and left take a base orientation and then turn about the view's Z axis by
        /// −90°, +90° and 180° respectively; the other presets use the base orientation alone.
        /// </summary>
        public void ViewFront()
        {
            SetProjTurn(V3d_TypeOfOrientation.V3d_Xpos, V3d_TypeOfAxe.V3d_Z, -Math.PI / 2);
        }

        public void ViewBack()
        {
            SetProjTurn(V3d_TypeOfOrientation.V3d_Xneg, V3d_TypeOfAxe.V3d_Z, Math.PI / 2);
        }

        public void ViewTop()
        {
            SetProj(V3d_TypeOfOrientation.V3d_Zpos);
        }

        public void ViewBottom()
        {
            SetProj(V3d_TypeOfOrientation.V3d_Zneg);
        }

        public void ViewLeft()
        {
            SetProjTurn(V3d_TypeOfOrientation.V3d_Ypos, V3d_TypeOfAxe.V3d_Z, Math.PI);
        }

        public void ViewRight()
        {
            SetProj(V3d_TypeOfOrientation.V3d_Yneg);
        }

        public void ViewAxo()
        {
            SetProj(V3d_TypeOfOrientation.V3d_XposYnegZpos);
        }

        /// <summary>
        /// Immediate update is off here, so the change appears at the next redraw.
        /// </summary>
        private void SetProj(V3d_TypeOfOrientation orientation)
        {
            PerformHandlingImmediateUpdate(
                () =>
                {
                    view.SetProj(orientation);
                },
                false);
        }

        private void SetProjTurn(V3d_TypeOfOrientation orientation, V3d_TypeOfAxe turnAxis, double turnAngle)
        {
            PerformHandlingImmediateUpdate(
                () =>
                {
                    view.SetProj(orientation);
                    view.Turn(turnAxis, turnAngle);
                },
                false);
        }

        /// <summary>
        /// Reset returns to the orientation stored as default by SetViewDefault.
        /// </summary>
        public void ResetView()
        {
            DoResetView(() =>
            {
                view.Reset(false);
            });
        }

        /// <summary>
        /// After the reset the view turns by angle about an axis through the origin along
        /// (vX,vY,vZ).
        /// </summary>
        public void ResetView(double vX, double vY, double vZ, double angle)
        {
            DoResetView(() =>
            {
                view.Reset(false);
                RotateAroundAxis(0, 0, 0, vX, vY, vZ, angle, false);
                });
        }

        /// <summary>
        /// After the reset action, a scale of exactly 1 is replaced by 300 before FitAll sizes the
        /// view to the scene, all with immediate update off.
        /// </summary>
        private void DoResetView(Action aResetView)
        {
            PerformHandlingImmediateUpdate(
                () => 
                {
                    aResetView.Invoke();
                    if (Scale == 1)
                        Scale = 300;
                    FitAll();
                },
                false);
        }

        /// <summary>
        /// SetImmediateUpdate returns the old setting, which is restored afterwards, so nested
        /// calls (DoResetView calling FitAll and RotateAroundAxis) each apply their own setting and
        /// then hand the outer one back.
        /// </summary>
        private void PerformHandlingImmediateUpdate(Action method, bool update)
        {
            bool previousImmediateUpdate = view.SetImmediateUpdate(update);

            method();

            view.SetImmediateUpdate(previousImmediateUpdate);
        }

        /// <summary>
        /// Leaves x, y and z unchanged before InitViewer has run.
        /// </summary>
        public void Convert(int xP, int yP, ref double x, ref double y, ref double z)
        {
            if (initialized)
                view.Convert(xP, yP, ref x, ref y, ref z);
        }

        /// <summary>
        /// Returns 0 before initialization.
        /// </summary>
        public int ConvertProjectionToPixel(double length)
        {
            if (initialized)
                return view.Convert(length);
            return 0;
        }

        public double ConvertPixelToProjection(int length)
        {
            double result = 0;
            // Stays 0 when not initialized or when the view has no window.
            if (initialized && IfWindow())
                result = view.Convert(length);
            // view.Convert() can return negative numbers if window not yet opened
            // reproducable: new Job/Project -> new viewer window -> ConvertPixelToProjection: result < 0
            if (result < 0)
                result = 0;
            return result;
        }

        public void Up(ref double x, ref double y, ref double z)
        {
            view.Up(ref x, ref y, ref z);
        }

        /// <summary>
        /// Called by SetViewDefault.
        /// </summary>
        private void SetUp(double x, double y, double z)
        {
            view.SetUp(x, y, z);
        }

        public void Proj(ref double x, ref double y, ref double z)
        {
            view.Proj(ref x, ref y, ref z);
        }

        private void SetProj(double x, double y, double z)
        {
            view.SetProj(x, y, z);
        }

        /// <summary>
        /// The integer is cast straight to the library's material name enum. Each selected object
        /// gets the material without a redraw, then the viewer updates once.
        /// </summary>
        public void SetMaterial(int theMaterial) 
        {
            var Mat = new Graphic3d_MaterialAspect((Graphic3d_NameOfMaterial)theMaterial);
            objectManager.AisContext.InitSelected();
            while (objectManager.AisContext.MoreSelected())
            {
                objectManager.AisContext.SetMaterial(objectManager.AisContext.Current(), Mat, false);
                objectManager.AisContext.NextSelected();
            }
            objectManager.AisContext.UpdateCurrentViewer();
        }

        /// <summary>
        /// theTrans is in tenths: 4 becomes transparency 0.4, so 0 to 10 spans the full range.
        /// </summary>
        public void SetTransparency(int theTrans)
        {
            objectManager.AisContext.InitSelected();
            while (objectManager.AisContext.MoreSelected())
            {
                objectManager.AisContext.SetTransparency(objectManager.AisContext.Current(), theTrans / 10.0, false);
                objectManager.AisContext.NextSelected();
            }
            objectManager.AisContext.UpdateCurrentViewer();
        }

        /// <summary>
        /// Restarts the context's selection iteration and reports whether at least one object is
        /// selected.
        /// </summary>
        public bool IsObjectSelected()
        {
            objectManager.AisContext.InitSelected();
            return (objectManager.AisContext.MoreSelected());
        }

        /// <summary>
        /// Uses the shape type's integer value as the selection mode to activate; OnEdges and
        /// OnVertices do the same for edges and vertices.
        /// </summary>
        public void OnFaces()
        {
            objectManager.AisContext.Activate((int)TopAbs_ShapeEnum.TopAbs_FACE);
        }

        public void OnEdges()
        {
            objectManager.AisContext.Activate((int)TopAbs_ShapeEnum.TopAbs_EDGE);
        }

        public void OnVertices()
        {
            objectManager.AisContext.Activate((int)TopAbs_ShapeEnum.TopAbs_VERTEX);
        }

        /// <summary>
        /// Replaces the view with a fresh one from the object manager's viewer and binds it to wnd;
        /// unlike InitViewer it leaves the initialized flag as it was and does not redraw.
        /// </summary>
        public void CreateNewView(IntPtr wnd)
        {
            if (view != null)
            {
                view.Remove();
                view.Dispose();
            }
            view = objectManager.AisContext.CurrentViewer().CreateView();

            if (graphicDriver == null)
            {
                graphicDriver = new OpenGl_GraphicDriver(new Aspect_DisplayConnection());
            }
            WNT_Window newWindow = new WNT_Window(wnd);
            view.SetWindow(newWindow);
            // The new window is kept, as InitViewer does, so that image and print code use it.
            if (window != null)
                window.Dispose();
            window = newWindow;

            int width = 100, height = 100;
            newWindow.Size(ref width, ref height);
            if (!newWindow.IsMapped())
                newWindow.Map();
        }

        public bool IfWindow()
        {
            return view.IfWindow();
        }

        #region user defined graphics

        /// <summary>
        /// Shown and hidden together with the view cube by UpdateCoordinateSystem.
        /// </summary>
        private AIS_Trihedron _coordSysOrigin;
        private bool _coordinateSystemVisible = false;

        private int _frontLayerID = 0;

        /// <summary>
        /// Setting it shows or hides both the trihedron and the view cube at once.
        /// </summary>
        public bool CoordinateSystemVisible
        {
            get
            {
                return (_coordinateSystemVisible);
            }
            set
            {
                _coordinateSystemVisible = value;
                UpdateCoordinateSystem();
            }
        }

        /// <summary>
        /// When shown, the trihedron takes the contrast colour and is either recomputed in place or
        /// displayed for the first time with selection deactivated so it cannot be picked; the view
        /// cube is displayed or recomputed and stays selectable. When hidden, both are erased.
        /// Nothing is redrawn here.
        /// </summary>
        private void UpdateCoordinateSystem()
        {
            if (_coordinateSystemVisible)
            {
                _coordSysOrigin.SetArrowColor(ContrastColorToBackgroundStyle.Color());
                _coordSysOrigin.SetTextColor(ContrastColorToBackgroundStyle.Color());
                if (objectManager.AisContext.IsDisplayed(_coordSysOrigin))
                    objectManager.AisContext.RecomputePrsOnly(_coordSysOrigin, false);
                else
                { 
                    objectManager.AisContext.Display(_coordSysOrigin, false);
                    objectManager.AisContext.Deactivate(_coordSysOrigin);
                }
                if (objectManager.AisContext.IsDisplayed(ViewCube))
                    objectManager.AisContext.RecomputePrsOnly(ViewCube, false);
                else
                {
                    objectManager.AisContext.Display(ViewCube, false);
                }
            }
            else
            {
                objectManager.AisContext.Erase(_coordSysOrigin, false);
                objectManager.AisContext.Erase(this.ViewCube, false);
            }
        }

        #endregion user defined graphics

        /// <summary>
        /// Clamps to MinScale..MaxScale before setting: with the defaults 0.05 becomes 0.1 and 2e7
        /// becomes 1e7.
        /// </summary>
        public double Scale
        {
            get
            {
                return view.Scale();
            }
            set
            {
                double minValue = MinScale;
                double maxValue = MaxScale;
                if (value < minValue)
                    value = minValue;
                else if (value > maxValue)
                    value = maxValue;
                view.SetScale(value);
            }
        }

        #region printing

        public void Print()
        {
            // Any failure in the dialog or while printing is rethrown with the method's name, so
            // the caller learns that printing did not happen.
            PrintDocument printDocument = new PrintDocument() { DefaultPageSettings = { Landscape = true } };
            // InitializeViewPrint draws the page and never asks for more, so the printout is one
            // page holding the current view.
            printDocument.PrintPage += InitializeViewPrint;
            PrintDialog printDialog = new PrintDialog() { Document = printDocument };
            try
            {
                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    printDocument.Print();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("OCCViewer.Print: Printing failed. " + ex.Message);
            }
        }

        /// <summary>
        /// Renders the view 4096 pixels wide at the window's width-to-height ratio, then fits it
        /// into the page margins keeping that ratio and centres it. For ratio 1.6 the image is
        /// 4096×2560; with margins 1000×700 the height-first fit gives width 1120, too wide, so it
        /// becomes 1000×625 with 37 units above and below.
        /// </summary>
        private void InitializeViewPrint(object sender, PrintPageEventArgs e)
        {
            int height = (int)(4096 / window.Ratio());
            Size size = new Size(4096, height);
            using (Image_PixMap viewImage = GetViewImage(size))
            {
                if (viewImage != null)
                {
                    using (Bitmap bitmap = ConvertPixMapToBitmap(viewImage))
                    {
                        int printHeight = e.MarginBounds.Height;
                        int printWidth = (int)(printHeight * window.Ratio());
                        if (printWidth > e.MarginBounds.Width)
                        {
                            printWidth = e.MarginBounds.Width;
                            printHeight = (int)(printWidth / window.Ratio());
                        }
                        int left = e.MarginBounds.X + (e.MarginBounds.Width - printWidth) / 2;
                        int top = e.MarginBounds.Y + (e.MarginBounds.Height - printHeight) / 2;
                        e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        e.Graphics.DrawImage(bitmap, left, top, printWidth, printHeight);
                    }
                }
            }
        }
        
        #region get image and save to file

        /// <summary>
        /// Point widths, curve widths and, if shown, trihedron size and label height are multiplied
        /// by target width over window width before rendering and put back afterwards, so lines
        /// keep their on-screen look: a 1024-pixel window rendered at 4096 scales them by 4.
        /// Returns null when the off-screen render fails.
        /// </summary>
        private Image_PixMap GetViewImage(Size size)
        {
            int wndw = 0, wndh = 0;
            window.Size(ref wndw, ref wndh);
            double ratio = (double)size.Width / wndw;
            double helpPointWidth = this.ObjectManager.PointWidth;
            double helpCurveWidth = this.ObjectManager.CurveWidth; // verändert die Größe der Kurven
            // rescale width of graphics
            double helpCoordSysSize = 0.0;
            double helpCoordSysFontheight = 0.0;
            if (_coordinateSystemVisible)
            {
                helpCoordSysSize = _coordSysOrigin.Size();
                helpCoordSysFontheight = _coordSysOrigin.Attributes().DatumAspect().TextAspect().Height();
                _coordSysOrigin.SetSize(helpCoordSysSize * ratio);
                _coordSysOrigin.Attributes().DatumAspect().TextAspect().SetHeight(helpCoordSysFontheight * ratio);
                objectManager.AisContext.RecomputePrsOnly(this._coordSysOrigin, false);
            }
            objectManager.SetPointWidth(helpPointWidth * ratio);
            objectManager.SetCurveWidth(helpCurveWidth * ratio);
            // save image
            Image_PixMap viewImage = new Image_PixMap();
            // Top-down rows match the row order the bitmap conversion copies in.
            viewImage.SetTopDown(true);
            if (!view.ToPixMap(viewImage, size.Width, size.Height, Graphic3d_BufferType.Graphic3d_BT_RGB))
                viewImage = null;
            // rescale width of graphics back
            if (_coordinateSystemVisible)
            {
                _coordSysOrigin.SetSize(helpCoordSysSize);
                _coordSysOrigin.Attributes().DatumAspect().TextAspect().SetHeight(helpCoordSysFontheight);
                objectManager.AisContext.RecomputePrsOnly(this._coordSysOrigin, false);
            }
            objectManager.SetPointWidth(helpPointWidth);
            objectManager.SetCurveWidth(helpCurveWidth);

            return viewImage;
        }

        internal Image_PixMap GetViewImage()
        {
            int width = 0, height = 0;
            window.Size(ref width, ref height);
            // round width to make it dividable by 4 (because of OCC bug regarding width=1366 and height=768 with ratio=1.7791687...)
            width = (width / 4) * 4;
            // Height follows the rounded width: 1366 becomes 1364, divided by the window ratio.
            height = (int)(width / window.Ratio());
            return GetViewImage(new Size(width, height));
        }

        /// <summary>
        /// Copies the 24-bit pixels into a GDI+ bitmap, swapping the first and third byte of every
        /// triple because the pixmap holds red-green-blue while the 24bpp bitmap format stores
        /// blue-green-red in memory.
        /// </summary>
        private static Bitmap ConvertPixMapToBitmap(Image_PixMap pixMap)
        {
            Bitmap bitmap = new Bitmap((int)pixMap.Width(), (int)pixMap.Height(), PixelFormat.Format24bppRgb);

            IntPtr source = pixMap.Data();
            int colorsLengthInBytes = (int)pixMap.SizeBytes();
            byte[] colorBytes = new byte[colorsLengthInBytes];
            Marshal.Copy(source, colorBytes, 0, colorsLengthInBytes);
            for (int i = 0; i < colorsLengthInBytes; i = i + 3)
            {
                byte helpByte = colorBytes[i];
                colorBytes[i] = colorBytes[i + 2];
                colorBytes[i + 2] = helpByte;
            }

            BitmapData bitmapData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            Marshal.Copy(colorBytes, 0, bitmapData.Scan0, colorsLengthInBytes);
            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Captures at window size; nothing reaches the clipboard if the capture fails.
        /// </summary>
        public void CopyToClipboard()
        {
            using (Image_PixMap viewImage = GetViewImage())
            {
                if (viewImage != null)
                {
                    using (Bitmap bitmap = ConvertPixMapToBitmap(viewImage))
                    {
                        Clipboard.SetImage(bitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws first, unless a batched update is in progress, then lets the view write the
        /// file; the result tells whether writing succeeded.
        /// </summary>
        public bool SavePic(string path)
        {
            Update();
            return view.Dump(path);
        }
        
        #endregion get image and save to file

        #endregion printing
        
        /// <summary>
        /// Each call rebuilds from scratch: any displayed plane object is removed first, then, when
        /// Active, the plane is placed from the current bounding box and, when Visible, a bordered
        /// plane object is drawn and made unselectable. Clipping is switched on or off last in
        /// every case.
        /// </summary>
        public void UpdateClippingPlane(bool Active, bool Visible, NormalDirection Normal, bool Flipped, double RelPos)
        {
            foreach (ClippingPlane clipPlane in clippingPlanes)
            {
                if (clipPlane.AisObject != null)
                {
                    objectManager.AisContext.Remove(clipPlane.AisObject, false);
                    clipPlane.AisObject = null;
                }

                if (Active)
                {
                    gp_XYZ theMin, theMax;
                    GetMinMaxValues(out theMin, out theMax);
                    // determine bounding box of visible objects
                    double[] plane = new double[4];
                    if (Normal == NormalDirection.AxisX)
                    {
                        // determine edge lengths for x-normal plane
                        plane = new double[4] { theMin.Z(), theMax.Z(), -theMax.Y(), -theMin.Y() };
                    }
                    else if (Normal == NormalDirection.AxisY)
                    {
                        // determine edge lengths for y-normal plane
                        plane = new double[4] { theMin.Z(), theMax.Z(), theMin.X(), theMax.X() };
                    }
                    else if (Normal == NormalDirection.AxisZ)
                    {
                        // determine edge lengths for z-normal plane
                        plane = new double[4] { theMin.X(), theMax.X(), theMin.Y(), theMax.Y() };
                    }
                    // determine plane location
                    double boxMin = theMin.Coord((int)Normal + 1);
                    // Coord is one-based (1 = X, 2 = Y, 3 = Z), so this relies on AxisX, AxisY and
                    // AxisZ having the integer values 0, 1 and 2.
                    double boxMax = theMax.Coord((int)Normal + 1);
                    // For X and Y normals the range becomes symmetric about the origin: a box from
                    // −3 to 5 gives −5 to 5; Z keeps the box's own range.
                    if (Normal != NormalDirection.AxisZ)
                    {
                        double cordinate = Math.Max(Math.Abs(boxMin), Math.Abs(boxMax));
                        boxMax = cordinate;
                        boxMin = -cordinate;
                    }
                    // determine plane point
                    gp_XYZ normalXYZ = new gp_XYZ(0, 0, 0);
                    // Unit vector along the chosen axis.
                    normalXYZ.SetCoord((int)Normal + 1, 1);
                    gp_Dir normalDir = new gp_Dir(normalXYZ);
                    // RelPos interpolates from the lower to the upper bound: with −5 to 5 and
                    // RelPos 0.25 the plane sits at −2.5 on the axis; 0 and 1 give the bounds.
                    gp_Pnt planePnt = new gp_Pnt(normalXYZ.Multiplied((1 - RelPos) * boxMin + RelPos * boxMax));
                    // flip plane if necessary
                    if (Flipped)
                    {
                        // Reversing the normal also mirrors the first extent pair: (1, 4) becomes
                        // (−4, −1).
                        normalDir.Reverse();
                        double help = plane[0];
                        plane[0] = -plane[1];
                        plane[1] = -help;
                    }
                    // update OCCT grahic objects
                    clipPlane.SetPlane(new gp_Pln(planePnt, normalDir));
                    if (Visible)
                    {
                        clipPlane.UpdateAisClipPlane(plane[0], plane[1], plane[2], plane[3]);
                        // Edges use the contrast colour so the border shows against the
                        // background.
                        clipPlane.EdgeColor = this.ContrastColorToBackgroundStyle.Color();
                        objectManager.AisContext.Display(clipPlane.AisObject, false);
                        objectManager.AisContext.Deactivate(clipPlane.AisObject);
                    }
                    else
                    {
                        clipPlane.AisObject = null;
                    }
                }
                // Runs for every plane, so a call with Active false still switches clipping off.
                clipPlane.Graphic3d_ClipPlane.SetOn(Active);
            }
        }

        /// <summary>
        /// Reads the bounding box of everything the view shows; a void box gives the origin for
        /// both corners, so callers see a zero-size box. The CView wrapper is disposed after
        /// reading.
        /// </summary>
        internal void GetMinMaxValues(out gp_XYZ min, out gp_XYZ max)
        {
            using (Graphic3d_CView occView = view.View())
            {
                Bnd_Box theBox = occView.MinMaxValues();
                if (!theBox.IsVoid())
                {
                    min = theBox.CornerMin().XYZ();
                    max = theBox.CornerMax().XYZ();
                }
                else
                { 
                    min = max = new gp_XYZ();
                }
            }
        }

        /// <summary>
        /// Diagonal length of the box: corners (0,0,0) and (3,4,0) give 5; an empty scene gives 0.
        /// </summary>
        public double GetBoundingBoxExtent()
        {
            gp_XYZ min, max;
            GetMinMaxValues(out min, out max);
            return (max - min).Modulus();
        }

        /// <summary>
        /// Switches the camera between orthographic and perspective projection; no redraw is
        /// requested here.
        /// </summary>
        public void ToggleViewType()
        {
            if (view.Type() == V3d_TypeOfView.V3d_ORTHOGRAPHIC)
                view.Camera().SetProjectionType(Graphic3d_Camera.Projection.Projection_Perspective);
            else
                view.Camera().SetProjectionType(Graphic3d_Camera.Projection.Projection_Orthographic);
        }

        private void SetViewDefault()
        {
            // like ViewAxo
            gp_Vec projV = new gp_Vec(0, 0, 1);
            // The +Z axis turned −135° about X and then −15° about Y gives about (0.18, 0.71,
            // −0.68); the up vector below is +Y turned the same way, about (0.18, −0.71, −0.68),
            // perpendicular to it.
            projV = projV.Rotated(gp.gp.OX(), -3 * Math.PI / 4);
            projV = projV.Rotated(gp.gp.OY(), -Math.PI / 12);
            SetProj(projV.X(), projV.Y(), projV.Z());
            gp_Vec upV = new gp_Vec(0, 1, 0);
            upV = upV.Rotated(gp.gp.OX(), -3 * Math.PI / 4);
            upV = upV.Rotated(gp.gp.OY(), -Math.PI / 12);
            SetUp(upV.X(), upV.Y(), upV.Z());
            this.Scale = minScale;  // if Scale=1, clipping plane visibility is wrong
            // Saves this orientation and mapping, at minimum scale, as the defaults that Reset
            // returns to.
            view.SetViewOrientationDefault();
            view.SetViewMappingDefault();
        }

        /// <summary>
        /// With SetViewOrientation this lets a caller save and restore the camera as eye point,
        /// target point and up vector.
        /// </summary>
        public void GetViewOrientation(ref double eyeX, ref double eyeY, ref double eyeZ,
            ref double atX, ref double atY, ref double atZ,
            ref double upX, ref double upY, ref double upZ)
        {
            view.Eye(ref eyeX, ref eyeY, ref eyeZ);
            view.At(ref atX, ref atY, ref atZ);
            view.Up(ref upX, ref upY, ref upZ);
        }

        public void SetViewOrientation(double eyeX, double eyeY, double eyeZ,
            double atX, double atY, double atZ,
            double upX, double upY, double upZ)
        {
            view.SetEye(eyeX, eyeY, eyeZ);
            view.SetAt(atX, atY, atZ);
            view.SetUp(upX, upY, upZ);
        }

        public void DrawTest()
        {
            OCCTests occTests = new OCCTests(objectManager);
            occTests.Draw();
        }

        /// <summary>
        /// Components already in shaded-and-wireframe mode are set to that mode again so their
        /// wireframe picks up the new contrast colour; the trihedron recolour only takes effect
        /// while it is shown.
        /// </summary>
        public void SetContrastColorToBackground(int r, int g, int b)
        {
            ContrastColorToBackgroundStyle.SetColor(Obj3DContainer.RgbToColor(r, g, b));
            foreach (var obj in this.ObjectManager.ComponentsRecursive.Where(c => c.GetDisplayMode() == OccDisplayMode.ShadedAndWireframe))
                obj.SetDisplayMode(OccDisplayMode.ShadedAndWireframe, false); // Update aller Facenodes, insbesondere der Wireframe-Standardfarbe
            this.UpdateCoordinateSystem(); // Update graphische Darstellung des Koordinatensystems
        }

        /// <summary>
        /// Splits the view's background colour into the r, g and b integers through Obj3DContainer.
        /// </summary>
        public void BackgroundColor(ref int r, ref int g, ref int b)
        {
            Obj3DContainer.ColorToRgb(this.view.BackgroundColor(), out r, out g, out b);
        }

        /// <summary>
        /// The contrast colour is not changed with it; SetContrastColorToBackground is a separate
        /// call.
        /// </summary>
        public void SetBackgroundColor(int r, int g, int b)
        {
            this.view.SetBackgroundColor(Obj3DContainer.RgbToColor(r, g, b));
        }

    }
}
