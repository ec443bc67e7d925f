// Stand-in for OpenCASCADE's IMeshTools package (.NET binding): the meshing parameters, held as
// given (OCCT's defaults).
using Standard;

namespace IMeshTools
{
    public partial class IMeshTools_Parameters : Standard_Transient
    {
        public double Angle { get; set; } = 0.5;
        public double Deflection { get; set; } = 0.001;
        public double AngleInterior { get; set; } = -1;
        public double DeflectionInterior { get; set; } = -1;
        public double MinSize { get; set; } = -1;
        public bool InParallel { get; set; }
        public bool Relative { get; set; }
        public bool InternalVerticesMode { get; set; } = true;
        public bool ControlSurfaceDeflection { get; set; } = true;
        public bool CleanModel { get; set; } = true;
        public bool AdjustMinSize { get; set; }

        public IMeshTools_Parameters() { }
        /// <summary>Binding convention: a copy of the parameters.</summary>
        public IMeshTools_Parameters MakeCopy() => (IMeshTools_Parameters)MemberwiseClone();
    }
}
