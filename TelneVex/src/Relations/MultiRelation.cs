/*
 * Base for relations with any number of inputs. Subclasses evaluate the inputs list, and
 * SetVariable passes the same index and value on to each input in order.
 */
using System.Collections.Generic;

namespace TelneVex.Relations
{
    public abstract class MultiRelation : IRelation
    {
      internal List<IRelation> inputs = new List<IRelation>();
      
      public abstract bool Value
      {get;}

      public void AddInput(IRelation r)
      {
        inputs.Add(r);
      }

      public void RemoveInput(IRelation r)
      {
        // Removes only the first occurrence of an input added more than once.
        inputs.Remove(r);
      }
      
      public void SetVariable(int index, object @var)
      {
        foreach (IRelation r in inputs)
        {
          r.SetVariable(index, @var);
        }
      }
    }
}
