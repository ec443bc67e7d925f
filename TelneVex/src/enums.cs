using System;

namespace TelneVex
{
    /// <summary>An enum represents the unit of length.</summary>
    public enum LengthUnit
    {
        Meter = 0,
        /// <summary>
        /// Millimeter takes the implicit value 1.
        /// </summary>
        Millimeter
    }
    /// <summary>An enum represents the display mode.</summary>
    public enum MeshDisplayMode
    {
        WireFrame = 0x01,
        Shading = 0x02,
        /// <summary>
        /// Shrink and OCCMask both equal 0x03, so the two names cannot be told apart at run time
        /// and either one tests as both WireFrame and Shading.
        /// </summary>
        Shrink = WireFrame | Shading,
        OCCMask = WireFrame | Shading,
        /// <summary>
        /// Values from here on are single bits, so modes can be combined with bitwise OR and tested
        /// with AND.
        /// </summary>
        VectorDataPrs = 0x4,
        NodalColorDataPrs = 0x8,
        ElementalColorDataPrs = 0x10,
        TextDataPrs = 0x20,
        EntitiesWithData = 0x40,
        DeformedPrsWireFrame = 0x80,
        DeformedPrsShading = 0x100,
        /// <summary>
        /// DeformedPrsShrink and DeformedMask share the value 0x180 in the same way as Shrink and
        /// OCCMask.
        /// </summary>
        DeformedPrsShrink = DeformedPrsWireFrame | DeformedPrsShading,
        DeformedMask = DeformedPrsWireFrame | DeformedPrsShading,
        SelectionPrs = 0x200,
        HilightPrs = 0x400,
        User = 0x800
    }
    /// <summary>An enum represents the material type.</summary>
    public enum NameOfMaterial
    {
        /// <summary>
        /// Each material takes its value from its position (BRASS 0 to MIXED 25), so inserting or
        /// reordering names changes every value after it.
        /// </summary>
        BRASS = 0,
        BRONZE,
        COPPER,
        GOLD,
        PEWTER,
        PLASTER,
        PLASTIC,
        SILVER,
        STEEL,
        STONE,
        SHINY_PLASTIC,
        SATIN,
        METALIZED,
        NEON_GNC,
        CHROME,
        ALUMINIUM,
        OBSIDIAN,
        NEON_PHC,
        JADE,
        CHARCOAL,
        WATER,
        GLASS,
        DIAMOND,
        TRANSPARENT,
        DEFAULT,
        MIXED
    }
    /// <summary>An enum represents the axis direction.</summary>
    public enum NormalDirection
    {
        AxisX = 0,
        AxisY = 1,
        AxisZ = 2
    }
    /// <summary>An enum represents the orientation of the shape. Notice that it is not well defined for a wire or a vertex. For those purposes, consider using translations, rotations and mirroring of shapes. Use the explorer to get the orientation of subshapes.</summary>
    public enum Orientation
    {
        /// <summary>
        /// UNDEFINED is the only negative member, which leaves 0 to 3 free for the defined
        /// orientations.
        /// </summary>
        UNDEFINED = -1,
        FORWARD = 0,
        REVERSED = 1,
        INTERNAL = 2,
        EXTERNAL = 3
    }
    /// <summary>An enum represents the parametrization type of curves passing through the points.</summary>
    public enum ParametrizationType
    {
        ChordLength = 0,
        Centripetal = 1,
        IsoParametric = 2
    }
    /// <summary>Notifies that a ring of points has changed.</summary>
    public delegate void RingEventHandler();
    /// <summary>An enum represents the shading model.</summary>
    public enum ShadingModel
    {
        COLOR = 0,
        FLAT = 1,
        GOURAUD = 2,
        PHONG = 3
    }
    /// <summary>
    /// <para>An enum represents the type of topological shape.</para>
    /// <para>
    /// - COMPOUND <br/>
    /// - COMPSOLID <br/>
    /// - SOLID <br/>
    /// - SHELL <br/>
    /// - FACE <br/>
    /// - WIRE <br/>
    /// - EDGE <br/>
    /// - VERTEX <br/>
    /// - SHAPE
    /// </para>
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// The shape kinds run from the most composite (0) to the simplest (7), and SHAPE (8) comes
        /// after them, so the numeric order follows containment.
        /// </summary>
        COMPOUND = 0,
        COMPSOLID = 1,
        SOLID = 2,
        SHELL = 3,
        FACE = 4,
        WIRE = 5,
        EDGE = 6,
        VERTEX = 7,
        SHAPE = 8
    }
    /// <summary>An enum represents the type of contact.</summary>
    public enum TypeOfContact
    {
        /// <summary>
        /// The members carry implicit values 0 to 2 in the order listed.
        /// </summary>
        NoContact,
        Contact,
        ContactOnBorder
    }
    /// <summary>An enum represents the visibility state.</summary>
    public enum VisibilityState
    {
        Visible,
        Invisible,
        MixedVisibility
    }
    /// <summary>Notifies that welcome has changed.</summary>
    public delegate void WelcomeEventHandler(String s);
}
