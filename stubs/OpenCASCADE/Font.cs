// Stand-in for OpenCASCADE's Font package (.NET binding): the font aspect enum only.
namespace Font
{
    public enum Font_FontAspect { Font_FontAspect_UNDEFINED = -1, Font_FontAspect_Regular, Font_FontAspect_Bold, Font_FontAspect_Italic, Font_FontAspect_BoldItalic }
}
