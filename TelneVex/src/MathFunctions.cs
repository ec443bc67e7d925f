/*
 * Small numeric helpers for finiteness testing, linear interpolation and clamping.
 */
namespace TelneVex
{
    using System;
    using System.Linq;

    static class MathFunctions
    {
        public static bool IsValidDouble(this double d)
        {
            return !(double.IsNaN(d) || double.IsInfinity(d));
        }

        public static double LinPol(double rel, double low, double high)
        {
            // rel 0 gives low and rel 1 gives high; for example rel 0.25, low 2, high 6 gives 3.
            return (1.0 - rel) * low + high * rel;
        }

        public static double Clamp(double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
