/*
 * Holds the styling for a set of named themes: fixed font sizes, character spacing and line
 * heights for each text type, plus font asset names and colour palettes that each theme fills in.
 * Callers get a theme by reading one of the static theme properties. Each one runs the
 * parameterless constructor, which fills the per-type font object dictionary, and then sets the
 * palettes, the base colour indexes and the text palette. Colour lookups then go through
 * GetSpecificColor, the two base colour getters and GetTextColor. These read the palettes either
 * by an enum value cast to int or by a fixed list position. Typography is shared by all themes
 * through static consts, while colours and palette lengths vary per theme.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELREREN {
    /// <summary>
    /// Tags which static property built an instance: ThemeWWCurrent, VintageTheme and
    /// ChristmasTheme each set Theme to the member of the same name.
    /// </summary>
    public enum WELRERENThemes
    {
        WonderVille,
        VintageTheme,
        ChristmasTheme,
        ThemeWWCurrent,
    };

	/// <summary>
	/// Instances are meant to come from the static theme properties. A bare new WELRERENTheme()
	/// only has the font dictionary: its palettes and font asset names stay null, so any colour
	/// lookup that reaches a palette throws NullReferenceException.
	/// </summary>
	public class WELRERENTheme {

		#region H1
		/// <summary>
		/// These are const, so their values are inlined into any assembly that reads them, and a
		/// change here reaches other assemblies only after they are rebuilt. H1 has the largest
		/// size in the file, 325, and the tightest spacing, -4.5.
		/// </summary>
		public const float H1FontSize = 325f;
		public const float H1CharacterSpacing = -4.5f;

		/// <summary>
		/// Builds a new object on every read, so a caller can change the result without affecting
		/// the consts or copies held by other callers; the other FontObj getters below work the
		/// same way.
		/// </summary>
		public static WELRERENFontObj H1FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H1FontSize,
					characterSpacing = H1CharacterSpacing,
				};
			}
		}
		#endregion H1

		#region H2
		/// <summary>
		/// The size steps down from 325 to 180, and the spacing stays negative but loosens from
		/// -4.5 to -1.5.
		/// </summary>
		public const float H2FontSize = 180;
		public const float H2CharacterSpacing = -1.5f;

		public static WELRERENFontObj H2FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H2FontSize,
					characterSpacing = H2CharacterSpacing,
				};
			}
		}
		#endregion H2

		#region H3
		public const float H3FontSize = 153;

		/// <summary>
		/// Sets fontSize only, so characterSpacing and lineHeight keep whatever defaults
		/// WELRERENFontObj gives them; H5 below does the same.
		/// </summary>
		public static WELRERENFontObj H3FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H3FontSize,
				};
			}
		}
		#endregion H3

		#region H4
		/// <summary>
		/// H4 is the first heading with positive spacing, 0.75, which it shares with H6 and Body2.
		/// </summary>
		public const float H4FontSize = 115;
		public const float H4CharacterSpacing = 0.75f;

		public static WELRERENFontObj H4FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H4FontSize,
					characterSpacing = H4CharacterSpacing,
				};
			}
		}
		#endregion H4

		#region H5
		/// <summary>
		/// At 32, H5 is smaller than H6 (64) and H7 (36), so below H4 the heading numbers do not
		/// follow size order; pick a type by its value, not its number.
		/// </summary>
		public const float H5FontSize = 32;

		public static WELRERENFontObj H5FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H5FontSize,
				};
			}
		}
		#endregion H5

		#region H6
		/// <summary>
		/// H6 and H7 set all three fields and pass lineHeight as 0 explicitly rather than leaving
		/// it at the WELRERENFontObj default.
		/// </summary>
		public const float H6FontSize = 64;
		public const float H6LineHeight = 0;
		public const float H6CharacterSpacing = 0.75f;

		public static WELRERENFontObj H6FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H6FontSize,
					characterSpacing = H6CharacterSpacing,
					lineHeight = H6LineHeight,
				};
			}
		}
		#endregion H6

		#region H7
		public const float H7FontSize = 36;
		public const float H7LineHeight = 0;
		public const float H7CharacterSpacing = 1.2f;

		public static WELRERENFontObj H7FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = H7FontSize,
					characterSpacing = H7CharacterSpacing,
					lineHeight = H7LineHeight,
				};
			}
		}
		#endregion H7

		#region Body1
		/// <summary>
		/// Body1's size of 48 is also what GetFontSizeOfType returns for any text type that has no
		/// case of its own.
		/// </summary>
		public const float Body1FontSize = 48;
		public const float Body1CharacterSpacing = 1.5f;
		public const float Body1LineHeight = 0;

		public static WELRERENFontObj Body1FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = Body1FontSize,
					characterSpacing = Body1CharacterSpacing,
					lineHeight = Body1LineHeight,
				};
			}
		}

		#endregion Body1

		#region Body2
		public const float Body2FontSize = 42;
		public const float Body2CharacterSpacing = 0.75f;
		public const float Body2LineHeight = 30;

		/// <summary>
		/// Sets fontSize and characterSpacing only, so the returned lineHeight is the
		/// WELRERENFontObj default.
		/// </summary>
		public static WELRERENFontObj Body2FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = Body2FontSize,
					characterSpacing = Body2CharacterSpacing,
				};
			}
		}
		#endregion Body2

		#region Subtitle1
		/// <summary>
		/// Subtitle1 has the same size as Body1, 48, but much tighter spacing: 0.45 against 1.5.
		/// </summary>
		public const float Subtitle1FontSize = 48;
		public const float Subtitle1CharacterSpacing = 0.45f;
		public const float Subtitle1LineHeight = 0;

		public static WELRERENFontObj Subtitle1FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = Subtitle1FontSize,
					characterSpacing = Subtitle1CharacterSpacing,
					lineHeight = Subtitle1LineHeight,
				};
			}
		}
		#endregion Subtitle1

		#region Subtitle2
		/// <summary>
		/// Subtitle2 holds exactly the same three values as Button below (42, 0.3, 0).
		/// </summary>
		public const float Subtitle2FontSize = 42;
		public const float Subtitle2CharacterSpacing = 0.3f;
		public const float Subtitle2LineHeight = 0f;

		public static WELRERENFontObj Subtitle2FontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = Subtitle2FontSize,
					characterSpacing = Subtitle2CharacterSpacing,
					lineHeight = Subtitle2LineHeight,
				};
			}
		}
		#endregion Subtitle2

		#region Caption
		/// <summary>
		/// Caption holds exactly the same values as H7 (36, 1.2, 0).
		/// </summary>
		public const float CaptionFontSize = 36;
		public const float CaptionCharacterSpacing = 1.2f;
		public const float CaptionLineHeight = 0f;

		public static WELRERENFontObj CaptionFontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = CaptionFontSize,
					characterSpacing = CaptionCharacterSpacing,
					lineHeight = CaptionLineHeight,
				};
			}
		}
		#endregion Caption

		#region Button
		public const float ButtonFontSize = 42;
		public const float ButtonCharacterSpacing = 0.3f;
		public const float ButtonLineHeight = 0;

		public static WELRERENFontObj ButtonFontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = ButtonFontSize,
					characterSpacing = ButtonCharacterSpacing,
					lineHeight = ButtonLineHeight,
				};
			}
		}

		#endregion Button

		#region Overline
		/// <summary>
		/// A spacing of 6 is the widest of all text types here, against at most 1.5 elsewhere.
		/// </summary>
		public const float OverlineFontSize = 38f;
		public const float OverlineCharacterSpacing = 6;
		public const float OverlineLineHeight = 0;

		public static WELRERENFontObj OverlineFontObj
		{
			get
			{
				return new WELRERENFontObj {
					fontSize = OverlineFontSize,
					characterSpacing = OverlineCharacterSpacing,
					lineHeight = OverlineLineHeight
				};
			}
		}
		#endregion Overline

		/// <summary>
		/// Returns the size as text, not as a number, through float.ToString(), which uses the
		/// current culture. The sizes here are whole numbers, so they print without a decimal part;
		/// for example, H1 gives "325". The value comes from the consts only, so any later change
		/// to an entry in WELRERENFontObjDictionary is not reflected here.
		/// </summary>
		public static string GetFontSizeOfType(WELRERENTextType textType)
		{
			switch (textType)
			{
				case WELRERENTextType.Body1:
					return Body1FontSize.ToString();
				case WELRERENTextType.Body2:
					return Body2FontSize.ToString();
				case WELRERENTextType.Button:
					return ButtonFontSize.ToString();
				case WELRERENTextType.Caption:
					return CaptionFontSize.ToString();
				case WELRERENTextType.H1:
					return H1FontSize.ToString();
				case WELRERENTextType.H2:
					return H2FontSize.ToString();
				case WELRERENTextType.H3:
					return H3FontSize.ToString();
				case WELRERENTextType.H4:
					return H4FontSize.ToString();
				case WELRERENTextType.H5:
					return H5FontSize.ToString();
				case WELRERENTextType.H6:
					return H6FontSize.ToString();
				case WELRERENTextType.H7:
					return H7FontSize.ToString();
				case WELRERENTextType.Overline:
					return OverlineFontSize.ToString();
				case WELRERENTextType.Subtitle1:
					return Subtitle1FontSize.ToString();
				case WELRERENTextType.Subtitle2:
					return Subtitle2FontSize.ToString();
				// Any text type without its own case lands here and gets Body1's "48" instead of
				// an exception.
				default:
					return Body1FontSize.ToString();
			}
		}

		#region FontAssetName
		/// <summary>
		/// These can only be set from inside the class, through the object initializers in the
		/// static theme properties. All three themes assign the same names, so the themes differ
		/// only in colour; on a bare instance every name is null.
		/// </summary>
		public string Body1FontAssetName { get; private set; }
		public string Body2FontAssetName { get; private set; }
		public string Subtitle1FontAssetName { get; private set; }
		public string Subtitle2FontAssetName { get; private set; }
		public string CaptionFontAssetName { get; private set; }
		public string ButtonFontAssetName { get; private set; }
		public string OverlineFontAssetName { get; private set; }
		public string H1FontAssetName { get; private set; }
		public string H2FontAssetName { get; private set; }
		public string H3FontAssetName { get; private set; }
		public string H4FontAssetName { get; private set; }
		public string H5FontAssetName { get; private set; }
		public string H6FontAssetName { get; private set; }
		public string H7FontAssetName { get; private set; }
		#endregion

		/// <summary>
		/// readonly stops the dictionary from being reassigned, but not its entries from being
		/// replaced per instance. Its keys are the same 14 text types that GetFontSizeOfType
		/// handles by name.
		/// </summary>
		public readonly Dictionary<WELRERENTextType, WELRERENFontObj> WELRERENFontObjDictionary;

		#region Colors
		/// <summary>
		/// One array per colour type, indexed by the integer value of WELRERENColorType. Arrays may
		/// differ in length, so index lookups go through the bounds checks below.
		/// </summary>
		List<Color32[]> _colorPalettes;

		/// <summary>
		/// GetTextColor reads this list at fixed positions 0 to 18, so every theme must supply at
		/// least 19 entries in that order; each theme here supplies exactly 19. The slot, not the
		/// colour, decides the meaning: in VintageTheme, slots 0 to 2 are white, so BlackMax
		/// resolves to opaque white there.
		/// </summary>
		List<Color32> _textPalette;

		#region BaseColors
		/// <summary>
		/// These are indexes into the PrimAndSecd palette. All three themes set them to _4 and _16,
		/// so the base colours differ between themes only through that palette's contents.
		/// </summary>
		WELRERENIndexInPalette _basePrimaryColor;
		WELRERENIndexInPalette _baseSecondaryColor;

		/// <summary>
		/// Each read runs GetSpecificColor again, so an index beyond the PrimAndSecd palette yields
		/// opaque black instead of an exception.
		/// </summary>
		public Color32 GetBasePrimaryColor
		{
			get { return GetSpecificColor(WELRERENColorType.PrimAndSecd, _basePrimaryColor); }
		}

		public Color32 GetBaseSecondaryColor
		{
			get { return GetSpecificColor(WELRERENColorType.PrimAndSecd, _baseSecondaryColor); }
		}

		#endregion

		/// <summary>
		/// Parses an HTML-style colour string, a leading # with hex digits or a colour name,
		/// through Unity's ColorUtility. For example, "#FF8000" gives (255, 128, 0, 255) once the
		/// implicit Color to Color32 conversion scales each 0 to 1 channel to a byte.
		/// </summary>
		public static Color32 GetColor(string hexColorStr)
		{
			Color returnColor;
			// The bool result is not checked, so a string that fails to parse returns whatever the
			// out value holds after the failed call, and no error is raised.
			ColorUtility.TryParseHtmlString(hexColorStr, out returnColor);
			return returnColor;
		}

		/// <summary>
		/// Primary and Secondary go through the base colour getters and therefore through the
		/// bounds-checked palette lookup. Every other listed case indexes _textPalette directly
		/// with no bounds check, so a list shorter than 19 throws ArgumentOutOfRangeException.
		/// defaultColor is returned only when the value matches no case.
		/// </summary>
		public Color32 GetTextColor(WELRERENTextColors welrerenTextColor, Color32 defaultColor)
		{
			Color32 color = defaultColor;
			switch (welrerenTextColor)
			{
				case WELRERENTextColors.Primary:
					color = GetBasePrimaryColor;
					break;
				case WELRERENTextColors.Secondary:
					color = GetBaseSecondaryColor;
					break;

				// The slots run 0 to 18 in case order. Adding or inserting a slot means changing
				// the index here and the position in the text palette of every theme.
				case WELRERENTextColors.BlackMax:
					color = _textPalette[0];
					break;
				case WELRERENTextColors.BlackMed:
					color = _textPalette[1];
					break;
				case WELRERENTextColors.BlackMin:
					color = _textPalette[2];
					break;
				case WELRERENTextColors.WhiteMax:
					color = _textPalette[3];
					break;
				case WELRERENTextColors.WhiteMed:
					color = _textPalette[4];
					break;
				case WELRERENTextColors.WhiteMin:
					color = _textPalette[5];
					break;
				case WELRERENTextColors.Error:
					color = _textPalette[6];
					break;
				case WELRERENTextColors.Green:
					color = _textPalette[7];
					break;
				case WELRERENTextColors.AlwaysBlackMax:
					color = _textPalette[8];
					break;
				case WELRERENTextColors.AlwaysBlackMed:
					color = _textPalette[9];
					break;
				case WELRERENTextColors.AlwaysMlackMin:
					color = _textPalette[10];
					break;
				case WELRERENTextColors.AlwaysWhiteMax:
					color = _textPalette[11];
					break;
				case WELRERENTextColors.AlwaysWhiteMed:
					color = _textPalette[12];
					break;
				case WELRERENTextColors.AlwaysWhiteMin:
					color = _textPalette[13];
					break;
				case WELRERENTextColors.TileLetterColor:
					color = _textPalette[14];
					break;
				case WELRERENTextColors.TileScoreColor:
					color = _textPalette[15];
					break;
				case WELRERENTextColors.ValidWord:
					color = _textPalette[16];
					break;
				case WELRERENTextColors.InValidWord:
					color = _textPalette[17];
					break;
				case WELRERENTextColors.GameboardTileFont:
					color = _textPalette[18];
					break;
			}
			return color;
		}

		/// <summary>
		/// Makes the same two checks as GetSpecificColor. The colour type must name an existing
		/// palette (Count greater than the type), and the index must fall inside that palette
		/// (Length - 1 at least the index). For example, ThemeWWCurrent's first palette has 20
		/// entries: index 19 passes because 19 &gt;= 19, and index 20 fails. A true result
		/// therefore means GetSpecificColor will return a real palette entry.
		/// </summary>
		public bool IsIndexInPalette(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette)
		{
			if(_colorPalettes.Count > (int)colorType)
				if (_colorPalettes[(int)colorType].Length - 1 >= (int)indexInPalette)
					return true;
			return false;
		}

		public Color32 GetSpecificColor(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette)
		{
			// This is the fallback when either check fails. An out-of-range request therefore
			// looks the same as a palette entry that really is opaque black; use IsIndexInPalette
			// first to tell them apart.
			Color32 returnColor = new Color32(0, 0, 0, 255);
			int colorTypeInt = (int)colorType;
			int indexInInt = (int)indexInPalette;
			// Palette lengths vary by theme. The palette at list position 4 has 40 entries in
			// VintageTheme but 30 in the other two, so indexes 30 to 39 return real colours only
			// in VintageTheme and opaque black elsewhere.
			if (_colorPalettes.Count > colorTypeInt)
				if (_colorPalettes[colorTypeInt].Length - 1 >= indexInInt)
					returnColor = _colorPalettes[colorTypeInt][indexInInt];
			return returnColor;
		}
		#endregion End of Colors

		#region ThemeColors

		/// <summary>
		/// The setter is public and nothing in this class reads Theme for a lookup, so changing it
		/// later leaves the palettes and fonts as they were.
		/// </summary>
		public WELRERENThemes Theme { get; set; }

		/// <summary>
		/// Builds a new instance on every read. The constructor runs first and fills
		/// WELRERENFontObjDictionary; then the initializer sets Theme, the six palettes and the
		/// font names; then the lines after it set the base indexes and the text palette. The
		/// initializer can write the private field and the private setters because it runs inside
		/// the class. Keep the returned instance if one shared theme is wanted, because a second
		/// read allocates new arrays and a separate dictionary.
		/// </summary>
		public static WELRERENTheme ThemeWWCurrent
		{
			get
			{
				// A palette's position in this list is its colour-type index, and the six arrays
				// hold 20, 25, 25, 23, 30 and 26 entries. The trailing numbers are not positions:
				// the thirteenth entry of the fifth array is marked 20 but sits at index 12, and
				// only position decides what an index returns.
				var welrerenTheme = new WELRERENTheme()
				{
					Theme = WELRERENThemes.ThemeWWCurrent,
					_colorPalettes = new List<Color32[]>()
					{
						new Color32[]
						{
							new Color32(41, 14, 154, 255),//4
							new Color32(52, 26, 161, 255),//14
							new Color32(65, 36, 185, 255),//34
							new Color32(97, 69, 216, 255),//44
							new Color32(108, 79, 227, 255),//54
							new Color32(128, 102, 235, 255),//74
							new Color32(148, 125, 243, 255),//94
							new Color32(178, 161, 247, 255),//115
							new Color32(208, 197, 251, 255),//145
							new Color32(238, 233, 255, 255),//175
							new Color32(236, 119, 41, 255),//18
							new Color32(243, 159, 52, 255),//118
							new Color32(247, 182, 58, 255),//537
							new Color32(251, 205, 64, 255),//126
							new Color32(253, 223, 67, 255),//137
							new Color32(255, 228, 93, 255),//147
							new Color32(255, 232, 120, 255),//167
							new Color32(255, 239, 157, 255),//187
							new Color32(255, 245, 196, 255),//27
							new Color32(255, 251, 231, 255)//28
						},
						new Color32[]
						{
							new Color32(94, 42, 214, 255),//5
							new Color32(110, 51, 223, 255),//15
							new Color32(121, 56, 230, 255),//35
							new Color32(0, 192, 204, 255),//6
							new Color32(32, 201, 209, 255),//16
							new Color32(76, 211, 216, 255),//36
							new Color32(128, 224, 226, 255),//116
							new Color32(32, 201, 209, 255),//38
							new Color32(0, 225, 240, 255),//19
							new Color32(255, 250, 175, 255),//7
							new Color32(253, 250, 205, 255),//17
							new Color32(255, 254, 235, 255),//37
							new Color32(255, 75, 97, 255),//8
							new Color32(255, 115, 130, 255),//18
							new Color32(255, 156, 166, 255),//28
							new Color32(255, 207, 218, 255),//38
							new Color32(153, 67, 255, 255),//19
							new Color32(224, 224, 224, 255),//29
							new Color32(255, 255, 255, 255),//30
							new Color32(250, 204, 78, 255),//91
							new Color32(254, 231, 128, 255),//92
							new Color32(190, 190, 190, 255),//93
							new Color32(0, 0, 0, 138),//98
							new Color32(250, 204, 78, 255),//94
							new Color32(254, 231, 128, 255)//95
						},
						new Color32[]
						{
							new Color32(255, 255, 255, 255),//11
							new Color32(239, 239, 246, 255),//22
							new Color32(0, 0, 0, 222),//00
							new Color32(0, 0, 0, 97),//10
							new Color32(0, 0, 0, 138),//20
							new Color32(255, 67, 67, 255),//30
							new Color32(102, 0, 187, 255),//40
							new Color32(255, 255, 255, 255),//01
							new Color32(255, 255, 255, 97),//11
							new Color32(255, 255, 255, 138),//21
							new Color32(41, 14, 98, 209),//31
							new Color32(224, 224, 224, 255),//41
							new Color32(190, 190, 190, 255),//02
							new Color32(151, 151, 151, 255),//12
							new Color32(41, 14, 98, 209),//22
							new Color32(253, 250, 205, 255),//32
							new Color32(84, 223, 173, 255),//42
							new Color32(0, 205, 135, 255),//03
							new Color32(34, 31, 32, 255),//13
							new Color32(175, 43, 39, 255),//23
							new Color32(13, 0, 55, 255),//33
							new Color32(239, 239, 246, 255),//43
							new Color32(151, 136, 171, 255),//04
							new Color32(238, 233, 255, 255),//14
							new Color32(255, 115, 130, 255)//24
						},
						new Color32[]
						{
							new Color32(0, 207, 78, 255),//2
							new Color32(0, 165, 62, 255),//12
							new Color32(87, 65, 168, 255),//32
							new Color32(99, 72, 196, 255),//42
							new Color32(0, 198, 130, 255),//4
							new Color32(14, 219, 145, 255),//14
							new Color32(74, 176, 253, 255),//5
							new Color32(107, 114, 255, 255),//6
							new Color32(150, 235, 177, 255),//17
							new Color32(87, 231, 67, 255),//8
							new Color32(217, 217, 217, 255),//10
							new Color32(178, 178, 178, 255),//11
							new Color32(235, 253, 255, 255),//12
							new Color32(218, 251, 255, 255),//13
							new Color32(255, 204, 0, 255),//55
							new Color32(255, 215, 52, 255),//65
							new Color32(255, 204, 0, 255),//75
							new Color32(255, 105, 0, 255),//85
							new Color32(41, 14, 98, 255),//0
							new Color32(193, 137, 239, 255),//5
							new Color32(191, 120, 247, 255),//1
							new Color32(87, 65, 168, 255),//2
							new Color32(99, 72, 196, 255)//3
						},
						new Color32[]
						{
							new Color32(252, 180, 68, 255),//0
							new Color32(252, 139, 98, 255),//1
							new Color32(253, 115, 156, 255),//2
							new Color32(240, 82, 115, 255),//3
							new Color32(61, 211, 236, 255),//4
							new Color32(0, 181, 222, 255),//5
							new Color32(255, 107, 107, 255),//6
							new Color32(255, 57, 57, 255),//7
							new Color32(167, 167, 167, 255),//8
							new Color32(126, 126, 126, 255),//9
							new Color32(235, 253, 255, 255),//10
							new Color32(218, 251, 255, 255),//11
							new Color32(227, 192, 255, 255),//20
							new Color32(179, 159, 236, 255),//21
							new Color32(249, 205, 203, 255),//30
							new Color32(247, 156, 133, 255),//31
							new Color32(242, 227, 153, 255),//40
							new Color32(255, 186, 109, 255),//41
							new Color32(255, 130, 130, 255),//50
							new Color32(255, 119, 119, 255),//51
							new Color32(109, 208, 139, 255),//60
							new Color32(83, 214, 127, 255),//61
							new Color32(16, 216, 236, 255),//70
							new Color32(26, 201, 235, 255),//71
							new Color32(193, 137, 239, 255),//80
							new Color32(191, 120, 247, 255),//81
							new Color32(26, 209, 200, 255),//90
							new Color32(6, 206, 190, 255),//91
							new Color32(108, 226, 246, 255),//101
							new Color32(184, 242, 255, 255)//111
						},
						new Color32[]
						{
							new Color32(6, 204, 136, 255),//0
							new Color32(107, 164, 237, 255),//1
							new Color32(248, 93, 93, 255),//2
							new Color32(236, 155, 96, 255),//3
							new Color32(220, 222, 241, 255),//4
							new Color32(240, 240, 255, 255),//5
							new Color32(247, 193, 97, 255),//6
							new Color32(250, 116, 155, 255),//7
							new Color32(190, 129, 66, 255),
							new Color32(254, 209, 101, 255),
							new Color32(241, 177, 93, 255),
							new Color32(253, 234, 60, 255),//0
							new Color32(0, 96, 255, 255),//1
							new Color32(155, 87, 215, 255),//2
							new Color32(208, 197, 251, 255),//3
							new Color32(255, 255, 255, 255),//4
							new Color32(255, 255, 255, 255),//5
							new Color32(0, 198, 130, 255),//6
							new Color32(14, 219, 145, 255),//7
							new Color32(224, 224, 224, 255),//8
							new Color32(253, 223, 67, 255),//9
							new Color32(97, 69, 216, 255),//0
							new Color32(178, 161, 247, 255),//1
							new Color32(52, 26, 161, 255),//2
							new Color32(128, 102, 235, 255),//3
							new Color32(139, 218, 198, 255)//4
						},
					},
					Body1FontAssetName = "Roboto-Bold SDF",
					Body2FontAssetName = "Roboto-Bold SDF",
					Subtitle1FontAssetName = "Roboto-Bold SDF",
					Subtitle2FontAssetName = "AvenirNext-Medium SDF",
					CaptionFontAssetName = "Roboto-Bold SDF",
					ButtonFontAssetName = "AvenirNext-Medium SDF",
					OverlineFontAssetName = "AvenirNext-Bold SDF",
					H1FontAssetName = "AvenirNext-Regular SDF",
					H2FontAssetName = "ArialRoundedMTBold SDF",
					H3FontAssetName = "AvenirNext-Bold SDF",
					H4FontAssetName = "AvenirNext-Regular SDF",
					H5FontAssetName = "AvenirNext-Medium SDF",
					H6FontAssetName = "AvenirNext-Bold SDF",
					H7FontAssetName = "Roboto-Medium SDF",
				};

				// These are set after the initializer, and the base colour getters read them
				// through the PrimAndSecd palette.
				welrerenTheme._basePrimaryColor = WELRERENIndexInPalette._4;
				welrerenTheme._baseSecondaryColor = WELRERENIndexInPalette._16;

				// Nineteen entries in the slot order GetTextColor expects. Alpha carries the
				// emphasis: slot 0 is black at alpha 222, about 87 percent opaque (222 / 255 ≈
				// 0.87), and slot 2 at alpha 97 is about 38 percent.
				welrerenTheme._textPalette = new List<Color32>
				{
					new Color32(0, 0, 0, 222),//00
					new Color32(0, 0, 0, 153),//10
					new Color32(0, 0, 0, 97),//20
					new Color32(255, 255, 255, 255),//30
					new Color32(255, 255, 255, 168),//40
					new Color32(255, 255, 255, 97),//50
					new Color32(255, 0, 0, 255),//60
					new Color32(9, 178, 97, 255),//70
					new Color32(0, 0, 0, 222),//AlwaysBlack00
					new Color32(0, 0, 0, 153),//AlwaysBlack10
					new Color32(0, 0, 0, 97),//AlwaysBlack20
					new Color32(255, 255, 255, 255),//AlwaysWhite30
					new Color32(255, 255, 255, 168),//AlwaysWhite40
					new Color32(255, 255, 255, 97),//AlwaysWhite50
					new Color32(0, 0, 0, 204),//GameBoardTile00
					new Color32(0, 0, 0, 153),//GameBoardTile10
					new Color32(30, 114, 37, 255),//31 AlwaysGreenWord
					new Color32(255, 0, 0, 255),//60 InvalidWord
					new Color32(255, 255, 255, 255)//30
				};
				return welrerenTheme;
			}
		}

		/// <summary>
		/// Built in the same order as ThemeWWCurrent, with its own colours. Its palette at list
		/// position 4 has 40 entries instead of 30; the other five lengths match ThemeWWCurrent.
		/// </summary>
		public static WELRERENTheme VintageTheme
		{
			get
			{
				var welrerenTheme = new WELRERENTheme()
				{
					Theme = WELRERENThemes.VintageTheme,
					_colorPalettes = new List<Color32[]>()
					{
						new Color32[]
						{
							new Color32(12, 95, 99, 255),//4
							new Color32(17, 119, 130, 255),//5,
							new Color32(0, 108, 123, 255),//4
							new Color32(21, 135, 151, 255),//5
							new Color32(31, 163, 184, 255),//6
							new Color32(47, 168, 186, 255),//7
							new Color32(80, 190, 206, 255),//8
							new Color32(128, 215, 228, 255),//9
							new Color32(172, 226, 232, 255),//10
							new Color32(201, 223, 227, 255),//11
							new Color32(234, 119, 53, 255),//1
							new Color32(241, 158, 65, 255),//2
							new Color32(245, 181, 72, 255),//3
							new Color32(250, 204, 78, 255),//4
							new Color32(252, 221, 83, 255),//5
							new Color32(254, 227, 104, 255),//16
							new Color32(254, 231, 128, 255),//7
							new Color32(254, 238, 162, 255),//18
							new Color32(255, 244, 198, 255),//19
							new Color32(255, 251, 231, 255)//20
						},
						new Color32[]
						{
							new Color32(78, 140, 148, 255),//4
							new Color32(90, 151, 159, 255),//5
							new Color32(119, 175, 182, 255),//6
							new Color32(31, 192, 203, 255),//7
							new Color32(48, 201, 208, 255),//8
							new Color32(83, 211, 215, 255),//9
							new Color32(132, 224, 225, 255),//10
							new Color32(132, 224, 225, 255),//11
							new Color32(132, 224, 225, 255),//12
							new Color32(255, 249, 179, 255),//5
							new Color32(253, 249, 207, 255),//6
							new Color32(255, 254, 236, 255),//7
							new Color32(252, 77, 100, 255),//8
							new Color32(252, 116, 132, 255),//9
							new Color32(253, 157, 167, 255),//10
							new Color32(254, 207, 218, 255),//11
							new Color32(254, 207, 218, 255),//12
							new Color32(1, 112, 128, 255),//13
							new Color32(0, 130, 147, 255),//0
							new Color32(250, 204, 78, 255),//91
							new Color32(254, 231, 128, 255),//92
							new Color32(35, 178, 197, 255),//83
							new Color32(255, 255, 255, 138),//98
							new Color32(250, 204, 78, 255),//94
							new Color32(254, 231, 128, 255)//95
						},
						new Color32[]
						{
							new Color32(208, 232, 236, 255),//9
							new Color32(208, 232, 236, 255),//10
							new Color32(0, 0, 0, 222),//0
							new Color32(0, 0, 0, 97),//1
							new Color32(0, 0, 0, 138),//2
							new Color32(255, 67, 67, 255),//3
							new Color32(2, 45, 57, 255),//4
							new Color32(255, 255, 255, 255),//0
							new Color32(255, 255, 255, 97),//1
							new Color32(255, 255, 255, 138),//2
							new Color32(2, 45, 57, 209),//3
							new Color32(224, 224, 224, 255),//4
							new Color32(190, 190, 190, 255),//0
							new Color32(151, 151, 151, 255),//1
							new Color32(2, 45, 57, 209),//2
							new Color32(0, 192, 204, 255),//3
							new Color32(84, 223, 173, 255),//4
							new Color32(0, 205, 135, 255),//0
							new Color32(34, 31, 32, 255),//1
							new Color32(175, 43, 39, 255),//2
							new Color32(13, 0, 55, 255),//3
							new Color32(88, 151, 160, 255),//4
							new Color32(70, 128, 136, 255),//0
							new Color32(3, 119, 131, 255),//1
							new Color32(255, 115, 130, 255)//1
						},
						new Color32[]
						{
							new Color32(23, 165, 68, 255),//0
							new Color32(30, 192, 79, 255),//1
							new Color32(5, 68, 77, 255),//2
							new Color32(9, 88, 100, 255),//3
							new Color32(84, 223, 172, 255),//4
							new Color32(0, 205, 135, 255),//5
							new Color32(74, 176, 253, 255),//6
							new Color32(107, 114, 255, 255),//7
							new Color32(158, 228, 66, 255),//8
							new Color32(68, 197, 50, 255),//9
							new Color32(217, 217, 217, 255),//10
							new Color32(178, 188, 178, 255),//11
							new Color32(235, 253, 255, 255),//12
							new Color32(221, 251, 255, 255),//13
							new Color32(254, 202, 47, 255),//55
							new Color32(255, 215, 52, 255),//65
							new Color32(254, 202, 47, 255),//75
							new Color32(252, 106, 33, 255),//85
							new Color32(4, 45, 56, 255),//0
							new Color32(18, 212, 227, 255),//5
							new Color32(0, 197, 220, 255),//1
							new Color32(0, 108, 123, 255),//2
							new Color32(21, 135, 151, 255)//3
						},
						new Color32[]
						{
							new Color32(219, 155, 78, 255),//0
							new Color32(223, 127, 92, 255),//1
							new Color32(253, 115, 156, 255),//2
							new Color32(240, 82, 115, 255),//3
							new Color32(18, 212, 227, 255),//4
							new Color32(0, 197, 220, 255),//5
							new Color32(255, 107, 107, 255),//6
							new Color32(255, 57, 57, 255),//7
							new Color32(167, 167, 167, 255),//8
							new Color32(126, 126, 126, 255),//9
							new Color32(125, 226, 241, 255),//10
							new Color32(72, 211, 234, 255),//11
							new Color32(145, 208, 82, 255),//20
							new Color32(120, 176, 63, 255),//21
							new Color32(231, 150, 147, 255),//30
							new Color32(225, 126, 101, 255),//31
							new Color32(208, 169, 85, 255),//40
							new Color32(230, 173, 81, 255),//41
							new Color32(249, 159, 213, 255),//50
							new Color32(253, 118, 154, 255),//51
							new Color32(109, 208, 139, 255),//60
							new Color32(83, 214, 127, 255),//61
							new Color32(16, 216, 236, 255),//70
							new Color32(26, 201, 235, 255),//71
							new Color32(193, 137, 239, 255),//80
							new Color32(191, 120, 247, 255),//81
							new Color32(26, 209, 200, 255),//90
							new Color32(6, 206, 190, 255),//91
							new Color32(108, 226, 246, 255),//101
							new Color32(184, 242, 255, 255),//111
							new Color32(252, 180, 68, 255),//0
							new Color32(252, 139, 98, 255),//1
							new Color32(253, 115, 156, 255),//2
							new Color32(240, 82, 115, 255),//3
							new Color32(18, 212, 227, 255),//4
							new Color32(0, 197, 220, 255),//5
							new Color32(255, 107, 107, 255),//6
							new Color32(255, 57, 57, 255),//7
							new Color32(167, 167, 167, 255),//8
							new Color32(126, 126, 126, 255)//9
						},
						new Color32[]
						{
							new Color32(222, 169, 47, 255),//0
							new Color32(134, 167, 63, 255),//1
							new Color32(0, 64, 92, 255),//2
							new Color32(196, 115, 116, 255),//3
							new Color32(51, 140, 152, 255),//4
							new Color32(0, 130, 147, 255),//5
							new Color32(255, 238, 219, 255),//6
							new Color32(255, 236, 106, 255),//7
							new Color32(198, 167, 131, 255),
							new Color32(255, 238, 219, 255),
							new Color32(242, 213, 182, 255),
							new Color32(38, 242, 253, 255),//0
							new Color32(106, 255, 197, 255),//1
							new Color32(87, 197, 215, 255),//2
							new Color32(35, 179, 200, 255),//3
							new Color32(1, 112, 128, 255),//4
							new Color32(124, 215, 229, 255),//5
							new Color32(2, 95, 100, 255),//0
							new Color32(2, 95, 100, 255),//1
							new Color32(1, 112, 128, 255),//2
							new Color32(1, 112, 128, 255),//3
							new Color32(0, 62, 71, 255),//4
							new Color32(47, 168, 186, 255),//0
							new Color32(47, 168, 186, 255),//1
							new Color32(21, 135, 151, 255),//2
							new Color32(139, 218, 198, 255)//3
						},
					},
					Body1FontAssetName = "Roboto-Bold SDF",
					Body2FontAssetName = "Roboto-Bold SDF",
					Subtitle1FontAssetName = "Roboto-Bold SDF",
					Subtitle2FontAssetName = "AvenirNext-Medium SDF",
					CaptionFontAssetName = "Roboto-Bold SDF",
					ButtonFontAssetName = "AvenirNext-Medium SDF",
					OverlineFontAssetName = "AvenirNext-Bold SDF",
					H1FontAssetName = "AvenirNext-Regular SDF",
					H2FontAssetName = "ArialRoundedMTBold SDF",
					H3FontAssetName = "AvenirNext-Bold SDF",
					H4FontAssetName = "AvenirNext-Regular SDF",
					H5FontAssetName = "AvenirNext-Medium SDF",
					H6FontAssetName = "AvenirNext-Bold SDF",
					H7FontAssetName = "Roboto-Medium SDF",
				};
				// Same index members as the other themes, so the base colours change only because
				// this theme's PrimAndSecd palette holds different colours at those positions.
				welrerenTheme._basePrimaryColor = WELRERENIndexInPalette._4;
				welrerenTheme._baseSecondaryColor = WELRERENIndexInPalette._16;
				// Same 19 slots, but the first six are swapped in tone. Slots 0 to 2 hold white
				// (alpha 255, 255, 97) and slots 3 to 5 hold black (alpha 222, 153, 97), while
				// slots 8 to 13 keep the black-then-white order of the other themes.
				welrerenTheme._textPalette = new List<Color32>
				{
					new Color32(255, 255, 255, 255),//20
					new Color32(255, 255, 255, 255),//30,
					new Color32(255, 255, 255, 97),//40
					new Color32(0, 0, 0, 222),//00
					new Color32(0, 0, 0, 153),//10
					new Color32(0, 0, 0, 97),//20
					new Color32(255, 130, 130, 255),//0
					new Color32(9, 178, 97, 255),//1
					new Color32(0, 0, 0, 222),//00
					new Color32(0, 0, 0, 153),//10
					new Color32(0, 0, 0, 97),//20
					new Color32(255, 255, 255, 255),//30
					new Color32(255, 255, 255, 168),//40
					new Color32(255, 255, 255, 97),//50
					new Color32(0, 0, 0, 204),//GameBoardTile00
					new Color32(0, 0, 0, 153),//GameBoardTile10
					new Color32(3, 215, 142, 255),//31 AlwaysGreenWord
					new Color32(255, 130, 130, 255),//60 InvalidWord
					new Color32(255, 255, 255, 255)//30
				};
				return welrerenTheme;
			}
		}

		/// <summary>
		/// Built in the same order again, and its six palette lengths (20, 25, 25, 23, 30, 26)
		/// match ThemeWWCurrent, so the same index ranges are valid in both.
		/// </summary>
		public static WELRERENTheme ChristmasTheme
		{
			get
			{
				var welrerenTheme = new WELRERENTheme()
				{
					Theme = WELRERENThemes.ChristmasTheme,
					_colorPalettes = new List<Color32[]>()
					{
						new Color32[]
						{
							new Color32(71, 0, 5, 255),//4
							new Color32(96, 4, 11, 255),//5,
							new Color32(130, 11, 19, 255),//4
							new Color32(149, 31, 28, 255),//5
							new Color32(175, 43, 39, 255),//6
							new Color32(197, 69, 60, 255),//7
							new Color32(212, 99, 91, 255),//8
							new Color32(224, 118, 111, 255),//9
							new Color32(224, 148, 132, 255),//10
							new Color32(237, 186, 175, 255),//11
							new Color32(236, 119, 41, 255),//1
							new Color32(243, 159, 52, 255),//2
							new Color32(247, 182, 58, 255),//3
							new Color32(251, 205, 64, 255),//4
							new Color32(253, 223, 67, 255),//5
							new Color32(255, 228, 93, 255),//16
							new Color32(255, 232, 120, 255),//7
							new Color32(255, 239, 157, 255),//18
							new Color32(255, 245, 196, 255),//19
							new Color32(255, 251, 231, 255)//20
						},
						new Color32[]
						{
							new Color32(0, 113, 81, 255),//4
							new Color32(0, 129, 92, 255),//5
							new Color32(0, 162, 116, 255),//6
							new Color32(1, 199, 210, 153),//7
							new Color32(36, 207, 214, 255),//8
							new Color32(86, 216, 221, 255),//9
							new Color32(139, 228, 230, 255),//10
							new Color32(32, 201, 209, 255),//11
							new Color32(0, 225, 240, 255),//12
							new Color32(167, 138, 107, 255),//5
							new Color32(194, 166, 135, 255),//6
							new Color32(222, 199, 174, 255),//7
							new Color32(255, 86, 108, 255),//8
							new Color32(255, 139, 150, 255),//9
							new Color32(255, 198, 210, 255),//10
							new Color32(255, 232, 238, 255),//11
							new Color32(153, 67, 255, 255),//12
							new Color32(233, 211, 189, 255),//13
							new Color32(255, 239, 221, 255),//0
							new Color32(197, 69, 60, 255),//91
							new Color32(212, 99, 91, 255),//92
							new Color32(183, 158, 135, 188),//83
							new Color32(0, 0, 0, 138),//98
							new Color32(0, 129, 92, 255),//94
							new Color32(0, 162, 116, 255)//95
						},
						new Color32[]
						{
							new Color32(255, 239, 221, 255),//9
							new Color32(231, 207, 183, 255),//10
							new Color32(0, 0, 0, 222),//0
							new Color32(0, 0, 0, 97),//1
							new Color32(0, 0, 0, 138),//2
							new Color32(255, 67, 67, 255),//3
							new Color32(77, 0, 0, 255),//4
							new Color32(255, 255, 255, 255),//0
							new Color32(255, 255, 255, 97),//1
							new Color32(255, 255, 255, 138),//2
							new Color32(46, 30, 31, 209),//3
							new Color32(224, 224, 224, 255),//4
							new Color32(190, 190, 190, 255),//0
							new Color32(151, 151, 151, 255),//1
							new Color32(46, 30, 31, 209),//2
							new Color32(253, 250, 205, 255),//3
							new Color32(84, 223, 173, 255),//4
							new Color32(0, 205, 135, 255),//0
							new Color32(34, 31, 32, 255),//1
							new Color32(175, 43, 39, 255),//2
							new Color32(13, 0, 55, 255),//3
							new Color32(246, 229, 213, 255),//4
							new Color32(151, 136, 171, 255),//0
							new Color32(237, 186, 175, 255),//1
							new Color32(0, 113, 81, 255)//2
						},
						new Color32[]
						{
							new Color32(0, 207, 78, 255),//2
							new Color32(0, 165, 62, 255),//12
							new Color32(214, 75, 59, 255),//32
							new Color32(188, 53, 61, 255),//42
							new Color32(0, 176, 103, 255),//4
							new Color32(0, 196, 117, 255),//14
							new Color32(74, 176, 253, 255),//5
							new Color32(107, 114, 255, 255),//6
							new Color32(150, 235, 177, 255),//17
							new Color32(87, 231, 67, 255),//8
							new Color32(192, 183, 175, 255),//10
							new Color32(179, 162, 149, 255),//11
							new Color32(235, 253, 255, 255),//12
							new Color32(218, 251, 255, 255),//13
							new Color32(255, 204, 0, 255),//55
							new Color32(255, 215, 52, 255),//65
							new Color32(255, 204, 0, 255),//75
							new Color32(255, 105, 0, 255),//85
							new Color32(46, 30, 31, 255),//0
							new Color32(193, 137, 239, 255),//5
							new Color32(191, 120, 247, 255),//1
							new Color32(214, 75, 59, 255),//2
							new Color32(188, 53, 61, 255)//3
						},
						new Color32[]
						{
							new Color32(234, 159, 69, 255),//0
							new Color32(252, 139, 98, 255),//1
							new Color32(230, 107, 153, 255),//2
							new Color32(227, 82, 112, 255),//3
							new Color32(61, 179, 199, 255),//4
							new Color32(1, 155, 193, 255),//5
							new Color32(255, 107, 107, 255),//6
							new Color32(255, 57, 57, 255),//7
							new Color32(167, 167, 167, 255),//8
							new Color32(126, 126, 126, 255),//9
							new Color32(121, 226, 242, 255),//10
							new Color32(61, 211, 236, 255),//11
							new Color32(181, 147, 115, 255),//20
							new Color32(166, 133, 103, 255),//21
							new Color32(249, 205, 203, 255),//30
							new Color32(247, 156, 133, 255),//31
							new Color32(242, 227, 153, 255),//40
							new Color32(255, 186, 109, 255),//41
							new Color32(251, 158, 214, 255),//50
							new Color32(255, 117, 153, 255),//51
							new Color32(109, 208, 139, 255),//60
							new Color32(83, 214, 127, 255),//61
							new Color32(16, 216, 236, 255),//70
							new Color32(26, 201, 235, 255),//71
							new Color32(193, 137, 239, 255),//80
							new Color32(191, 120, 247, 255),//81
							new Color32(26, 209, 200, 255),//90
							new Color32(6, 206, 190, 255),//91
							new Color32(108, 226, 246, 255),//101
							new Color32(184, 242, 255, 255)//111
						},
						new Color32[]
						{
							new Color32(98, 209, 179, 255),//0
							new Color32(107, 192, 232, 255),//1
							new Color32(238, 125, 128, 255),//2
							new Color32(233, 150, 92, 255),//3
							new Color32(235, 209, 185, 255),//4
							new Color32(246, 229, 213, 255),//5
							new Color32(160, 119, 84, 255),//6
							new Color32(210, 100, 100, 255),//7
							new Color32(80, 46, 15, 255),
							new Color32(160, 119, 84, 255),
							new Color32(121, 85, 57, 255),
							new Color32(114, 164, 62, 255),//0
							new Color32(37, 120, 0, 255),//1
							new Color32(212, 66, 50, 255),//2
							new Color32(210, 177, 144, 255),//3
							new Color32(255, 255, 255, 255),//4
							new Color32(255, 239, 221, 255),//5
							new Color32(0, 198, 130, 255),//6
							new Color32(14, 219, 145, 255),//7
							new Color32(233, 211, 189, 255),//8
							new Color32(253, 223, 67, 255),//9
							new Color32(149, 31, 28, 255),//0
							new Color32(224, 118, 111, 255),//1
							new Color32(96, 4, 11, 255),//2
							new Color32(149, 31, 28, 255),//3
							new Color32(224, 167, 151, 255)//4
						},
					},
					Body1FontAssetName = "Roboto-Bold SDF",
					Body2FontAssetName = "Roboto-Bold SDF",
					Subtitle1FontAssetName = "Roboto-Bold SDF",
					Subtitle2FontAssetName = "AvenirNext-Medium SDF",
					CaptionFontAssetName = "Roboto-Bold SDF",
					ButtonFontAssetName = "AvenirNext-Medium SDF",
					OverlineFontAssetName = "AvenirNext-Bold SDF",
					H1FontAssetName = "AvenirNext-Regular SDF",
					H2FontAssetName = "ArialRoundedMTBold SDF",
					H3FontAssetName = "AvenirNext-Bold SDF",
					H4FontAssetName = "AvenirNext-Regular SDF",
					H5FontAssetName = "AvenirNext-Medium SDF",
					H6FontAssetName = "AvenirNext-Bold SDF",
					H7FontAssetName = "Roboto-Medium SDF",
				};
				// Same index members as the other two themes, so only the palette contents change
				// the base colours.
				welrerenTheme._basePrimaryColor = WELRERENIndexInPalette._4;
				welrerenTheme._baseSecondaryColor = WELRERENIndexInPalette._16;
				// Slots 0 to 13 equal ThemeWWCurrent's. The tile slots 14 and 15 are white (alpha
				// 255 and 204) where the other themes use black, and slot 18 is half-transparent
				// black (alpha 127) instead of opaque white.
				welrerenTheme._textPalette = new List<Color32>
				{
					new Color32(0, 0, 0, 222),//00
					new Color32(0, 0, 0, 153),//10
					new Color32(0, 0, 0, 97),//20
					new Color32(255, 255, 255, 255),//30
					new Color32(255, 255, 255, 168),//40
					new Color32(255, 255, 255, 97),//50
					new Color32(255, 0, 0, 255),//60
					new Color32(9, 178, 97, 255),//70
					new Color32(0, 0, 0, 222),//AlwaysBlack00
					new Color32(0, 0, 0, 153),//AlwaysBlack10
					new Color32(0, 0, 0, 97),//AlwaysBlack20
					new Color32(255, 255, 255, 255),//AlwaysWhite30
					new Color32(255, 255, 255, 168),//AlwaysWhite40
					new Color32(255, 255, 255, 97),//AlwaysWhite50
					new Color32(255, 255, 255, 255),//GameBoardTile00
					new Color32(255, 255, 255, 204),//GameBoardTile10
					new Color32(20, 127, 0, 255),//31 AlwaysGreenWord
					new Color32(211, 16, 16, 255),//60 InvalidWord
					new Color32(0, 0, 0, 127)//30
				};
				return welrerenTheme;
			}
		}
		#endregion End of ThemeColors

		/// <summary>
		/// Every getter used here builds a new WELRERENFontObj, so each theme gets its own entries
		/// and changing one theme's font object leaves other themes untouched.
		/// </summary>
		public WELRERENTheme()
		{
			// Built in the constructor, so it exists before any object initializer in the static
			// theme properties runs. Each key appears once, so the collection initializer's Add
			// calls do not throw. A text type missing from these 14 keys throws
			// KeyNotFoundException through the indexer, while TryGetValue reports it as absent.
			WELRERENFontObjDictionary = new Dictionary<WELRERENTextType, WELRERENFontObj>()
			{
				{ WELRERENTextType.H1, H1FontObj },
				{ WELRERENTextType.H2, H2FontObj },
				{ WELRERENTextType.H3, H3FontObj },
				{ WELRERENTextType.H4, H4FontObj },
				{ WELRERENTextType.H5, H5FontObj },
				{ WELRERENTextType.H6, H6FontObj },
				{ WELRERENTextType.H7, H7FontObj },
				{ WELRERENTextType.Body1, Body1FontObj },
				{ WELRERENTextType.Body2, Body2FontObj },
				{ WELRERENTextType.Subtitle1, Subtitle1FontObj },
				{ WELRERENTextType.Subtitle2, Subtitle2FontObj },
				{ WELRERENTextType.Caption, CaptionFontObj },
				{ WELRERENTextType.Button, ButtonFontObj },
				{ WELRERENTextType.Overline, OverlineFontObj },
			};
		}
	}
}
