/*
 * Derives display-meshing parameters from a model size and a display quality. Deflection and
 * minimum size are absolute and scale with the size, deflection shrinks as the quality value
 * rises, and the angle limit is set per quality level.
 */
#region usings

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace TelneVex {
//---------------------------------------------------------------------------------------

[ComVisible(false)]
public class TriangulationParameters {
	internal IMeshTools.IMeshTools_Parameters Parameters { get; private set; }

	public double        SpecificSize   { get; private set; }
	public DisplayQuality DisplayQuality { get; private set; }

	public TriangulationParameters(double aSpecificSize, DisplayQuality aDisplayQuality) {
		SpecificSize   = aSpecificSize;
		DisplayQuality = aDisplayQuality;

		Parameters = new IMeshTools.IMeshTools_Parameters { Relative = false, InParallel = true };

		// The factor is e^(-1.7q) for quality value q; with q = 1 and size 100, the deflection is
		// 0.005 * 100 * 0.183, about 0.091.
		Parameters.Deflection = 0.005 * aSpecificSize * Math.Pow(1.0 / Math.Exp((int)DisplayQuality), 1.7);
		// Deflection and MinSize never fall below 1e-6, so a size of zero still gives positive
		// values; for size 100, MinSize is 0.008.
		Parameters.Deflection = Math.Max(0.000001, Parameters.Deflection);
		Parameters.MinSize    = Math.Max(0.000001, aSpecificSize * 0.00008);

		// Quality values other than these three keep the default angle of IMeshTools_Parameters.
		if (aDisplayQuality == DisplayQuality.Low) {
			Parameters.Angle = 0.2;
		} else if (aDisplayQuality == DisplayQuality.Medium) {
			Parameters.Angle = 0.17;
		} else if (aDisplayQuality == DisplayQuality.High) {
			Parameters.Angle = 0.15;
		}
	}

	public override string ToString() {
		return $"SpecificSize: {SpecificSize}, DisplayQuality: {DisplayQuality}, Deflection: {Parameters.Deflection}, Angle: {Parameters.Angle}, MinSize: {Parameters.MinSize}";
	}
	
}

}
