// Stand-in for OpenCASCADE's Quantity package (.NET binding): named and RGB colours. Real: the
// named colours carry their RGB values (the X11 table OCCT's names come from) in OCCT's order.
using System;
using Standard;

namespace Quantity
{
    public enum Quantity_TypeOfColor { Quantity_TOC_RGB, Quantity_TOC_HLS }

    public enum Quantity_NameOfColor
    {
        Quantity_NOC_BLACK, Quantity_NOC_MATRABLUE, Quantity_NOC_MATRAGRAY, Quantity_NOC_ALICEBLUE, Quantity_NOC_ANTIQUEWHITE,
        Quantity_NOC_ANTIQUEWHITE1, Quantity_NOC_ANTIQUEWHITE2, Quantity_NOC_ANTIQUEWHITE3, Quantity_NOC_ANTIQUEWHITE4, Quantity_NOC_AQUAMARINE1,
        Quantity_NOC_AQUAMARINE2, Quantity_NOC_AQUAMARINE4, Quantity_NOC_AZURE, Quantity_NOC_AZURE2, Quantity_NOC_AZURE3, Quantity_NOC_AZURE4,
        Quantity_NOC_BEIGE, Quantity_NOC_BISQUE, Quantity_NOC_BISQUE2, Quantity_NOC_BISQUE3, Quantity_NOC_BISQUE4, Quantity_NOC_BLANCHEDALMOND,
        Quantity_NOC_BLUE1, Quantity_NOC_BLUE2, Quantity_NOC_BLUE3, Quantity_NOC_BLUE4, Quantity_NOC_BLUEVIOLET, Quantity_NOC_BROWN,
        Quantity_NOC_BROWN1, Quantity_NOC_BROWN2, Quantity_NOC_BROWN3, Quantity_NOC_BROWN4, Quantity_NOC_BURLYWOOD, Quantity_NOC_BURLYWOOD1,
        Quantity_NOC_BURLYWOOD2, Quantity_NOC_BURLYWOOD3, Quantity_NOC_BURLYWOOD4, Quantity_NOC_CADETBLUE1, Quantity_NOC_CADETBLUE2,
        Quantity_NOC_CADETBLUE3, Quantity_NOC_CADETBLUE4, Quantity_NOC_CHARTREUSE, Quantity_NOC_CHARTREUSE1, Quantity_NOC_CHARTREUSE2,
        Quantity_NOC_CHARTREUSE3, Quantity_NOC_CHARTREUSE4, Quantity_NOC_CHOCOLATE, Quantity_NOC_CHOCOLATE1, Quantity_NOC_CHOCOLATE2,
        Quantity_NOC_CHOCOLATE3, Quantity_NOC_CHOCOLATE4, Quantity_NOC_CORAL, Quantity_NOC_CORAL1, Quantity_NOC_CORAL2, Quantity_NOC_CORAL3,
        Quantity_NOC_CORAL4, Quantity_NOC_CORNFLOWERBLUE, Quantity_NOC_CORNSILK1, Quantity_NOC_CORNSILK2, Quantity_NOC_CORNSILK3,
        Quantity_NOC_CORNSILK4, Quantity_NOC_CYAN1, Quantity_NOC_CYAN2, Quantity_NOC_CYAN3, Quantity_NOC_CYAN4, Quantity_NOC_DARKGOLDENROD,
        Quantity_NOC_DARKGOLDENROD1, Quantity_NOC_DARKGOLDENROD2, Quantity_NOC_DARKGOLDENROD3, Quantity_NOC_DARKGOLDENROD4, Quantity_NOC_DARKGREEN,
        Quantity_NOC_DARKKHAKI, Quantity_NOC_DARKOLIVEGREEN, Quantity_NOC_DARKOLIVEGREEN1, Quantity_NOC_DARKOLIVEGREEN2, Quantity_NOC_DARKOLIVEGREEN3,
        Quantity_NOC_DARKOLIVEGREEN4, Quantity_NOC_DARKORANGE, Quantity_NOC_DARKORANGE1, Quantity_NOC_DARKORANGE2, Quantity_NOC_DARKORANGE3,
        Quantity_NOC_DARKORANGE4, Quantity_NOC_DARKORCHID, Quantity_NOC_DARKORCHID1, Quantity_NOC_DARKORCHID2, Quantity_NOC_DARKORCHID3,
        Quantity_NOC_DARKORCHID4, Quantity_NOC_DARKSALMON, Quantity_NOC_DARKSEAGREEN, Quantity_NOC_DARKSEAGREEN1, Quantity_NOC_DARKSEAGREEN2,
        Quantity_NOC_DARKSEAGREEN3, Quantity_NOC_DARKSEAGREEN4, Quantity_NOC_DARKSLATEBLUE, Quantity_NOC_DARKSLATEGRAY1, Quantity_NOC_DARKSLATEGRAY2,
        Quantity_NOC_DARKSLATEGRAY3, Quantity_NOC_DARKSLATEGRAY4, Quantity_NOC_DARKSLATEGRAY, Quantity_NOC_DARKTURQUOISE, Quantity_NOC_DARKVIOLET,
        Quantity_NOC_DEEPPINK, Quantity_NOC_DEEPPINK2, Quantity_NOC_DEEPPINK3, Quantity_NOC_DEEPPINK4, Quantity_NOC_DEEPSKYBLUE1,
        Quantity_NOC_DEEPSKYBLUE2, Quantity_NOC_DEEPSKYBLUE3, Quantity_NOC_DEEPSKYBLUE4, Quantity_NOC_DODGERBLUE1, Quantity_NOC_DODGERBLUE2,
        Quantity_NOC_DODGERBLUE3, Quantity_NOC_DODGERBLUE4, Quantity_NOC_FIREBRICK, Quantity_NOC_FIREBRICK1, Quantity_NOC_FIREBRICK2,
        Quantity_NOC_FIREBRICK3, Quantity_NOC_FIREBRICK4, Quantity_NOC_FLORALWHITE, Quantity_NOC_FORESTGREEN, Quantity_NOC_GAINSBORO,
        Quantity_NOC_GHOSTWHITE, Quantity_NOC_GOLD, Quantity_NOC_GOLD1, Quantity_NOC_GOLD2, Quantity_NOC_GOLD3, Quantity_NOC_GOLD4,
        Quantity_NOC_GOLDENROD, Quantity_NOC_GOLDENROD1, Quantity_NOC_GOLDENROD2, Quantity_NOC_GOLDENROD3, Quantity_NOC_GOLDENROD4, Quantity_NOC_GRAY,
        Quantity_NOC_GRAY0, Quantity_NOC_GRAY1, Quantity_NOC_GRAY10, Quantity_NOC_GRAY11, Quantity_NOC_GRAY12, Quantity_NOC_GRAY13,
        Quantity_NOC_GRAY14, Quantity_NOC_GRAY15, Quantity_NOC_GRAY16, Quantity_NOC_GRAY17, Quantity_NOC_GRAY18, Quantity_NOC_GRAY19,
        Quantity_NOC_GRAY2, Quantity_NOC_GRAY20, Quantity_NOC_GRAY21, Quantity_NOC_GRAY22, Quantity_NOC_GRAY23, Quantity_NOC_GRAY24,
        Quantity_NOC_GRAY25, Quantity_NOC_GRAY26, Quantity_NOC_GRAY27, Quantity_NOC_GRAY28, Quantity_NOC_GRAY29, Quantity_NOC_GRAY3,
        Quantity_NOC_GRAY30, Quantity_NOC_GRAY31, Quantity_NOC_GRAY32, Quantity_NOC_GRAY33, Quantity_NOC_GRAY34, Quantity_NOC_GRAY35,
        Quantity_NOC_GRAY36, Quantity_NOC_GRAY37, Quantity_NOC_GRAY38, Quantity_NOC_GRAY39, Quantity_NOC_GRAY4, Quantity_NOC_GRAY40,
        Quantity_NOC_GRAY41, Quantity_NOC_GRAY42, Quantity_NOC_GRAY43, Quantity_NOC_GRAY44, Quantity_NOC_GRAY45, Quantity_NOC_GRAY46,
        Quantity_NOC_GRAY47, Quantity_NOC_GRAY48, Quantity_NOC_GRAY49, Quantity_NOC_GRAY5, Quantity_NOC_GRAY50, Quantity_NOC_GRAY51,
        Quantity_NOC_GRAY52, Quantity_NOC_GRAY53, Quantity_NOC_GRAY54, Quantity_NOC_GRAY55, Quantity_NOC_GRAY56, Quantity_NOC_GRAY57,
        Quantity_NOC_GRAY58, Quantity_NOC_GRAY59, Quantity_NOC_GRAY6, Quantity_NOC_GRAY60, Quantity_NOC_GRAY61, Quantity_NOC_GRAY62,
        Quantity_NOC_GRAY63, Quantity_NOC_GRAY64, Quantity_NOC_GRAY65, Quantity_NOC_GRAY66, Quantity_NOC_GRAY67, Quantity_NOC_GRAY68,
        Quantity_NOC_GRAY69, Quantity_NOC_GRAY7, Quantity_NOC_GRAY70, Quantity_NOC_GRAY71, Quantity_NOC_GRAY72, Quantity_NOC_GRAY73,
        Quantity_NOC_GRAY74, Quantity_NOC_GRAY75, Quantity_NOC_GRAY76, Quantity_NOC_GRAY77, Quantity_NOC_GRAY78, Quantity_NOC_GRAY79,
        Quantity_NOC_GRAY8, Quantity_NOC_GRAY80, Quantity_NOC_GRAY81, Quantity_NOC_GRAY82, Quantity_NOC_GRAY83, Quantity_NOC_GRAY84,
        Quantity_NOC_GRAY85, Quantity_NOC_GRAY86, Quantity_NOC_GRAY87, Quantity_NOC_GRAY88, Quantity_NOC_GRAY89, Quantity_NOC_GRAY9,
        Quantity_NOC_GRAY90, Quantity_NOC_GRAY91, Quantity_NOC_GRAY92, Quantity_NOC_GRAY93, Quantity_NOC_GRAY94, Quantity_NOC_GRAY95,
        Quantity_NOC_GRAY96, Quantity_NOC_GRAY97, Quantity_NOC_GRAY98, Quantity_NOC_GRAY99, Quantity_NOC_GREEN, Quantity_NOC_GREEN1,
        Quantity_NOC_GREEN2, Quantity_NOC_GREEN3, Quantity_NOC_GREEN4, Quantity_NOC_GREENYELLOW, Quantity_NOC_HONEYDEW, Quantity_NOC_HONEYDEW2,
        Quantity_NOC_HONEYDEW3, Quantity_NOC_HONEYDEW4, Quantity_NOC_HOTPINK, Quantity_NOC_HOTPINK1, Quantity_NOC_HOTPINK2, Quantity_NOC_HOTPINK3,
        Quantity_NOC_HOTPINK4, Quantity_NOC_INDIANRED, Quantity_NOC_INDIANRED1, Quantity_NOC_INDIANRED2, Quantity_NOC_INDIANRED3,
        Quantity_NOC_INDIANRED4, Quantity_NOC_IVORY, Quantity_NOC_IVORY2, Quantity_NOC_IVORY3, Quantity_NOC_IVORY4, Quantity_NOC_KHAKI,
        Quantity_NOC_KHAKI1, Quantity_NOC_KHAKI2, Quantity_NOC_KHAKI3, Quantity_NOC_KHAKI4, Quantity_NOC_LAVENDER, Quantity_NOC_LAVENDERBLUSH1,
        Quantity_NOC_LAVENDERBLUSH2, Quantity_NOC_LAVENDERBLUSH3, Quantity_NOC_LAVENDERBLUSH4, Quantity_NOC_LAWNGREEN, Quantity_NOC_LEMONCHIFFON1,
        Quantity_NOC_LEMONCHIFFON2, Quantity_NOC_LEMONCHIFFON3, Quantity_NOC_LEMONCHIFFON4, Quantity_NOC_LIGHTBLUE, Quantity_NOC_LIGHTBLUE1,
        Quantity_NOC_LIGHTBLUE2, Quantity_NOC_LIGHTBLUE3, Quantity_NOC_LIGHTBLUE4, Quantity_NOC_LIGHTCORAL, Quantity_NOC_LIGHTCYAN1,
        Quantity_NOC_LIGHTCYAN2, Quantity_NOC_LIGHTCYAN3, Quantity_NOC_LIGHTCYAN4, Quantity_NOC_LIGHTGOLDENROD, Quantity_NOC_LIGHTGOLDENROD1,
        Quantity_NOC_LIGHTGOLDENROD2, Quantity_NOC_LIGHTGOLDENROD3, Quantity_NOC_LIGHTGOLDENROD4, Quantity_NOC_LIGHTGOLDENRODYELLOW,
        Quantity_NOC_LIGHTGRAY, Quantity_NOC_LIGHTPINK, Quantity_NOC_LIGHTPINK1, Quantity_NOC_LIGHTPINK2, Quantity_NOC_LIGHTPINK3,
        Quantity_NOC_LIGHTPINK4, Quantity_NOC_LIGHTSALMON1, Quantity_NOC_LIGHTSALMON2, Quantity_NOC_LIGHTSALMON3, Quantity_NOC_LIGHTSALMON4,
        Quantity_NOC_LIGHTSEAGREEN, Quantity_NOC_LIGHTSKYBLUE, Quantity_NOC_LIGHTSKYBLUE1, Quantity_NOC_LIGHTSKYBLUE2, Quantity_NOC_LIGHTSKYBLUE3,
        Quantity_NOC_LIGHTSKYBLUE4, Quantity_NOC_LIGHTSLATEBLUE, Quantity_NOC_LIGHTSLATEGRAY, Quantity_NOC_LIGHTSTEELBLUE,
        Quantity_NOC_LIGHTSTEELBLUE1, Quantity_NOC_LIGHTSTEELBLUE2, Quantity_NOC_LIGHTSTEELBLUE3, Quantity_NOC_LIGHTSTEELBLUE4,
        Quantity_NOC_LIGHTYELLOW, Quantity_NOC_LIGHTYELLOW2, Quantity_NOC_LIGHTYELLOW3, Quantity_NOC_LIGHTYELLOW4, Quantity_NOC_LIMEGREEN,
        Quantity_NOC_LINEN, Quantity_NOC_MAGENTA1, Quantity_NOC_MAGENTA2, Quantity_NOC_MAGENTA3, Quantity_NOC_MAGENTA4, Quantity_NOC_MAROON,
        Quantity_NOC_MAROON1, Quantity_NOC_MAROON2, Quantity_NOC_MAROON3, Quantity_NOC_MAROON4, Quantity_NOC_MEDIUMAQUAMARINE,
        Quantity_NOC_MEDIUMORCHID, Quantity_NOC_MEDIUMORCHID1, Quantity_NOC_MEDIUMORCHID2, Quantity_NOC_MEDIUMORCHID3, Quantity_NOC_MEDIUMORCHID4,
        Quantity_NOC_MEDIUMPURPLE, Quantity_NOC_MEDIUMPURPLE1, Quantity_NOC_MEDIUMPURPLE2, Quantity_NOC_MEDIUMPURPLE3, Quantity_NOC_MEDIUMPURPLE4,
        Quantity_NOC_MEDIUMSEAGREEN, Quantity_NOC_MEDIUMSLATEBLUE, Quantity_NOC_MEDIUMSPRINGGREEN, Quantity_NOC_MEDIUMTURQUOISE,
        Quantity_NOC_MEDIUMVIOLETRED, Quantity_NOC_MIDNIGHTBLUE, Quantity_NOC_MINTCREAM, Quantity_NOC_MISTYROSE, Quantity_NOC_MISTYROSE2,
        Quantity_NOC_MISTYROSE3, Quantity_NOC_MISTYROSE4, Quantity_NOC_MOCCASIN, Quantity_NOC_NAVAJOWHITE1, Quantity_NOC_NAVAJOWHITE2,
        Quantity_NOC_NAVAJOWHITE3, Quantity_NOC_NAVAJOWHITE4, Quantity_NOC_NAVYBLUE, Quantity_NOC_OLDLACE, Quantity_NOC_OLIVEDRAB,
        Quantity_NOC_OLIVEDRAB1, Quantity_NOC_OLIVEDRAB2, Quantity_NOC_OLIVEDRAB3, Quantity_NOC_OLIVEDRAB4, Quantity_NOC_ORANGE, Quantity_NOC_ORANGE1,
        Quantity_NOC_ORANGE2, Quantity_NOC_ORANGE3, Quantity_NOC_ORANGE4, Quantity_NOC_ORANGERED, Quantity_NOC_ORANGERED1, Quantity_NOC_ORANGERED2,
        Quantity_NOC_ORANGERED3, Quantity_NOC_ORANGERED4, Quantity_NOC_ORCHID, Quantity_NOC_ORCHID1, Quantity_NOC_ORCHID2, Quantity_NOC_ORCHID3,
        Quantity_NOC_ORCHID4, Quantity_NOC_PALEGOLDENROD, Quantity_NOC_PALEGREEN, Quantity_NOC_PALEGREEN1, Quantity_NOC_PALEGREEN2,
        Quantity_NOC_PALEGREEN3, Quantity_NOC_PALEGREEN4, Quantity_NOC_PALETURQUOISE, Quantity_NOC_PALETURQUOISE1, Quantity_NOC_PALETURQUOISE2,
        Quantity_NOC_PALETURQUOISE3, Quantity_NOC_PALETURQUOISE4, Quantity_NOC_PALEVIOLETRED, Quantity_NOC_PALEVIOLETRED1,
        Quantity_NOC_PALEVIOLETRED2, Quantity_NOC_PALEVIOLETRED3, Quantity_NOC_PALEVIOLETRED4, Quantity_NOC_PAPAYAWHIP, Quantity_NOC_PEACHPUFF,
        Quantity_NOC_PEACHPUFF2, Quantity_NOC_PEACHPUFF3, Quantity_NOC_PEACHPUFF4, Quantity_NOC_PERU, Quantity_NOC_PINK, Quantity_NOC_PINK1,
        Quantity_NOC_PINK2, Quantity_NOC_PINK3, Quantity_NOC_PINK4, Quantity_NOC_PLUM, Quantity_NOC_PLUM1, Quantity_NOC_PLUM2, Quantity_NOC_PLUM3,
        Quantity_NOC_PLUM4, Quantity_NOC_POWDERBLUE, Quantity_NOC_PURPLE, Quantity_NOC_PURPLE1, Quantity_NOC_PURPLE2, Quantity_NOC_PURPLE3,
        Quantity_NOC_PURPLE4, Quantity_NOC_RED, Quantity_NOC_RED1, Quantity_NOC_RED2, Quantity_NOC_RED3, Quantity_NOC_RED4, Quantity_NOC_ROSYBROWN,
        Quantity_NOC_ROSYBROWN1, Quantity_NOC_ROSYBROWN2, Quantity_NOC_ROSYBROWN3, Quantity_NOC_ROSYBROWN4, Quantity_NOC_ROYALBLUE,
        Quantity_NOC_ROYALBLUE1, Quantity_NOC_ROYALBLUE2, Quantity_NOC_ROYALBLUE3, Quantity_NOC_ROYALBLUE4, Quantity_NOC_SADDLEBROWN,
        Quantity_NOC_SALMON, Quantity_NOC_SALMON1, Quantity_NOC_SALMON2, Quantity_NOC_SALMON3, Quantity_NOC_SALMON4, Quantity_NOC_SANDYBROWN,
        Quantity_NOC_SEAGREEN, Quantity_NOC_SEAGREEN1, Quantity_NOC_SEAGREEN2, Quantity_NOC_SEAGREEN3, Quantity_NOC_SEAGREEN4, Quantity_NOC_SEASHELL,
        Quantity_NOC_SEASHELL2, Quantity_NOC_SEASHELL3, Quantity_NOC_SEASHELL4, Quantity_NOC_BEET, Quantity_NOC_TEAL, Quantity_NOC_SIENNA,
        Quantity_NOC_SIENNA1, Quantity_NOC_SIENNA2, Quantity_NOC_SIENNA3, Quantity_NOC_SIENNA4, Quantity_NOC_SKYBLUE, Quantity_NOC_SKYBLUE1,
        Quantity_NOC_SKYBLUE2, Quantity_NOC_SKYBLUE3, Quantity_NOC_SKYBLUE4, Quantity_NOC_SLATEBLUE, Quantity_NOC_SLATEBLUE1, Quantity_NOC_SLATEBLUE2,
        Quantity_NOC_SLATEBLUE3, Quantity_NOC_SLATEBLUE4, Quantity_NOC_SLATEGRAY1, Quantity_NOC_SLATEGRAY2, Quantity_NOC_SLATEGRAY3,
        Quantity_NOC_SLATEGRAY4, Quantity_NOC_SLATEGRAY, Quantity_NOC_SNOW, Quantity_NOC_SNOW2, Quantity_NOC_SNOW3, Quantity_NOC_SNOW4,
        Quantity_NOC_SPRINGGREEN, Quantity_NOC_SPRINGGREEN2, Quantity_NOC_SPRINGGREEN3, Quantity_NOC_SPRINGGREEN4, Quantity_NOC_STEELBLUE,
        Quantity_NOC_STEELBLUE1, Quantity_NOC_STEELBLUE2, Quantity_NOC_STEELBLUE3, Quantity_NOC_STEELBLUE4, Quantity_NOC_TAN, Quantity_NOC_TAN1,
        Quantity_NOC_TAN2, Quantity_NOC_TAN3, Quantity_NOC_TAN4, Quantity_NOC_THISTLE, Quantity_NOC_THISTLE1, Quantity_NOC_THISTLE2,
        Quantity_NOC_THISTLE3, Quantity_NOC_THISTLE4, Quantity_NOC_TOMATO, Quantity_NOC_TOMATO1, Quantity_NOC_TOMATO2, Quantity_NOC_TOMATO3,
        Quantity_NOC_TOMATO4, Quantity_NOC_TURQUOISE, Quantity_NOC_TURQUOISE1, Quantity_NOC_TURQUOISE2, Quantity_NOC_TURQUOISE3,
        Quantity_NOC_TURQUOISE4, Quantity_NOC_VIOLET, Quantity_NOC_VIOLETRED, Quantity_NOC_VIOLETRED1, Quantity_NOC_VIOLETRED2,
        Quantity_NOC_VIOLETRED3, Quantity_NOC_VIOLETRED4, Quantity_NOC_WHEAT, Quantity_NOC_WHEAT1, Quantity_NOC_WHEAT2, Quantity_NOC_WHEAT3,
        Quantity_NOC_WHEAT4, Quantity_NOC_WHITE, Quantity_NOC_WHITESMOKE, Quantity_NOC_YELLOW, Quantity_NOC_YELLOW1, Quantity_NOC_YELLOW2,
        Quantity_NOC_YELLOW3, Quantity_NOC_YELLOW4, Quantity_NOC_YELLOWGREEN
    }

    public partial class Quantity_Color : Standard_Transient
    {
        // RRGGBB of each Quantity_NameOfColor member, in enum order.
        static readonly string[] table = (""
            + "000000 191970 999999 F0F8FF FAEBD7 FFEFDB EEDFCC CDC0B0 8B8378 7FFFD4 76EEC6 458B74 F0FFFF E0EEEE C1CDCD 838B8B F5F5DC FFE4C4 EED5B7 CDB79E "
            + "8B7D6B FFEBCD 0000FF 0000EE 0000CD 00008B 8A2BE2 A52A2A FF4040 EE3B3B CD3333 8B2323 DEB887 FFD39B EEC591 CDAA7D 8B7355 98F5FF 8EE5EE 7AC5CD "
            + "53868B 7FFF00 7FFF00 76EE00 66CD00 458B00 D2691E FF7F24 EE7621 CD661D 8B4513 FF7F50 FF7256 EE6A50 CD5B45 8B3E2F 6495ED FFF8DC EEE8CD CDC8B1 "
            + "8B8878 00FFFF 00EEEE 00CDCD 008B8B B8860B FFB90F EEAD0E CD950C 8B6508 006400 BDB76B 556B2F CAFF70 BCEE68 A2CD5A 6E8B3D FF8C00 FF7F00 EE7600 "
            + "CD6600 8B4500 9932CC BF3EFF B23AEE 9A32CD 68228B E9967A 8FBC8F C1FFC1 B4EEB4 9BCD9B 698B69 483D8B 97FFFF 8DEEEE 79CDCD 528B8B 2F4F4F 00CED1 "
            + "9400D3 FF1493 EE1289 CD1076 8B0A50 00BFFF 00B2EE 009ACD 00688B 1E90FF 1C86EE 1874CD 104E8B B22222 FF3030 EE2C2C CD2626 8B1A1A FFFAF0 228B22 "
            + "DCDCDC F8F8FF FFD700 FFD700 EEC900 CDAD00 8B7500 DAA520 FFC125 EEB422 CD9B1D 8B6914 BEBEBE 000000 030303 1A1A1A 1C1C1C 1F1F1F 212121 242424 "
            + "262626 292929 2B2B2B 2E2E2E 303030 050505 333333 363636 383838 3B3B3B 3D3D3D 404040 424242 454545 474747 4A4A4A 080808 4D4D4D 4F4F4F 525252 "
            + "545454 575757 595959 5C5C5C 5E5E5E 616161 636363 0A0A0A 666666 696969 6B6B6B 6E6E6E 707070 737373 757575 787878 7A7A7A 7D7D7D 0D0D0D 7F7F7F "
            + "828282 858585 878787 8A8A8A 8C8C8C 8F8F8F 919191 949494 969696 0F0F0F 999999 9C9C9C 9E9E9E A1A1A1 A3A3A3 A6A6A6 A8A8A8 ABABAB ADADAD B0B0B0 "
            + "121212 B3B3B3 B5B5B5 B8B8B8 BABABA BDBDBD BFBFBF C2C2C2 C4C4C4 C7C7C7 C9C9C9 141414 CCCCCC CFCFCF D1D1D1 D4D4D4 D6D6D6 D9D9D9 DBDBDB DEDEDE "
            + "E0E0E0 E3E3E3 171717 E5E5E5 E8E8E8 EBEBEB EDEDED F0F0F0 F2F2F2 F5F5F5 F7F7F7 FAFAFA FCFCFC 00FF00 00FF00 00EE00 00CD00 008B00 ADFF2F F0FFF0 "
            + "E0EEE0 C1CDC1 838B83 FF69B4 FF6EB4 EE6AA7 CD6090 8B3A62 CD5C5C FF6A6A EE6363 CD5555 8B3A3A FFFFF0 EEEEE0 CDCDC1 8B8B83 F0E68C FFF68F EEE685 "
            + "CDC673 8B864E E6E6FA FFF0F5 EEE0E5 CDC1C5 8B8386 7CFC00 FFFACD EEE9BF CDC9A5 8B8970 ADD8E6 BFEFFF B2DFEE 9AC0CD 68838B F08080 E0FFFF D1EEEE "
            + "B4CDCD 7A8B8B EEDD82 FFEC8B EEDC82 CDBE70 8B814C FAFAD2 D3D3D3 FFB6C1 FFAEB9 EEA2AD CD8C95 8B5F65 FFA07A EE9572 CD8162 8B5742 20B2AA 87CEFA "
            + "B0E2FF A4D3EE 8DB6CD 607B8B 8470FF 778899 B0C4DE CAE1FF BCD2EE A2B5CD 6E7B8B FFFFE0 EEEED1 CDCDB4 8B8B7A 32CD32 FAF0E6 FF00FF EE00EE CD00CD "
            + "8B008B B03060 FF34B3 EE30A7 CD2990 8B1C62 66CDAA BA55D3 E066FF D15FEE B452CD 7A378B 9370DB AB82FF 9F79EE 8968CD 5D478B 3CB371 7B68EE 00FA9A "
            + "48D1CC C71585 191970 F5FFFA FFE4E1 EED5D2 CDB7B5 8B7D7B FFE4B5 FFDEAD EECFA1 CDB38B 8B795E 000080 FDF5E6 6B8E23 C0FF3E B3EE3A 9ACD32 698B22 "
            + "FFA500 FFA500 EE9A00 CD8500 8B5A00 FF4500 FF4500 EE4000 CD3700 8B2500 DA70D6 FF83FA EE7AE9 CD69C9 8B4789 EEE8AA 98FB98 9AFF9A 90EE90 7CCD7C "
            + "548B54 AFEEEE BBFFFF AEEEEE 96CDCD 668B8B DB7093 FF82AB EE799F CD6889 8B475D FFEFD5 FFDAB9 EECBAD CDAF95 8B7765 CD853F FFC0CB FFB5C5 EEA9B8 "
            + "CD919E 8B636C DDA0DD FFBBFF EEAEEE CD96CD 8B668B B0E0E6 A020F0 9B30FF 912CEE 7D26CD 551A8B FF0000 FF0000 EE0000 CD0000 8B0000 BC8F8F FFC1C1 "
            + "EEB4B4 CD9B9B 8B6969 4169E1 4876FF 436EEE 3A5FCD 27408B 8B4513 FA8072 FF8C69 EE8262 CD7054 8B4C39 F4A460 2E8B57 54FF9F 4EEE94 43CD80 2E8B57 "
            + "FFF5EE EEE5DE CDC5BF 8B8682 8E388E 388E8E A0522D FF8247 EE7942 CD6839 8B4726 87CEEB 87CEFF 7EC0EE 6CA6CD 4A708B 6A5ACD 836FFF 7A67EE 6959CD "
            + "473C8B C6E2FF B9D3EE 9FB6CD 6C7B8B 708090 FFFAFA EEE9E9 CDC9C9 8B8989 00FF7F 00EE76 00CD66 008B45 4682B4 63B8FF 5CACEE 4F94CD 36648B D2B48C "
            + "FFA54F EE9A49 CD853F 8B5A2B D8BFD8 FFE1FF EED2EE CDB5CD 8B7B8B FF6347 FF6347 EE5C42 CD4F39 8B3626 40E0D0 00F5FF 00E5EE 00C5CD 00868B EE82EE "
            + "D02090 FF3E96 EE3A8C CD3278 8B2252 F5DEB3 FFE7BA EED8AE CDBA96 8B7E66 FFFFFF F5F5F5 FFFF00 FFFF00 EEEE00 CDCD00 8B8B00 9ACD32 "            ).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        double r, g, b;
        public Quantity_Color() : this(Quantity_NameOfColor.Quantity_NOC_YELLOW) { }
        /// <summary>
        /// Each component is the table byte divided by 255 with no sRGB-to-linear conversion,
        /// whereas OCCT gives named colours as linear RGB, so Red(), Green() and Blue() differ from
        /// OCCT for most names.
        /// </summary>
        public Quantity_Color(Quantity_NameOfColor name)
        {
            int i = (int)name;
            if (i < 0 || i >= table.Length) throw new ArgumentOutOfRangeException(nameof(name));
            int v = Convert.ToInt32(table[i], 16);
            r = (v >> 16 & 255) / 255.0; g = (v >> 8 & 255) / 255.0; b = (v & 255) / 255.0;
        }
        /// <summary>RGB components in [0, 1], or hue (degrees), lightness and saturation for HLS.</summary>
        public Quantity_Color(double v1, double v2, double v3, Quantity_TypeOfColor type)
        {
            // No range check is made, whereas OCCT raises Standard_OutOfRange for RGB components
            // outside [0, 1]; SetValues goes through this constructor and so also skips the check.
            if (type == Quantity_TypeOfColor.Quantity_TOC_RGB) { r = v1; g = v2; b = v3; }
            else HlsToRgb(v1, v2, v3, out r, out g, out b);
        }
        public double Red() => r;
        public double Green() => g;
        public double Blue() => b;
        public Quantity_Color MakeCopy() => new Quantity_Color(r, g, b, Quantity_TypeOfColor.Quantity_TOC_RGB);
        public void SetValues(double v1, double v2, double v3, Quantity_TypeOfColor type)
        {
            var c = new Quantity_Color(v1, v2, v3, type); r = c.r; g = c.g; b = c.b;
        }
        /// <summary>
        /// The comparison is exact, whereas OCCT's IsEqual allows a small tolerance
        /// (Quantity_Color::Epsilon).
        /// </summary>
        public bool IsEqual(Quantity_Color o) => r == o.r && g == o.g && b == o.b;

        /// <summary>Changes the lightness by delta percent, clamped to [0, 1].</summary>
        public void ChangeIntensity(double delta)
        {
            RgbToHls(r, g, b, out double h, out double l, out double s);
            HlsToRgb(h, Math.Max(0, Math.Min(1, l + delta / 100)), s, out r, out g, out b);
        }

        /// <summary>
        /// The bytes are packed straight from the stored components, whereas OCCT converts its
        /// linear RGB to sRGB before packing.
        /// </summary>
        public static void Color2argb(Quantity_Color c, ref int argb)
        {
            int C(double x) => (int)(255 * x + 0.5) & 255;
            argb = C(c.r) << 16 | C(c.g) << 8 | C(c.b);
        }

        static void RgbToHls(double r, double g, double b, out double h, out double l, out double s)
        {
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            l = (max + min) / 2; h = 0; s = 0;
            if (d == 0) return;
            s = l <= 0.5 ? d / (max + min) : d / (2 - max - min);
            h = r == max ? (g - b) / d : g == max ? 2 + (b - r) / d : 4 + (r - g) / d;
            h *= 60; if (h < 0) h += 360;
        }

        static void HlsToRgb(double h, double l, double s, out double r, out double g, out double b)
        {
            if (s == 0) { r = g = b = l; return; }
            double m2 = l <= 0.5 ? l * (1 + s) : l + s - l * s, m1 = 2 * l - m2;
            double V(double hue)
            {
                hue = ((hue % 360) + 360) % 360;
                return hue < 60 ? m1 + (m2 - m1) * hue / 60 : hue < 180 ? m2 : hue < 240 ? m1 + (m2 - m1) * (240 - hue) / 60 : m1;
            }
            r = V(h + 120); g = V(h); b = V(h - 120);
        }

        public override string ToString() => $"RGB({r:0.###}, {g:0.###}, {b:0.###})";
    }
}
