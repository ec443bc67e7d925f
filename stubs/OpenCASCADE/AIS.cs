// Stand-in for OpenCASCADE's AIS package (.NET binding): nothing is drawn. Interactive objects keep their
// colour, material, transparency, display mode, width, layer, location and highlight; the context keeps
// which objects are displayed, erased, selected or detected. Detection (MoveTo) finds the displayed,
// activated shape whose bounding box holds the pixel's model point on the two screen axes.
using System.Collections.Generic;
using System.Linq;
using Bnd;
using Geom;
using gp;
using Graphic3d;
using Prs3d;
using PrsMgr;
using Quantity;
using SelectMgr;
using Standard;
using TCollection;
using TopLoc;
using TopoDS;
using V3d;

namespace AIS
{
    public enum AIS_DisplayMode { AIS_WireFrame, AIS_Shaded }
    public enum AIS_StatusOfDetection { AIS_SOD_Error, AIS_SOD_Nothing, AIS_SOD_AllBad, AIS_SOD_Selected, AIS_SOD_OnlyOneDetected, AIS_SOD_OnlyOneGood, AIS_SOD_SeveralGood }

    public partial class AIS_InteractiveObject : Standard_Transient
    {
        Prs3d_Drawer attributes, dynamicHilight;
        Quantity_Color color;
        Graphic3d_MaterialAspect material;
        Graphic3d_TransformPers transformPers;
        double transparency, width;
        int displayMode, zLayer, refCount = 1;
        internal TopLoc_Location StandIn_Location;
        internal AIS_InteractiveContext StandIn_Context;
        internal PrsMgr_DisplayStatus StandIn_Status = PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_None;
        internal bool StandIn_Active;
        internal Prs3d_Drawer StandIn_Highlight;

        public Prs3d_Drawer Attributes() => attributes ?? (attributes = new Prs3d_Drawer());
        public Prs3d_Drawer DynamicHilightAttributes() => dynamicHilight ?? (dynamicHilight = new Prs3d_Drawer());
        public int GetRefCount() => refCount;
        public void IncrementRefCounter() => refCount++;
        public void DecrementRefCounter() => refCount--;
        /// <summary>
        /// Does nothing in this stub, while OCCT's Redisplay recomputes the object's presentations;
        /// here the setters take effect at once without it.
        /// </summary>
        public void Redisplay() { }
        public bool HasColor() => color != null;
        public virtual void SetColor(Quantity_Color c) => color = c;
        public virtual void UnsetColor() => color = null;
        public Graphic3d_MaterialAspect Material() => material;
        public virtual void SetMaterial(Graphic3d_MaterialAspect m) => material = m;
        public double Transparency() => transparency;
        public virtual void SetTransparency(double t) => transparency = t;
        public int DisplayMode() => displayMode;
        public void SetDisplayMode(int mode) => displayMode = mode;
        public double Width() => width;
        public virtual void SetWidth(double w) => width = w;
        public int ZLayer() => zLayer;
        public void SetZLayer(int layer) => zLayer = layer;
        public Graphic3d_TransformPers TransformPersistence() => transformPers;
        public virtual void SetTransformPersistence(Graphic3d_TransformPers p) => transformPers = p;
        public void SetLocalTransformation(gp_Trsf t) => StandIn_Location = new TopLoc_Location(t);
        public void ResetTransformation() => StandIn_Location = null;
        public bool HasTransformation() => StandIn_Location != null && !StandIn_Location.IsIdentity();
        // The shape that bounds this object on screen: none here; AIS_Shape gives its shape at its location.
        internal virtual TopoDS_Shape StandIn_PlacedShape() => null;
    }

    public partial class AIS_Shape : AIS_InteractiveObject
    {
        TopoDS_Shape shape;
        public AIS_Shape(TopoDS_Shape shape) => this.shape = shape;
        public TopoDS_Shape Shape() => shape;
        public void Set(TopoDS_Shape s) => shape = s;
        internal override TopoDS_Shape StandIn_PlacedShape() =>
            shape == null || shape.IsNull() ? null : StandIn_Location == null || StandIn_Location.IsIdentity() ? shape : shape.Moved(StandIn_Location);
    }

    public partial class AIS_Axis : AIS_InteractiveObject
    {
        readonly Geom_Line line;
        public AIS_Axis(Geom_Line line) => this.line = line;
        public Geom_Line Component() => line;
    }

    public partial class AIS_Point : AIS_InteractiveObject
    {
        readonly Geom_CartesianPoint point;
        public AIS_Point(Geom_CartesianPoint point) => this.point = point;
        public Geom_CartesianPoint Component() => point;
    }

    public partial class AIS_Trihedron : AIS_InteractiveObject
    {
        readonly Geom_Axis2Placement position;
        readonly Dictionary<Prs3d_DatumParts, Quantity_Color> partColors = new Dictionary<Prs3d_DatumParts, Quantity_Color>();
        Quantity_Color arrowColor, textColor;
        double size = 100;
        public AIS_Trihedron(Geom_Axis2Placement position) => this.position = position;
        public Geom_Axis2Placement Component() => position;
        public double Size() => size;
        public void SetSize(double s) => size = s;
        public Quantity_Color ArrowColor() => arrowColor;
        public void SetArrowColor(Quantity_Color c) => arrowColor = c;
        public Quantity_Color TextColor() => textColor;
        public void SetTextColor(Quantity_Color c) => textColor = c;
        public Quantity_Color DatumPartColor(Prs3d_DatumParts part) => partColors.TryGetValue(part, out var c) ? c : null;
        public void SetDatumPartColor(Prs3d_DatumParts part, Quantity_Color c) => partColors[part] = c;
    }

    public partial class AIS_ViewCube : AIS_InteractiveObject
    {
        readonly Dictionary<V3d_TypeOfOrientation, TCollection_AsciiString> labels = new Dictionary<V3d_TypeOfOrientation, TCollection_AsciiString>();
        bool yup;
        double size = 1, axesRadius = 1, axesConeRadius = 3, boxEdgeMinSize = 2, boxFacetExtension = 1, duration = 0.5;
        public AIS_ViewCube()
        {
            SetTransformPersistence(new Graphic3d_TransformPers(Graphic3d_TransModeFlags.Graphic3d_TMF_TriedronPers));
            SetYup(false);
        }
        // OCCT's side labels: Z-up puts FRONT on -Y and TOP on +Z; Y-up puts FRONT on +Z and TOP on +Y.
        public void SetYup(bool isYup)
        {
            yup = isYup;
            var o = new[] { V3d_TypeOfOrientation.V3d_Yneg, V3d_TypeOfOrientation.V3d_Ypos, V3d_TypeOfOrientation.V3d_Zpos, V3d_TypeOfOrientation.V3d_Zneg };
            if (isYup) o = new[] { V3d_TypeOfOrientation.V3d_Zpos, V3d_TypeOfOrientation.V3d_Zneg, V3d_TypeOfOrientation.V3d_Ypos, V3d_TypeOfOrientation.V3d_Yneg };
            var names = new[] { "FRONT", "BACK", "TOP", "BOTTOM" };
            for (int i = 0; i < 4; i++) labels[o[i]] = new TCollection_AsciiString(names[i]);
            labels[V3d_TypeOfOrientation.V3d_Xneg] = new TCollection_AsciiString("LEFT");
            labels[V3d_TypeOfOrientation.V3d_Xpos] = new TCollection_AsciiString("RIGHT");
        }
        public bool IsYup() => yup;
        public TCollection_AsciiString BoxSideLabel(V3d_TypeOfOrientation side) => labels.TryGetValue(side, out var l) ? l : new TCollection_AsciiString();
        public void SetBoxSideLabel(V3d_TypeOfOrientation side, TCollection_AsciiString label) => labels[side] = label;
        public double Size() => size;
        public void SetSize(double s) => size = s;
        public double AxesRadius() => axesRadius;
        public void SetAxesRadius(double r) => axesRadius = r;
        public double AxesConeRadius() => axesConeRadius;
        public void SetAxesConeRadius(double r) => axesConeRadius = r;
        public double BoxEdgeMinSize() => boxEdgeMinSize;
        public void SetBoxEdgeMinSize(double s) => boxEdgeMinSize = s;
        public double BoxFacetExtension() => boxFacetExtension;
        public void SetBoxFacetExtension(double e) => boxFacetExtension = e;
        public double Duration() => duration;
        public void SetDuration(double d) => duration = d;
        public double FontHeight() => Attributes().TextAspect().Height();
        public void SetFontHeight(double h) => Attributes().TextAspect().SetHeight(h);
        // Turns the views of the viewer the cube is displayed in to the clicked side (no animation).
        public void HandleClick(AIS_ViewCubeOwner owner)
        {
            if (owner == null || StandIn_Context == null) return;
            foreach (var v in StandIn_Context.CurrentViewer().StandIn_Views) v.SetProj(owner.MainOrientation());
        }
    }

    public partial class AIS_ViewCubeOwner : SelectMgr_EntityOwner
    {
        readonly V3d_TypeOfOrientation orientation;
        public AIS_ViewCubeOwner(AIS_ViewCube cube, V3d_TypeOfOrientation orientation) : base(cube) => this.orientation = orientation;
        public static AIS_ViewCubeOwner DownCast(SelectMgr_EntityOwner owner) => owner as AIS_ViewCubeOwner;
        public V3d_TypeOfOrientation MainOrientation() => orientation;
    }

    public partial class AIS_ListOfInteractive : Standard_Transient
    {
        internal readonly List<AIS_InteractiveObject> StandIn_Items = new List<AIS_InteractiveObject>();
        public AIS_ListOfInteractive() { }
        public int Size() => StandIn_Items.Count;
        public bool IsEmpty() => StandIn_Items.Count == 0;
        public void Append(AIS_InteractiveObject o) => StandIn_Items.Add(o);
    }

    public partial class AIS_InteractiveContext : Standard_Transient
    {
        readonly V3d_Viewer viewer;
        readonly List<AIS_InteractiveObject> objects = new List<AIS_InteractiveObject>(), selected = new List<AIS_InteractiveObject>();
        readonly Prs3d_Drawer defaultDrawer = new Prs3d_Drawer();
        readonly Prs3d_Drawer[] styles = Enumerable.Range(0, (int)Prs3d_TypeOfHighlight.Prs3d_TypeOfHighlight_NB).Select(_ => new Prs3d_Drawer()).ToArray();
        readonly SelectMgr_SelectionManager selectionManager = new SelectMgr_SelectionManager();
        AIS_InteractiveObject detected;
        SelectMgr_EntityOwner detectedOwner;
        int selectedIndex;

        public AIS_InteractiveContext(V3d_Viewer viewer) { this.viewer = viewer; viewer.StandIn_Contexts.Add(this); }
        public override void Dispose() => viewer.StandIn_Contexts.Remove(this);
        public V3d_Viewer CurrentViewer() => viewer;
        public void UpdateCurrentViewer() => viewer.Redraw();
        public Prs3d_Drawer DefaultDrawer() => defaultDrawer;
        public Prs3d_Drawer HighlightStyle() => HighlightStyle(Prs3d_TypeOfHighlight.Prs3d_TypeOfHighlight_Dynamic);
        public Prs3d_Drawer HighlightStyle(Prs3d_TypeOfHighlight type) => styles[(int)type];
        public SelectMgr_SelectionManager SelectionManager() => selectionManager;
        internal IEnumerable<AIS_InteractiveObject> StandIn_Displayed() => objects.Where(o => o.StandIn_Status == PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_Displayed);

        // Display status.
        public void Display(AIS_InteractiveObject o, bool update)
        {
            // The update flag is ignored here and in every other call of this context; in OCCT a
            // true value redraws the viewer.
            if (!objects.Contains(o)) objects.Add(o);
            o.StandIn_Context = this;
            o.StandIn_Status = PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_Displayed;
            o.StandIn_Active = true;
        }
        public void Erase(AIS_InteractiveObject o, bool update)
        {
            if (!objects.Contains(o)) return;
            o.StandIn_Status = PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_Erased;
            Forget(o);
        }
        public void Remove(AIS_InteractiveObject o, bool update)
        {
            if (!objects.Remove(o)) return;
            o.StandIn_Status = PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_None;
            o.StandIn_Context = null;
            Forget(o);
        }
        void Forget(AIS_InteractiveObject o)
        {
            o.StandIn_Highlight = null;
            selected.Remove(o);
            if (detected == o) ClearDetected(false);
        }
        public void RemoveAll(bool update) { foreach (var o in objects.ToList()) Remove(o, false); }
        public bool IsDisplayed(AIS_InteractiveObject o) => o != null && objects.Contains(o) && o.StandIn_Status == PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_Displayed;
        public PrsMgr_DisplayStatus DisplayStatus(AIS_InteractiveObject o) => objects.Contains(o) ? o.StandIn_Status : PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_None;
        public void ObjectsByDisplayStatus(PrsMgr_DisplayStatus status, AIS_ListOfInteractive list) { foreach (var o in objects.Where(o => o.StandIn_Status == status)) list.Append(o); }
        /// <summary>
        /// Empty in this stub; OCCT recomputes the object's presentations.
        /// </summary>
        public void RecomputePrsOnly(AIS_InteractiveObject o, bool update) { }

        // Selection activation: Activate(mode) activates every displayed object, as in OCCT.
        public void Activate(int mode) { foreach (var o in StandIn_Displayed()) o.StandIn_Active = true; }
        public void Deactivate(AIS_InteractiveObject o) { o.StandIn_Active = false; if (detected == o) ClearDetected(false); }

        // Attributes, passed on to the object.
        public void SetColor(AIS_InteractiveObject o, Quantity_Color c, bool update) => o.SetColor(c);
        public void UnsetColor(AIS_InteractiveObject o, bool update) => o.UnsetColor();
        public void SetMaterial(AIS_InteractiveObject o, Graphic3d_MaterialAspect m, bool update) => o.SetMaterial(m);
        public void SetTransparency(AIS_InteractiveObject o, double t, bool update) => o.SetTransparency(t);
        public void SetDisplayMode(AIS_InteractiveObject o, int mode, bool update) => o.SetDisplayMode(mode);
        public void SetWidth(AIS_InteractiveObject o, double w, bool update) => o.SetWidth(w);
        public void SetLocation(AIS_InteractiveObject o, TopLoc_Location loc) => o.StandIn_Location = loc;
        public TopLoc_Location Location(AIS_InteractiveObject o) => o.StandIn_Location ?? new TopLoc_Location();

        // Highlight.
        public void HilightWithColor(AIS_InteractiveObject o, Prs3d_Drawer style, bool update) => o.StandIn_Highlight = style;
        public void Unhilight(AIS_InteractiveObject o, bool update) => o.StandIn_Highlight = null;
        public bool IsHilighted(AIS_InteractiveObject o) => o.StandIn_Highlight != null;

        // Selection.
        public void AddOrRemoveSelected(AIS_InteractiveObject o, bool update) { if (!selected.Remove(o) && IsDisplayed(o)) selected.Add(o); }
        public void ClearSelected(bool update) => selected.Clear();
        public bool IsSelected(AIS_InteractiveObject o) => selected.Contains(o);
        public int NbSelected() => selected.Count;
        public void InitSelected() => selectedIndex = 0;
        public bool MoreSelected() => selectedIndex < selected.Count;
        public void NextSelected() => selectedIndex++;
        public AIS_InteractiveObject Current() => MoreSelected() ? selected[selectedIndex] : null;

        // Detection.
        public bool HasDetected() => detected != null;
        public AIS_InteractiveObject DetectedInteractive() => detected;
        public SelectMgr_EntityOwner DetectedOwner() => detectedOwner;
        public bool ClearDetected(bool update)
        {
            bool had = detected != null;
            detected = null; detectedOwner = null;
            selectionManager.Selector().StandIn_Picked.Clear();
            return had;
        }
        // The pixel's model point is tested against each displayed, activated shape's bounding box projected on
        // the screen axes (with OCCT's 2-pixel tolerance); the box nearest the eye wins, and the picked point is
        // the pixel's point moved onto that box's front.
        public AIS_StatusOfDetection MoveTo(int x, int y, V3d_View view, bool update)
        {
            // Unlike OCCT, MoveTo sets no dynamic highlight on the detected object, so IsHilighted
            // stays false for it unless HilightWithColor is called.
            ClearDetected(false);
            var pick = view.StandIn_PixelToModel(x, y);
            view.StandIn_Axes(out var r, out var u, out var p);
            double tol = view.Convert(2), best = double.NegativeInfinity;
            foreach (var o in StandIn_Displayed().Where(o => o.StandIn_Active).ToList())
            {
                if (!(o.StandIn_PlacedShape() is TopoDS_Shape s)) continue;
                var box = new Bnd_Box();
                BRepBndLib.BRepBndLib.Add(s, ref box, false);
                if (box.IsVoid()) continue;
                gp_Pnt lo = box.CornerMin(), hi = box.CornerMax();
                double r0 = double.MaxValue, r1 = double.MinValue, u0 = double.MaxValue, u1 = double.MinValue, front = double.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    var c = new[] { (i & 1) == 0 ? lo.X() : hi.X(), (i & 2) == 0 ? lo.Y() : hi.Y(), (i & 4) == 0 ? lo.Z() : hi.Z() };
                    double cr = StandIn_Vec.Dot(c, r), cu = StandIn_Vec.Dot(c, u);
                    r0 = System.Math.Min(r0, cr); r1 = System.Math.Max(r1, cr); u0 = System.Math.Min(u0, cu); u1 = System.Math.Max(u1, cu);
                    front = System.Math.Max(front, StandIn_Vec.Dot(c, p));
                }
                double pr = StandIn_Vec.Dot(pick, r), pu = StandIn_Vec.Dot(pick, u);
                if (pr < r0 - tol || pr > r1 + tol || pu < u0 - tol || pu > u1 + tol || front <= best) continue;
                best = front; detected = o;
            }
            if (detected == null) return AIS_StatusOfDetection.AIS_SOD_Nothing;
            var q = StandIn_Vec.Add(pick, StandIn_Vec.Mul(p, best - StandIn_Vec.Dot(pick, p)));
            selectionManager.Selector().StandIn_Picked.Add(new gp_Pnt(q[0], q[1], q[2]));
            detectedOwner = new SelectMgr_EntityOwner(detected);
            return AIS_StatusOfDetection.AIS_SOD_OnlyOneDetected;
        }
    }
}
