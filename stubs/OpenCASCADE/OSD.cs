// Stand-in for OpenCASCADE's OSD package (.NET binding): file paths. Plain: the path holds the
// name it was given.
using Standard;
using TCollection;

namespace OSD
{
    public enum OSD_SysType
    {
        OSD_Unknown, OSD_Default, OSD_UnixBSD, OSD_UnixSystemV, OSD_VMS, OSD_OS2, OSD_OSF, OSD_MacOs,
        OSD_Taligent, OSD_WindowsNT, OSD_LinuxREDHAT, OSD_Aix
    }

    public partial class OSD_Path : Standard_Transient
    {
        readonly string path; readonly OSD_SysType sysType;
        public OSD_Path() : this(new TCollection_AsciiString(), OSD_SysType.OSD_Default) { }
        public OSD_Path(TCollection_AsciiString name, OSD_SysType type) { path = name.ToCString(); sysType = type; }
        public OSD_SysType SysType() => sysType;
        public void SystemName(ref TCollection_AsciiString fullName) => fullName = new TCollection_AsciiString(path);
        internal string StandIn_FullPath => path;
        public override string ToString() => path;
    }
}
