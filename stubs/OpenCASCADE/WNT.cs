// Stand-in for OpenCASCADE's WNT package (.NET binding): a window kept by its handle; its size is read
// from the WinForms control with that handle (0x0 if there is none).
using System;
using System.Windows.Forms;
using Standard;

namespace WNT
{
    public partial class WNT_Window : Standard_Transient
    {
        readonly IntPtr handle;
        bool mapped;
        public WNT_Window(IntPtr handle) { this.handle = handle; mapped = Control.FromHandle(handle)?.Visible ?? false; }
        public IntPtr HWindow() => handle;
        public bool IsMapped() => mapped;
        public void Map() => mapped = true;
        public void Unmap() => mapped = false;
        public void Size(ref int width, ref int height)
        {
            var c = Control.FromHandle(handle);
            width = c?.ClientSize.Width ?? 0;
            height = c?.ClientSize.Height ?? 0;
        }
        public double Ratio() { int w = 0, h = 0; Size(ref w, ref h); return h == 0 ? 0 : (double)w / h; }
    }
}
