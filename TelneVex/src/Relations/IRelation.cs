namespace TelneVex.Relations
{
    /// <summary>Provides access to a relation.</summary>
    public interface IRelation
    {
        /// <summary>Gets the relation.</summary>
        bool Value { get; }

        /// <summary>Defines the value of a variable of the relation with respect to its index.</summary>
        /// <remarks>The value is determined by index in the array that is used to set the relation via <see cref="RelationOfPoints.SetRelation" />.</remarks>
        void SetVariable(int index, object var);
    }
}
