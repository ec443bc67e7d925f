// Stand-in for OpenCASCADE's Extrema package (.NET binding): the algorithm choice enumeration.
namespace Extrema
{
    public enum Extrema_ExtAlgo { Extrema_ExtAlgo_Grad, Extrema_ExtAlgo_Tree }
}
