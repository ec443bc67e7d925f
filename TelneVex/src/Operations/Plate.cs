/*
 * Wraps one OpenCASCADE plate solver to fit a field z(x, y) to point constraints on its value and
 * on its first and second partial derivatives, then to query the solved field. Constraints go in
 * through the Add methods, Compute solves the plate, and the Get methods evaluate it. All of these
 * steps share the single solver held in the field, so the order of calls matters.
 */
namespace TelneVex.Operations
{
    public class Plate
    {
        private readonly global::Plate.Plate_Plate _plate = new global::Plate.Plate_Plate();

        public void AddHeightConstraint(double x, double y, double height)
        {
            AddPointConstraint(x, y, height, 0, 0);
        }

        public void AddXSlopeConstraint(double x, double y, double slope)
        {
            AddPointConstraint(x, y, slope, 1, 0);
        }

        public void AddYSlopeConstraint(double x, double y, double slope)
        {
            AddPointConstraint(x, y, slope, 0, 1);
        }

        public void AddXCurvatureConstraint(double x, double y, double curvature)
        {
            AddPointConstraint(x, y, curvature, 2, 0);
        }

        public void AddYCurvatureConstraint(double x, double y, double curvature)
        {
            AddPointConstraint(x, y, curvature, 0, 2);
        }

        /// <summary>
        /// The ix and iy arguments are the derivative orders in x and y: (0,0) fixes the height and
        /// (2,0) the second x derivative. The target sits only in the Z component, with X and Y
        /// left at zero.
        /// </summary>
        private void AddPointConstraint(double x, double y, double value, int ix, int iy)
        {
            _plate.Load(new global::Plate.Plate_PinpointConstraint(new gp.gp_XY(x, y), new gp.gp_XYZ(0, 0, value), ix, iy));
        }

        public double GetHeight(double x, double y)
        {
            return GetValue(x, y, 0, 0);
        }

        public double GetXSlope(double x, double y)
        {
            return GetValue(x, y, 1, 0);
        }

        public double GetYSlope(double x, double y)
        {
            return GetValue(x, y, 0, 1);
        }

        public double GetXCurvature(double x, double y)
        {
            return GetValue(x, y, 2, 0);
        }

        public double GetYCurvature(double x, double y)
        {
            return GetValue(x, y, 0, 2);
        }

        /// <summary>
        /// Evaluates the (ix, iy) partial derivative of the solved plate at (x, y). Only the Z
        /// component is kept, which matches how the constraints store their value.
        /// </summary>
        private double GetValue(double x, double y, int ix, int iy)
        {
            return _plate.EvaluateDerivative(new gp.gp_XY(x, y), ix, iy).Z();
        }

        /// <summary>
        /// Run this after all constraints are loaded and before any Get call. It returns whether
        /// the solver reports success.
        /// </summary>
        public bool Compute(int order)
        {
            var klimit = 1.0; // minimisation of defavorable rank (see doc)
            _plate.SolveTI(order, klimit);
            return _plate.IsDone();
        }

        /// <summary>
        /// Writes the solver's x and y bounds into the four ref arguments.
        /// </summary>
        public void GetXYBox(ref double xmin, ref double xmax, ref double ymin, ref double ymax)
        {
            _plate.UVBox(ref xmin, ref xmax, ref ymin, ref ymax);
        }
    }
}
