/*
 * Holds the display settings of one object as plain fields: visibility, color, material,
 * transparency, display mode and mesh precision. The defaults are visible, the default material,
 * shaded mode, zero transparency and precision 1. Color stays unset until it is assigned, and the
 * two RGB helpers convert between integer channels from 0 to 255 and OCC's components from 0 to 1.
 */
using occViz = V3d;
using occQty = Quantity;
using occAIS = AIS;

namespace TelneVex
{
    public class Obj3DDisplayProperties
    {
        private bool visible = true;
        private occQty.Quantity_Color color;
        private NameOfMaterial material = NameOfMaterial.DEFAULT;
        private double transparency;
        private DisplayMode displayMode = DisplayMode.Shaded;
        private double meshPrecision = 1; // Describes the deflection precision

        #region Methods

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        internal occQty.Quantity_Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public NameOfMaterial Material
        {
            get
            {
                return material;
            }
            set
            {
                material = value;
            }
        }

        public double  Transparency
        {
            get
            {
                return transparency;
            }
            set
            {
                transparency = value;
            }
        }

        public DisplayMode DisplayMode
        {
            get
            {
                return displayMode;
            }
            set
            {
                displayMode = value;
            }
        }

        public double MeshPrecision
        {
            get { return meshPrecision; }
            set { meshPrecision = value; }
        }

        #endregion Methods

        public void SetRGBColor(int r, int g, int b)
        {
            // Each channel is divided by 255, so 255 becomes 1.0 and 51 becomes 0.2.
            this.Color = new occQty.Quantity_Color(r / 255.0, g / 255.0, b / 255.0, occQty.Quantity_TypeOfColor.Quantity_TOC_RGB);
        }

        public bool GetRGBColor(ref int r, ref int g, ref int b)
        {
            // Without a color, the ref arguments keep their values and false is returned. The cast
            // truncates, so a component of 0.5 gives 127, not 128.
            if (color != null)
            {
                r = (int)(color.Red() * 255.0);
                g = (int)(color.Green() * 255.0);
                b = (int)(color.Blue() * 255.0);
                return true;
            }
            return false;
        }
    }
}
