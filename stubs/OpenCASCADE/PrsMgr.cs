// Stand-in for OpenCASCADE's PrsMgr package (.NET binding): the display status enum only.
namespace PrsMgr
{
    public enum PrsMgr_DisplayStatus { PrsMgr_DisplayStatus_Displayed, PrsMgr_DisplayStatus_Erased, PrsMgr_DisplayStatus_None }
}
