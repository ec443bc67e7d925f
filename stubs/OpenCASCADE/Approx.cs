// Stand-in for OpenCASCADE's Approx package (.NET binding): the parametrization enumeration, in
// OCCT's order, which lines up with TelneVex's ParametrizationType (ChordLength, Centripetal, IsoParametric).
namespace Approx
{
    public enum Approx_ParametrizationType { Approx_ChordLength, Approx_Centripetal, Approx_IsoParametric }
}
