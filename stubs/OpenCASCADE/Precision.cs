// Stand-in for OpenCASCADE's Precision package (.NET binding): the kernel's fixed tolerances,
// with OCCT's values.
namespace Precision
{
    public static partial class Precision
    {
        public static double Angular() => 1e-12;
        public static double Confusion() => 1e-7;
        public static double SquareConfusion() => 1e-14;
        public static double Intersection() => Confusion() * 0.01;
        public static double Approximation() => Confusion() * 10;
        public static double PConfusion() => Confusion() * 0.01;
        public static double Infinite() => 2e100;
        public static bool IsInfinite(double r) => System.Math.Abs(r) >= 0.5 * Infinite();
    }
}
