// Stand-in for OpenCASCADE's V3d package (.NET binding): nothing is drawn. The viewer and its views keep
// the camera (eye, at, up, scale in pixels per model unit, projection), background and settings they are
// given; pixels map to model coordinates through the view centre, the scale and the window size; navigation
// moves the kept camera plainly; picture dumps write a background-coloured image of the asked size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using AIS;
using Bnd;
using Graphic3d;
using Image;
using Quantity;
using Standard;
using TopoDS;
using WNT;

namespace V3d
{
    public enum V3d_TypeOfAxe { V3d_X, V3d_Y, V3d_Z }
    public enum V3d_TypeOfView { V3d_ORTHOGRAPHIC, V3d_PERSPECTIVE }
    public enum V3d_TypeOfOrientation
    {
        V3d_Xpos, V3d_Ypos, V3d_Zpos, V3d_Xneg, V3d_Yneg, V3d_Zneg, V3d_XposYpos, V3d_XposZpos, V3d_YposZpos,
        V3d_XnegYneg, V3d_XnegYpos, V3d_XnegZneg, V3d_XnegZpos, V3d_YnegZneg, V3d_YnegZpos, V3d_XposYneg, V3d_XposZneg,
        V3d_YposZneg, V3d_XposYposZpos, V3d_XposYnegZpos, V3d_XposYposZneg, V3d_XnegYposZpos, V3d_XposYnegZneg,
        V3d_XnegYposZneg, V3d_XnegYnegZpos, V3d_XnegYnegZneg
    }

    // Plain 3-vector arithmetic on double[3] for the camera.
    internal static class StandIn_Vec
    {
        internal static double[] Add(double[] a, double[] b) => new[] { a[0] + b[0], a[1] + b[1], a[2] + b[2] };
        internal static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        internal static double[] Mul(double[] a, double s) => new[] { a[0] * s, a[1] * s, a[2] * s };
        internal static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        internal static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        internal static double Norm(double[] a) => Math.Sqrt(Dot(a, a));
        internal static double[] Unit(double[] a) { double n = Norm(a); return n == 0 ? a : Mul(a, 1 / n); }
        // Rotation of v about the unit axis k by angle t (Rodrigues).
        internal static double[] Rot(double[] v, double[] k, double t) =>
            Add(Add(Mul(v, Math.Cos(t)), Mul(Cross(k, v), Math.Sin(t))), Mul(k, Dot(k, v) * (1 - Math.Cos(t))));
    }

    public partial class V3d_Viewer : Standard_Transient
    {
        readonly Graphic3d_GraphicDriver driver;
        Graphic3d_RenderingParams defaultParams = new Graphic3d_RenderingParams();
        bool computedMode = true, defaultLights;
        int lastZLayer;
        internal readonly List<V3d_View> StandIn_Views = new List<V3d_View>();
        internal readonly List<AIS_InteractiveContext> StandIn_Contexts = new List<AIS_InteractiveContext>();

        public V3d_Viewer(Graphic3d_GraphicDriver driver) => this.driver = driver;
        public Graphic3d_GraphicDriver Driver() => driver;
        public V3d_View CreateView() { var v = new V3d_View(this); StandIn_Views.Add(v); return v; }
        public Graphic3d_RenderingParams DefaultRenderingParams() => defaultParams.StandIn_Copy();
        public void SetDefaultRenderingParams(Graphic3d_RenderingParams p) => defaultParams = p.StandIn_Copy();
        public bool AddZLayer(ref int layerId) { layerId = ++lastZLayer; return true; }
        public bool ComputedMode() => computedMode;
        public void SetComputedMode(bool mode) => computedMode = mode;
        internal bool StandIn_HasDefaultLights => defaultLights;
        /// <summary>
        /// Only records the flag, while OCCT creates and switches on its default lights in the
        /// viewer.
        /// </summary>
        public void SetDefaultLights() => defaultLights = true;
        /// <summary>
        /// Does nothing, while OCCT redraws every view of the viewer.
        /// </summary>
        public void Redraw() { }

        internal IEnumerable<AIS_InteractiveObject> StandIn_Displayed() => StandIn_Contexts.SelectMany(c => c.StandIn_Displayed());

        // Bounding box of the shapes displayed in this viewer; objects with a transform persistence are left
        // out, as OCCT leaves them out of the scene extent.
        internal Bnd_Box StandIn_DisplayedBox()
        {
            var box = new Bnd_Box();
            foreach (var o in StandIn_Displayed())
                if (o.TransformPersistence() == null && o.StandIn_PlacedShape() is TopoDS_Shape s)
                    BRepBndLib.BRepBndLib.Add(s, ref box, false);
            return box;
        }
    }

    public partial class V3d_View : Standard_Transient
    {
        readonly V3d_Viewer viewer;
        readonly Graphic3d_Camera cam = new Graphic3d_Camera();
        readonly Graphic3d_Camera defaultCam;
        Graphic3d_Camera startCam;
        WNT_Window window;
        readonly Graphic3d_RenderingParams renderingParams;
        Graphic3d_TypeOfShadingModel shadingModel = Graphic3d_TypeOfShadingModel.Graphic3d_TOSM_VERTEX;
        Quantity_Color background = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_BLACK);
        readonly List<Graphic3d_ClipPlane> clipPlanes = new List<Graphic3d_ClipPlane>();
        double zSize;
        bool immediateUpdate = true;
        double[] axisPnt = { 0, 0, 0 }, axisDir = { 0, 0, 1 };
        int zoomX, zoomY;

        internal V3d_View(V3d_Viewer viewer)
        {
            this.viewer = viewer;
            renderingParams = viewer.DefaultRenderingParams();
            defaultCam = new Graphic3d_Camera(cam);
        }

        public Graphic3d_Camera Camera() => cam;
        public void SetCamera(Graphic3d_Camera c) => cam.Copy(c);
        public V3d_TypeOfView Type() => cam.IsOrthographic() ? V3d_TypeOfView.V3d_ORTHOGRAPHIC : V3d_TypeOfView.V3d_PERSPECTIVE;
        /// <summary>
        /// Returns a new object on each call, while OCCT returns the same view object every time,
        /// so reference comparisons between results differ.
        /// </summary>
        public Graphic3d_CView View() => new Graphic3d_CView(viewer);
        public V3d_Viewer Viewer() => viewer;
        public void SetWindow(WNT_Window w) => window = w;
        public WNT_Window Window() => window;
        public bool IfWindow() => window != null;
        /// <summary>
        /// Does nothing, while OCCT updates the view to the window's new size. Here pixel
        /// conversions read the window size afresh on each call instead.
        /// </summary>
        public void MustBeResized() { }
        /// <summary>
        /// Does nothing, while OCCT renders the view.
        /// </summary>
        public void Redraw() { }
        public void Remove() => viewer.StandIn_Views.Remove(this);
        public bool SetImmediateUpdate(bool on) { bool was = immediateUpdate; immediateUpdate = on; return was; }
        public Graphic3d_RenderingParams RenderingParams() => renderingParams.StandIn_Copy();
        public Graphic3d_RenderingParams ChangeRenderingParams() => renderingParams;
        public Graphic3d_TypeOfShadingModel ShadingModel() => shadingModel;
        public void SetShadingModel(Graphic3d_TypeOfShadingModel m) => shadingModel = m;
        public Quantity_Color BackgroundColor() => background;
        public void SetBackgroundColor(Quantity_Color c) => background = c;
        public void AddClipPlane(Graphic3d_ClipPlane p) => clipPlanes.Add(p);
        public void RemoveClipPlane(Graphic3d_ClipPlane p) => clipPlanes.Remove(p);
        public IList<Graphic3d_ClipPlane> ClipPlanes() => clipPlanes.AsReadOnly();
        public double ZSize() => zSize;
        public void SetZSize(double size) => zSize = size;

        // Camera position and orientation.
        static void Get(double[] v, ref double x, ref double y, ref double z) { x = v[0]; y = v[1]; z = v[2]; }
        public void Eye(ref double x, ref double y, ref double z) => Get(cam.Eye, ref x, ref y, ref z);
        public void At(ref double x, ref double y, ref double z) => Get(cam.Center, ref x, ref y, ref z);
        public void Up(ref double x, ref double y, ref double z) => Get(cam.Up, ref x, ref y, ref z);
        public void Proj(ref double x, ref double y, ref double z) => Get(StandIn_Vec.Unit(StandIn_Vec.Sub(cam.Eye, cam.Center)), ref x, ref y, ref z);
        public void SetEye(double x, double y, double z) => cam.Eye = new[] { x, y, z };
        public void SetAt(double x, double y, double z) => cam.Center = new[] { x, y, z };
        public void SetUp(double x, double y, double z) => cam.Up = StandIn_Vec.Unit(new[] { x, y, z });
        public void SetProj(double vx, double vy, double vz) =>
            cam.Eye = StandIn_Vec.Add(cam.Center, StandIn_Vec.Mul(StandIn_Vec.Unit(new[] { vx, vy, vz }), StandIn_Vec.Norm(StandIn_Vec.Sub(cam.Eye, cam.Center))));
        // The direction of an orientation is read from its name (V3d_XposYnegZpos = (1,-1,1)); up is Z, or Y for the Z views.
        public void SetProj(V3d_TypeOfOrientation o)
        {
            string n = o.ToString();
            double C(string a) => n.Contains(a + "pos") ? 1 : n.Contains(a + "neg") ? -1 : 0;
            SetProj(C("X"), C("Y"), C("Z"));
            cam.Up = o == V3d_TypeOfOrientation.V3d_Zpos ? new[] { 0.0, 1, 0 } : o == V3d_TypeOfOrientation.V3d_Zneg ? new[] { 0.0, -1, 0 } : new[] { 0.0, 0, 1 };
        }
        public double Scale() => cam.Scale;
        public void SetScale(double scale) => cam.Scale = scale;
        public void SetZoom(double coef) => cam.Scale *= coef;
        public void SetViewOrientationDefault() { double s = defaultCam.Scale; defaultCam.Copy(cam); defaultCam.Scale = s; }
        public void SetViewMappingDefault() => defaultCam.Scale = cam.Scale;
        /// <summary>
        /// The update flag is ignored, while OCCT redraws the view when it is set. FitAll below
        /// ignores it in the same way.
        /// </summary>
        public void Reset(bool update) => cam.Copy(defaultCam);

        // Screen axes of the camera: right, up, and the projection direction towards the eye.
        internal void StandIn_Axes(out double[] r, out double[] u, out double[] p)
        {
            p = StandIn_Vec.Unit(StandIn_Vec.Sub(cam.Eye, cam.Center));
            r = StandIn_Vec.Unit(StandIn_Vec.Cross(cam.Up, p));
            u = StandIn_Vec.Cross(p, r);
        }
        void WindowSize(out int w, out int h) { w = h = 0; window?.Size(ref w, ref h); }
        // The model point in the plane through the view centre that shows at pixel (xp, yp).
        internal double[] StandIn_PixelToModel(double xp, double yp)
        {
            WindowSize(out int w, out int h);
            StandIn_Axes(out var r, out var u, out _);
            return StandIn_Vec.Add(cam.Center, StandIn_Vec.Add(StandIn_Vec.Mul(r, (xp - w / 2.0) / cam.Scale), StandIn_Vec.Mul(u, (h / 2.0 - yp) / cam.Scale)));
        }
        public void Convert(int xp, int yp, ref double x, ref double y, ref double z) => Get(StandIn_PixelToModel(xp, yp), ref x, ref y, ref z);
        public double Convert(int vp) => vp / cam.Scale;
        public int Convert(double vv) => (int)(vv * cam.Scale);

        // Navigation moves the kept camera.
        void Move(double[] d) { cam.Eye = StandIn_Vec.Add(cam.Eye, d); cam.Center = StandIn_Vec.Add(cam.Center, d); }
        void RotateCam(double[] c, double[] axis, double angle)
        {
            cam.Eye = StandIn_Vec.Add(c, StandIn_Vec.Rot(StandIn_Vec.Sub(cam.Eye, c), axis, angle));
            cam.Center = StandIn_Vec.Add(c, StandIn_Vec.Rot(StandIn_Vec.Sub(cam.Center, c), axis, angle));
            cam.Up = StandIn_Vec.Rot(cam.Up, axis, angle);
        }
        // As OCCT: about the screen Z axis by az, then X by ay, then Y by -ax, all axes taken before turning.
        void TurnAbout(double[] c, double ax, double ay, double az)
        {
            StandIn_Axes(out var r, out var u, out var p);
            RotateCam(c, p, az); RotateCam(c, r, ay); RotateCam(c, u, -ax);
        }
        public void FitAll(double margin, bool update)
        {
            var box = viewer.StandIn_DisplayedBox();
            if (box.IsVoid()) return;
            var lo = box.CornerMin(); var hi = box.CornerMax();
            Move(StandIn_Vec.Sub(new[] { (lo.X() + hi.X()) / 2, (lo.Y() + hi.Y()) / 2, (lo.Z() + hi.Z()) / 2 }, cam.Center));
            WindowSize(out int w, out int h);
            double d = lo.Distance(hi);
            // The whole box diagonal is fitted to the smaller window side, so a box with a 10-unit
            // diagonal in an 800x600 window with margin 0.01 gives scale 600*0.99/10 = 59.4. OCCT
            // fits the box's projected extent and the depth range as well.
            if (w > 0 && h > 0 && d > 0) cam.Scale = Math.Min(w, h) * (1 - margin) / d;
        }
        public void WindowFitAll(int xmin, int ymin, int xmax, int ymax)
        {
            WindowSize(out int w, out int h);
            Move(StandIn_Vec.Sub(StandIn_PixelToModel((xmin + xmax) / 2.0, (ymin + ymax) / 2.0), cam.Center));
            int dx = Math.Abs(xmax - xmin), dy = Math.Abs(ymax - ymin);
            if (dx > 0 && dy > 0 && w > 0 && h > 0) cam.Scale *= Math.Min((double)w / dx, (double)h / dy);
        }
        public void Place(int x, int y, double zoomFactor)
        {
            Move(StandIn_Vec.Sub(StandIn_PixelToModel(x, y), cam.Center));
            cam.Scale = zoomFactor;
        }
        public void Pan(int dx, int dy)
        {
            StandIn_Axes(out var r, out var u, out _);
            Move(StandIn_Vec.Mul(StandIn_Vec.Add(StandIn_Vec.Mul(r, dx), StandIn_Vec.Mul(u, dy)), -1 / cam.Scale));
        }
        public void StartZoomAtPoint(int x, int y) { zoomX = x; zoomY = y; }
        // As OCCT: (dx + dy) / 100 + 1 zooms in for a positive drag, its inverse out; the start point stays put.
        public void ZoomAtPoint(int x1, int y1, int x2, int y2)
        {
            double d = (x2 - x1) + (y2 - y1), z = Math.Abs(d) / 100 + 1;
            if (d < 0) z = 1 / z;
            Move(StandIn_Vec.Mul(StandIn_Vec.Sub(StandIn_PixelToModel(zoomX, zoomY), cam.Center), 1 - 1 / z));
            cam.Scale *= z;
        }
        public void Rotate(double ax, double ay, double az, double x, double y, double z, bool start)
        {
            if (start || startCam == null) startCam = new Graphic3d_Camera(cam);
            cam.Copy(startCam);
            TurnAbout(new[] { x, y, z }, ax, ay, az);
        }
        public void SetAxis(double x, double y, double z, double vx, double vy, double vz)
        {
            axisPnt = new[] { x, y, z };
            axisDir = StandIn_Vec.Unit(new[] { vx, vy, vz });
        }
        public void Rotate(double angle) => RotateCam(axisPnt, axisDir, angle);
        public void Turn(V3d_TypeOfAxe axe, double angle) =>
            TurnAbout(cam.Eye, axe == V3d_TypeOfAxe.V3d_X ? angle : 0, axe == V3d_TypeOfAxe.V3d_Y ? angle : 0, axe == V3d_TypeOfAxe.V3d_Z ? angle : 0);

        // Pictures: nothing is drawn, so an image is the background colour at the asked size.
        byte[] BackgroundBytes() => new[] { background.Red(), background.Green(), background.Blue() }
            .Select(v => (byte)Math.Round(Math.Max(0, Math.Min(1, v)) * 255)).ToArray();
        public bool ToPixMap(Image_PixMap image, int width, int height, Graphic3d_BufferType type)
        {
            if (image == null || width <= 0 || height <= 0) return false;
            var rgb = BackgroundBytes();
            image.StandIn_Init(width, height, type == Graphic3d_BufferType.Graphic3d_BT_RGB ? rgb
                : type == Graphic3d_BufferType.Graphic3d_BT_RGBA ? new[] { rgb[0], rgb[1], rgb[2], (byte)255 } : new byte[4]);
            return true;
        }
        public bool Dump(string path)
        {
            WindowSize(out int w, out int h);
            var ext = Path.GetExtension(path ?? "").ToLowerInvariant();
            var format = ext == ".png" ? ImageFormat.Png : ext == ".bmp" ? ImageFormat.Bmp : ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg
                : ext == ".gif" ? ImageFormat.Gif : ext == ".tif" || ext == ".tiff" ? ImageFormat.Tiff : null;
            if (w <= 0 || h <= 0 || format == null) return false;
            var rgb = BackgroundBytes();
            try
            {
                using (var bmp = new Bitmap(w, h))
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]));
                    bmp.Save(path, format);
                }
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
