namespace TelneVex
{
    /// <summary> Anonymous state of an object and its components. </summary>
    public enum AnonymousState
    {
        /// <summary>
        /// SelfAndComponents combines SelfOnly and ComponentsOnly.
        /// </summary>
        None,
        SelfOnly,
        ComponentsOnly,
        SelfAndComponents,
    }

    /// <summary> X-axis: Position, Y-axis: Tangent, Z-axis Torsion
    /// Continuity - Continuity conditions, in order of increasing continuity. </summary>
    public enum Continuity
    {
        /// <summary> The continuity of the shape when two parts share an end point </summary>
        C0,

        /// <summary> Means that there is a connection is G1 when the first derivatives are proportional at the common point </summary>
        G1,

        /// <summary> Means that there is a connection is C1 when the first derivatives are equal at the common point </summary>
        C1,

        /// <summary> Means that there is a connection is G2 when the first and second derivatives are proportional at the common point </summary>
        G2,

        /// <summary> Means that there is a connection is C2 when the first and second derivatives are equal at the common point </summary>
        C2,

        /// <summary> Means that there is a connection is C3 when the first, second and third derivatives are equal at the common point </summary>
        C3,

        /// <summary> Means that there is a connection is CN when the connection is GK or CK </summary>
        CN,
    }

    /// <summary> Mode to change the visibility of displayed objects/obstacles. </summary>
    public enum DisplayMode
    {
        /// <summary>
        /// Undefined marks a mode that is not set.
        /// </summary>
        Wireframe,
        Shaded,
        ShadedAndWireframe,
        Undefined,
    }

    /// <summary> Only four values are supported in OCC. Low - NbIsosU = 5, NbIsosV = 5, Deflection = 1.5; 
    /// Medium - NbIsosU = 10, NbIsosV = 10, Deflection = 0.7; 
    /// High (highest, default) - NbIsosU = 12, NbIsosV = 16, Deflection = 0.2. </summary>
    public enum DisplayQuality
    {
        /// <summary>
        /// The values are listed in increasing quality, and High is the default.
        /// </summary>
        Low,
        Medium,
        High,
    }
}
