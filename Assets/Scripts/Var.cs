/*
 * Static color helpers and palettes. ToColor unpacks a 0xRRGGBB integer, ToColor32 and ColorAlpha
 * build Color32 values, and the palette arrays store them as Color, so each byte channel becomes a
 * float from 0 to 1. Colors, ColorsB, ColorsD and ColorsPanel each hold 48 entries, and
 * ColorsPanel is built from Colors by index. The remaining static ints are mutable values shared
 * by every user of the class.
 */
using UnityEngine;



public class Var : MonoBehaviour
{
  /// <summary>
  /// Each channel is shifted down and masked to one byte, so bits above the low 24 are dropped:
  /// 0x12FF8000 gives r = 255, g = 128, b = 0, with alpha 255 by default.
  /// </summary>
  public static Color32 ToColor (int HexVal, byte _a = 0xFF)
  {
    byte
      _r = (byte)((HexVal >> 16) & 0xFF),
      _g = (byte)((HexVal >> 8) & 0xFF),
      _b = (byte)(HexVal & 0xFF);

    return new Color32 (_r, _g, _b, _a);
  }

  /// <summary>
  /// Alpha defaults to 255, fully opaque.
  /// </summary>
  public static Color32 ToColor32 (byte _r, byte _g, byte _b, byte _a = 0xFF)
  {
    return new Color32 (_r, _g, _b, _a);
  }

  /// <summary>
  /// Keeps the RGB bytes and replaces only alpha; alpha 160 becomes about 0.63 once converted to
  /// Color.
  /// </summary>
  public static Color32 ColorAlpha (Color32 _color, byte _a = 0xFF)
  {
    return new Color32 (_color.r, _color.g, _color.b, _a);
  }

  /// <summary>
  /// Main palette, indexes 0 to 47; each Color32 converts to Color by dividing by 255, so 160
  /// becomes about 0.627. Indexes 0 and 26 hold the same gray, and 44 and 47 the same dark gray.
  /// </summary>
  public static Color[] Colors = new Color[] {
    ToColor32 (85, 85, 85),
    ToColor32 (253, 115, 180),

    ToColor32 (255, 0, 0),
    ToColor32 (250, 29, 71),
    ToColor32 (250, 14, 192),

    ToColor32 (252, 51, 103),
    ToColor32 (255, 122, 131),
    ToColor32 (255, 99, 71),
    ToColor32 (255, 69, 0),

    ToColor32 (255, 100, 0),
    ToColor32 (255, 138, 97),

    ToColor32 (255, 198, 0),
    ToColor32 (255, 255, 0),
    ToColor32 (255, 215, 0),

    ToColor32 (255, 153, 51),
    ToColor32 (240, 128, 11),

    ToColor32 (16, 84, 11),
    ToColor32 (14, 152, 4),
    
    ToColor32 (92, 230, 44),
    ToColor32 (163, 247, 54),
    ToColor32 (208, 255, 44),

    ToColor32 (0, 248, 228),
    ToColor32 (0, 240, 255),
    ToColor32 (25, 177, 255),

    ToColor32 (5, 128, 232),
    ToColor32 (4, 93, 255),

    ToColor32 (85, 85, 85),

    ToColor32 (20, 30, 130),

    ToColor32 (10, 40, 151),
    ToColor32 (32, 74, 229),

    ToColor32 (80, 80, 239),
    ToColor32 (97, 128, 243),

    ToColor32 (75, 0, 130),
    ToColor32 (97, 4, 108),
    ToColor32 (128, 0, 128),

    ToColor32 (112, 27, 198),
    ToColor32 (175, 42, 252),

    ToColor32 (128, 0, 0),

    ToColor32 (101, 22, 11),
    ToColor32 (78, 39, 32),
    
    ToColor32 (160, 82, 45),
    ToColor32 (139, 69, 19),

    ToColor32 (254, 227, 254),
    ToColor32 (160, 141, 159),
    
    ToColor32 (50, 50, 50),
    ToColor32 (255, 233, 255),
    
    ToColor32 (99, 92, 91),
    ToColor32 (50, 50, 50)
  };

  /// <summary>
  /// Same length and order as Colors; it differs only at index 0, a darker gray, and index 44, a
  /// lighter gray.
  /// </summary>
  public static Color[] ColorsB = new Color[] {
    ToColor32 (37, 37, 37),
    ToColor32 (253, 115, 180),

    ToColor32 (255, 0, 0),
    ToColor32 (250, 29, 71),
    ToColor32 (250, 14, 192),

    ToColor32 (252, 51, 103),
    ToColor32 (255, 122, 131),
    ToColor32 (255, 99, 71),
    ToColor32 (255, 69, 0),

    ToColor32 (255, 100, 0),
    ToColor32 (255, 138, 97),

    ToColor32 (255, 198, 0),
    ToColor32 (255, 255, 0),
    ToColor32 (255, 215, 0),

    ToColor32 (255, 153, 51),
    ToColor32 (240, 128, 11),

    ToColor32 (16, 84, 11),
    ToColor32 (14, 152, 4),
    
    ToColor32 (92, 230, 44),
    ToColor32 (163, 247, 54),
    ToColor32 (208, 255, 44),

    ToColor32 (0, 248, 228),
    ToColor32 (0, 240, 255),
    ToColor32 (25, 177, 255),

    ToColor32 (5, 128, 232),
    ToColor32 (4, 93, 255),

    ToColor32 (85, 85, 85),

    ToColor32 (20, 30, 130),

    ToColor32 (10, 40, 151),
    ToColor32 (32, 74, 229),

    ToColor32 (80, 80, 239),
    ToColor32 (97, 128, 243),

    ToColor32 (75, 0, 130),
    ToColor32 (97, 4, 108),
    ToColor32 (128, 0, 128),

    ToColor32 (112, 27, 198),
    ToColor32 (175, 42, 252),

    ToColor32 (128, 0, 0),

    ToColor32 (101, 22, 11),
    ToColor32 (78, 39, 32),
    
    ToColor32 (160, 82, 45),
    ToColor32 (139, 69, 19),

    ToColor32 (254, 227, 254),
    ToColor32 (160, 141, 159),
    
    ToColor32 (65, 65, 65),
    ToColor32 (255, 233, 255),
    
    ToColor32 (99, 92, 91),
    ToColor32 (50, 50, 50)
  };

  /// <summary>
  /// A further 48-entry palette in which several entries are lighter than those at the same index
  /// in Colors: index 2 is 255, 100, 100 where Colors has pure red.
  /// </summary>
  public static Color[] ColorsD = new Color[] {
    ToColor32 (85, 85, 85),
    ToColor32 (253, 115, 180),

    ToColor32 (255, 100, 100),
    ToColor32 (250, 139, 131),
    ToColor32 (250, 80, 250),

    ToColor32 (252, 120, 170),
    ToColor32 (255, 122, 131),
    ToColor32 (255, 99, 71),
    ToColor32 (255, 119, 50),

    ToColor32 (255, 100, 0),
    ToColor32 (255, 158, 128),

    ToColor32 (255, 198, 0),
    ToColor32 (255, 255, 0),
    ToColor32 (255, 215, 0),

    ToColor32 (255, 153, 51),
    ToColor32 (240, 128, 11),

    ToColor32 (116, 184, 111),
    ToColor32 (64, 202, 54),
    
    ToColor32 (92, 230, 44),
    ToColor32 (163, 247, 54),
    ToColor32 (208, 255, 44),

    ToColor32 (0, 248, 228),
    ToColor32 (0, 240, 255),
    ToColor32 (45, 197, 255),

    ToColor32 (55, 178, 252),
    ToColor32 (54, 163, 255),

    ToColor32 (85, 85, 85),

    ToColor32 (120, 130, 250),
    ToColor32 (110, 140, 251),
    ToColor32 (128, 160, 255),

    ToColor32 (130, 130, 249),
    ToColor32 (137, 158, 253),

    ToColor32 (185, 110, 240),
    ToColor32 (197, 104, 208),
    ToColor32 (198, 70, 198),

    ToColor32 (192, 107, 248),
    ToColor32 (215, 82, 252),

    ToColor32 (208, 90, 90),
    ToColor32 (191, 112, 101),

    ToColor32 (168, 129, 102),
    ToColor32 (190, 122, 85),

    ToColor32 (199, 139, 89),
    ToColor32 (254, 227, 254),
    
    ToColor32 (190, 176, 194),
    ToColor32 (160, 160, 160),
    
    ToColor32 (255, 233, 255),
    
    ToColor32 (189, 182, 181),
    
    ToColor32 (160, 160, 160)
  };

  /// <summary>
  /// Translucent copy of Colors with alpha from 120 to 220 per entry. It reads Colors during static
  /// initialization, which runs in declaration order, so Colors must stay declared above this
  /// array. Index 39 is the one entry not taken from Colors: a darker brown at alpha 220.
  /// </summary>
  public static Color[] ColorsPanel = new Color[] {
    ColorAlpha (Colors [0], 160),
    ColorAlpha (Colors [1], 160),

    ColorAlpha (Colors [2], 130),
    ColorAlpha (Colors [3], 140),
    ColorAlpha (Colors [4], 130),

    ColorAlpha (Colors [5], 160),
    ColorAlpha (Colors [6], 140),
    ColorAlpha (Colors [7], 140),
    ColorAlpha (Colors [8], 140),

    ColorAlpha (Colors [9], 140),
    ColorAlpha (Colors [10], 160),

    ColorAlpha (Colors [11], 130),
    ColorAlpha (Colors [12], 125),
    ColorAlpha (Colors [13], 130),

    ColorAlpha (Colors [14], 140),
    ColorAlpha (Colors [15], 130),

    ColorAlpha (Colors [16], 160),
    ColorAlpha (Colors [17], 150),

    ColorAlpha (Colors [18], 120),
    ColorAlpha (Colors [19], 120),
    ColorAlpha (Colors [20], 120),

    ColorAlpha (Colors [21], 130),
    ColorAlpha (Colors [22], 130),

    ColorAlpha (Colors [23], 140),
    ColorAlpha (Colors [24], 140),
    ColorAlpha (Colors [25], 140),

    ColorAlpha (Colors [26], 140),
    ColorAlpha (Colors [27], 150),

    ColorAlpha (Colors [28], 140),
    ColorAlpha (Colors [29], 140),

    ColorAlpha (Colors [30], 140),
    ColorAlpha (Colors [31], 130),

    ColorAlpha (Colors [32], 140),
    ColorAlpha (Colors [33], 140),
    ColorAlpha (Colors [34], 140),

    ColorAlpha (Colors [35], 140),
    ColorAlpha (Colors [36], 140),

    ColorAlpha (Colors [37], 140),
    ColorAlpha (Colors [38], 150),

    ColorAlpha (ToColor32 (49, 19, 14), 220),
    ColorAlpha (Colors [40], 140),

    ColorAlpha (Colors [41], 140),
    ColorAlpha (Colors [42], 140),

    ColorAlpha (Colors [43], 140),
    ColorAlpha (Colors [44], 140),

    ColorAlpha (Colors [45], 140),
    ColorAlpha (Colors [46], 140),
    ColorAlpha (Colors [47], 140)
  };

  /// <summary>
  /// Built from floats; the three-argument constructor sets alpha to 1.
  /// </summary>
  public static Color[] ColorsFlash = new Color[] {
    new Color(0, .7f, 1),
    new Color(1, 0 , .7f),
    new Color(.2f, 1, .2f)
  };

  /// <summary>
  /// Static, so the values persist across scene loads until changed; ChainLengthPrev starts at -1,
  /// unequal to ChainLength's starting 0.
  /// </summary>
  public static int ChainMax = 20;
  public static int ChainLength = 0;
  public static int ChainLengthPrev = -1;

  /// <summary>
  /// Both start at zero and are shared by every user of Var.
  /// </summary>
  public static int dx = 0;
  public static int dy = 0;
}
