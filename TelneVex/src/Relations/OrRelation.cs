/*
 * True as soon as any input is true, checking inputs in order; with no inputs the result is false.
 */
namespace TelneVex.Relations
{
    public class OrRelation : MultiRelation
    {
        public override bool Value
        {
            get
            {
                foreach( IRelation r in inputs)
                {
                  if (r.Value)
                  {
                    return true;
                  }
                }
                return false;
            }
        }
    }
}
