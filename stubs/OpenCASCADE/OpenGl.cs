// Stand-in for OpenCASCADE's OpenGl package (.NET binding): a driver that keeps its options; no OpenGL is used.
using Aspect;
using Graphic3d;
using Standard;

namespace OpenGl
{
    public partial class OpenGl_Caps : Standard_Transient
    {
        public bool ffpEnable;
    }

    public partial class OpenGl_GraphicDriver : Graphic3d_GraphicDriver
    {
        readonly OpenGl_Caps caps = new OpenGl_Caps();
        public OpenGl_GraphicDriver(Aspect_DisplayConnection display) => Display = display;
        public Aspect_DisplayConnection Display { get; }
        public OpenGl_Caps Options() => caps;
        public OpenGl_Caps ChangeOptions() => caps;
    }
}
