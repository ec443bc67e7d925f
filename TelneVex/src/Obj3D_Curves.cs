namespace TelneVex
{
  #region Curves
  
  /// <summary>
  /// Obj3D_Curves.
  /// </summary>
  public abstract class Obj3D_Curves : Obj3D_TypedList, INonTriangulated
  {
    /// <summary>
    /// DefaultName.
    /// </summary>
    protected override string DefaultName()
    {
      return "Curves";
    }

    /// <summary>
    /// AddComponent2.
    /// </summary>
    /// <param name="obj3D"></param>
    /// <param name="setParent"></param>
    public override void AddComponent2(Obj3D obj3D, bool setParent)
    {
      base.AddComponent2(obj3D, setParent);
      // Numbering applies only to owned children with a default name. obj3D is dereferenced here,
      // so a null that passed validation throws.
      if (setParent && obj3D.IsDefaultName())
      {
        AddCountAsNameIndex(obj3D);
      }
    }
  }

  #endregion
}
