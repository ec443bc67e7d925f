/*
 * Lists the two values, Grad and Tree, that select an algorithm variant.
 */
namespace TelneVex
{
    public enum ExtAlgo { Grad, Tree }

}
