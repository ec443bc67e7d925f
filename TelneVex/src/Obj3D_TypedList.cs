using System;

namespace TelneVex
{
  /// <summary>
  /// Obj3D_TypedList.
  /// </summary>
  public abstract class Obj3D_TypedList : Obj3D
  {
    /// <summary>
    /// determines whether the supplied object is "compatible" with this object to be added to.
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    protected abstract bool DoIsValidComponent(Obj3D o);

    /// <summary>
    /// AddComponent2.
    /// </summary>
    /// <param name="obj3D"></param>
    /// <param name="setParent"></param>
    public override void AddComponent2(Obj3D obj3D, bool setParent)
    {
      // Invalid objects are dropped silently, with no exception.
      DoWithValidityCheck(obj3D, () => AddValidComponent(obj3D, setParent));
    }

    /// <summary>
    /// InsertComponent.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="obj3D"></param>
    public override void InsertComponent(int index, Obj3D obj3D)
    {
      DoWithValidityCheck(obj3D, () => base.InsertComponent(index, obj3D));
    }

    /// <summary>
    /// DoWithValidityCheck.
    /// </summary>
    /// <param name="objToCheck"></param>
    /// <param name="action"></param>
    protected void DoWithValidityCheck(Obj3D objToCheck, Action action)
    {
      if (IsValidComponent(objToCheck)) action();
    }

    /// <summary>
    /// null always passes the check, so null reaches the base add or insert.
    /// </summary>
    private bool IsValidComponent(Obj3D o)
    {
      return (o == null || DoIsValidComponent(o));
    }

    /// <summary>
    /// AddValidComponent.
    /// </summary>
    /// <param name="o"></param>
    /// <param name="setParent"></param>
    protected void AddValidComponent(Obj3D o, bool setParent)
    {
      // Lets subclasses add without the check once they have validated the object themselves.
      base.AddComponent2(o, setParent);
    }
  }
}
