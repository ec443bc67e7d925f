/*
 * Holds shared constants: a prefix string for debug messages and a table that maps each
 * axis-aligned view orientation to the opposite one on the same axis.
 */
using System.Collections.Generic;
using V3d;

namespace TelneVex
{
  /// <summary>
  /// Constants.
  /// </summary>
  public class Constants
  {
    //debug
    /// <summary>
    /// coDeb.
    /// </summary>
    public const string coDeb = "DEBUG: ";

    /// <summary>
    /// Each pair is listed in both directions, so mapping twice returns the start value. An
    /// orientation missing from these six keys throws KeyNotFoundException when indexed.
    /// </summary>
    internal static Dictionary<V3d_TypeOfOrientation, V3d_TypeOfOrientation> coOppositeOrients = new Dictionary<V3d_TypeOfOrientation, V3d_TypeOfOrientation>
    {
      { V3d_TypeOfOrientation.V3d_Xpos, V3d_TypeOfOrientation.V3d_Xneg },
      { V3d_TypeOfOrientation.V3d_Xneg, V3d_TypeOfOrientation.V3d_Xpos },
      { V3d_TypeOfOrientation.V3d_Ypos, V3d_TypeOfOrientation.V3d_Yneg },
      { V3d_TypeOfOrientation.V3d_Yneg, V3d_TypeOfOrientation.V3d_Ypos },
      { V3d_TypeOfOrientation.V3d_Zpos, V3d_TypeOfOrientation.V3d_Zneg },
      { V3d_TypeOfOrientation.V3d_Zneg, V3d_TypeOfOrientation.V3d_Zpos }
    };
  }
}
