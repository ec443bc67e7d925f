/*
 * Defines an Obj3D group that must stay nameless: the named constructor always throws, and setting
 * visibility on the group itself does nothing.
 */
namespace TelneVex
{
    public class Obj3D_AnonymousGroup : Obj3D
    {
        public Obj3D_AnonymousGroup() { }

        public Obj3D_AnonymousGroup(string name, string shortName)
        {
            throw new System.Exception("Tried to create an Obj3D_AnonymousGroup with a name, but anonymous groups are not allowd to have a name.");
        }

        protected override void SetVisibleOfThis(bool visible, bool performNow)
        {
        }
    }
}
