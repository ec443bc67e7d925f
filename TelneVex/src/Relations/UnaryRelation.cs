namespace TelneVex.Relations
{
    /// <summary>
    /// Unary relations only have one input.
    /// </summary>
    public abstract class UnaryRelation : IRelation
    {
      public abstract bool Value
      {get;}

      public IRelation Input
      {
        get;
        set;
      }
      
      /// <summary>
      /// Forwards to the single input, which must be set before this call.
      /// </summary>
      public void SetVariable(int index, object @var)
      {
        Input.SetVariable(index, @var);
      }
    }
}
