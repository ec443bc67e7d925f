/*
 * True only when every input is true; an empty input list gives true, and evaluation stops at the
 * first false input.
 */
namespace TelneVex.Relations
{
    public class AndRelation : MultiRelation
    {
      public override bool Value
      {
        get
        {
          foreach (IRelation r in inputs)
          {
            if (!r.Value)
            {
              return false;
            }
          }
          return true;
        }
      }
    }
}
