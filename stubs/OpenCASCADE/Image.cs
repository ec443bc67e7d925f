// Stand-in for OpenCASCADE's Image package (.NET binding): a pixel buffer of the asked size, filled
// with one colour (V3d_View.ToPixMap fills it with the background, since nothing is drawn).
using System;
using System.Runtime.InteropServices;
using Standard;

namespace Image
{
    public partial class Image_PixMap : Standard_Transient
    {
        IntPtr data;
        int width, height, bytesPerPixel;
        bool topDown;
        public Image_PixMap() { }
        public int Width() => width;
        public int Height() => height;
        public int SizeBytes() => width * height * bytesPerPixel;
        public IntPtr Data() => data;
        public bool IsTopDown() => topDown;
        public void SetTopDown(bool isTopDown) => topDown = isTopDown;
        public bool IsEmpty() => data == IntPtr.Zero;

        // Allocates width x height pixels of bytesPerPixel bytes, each set to the given bytes.
        internal void StandIn_Init(int w, int h, byte[] pixel)
        {
            Dispose();
            width = w; height = h; bytesPerPixel = pixel.Length;
            var bytes = new byte[SizeBytes()];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = pixel[i % pixel.Length];
            data = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
            Marshal.Copy(bytes, 0, data, bytes.Length);
        }

        public override void Dispose()
        {
            if (data != IntPtr.Zero) Marshal.FreeHGlobal(data);
            data = IntPtr.Zero; width = height = 0;
        }
    }
}
