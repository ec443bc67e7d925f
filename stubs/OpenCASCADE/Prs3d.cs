// Stand-in for OpenCASCADE's Prs3d package (.NET binding): drawers and aspects keep the values they are
// given and hand them back; nothing is drawn.
using System.Collections.Generic;
using Graphic3d;
using Quantity;
using Standard;

namespace Prs3d
{
    public enum Prs3d_DatumParts
    {
        Prs3d_DP_ShadingTubeX, Prs3d_DP_ShadingTubeY, Prs3d_DP_ShadingTubeZ, Prs3d_DP_ShadingConeX, Prs3d_DP_ShadingConeY,
        Prs3d_DP_ShadingConeZ, Prs3d_DP_ShadingOriginSphere, Prs3d_DP_XAxis, Prs3d_DP_YAxis, Prs3d_DP_ZAxis,
        Prs3d_DP_XArrow, Prs3d_DP_YArrow, Prs3d_DP_ZArrow, Prs3d_DP_XOYAxis, Prs3d_DP_YOZAxis, Prs3d_DP_XOZAxis, Prs3d_DP_None
    }
    public enum Prs3d_TypeOfHighlight
    {
        Prs3d_TypeOfHighlight_None, Prs3d_TypeOfHighlight_Selected, Prs3d_TypeOfHighlight_Dynamic,
        Prs3d_TypeOfHighlight_LocalSelected, Prs3d_TypeOfHighlight_LocalDynamic, Prs3d_TypeOfHighlight_SubIntensity, Prs3d_TypeOfHighlight_NB
    }

    public partial class Prs3d_Drawer : Standard_Transient
    {
        Quantity_Color color = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
        int zLayer;
        bool autoTriangulation = true, ownDatumAspects;
        Prs3d_DatumAspect datum;
        Prs3d_IsoAspect uIso, vIso;
        Prs3d_PointAspect point;
        Prs3d_ShadingAspect shading;
        Prs3d_TextAspect text;
        public Prs3d_Drawer() { }
        public Quantity_Color Color() => color;
        public void SetColor(Quantity_Color c) => color = c;
        public int ZLayer() => zLayer;
        public void SetZLayer(int layer) => zLayer = layer;
        public bool IsAutoTriangulation() => autoTriangulation;
        public void SetAutoTriangulation(bool on) => autoTriangulation = on;
        public bool HasOwnDatumAspect() => ownDatumAspects;
        public void SetOwnDatumAspects() => ownDatumAspects = true;
        public Prs3d_DatumAspect DatumAspect() => datum ?? (datum = new Prs3d_DatumAspect());
        public Prs3d_IsoAspect UIsoAspect() => uIso ?? (uIso = new Prs3d_IsoAspect());
        public Prs3d_IsoAspect VIsoAspect() => vIso ?? (vIso = new Prs3d_IsoAspect());
        public Prs3d_PointAspect PointAspect() => point ?? (point = new Prs3d_PointAspect());
        public Prs3d_ShadingAspect ShadingAspect() => shading ?? (shading = new Prs3d_ShadingAspect());
        public Prs3d_TextAspect TextAspect() => text ?? (text = new Prs3d_TextAspect());
    }

    public partial class Prs3d_DatumAspect : Standard_Transient
    {
        readonly Dictionary<Prs3d_DatumParts, Prs3d_ShadingAspect> shading = new Dictionary<Prs3d_DatumParts, Prs3d_ShadingAspect>();
        readonly Dictionary<Prs3d_DatumParts, Prs3d_TextAspect> texts = new Dictionary<Prs3d_DatumParts, Prs3d_TextAspect>();
        readonly Prs3d_TextAspect text = new Prs3d_TextAspect();
        public Prs3d_ShadingAspect ShadingAspect(Prs3d_DatumParts part) => shading.TryGetValue(part, out var a) ? a : shading[part] = new Prs3d_ShadingAspect();
        public Prs3d_TextAspect TextAspect() => text;
        public Prs3d_TextAspect TextAspect(Prs3d_DatumParts part) => texts.TryGetValue(part, out var a) ? a : texts[part] = new Prs3d_TextAspect();
    }

    public partial class Prs3d_IsoAspect : Standard_Transient
    {
        int number = 1;
        public int Number() => number;
        public void SetNumber(int n) => number = n;
    }

    public partial class Prs3d_PointAspect : Standard_Transient
    {
        double scale = 1;
        public double Scale() => scale;
        public void SetScale(double s) => scale = s;
    }

    public partial class Prs3d_ShadingAspect : Standard_Transient
    {
        /// <summary>
        /// Color and transparency live in their own fields and never reach Aspect(), whereas OCCT
        /// sets them on, and reads them from, the fill-area aspect's material.
        /// </summary>
        readonly Graphic3d_AspectFillArea3d aspect = new Graphic3d_AspectFillArea3d();
        Quantity_Color color = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
        double transparency;
        public Graphic3d_AspectFillArea3d Aspect() => aspect;
        public Quantity_Color Color() => color;
        public void SetColor(Quantity_Color c) => color = c;
        public double Transparency() => transparency;
        public void SetTransparency(double t) => transparency = t;
    }

    public partial class Prs3d_TextAspect : Standard_Transient
    {
        /// <summary>
        /// Color is kept apart from Aspect() here, whereas OCCT's text aspect sets and reads the
        /// colour on its Graphic3d_AspectText3d.
        /// </summary>
        readonly Graphic3d_AspectText3d aspect = new Graphic3d_AspectText3d();
        Quantity_Color color = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE);
        double height = 16;
        public Graphic3d_AspectText3d Aspect() => aspect;
        public Quantity_Color Color() => color;
        public void SetColor(Quantity_Color c) => color = c;
        public double Height() => height;
        public void SetHeight(double h) => height = h;
    }
}
