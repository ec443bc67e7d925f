// Stand-in for OpenCASCADE's Graphic3d package (.NET binding): cameras, aspects, materials and rendering
// parameters keep the values they are given and hand them back; nothing is rendered.
using Bnd;
using Font;
using gp;
using Quantity;
using Standard;
using TCollection;
using V3d;

namespace Graphic3d
{
    public enum Graphic3d_BufferType { Graphic3d_BT_RGB, Graphic3d_BT_RGBA, Graphic3d_BT_Depth, Graphic3d_BT_RGB_RayTraceHdrLeft }
    public enum Graphic3d_RenderTransparentMethod { Graphic3d_RTM_BLEND_UNORDERED, Graphic3d_RTM_BLEND_OIT }
    public enum Graphic3d_TransModeFlags
    {
        Graphic3d_TMF_None = 0x0000, Graphic3d_TMF_ZoomPers = 0x0002, Graphic3d_TMF_RotatePers = 0x0008,
        Graphic3d_TMF_TriedronPers = 0x0020, Graphic3d_TMF_2d = 0x0040, Graphic3d_TMF_ZoomRotatePers = 0x000A
    }
    // Values line up with TelneVex.ShadingModel (COLOR 0, FLAT 1, GOURAUD 2, PHONG 3).
    public enum Graphic3d_TypeOfShadingModel
    {
        Graphic3d_TOSM_DEFAULT = -1, Graphic3d_TOSM_UNLIT = 0, Graphic3d_TOSM_FACET, Graphic3d_TOSM_VERTEX, Graphic3d_TOSM_FRAGMENT,
        Graphic3d_TOSM_NONE = 0, Graphic3d_TOSM_FLAT = 1, Graphic3d_TOSM_GOURAUD = 2, Graphic3d_TOSM_PHONG = 3
    }
    // Values line up with TelneVex.NameOfMaterial (BRASS 0 ... DEFAULT 24, MIXED 25 = UserDefined).
    public enum Graphic3d_NameOfMaterial
    {
        Graphic3d_NOM_BRASS, Graphic3d_NOM_BRONZE, Graphic3d_NOM_COPPER, Graphic3d_NOM_GOLD, Graphic3d_NOM_PEWTER,
        Graphic3d_NOM_PLASTER, Graphic3d_NOM_PLASTIC, Graphic3d_NOM_SILVER, Graphic3d_NOM_STEEL, Graphic3d_NOM_STONE,
        Graphic3d_NOM_SHINY_PLASTIC, Graphic3d_NOM_SATIN, Graphic3d_NOM_METALIZED, Graphic3d_NOM_NEON_GNC, Graphic3d_NOM_CHROME,
        Graphic3d_NOM_ALUMINIUM, Graphic3d_NOM_OBSIDIAN, Graphic3d_NOM_NEON_PHC, Graphic3d_NOM_JADE, Graphic3d_NOM_CHARCOAL,
        Graphic3d_NOM_WATER, Graphic3d_NOM_GLASS, Graphic3d_NOM_DIAMOND, Graphic3d_NOM_TRANSPARENT, Graphic3d_NOM_DEFAULT,
        Graphic3d_NOM_UserDefined
    }
    public enum Graphic3d_ZLayerId
    {
        Graphic3d_ZLayerId_UNKNOWN = -1, Graphic3d_ZLayerId_Default = 0, Graphic3d_ZLayerId_Top = -2,
        Graphic3d_ZLayerId_Topmost = -3, Graphic3d_ZLayerId_TopOSD = -4, Graphic3d_ZLayerId_BotOSD = -5
    }

    public partial class Graphic3d_GraphicDriver : Standard_Transient { }

    public partial class Graphic3d_AspectFillArea3d : Standard_Transient
    {
        Quantity_Color edgeColor = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
        bool edgeOn;
        public Quantity_Color EdgeColor() => edgeColor;
        public void SetEdgeColor(Quantity_Color c) => edgeColor = c;
        public bool ToDrawEdges() => edgeOn;
        public void SetEdgeOn() => edgeOn = true;
        public void SetEdgeOff() => edgeOn = false;
    }

    public partial class Graphic3d_AspectText3d : Standard_Transient
    {
        TCollection_AsciiString font = new TCollection_AsciiString("Courier");
        Font_FontAspect aspect = Font_FontAspect.Font_FontAspect_Regular;
        public TCollection_AsciiString Font() => font;
        public void SetFont(TCollection_AsciiString f) => font = f;
        public Font_FontAspect TextFontAspect() => aspect;
        public void SetTextFontAspect(Font_FontAspect a) => aspect = a;
    }

    // The camera of a V3d_View: eye, centre, up, the view scale (pixels per model unit) and projection.
    public partial class Graphic3d_Camera : Standard_Transient
    {
        public enum Projection { Projection_Orthographic, Projection_Perspective, Projection_Stereo, Projection_MonoLeftEye, Projection_MonoRightEye }
        internal double[] Eye = { 0, 0, -1500 }, Center = { 0, 0, 0 }, Up = { 0, 1, 0 };
        internal double Scale = 1;
        Projection proj = Projection.Projection_Orthographic;
        public Graphic3d_Camera() { }
        public Graphic3d_Camera(Graphic3d_Camera other) => Copy(other);
        public void Copy(Graphic3d_Camera o)
        {
            Eye = (double[])o.Eye.Clone(); Center = (double[])o.Center.Clone(); Up = (double[])o.Up.Clone();
            Scale = o.Scale; proj = o.proj;
        }
        public Projection ProjectionType() => proj;
        public void SetProjectionType(Projection p) => proj = p;
        public bool IsOrthographic() => proj == Projection.Projection_Orthographic;
    }

    // The graphic side of a V3d_View: its MinMaxValues is the bounding box of the shapes displayed in the viewer.
    public partial class Graphic3d_CView : Standard_Transient
    {
        readonly V3d_Viewer viewer;
        internal Graphic3d_CView(V3d_Viewer viewer) => this.viewer = viewer;
        public Bnd_Box MinMaxValues() => viewer.StandIn_DisplayedBox();
    }

    public partial class Graphic3d_ClipPlane : Standard_Transient
    {
        bool on = true;
        gp_Pln plane;
        /// <summary>
        /// The plane is left unset here, whereas the library's default clip plane starts with the
        /// equation 0, 0, 1, 0, which is the plane z = 0.
        /// </summary>
        public Graphic3d_ClipPlane() { }
        public Graphic3d_ClipPlane(gp_Pln plane) => this.plane = plane;
        public void SetEquation(gp_Pln p) => plane = p;
        public gp_Pln ToPlane() => plane;
        public void SetOn(bool isOn) => on = isOn;
        public bool IsOn() => on;
    }

    public partial class Graphic3d_MaterialAspect : Standard_Transient
    {
        readonly Graphic3d_NameOfMaterial name;
        Quantity_Color diffuse = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE), specular = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
        float transparency, shininess;
        /// <summary>
        /// Only the name is stored; the colours stay white and the transparency and shininess stay
        /// 0 whatever the material, while the library loads the named material's own preset values.
        /// </summary>
        public Graphic3d_MaterialAspect(Graphic3d_NameOfMaterial name) => this.name = name;
        public Graphic3d_NameOfMaterial Name() => name;
        public Quantity_Color Color() => diffuse;
        public void SetColor(Quantity_Color c) => diffuse = c;
        public Quantity_Color DiffuseColor() => diffuse;
        public void SetDiffuseColor(Quantity_Color c) => diffuse = c;
        public Quantity_Color SpecularColor() => specular;
        public void SetSpecularColor(Quantity_Color c) => specular = c;
        public float Transparency() => transparency;
        public void SetTransparency(float t) => transparency = t;
        public float Shininess() => shininess;
        public void IncreaseShine(float delta) => shininess = System.Math.Max(0f, System.Math.Min(1f, shininess + shininess * delta));
    }

    public partial class Graphic3d_RenderingParams : Standard_Transient
    {
        public int NbMsaaSamples { get; set; }
        public Graphic3d_RenderTransparentMethod TransparencyMethod { get; set; }
        public Graphic3d_RenderingParams AsReference() => this;
        internal Graphic3d_RenderingParams StandIn_Copy() => (Graphic3d_RenderingParams)MemberwiseClone();
    }

    public partial class Graphic3d_TransformPers : Standard_Transient
    {
        readonly Graphic3d_TransModeFlags mode;
        gp_Pnt anchor = new gp_Pnt();
        Graphic3d_Vec2i offset = new Graphic3d_Vec2i(0);
        public Graphic3d_TransformPers(Graphic3d_TransModeFlags mode) => this.mode = mode;
        public static Graphic3d_TransformPers DownCast(Standard_Transient t) => t as Graphic3d_TransformPers;
        public Graphic3d_TransModeFlags Mode() => mode;
        public gp_Pnt AnchorPoint() => anchor;
        public void SetAnchorPoint(gp_Pnt p) => anchor = p;
        public Graphic3d_Vec2i Offset2d() => offset;
        public void SetOffset2d(Graphic3d_Vec2i o) => offset = o;
    }

    public partial class Graphic3d_Vec2i : Standard_Transient
    {
        readonly int vx, vy;
        public Graphic3d_Vec2i(int v) { vx = vy = v; }
        public Graphic3d_Vec2i(int x, int y) { vx = x; vy = y; }
        public int x() => vx;
        public int y() => vy;
    }
}
