/*
 * Defines three filling styles, numbered 0 to 2 in declaration order.
 */
using System.Windows.Forms;

namespace TelneVex
{
    public enum FillingStyle {StretchStyle, CoonsStyle, CurvedStyle};
}
