namespace TelneVex.Relations
{
    /// <summary>
    /// Binary relations have exactly two inputs.
    /// </summary>
    public abstract class BinaryRelation : IRelation
    {
      public abstract bool Value
      {get;}

      public IRelation Input1
      {
        get;
        set;
      }

      /// <summary>
      /// Input 2
      /// </summary>
      public IRelation Input2
      {
        get;
        set;
      }
      
      /// <summary>
      /// Passes the variable to both inputs; both must be set before this call.
      /// </summary>
      public void SetVariable(int index, object @var)
      {
        Input1.SetVariable(index, @var);
        Input2.SetVariable(index, @var);
      }
    }
}
