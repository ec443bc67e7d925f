/*
 * Gives the negation of its single input's value.
 */
namespace TelneVex.Relations
{
    public class NotRelation : UnaryRelation
    {
        public override bool Value
        {
          get
          {
            return !Input.Value;
          }
        }
    }
}
