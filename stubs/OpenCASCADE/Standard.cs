// Stand-in for OpenCASCADE's Standard package (.NET binding): the common base of the
// stand-in's classes. Nothing of the real kernel is rebuilt here.
using System;

namespace Standard
{
    /// <summary>Base of every stand-in class: a disposable handle that is never null once made.</summary>
    public class Standard_Transient : IDisposable
    {
        public Standard_Transient() { }

        /// <summary>A handle made by the stand-in always holds its object.</summary>
        public virtual bool IsNull() { return false; }

        public virtual void Dispose() { }
    }
}
