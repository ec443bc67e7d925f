// Stand-in for OpenCASCADE's Aspect package (.NET binding): the display connection only; nothing is opened.
using Standard;

namespace Aspect
{
    public partial class Aspect_DisplayConnection : Standard_Transient
    {
        public Aspect_DisplayConnection() { }
    }
}
