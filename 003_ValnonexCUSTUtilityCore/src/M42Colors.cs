/*
 * Holds color constants: named fourteen-step palettes parsed from hex strings, single product
 * colors, the Old and SV sets, the Colors2017 table and the Colors2023 groups. Each palette
 * instance keeps its colors in an array indexed by PaletIndex, and Defaults maps a ColorIndex to
 * the matching shared palette. Static fields initialize in declaration order, so fields built from
 * other fields, such as MainOrange and Colors2017, sit below the fields they read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
	public class M42Colors
	{
		/// <summary>
		/// Casts the enum to its ordinal, so P050 reads slot 0 and A700 slot 13; the setter changes
		/// the shared palette object for every holder, including everything obtained from Defaults.
		/// </summary>
		public Color this[PaletIndex index]
		{
			get { return _colors[(int)index]; }
			set { _colors[(int)index] = value; }
		}

		/// <summary>
		/// P500 is ordinal 5, the sixth string passed to the constructor; for Orange that is
		/// "#fc8529".
		/// </summary>
		public Color Main => _colors[(int)PaletIndex.P500];

		private Color[] _colors;

		/// <summary>
		/// Parses each hex string with ColorTranslator.FromHtml, keeping the order given, so
		/// strings must follow PaletIndex order; a malformed string throws while the class
		/// initializes. Fewer than fourteen strings leave later PaletIndex values outside the
		/// array.
		/// </summary>
		internal M42Colors(params string[] values)
		{
			_colors = values
				.Select(ColorTranslator.FromHtml)
				.ToArray();
		}

		/// <summary>
		/// Every ColorIndex except Orange has its own case; Orange and any undefined cast value
		/// fall to default and get the Orange palette. The result is the static instance itself,
		/// not a copy.
		/// </summary>
		public static M42Colors Defaults(ColorIndex index)
		{
			switch (index)
			{
				case ColorIndex.Petrol: return M42Colors.Petrol;
				case ColorIndex.Blue: return M42Colors.Blue;
				case ColorIndex.Rose: return M42Colors.Rose;
				case ColorIndex.Pink: return M42Colors.Pink;
				case ColorIndex.Yellow: return M42Colors.Yellow;
				case ColorIndex.Green: return M42Colors.Green;
				case ColorIndex.DarkGrey: return DarkGrey;
				case ColorIndex.Black: return Black;
				case ColorIndex.Red: return Red;
				case ColorIndex.White: return White;
				case ColorIndex.Grey: return Grey;
				case ColorIndex.LightGrey: return LightGrey;
				default: return M42Colors.Orange;
			}
		}

		/// <summary>
		/// The Description attributes give DarkGrey and LightGrey labels with a space.
		/// </summary>
		public enum ColorIndex
		{
			Orange,
			Petrol,
			Blue,
			Rose,
			Yellow,
			Green,
			Pink,
			[Description("Dark Grey")]DarkGrey,
			Black,
			Red,
			White,
			Grey,
			[Description("Light Grey")]LightGrey
		}

		/// <summary>
		/// Ten P steps then four A steps, matching the order of the fourteen strings each palette
		/// passes to the constructor; the ordinal is the array index.
		/// </summary>
		public enum PaletIndex
		{
			P050,
			P100,
			P200,
			P300,
			P400,
			P500,
			P600,
			P700,
			P800,
			P900,

			A100,
			A200,
			A400,
			A700
		}

		/// <summary>
		/// Orange is the Defaults fallback and the source of MainOrange, so it must stay declared
		/// above MainOrange.
		/// </summary>
		public static M42Colors Orange = new M42Colors(
			"#ffefe3", "#fed9bc", "#fdc294", "#fca968", "#fb9748", "#fc8529", "#e47925", "#cb6c21", "#b25e1d", "#834515",
			"#ffdfca", "#ffb98a", "#ff8a3b", "#e56e1f");

		public static M42Colors Petrol = new M42Colors(
			"#e4e7e8", "#bfc5c9", "#98a3a8", "#6d7d84", "#38515e", "#304651", "#2b3f49", "#273841", "#223139", "#19242a",
			"#bfc5c9", "#98a3a8", "#4e616a", "#273841");

		public static M42Colors Blue = new M42Colors(
			"#def2fa", "#b0dff3", "#81cceb", "#4eb7e3", "#28a8dd", "#0399d7", "#028bc3", "#027cae", "#026c98", "#015070",
			"#b8edff", "#83dffc", "#1bb9ea", "#009ac9");

		public static M42Colors Rose = new M42Colors(
			"#ffe7e7", "#fec6c6", "#fda4a4", "#fc7e7e", "#fb6363", "#fb4848", "#e44141", "#cb3a3a", "#b23333", "#832525",
			"#ffc0c0", "#fc9090", "#ff5a5a", "#db2121");

		public static M42Colors Yellow = new M42Colors(
			"#fff8e1", "#ffeeb9", "#ffe38e", "#ffd760", "#ffcf3e", "#ffc71d", "#e8b51a", "#cfa117", "#b58d14", "#85680f",
			"#ffe69f", "#ffd876", "#ffe150", "#e2ad27");

		public static M42Colors Green = new M42Colors(
			"#e3f5e3", "#bde7bd", "#96d995", "#6ac96a", "#4bbe4a", "#2cb32b", "#28a227", "#239122", "#1f7f1e", "#175d16",
			"#aae8aa", "#76ed72", "#45d841", "#30b72c");

		public static M42Colors Pink = new M42Colors(
			"#ffe2eb", "#febad0", "#fe91b4", "#fd6495", "#fc437f", "#fc2369", "#e51f5f", "#cc1c55", "#b3184a", "#831236",
			"#fca7c6", "#ff78af", "#ff3b82", "#e52369");

		public static M42Colors DarkGrey = new M42Colors(
			"#e3e4e4", "#bdbec0", "#95979a", "#6a6d70", "#4a4e52", "#2b2f34", "#272a2f", "#22262a", "#1e2124", "#16181b",
			"#b3b9c4", "#8a93a0", "#434851", "#5a646d");

		public static M42Colors Black = new M42Colors(
			"#e8e8e9", "#d0d2d3", "#a1a4a7", "#72777c", "#434950", "#141c24", "#10161d", "#0c1116", "#080b0e", "#040607",
			"#464e56", "#2d353d", "#00030b", "#000000");

		public static M42Colors Red = new M42Colors(
			"#fbeae6", "#f8d5cc", "#f1ab99", "#e98066", "#e25633", "#db2c00", "#af2300", "#831a00", "#581200", "#2c0900",
			"#ff5e32", "#f44519", "#c21300", "#a90000");

		/// <summary>
		/// White repeats "#fefefe" and "#fdfdfd" in adjacent steps, so those steps compare equal.
		/// </summary>
		public static M42Colors White = new M42Colors(
			"#ffffff", "#fefefe", "#fefefe", "#fdfdfd", "#fdfdfd", "#fcfcfc", "#cacaca", "#979797", "#656565", "#323232",
			"#ffffff", "#ffffff", "#e3e3e3", "#cacaca");

		public static M42Colors Grey = new M42Colors(
			"#f4f5f5", "#e9ebeb", "#d4d6d7", "#bec2c2", "#a9adae", "#93999a", "#767a7b", "#585c5c", "#3b3d3e", "#1d1f1f",
			"#c5cbcc", "#acb2b3", "#7a8081", "#616768");

		public static M42Colors LightGrey = new M42Colors(
			"#fbfbfb", "#f7f7f7", "#efefef", "#e8e8e8", "#e0e0e0", "#d8d8d8", "#adadad", "#828282", "#565656", "#2b2b2b",
			"#ffffff", "#f1f1f1", "#bfbfbf", "#a6a6a6");

		/// <summary>
		/// Copies the Color struct at type initialization, so later writes through the Orange
		/// indexer leave MainOrange unchanged; placed above Orange, this initializer would
		/// dereference a null field and the type initializer would throw.
		/// </summary>
		public static Color MainOrange = Orange.Main;
		/// <summary>
		/// These fields are not readonly and Colors2017 reads them once, so reassigning one later
		/// does not update that table.
		/// </summary>
		public static Color MainTurquoise = Color.FromArgb(128, 205, 169);
		public static Color UEM = Color.FromArgb(154, 128, 205);
		public static Color ServiceManagement = Color.FromArgb(74, 124, 226);
		public static Color MyWorkspace = Color.FromArgb(250, 188, 64);
		public static Color SoftwareAssetManagement = Color.FromArgb(232, 65, 94);
		public static Color Mpl = Color.FromArgb(102, 153, 204);

		/// <summary>
		/// Fixed readonly RGB values, unlike the reassignable top-level fields.
		/// </summary>
		public static class Old
		{
			public static readonly Color Green = Color.FromArgb(119, 204, 51);
			public static readonly Color Turquoise = Color.FromArgb(96, 141, 160);
			public static readonly Color DarkGrey = Color.FromArgb(76, 80, 85);
			public static readonly Color LightGrey = Color.FromArgb(193, 195, 197);
		}

		/// <summary>
		/// Readonly colors grouped by name prefix: object-inspector backgrounds and foregrounds,
		/// HTML export, tree nodes and grid views.
		/// </summary>
		public static class SV
		{
			public static readonly Color WindowColor = Color.FromArgb(255, 221, 136);
			public static readonly Color Text = Color.FromArgb(20, 28, 36);
			public static readonly Color GreyText = Color.FromArgb(152, 153, 154);
			public static readonly Color DarkGreyText = Color.FromArgb(101, 102, 103);
			public static readonly Color Error = Color.FromArgb(204, 51, 0);

			public static readonly Color ObjectInspectDefaultBack = Color.FromArgb(255, 255, 255);
			public static readonly Color ObjectInspectDefaultBackMandatory = Color.FromArgb(255, 255, 221);
			public static readonly Color ObjectInspectPassiveBack = Color.FromArgb(221, 238, 255);
			public static readonly Color ObjectInspectActiveBack = Color.FromArgb(212, 230, 255);
			/// <summary>
			/// Same RGB as MainTurquoise and GridViewSelectionBackColor but a separate literal, so
			/// changing one leaves the others as they are.
			/// </summary>
			public static readonly Color ObjectInspectDefaultSelectedBack = Color.FromArgb(128, 205, 169);
			public static readonly Color ObjectInspectPassiveSelectedBack = Color.FromArgb(51, 187, 102);
			public static readonly Color ObjectInspectActiveSelectedBack = Color.FromArgb(51, 187, 102);

			public static readonly Color ObjectInspectDefaultFore = Color.FromArgb(0, 0, 0);
			public static readonly Color ObjectInspectPassiveFore = Color.FromArgb(0, 0, 0);
			public static readonly Color ObjectInspectActiveFore = Color.FromArgb(0, 0, 0);
			public static readonly Color ObjectInspectDefaultSelectedFore = Color.FromArgb(0, 0, 0);
			public static readonly Color ObjectInspectPassiveSelectedFore = Color.FromArgb(0, 0, 0);
			public static readonly Color ObjectInspectActiveSelectedFore = Color.FromArgb(0, 0, 0);

			public static readonly Color HtmlExportAsqlAs = Color.FromArgb(102, 153, 204);
			/// <summary>
			/// C# has no octal literals, so leading zeros here and below are decimal: 051 is 51.
			/// </summary>
			public static readonly Color HtmlExportAsqlAlias = Color.FromArgb(051, 153, 000);

			public static readonly Color SpecialNodeBackColor = Color.FromArgb(252, 244, 228);
			/// <summary>
			/// Same components as the Orange palette's P500 string, kept as its own literal.
			/// </summary>
			public static readonly Color SpecialNodeForeColor = Color.FromArgb(252, 133, 41);
			public static readonly Color ClassNodeForeColor = Color.FromArgb(068, 068, 068);
			public static readonly Color SimpleClassNodeForeColor = Color.FromArgb(119, 034, 153);
			public static readonly Color PickupNodeForeColor = Color.FromArgb(068, 153, 034);
			public static readonly Color LanguageNodeForeColor = Color.FromArgb(068, 085, 119);
			public static readonly Color StagingNodeForeColor = Color.FromArgb(119, 085, 068);
			public static readonly Color BasicNodeForeColor = Color.FromArgb(085, 119, 119);
			public static readonly Color RelatedClassNodeForeColor = Color.FromArgb(119, 119, 119);
			public static readonly Color FileImport = Color.FromArgb(051, 102, 153);
			public static readonly Color TypeNodeForeColor = Color.FromArgb(068, 068, 068);
			public static readonly Color SimpleTypeNodeForeColor = Color.FromArgb(119, 034, 153);

			// GridView colors
			public static readonly Color GridViewBackgroundColor = Color.FromArgb(191, 197, 201);
			public static readonly Color GridViewGridColor = Color.FromArgb(187, 187, 187);
			public static readonly Color GridViewBackColor = Color.FromArgb(255, 255, 255);
			public static readonly Color GridViewHighlightBackColor = Color.FromArgb(255, 255, 221);
			public static readonly Color GridViewHighlightForeColor = Color.FromArgb(238, 102, 000);
			public static readonly Color GridViewAlternateBackColor = Color.FromArgb(240, 245, 250);
			public static readonly Color GridViewDarkBackColor = Color.FromArgb(250, 250, 250);
			public static readonly Color GridViewDarkAlternateBackColor = Color.FromArgb(235, 240, 245);
			public static readonly Color GridViewForeColor = Color.FromArgb(000, 000, 051);
			/// <summary>
			/// Pastel runs once when SV initializes, on the same base value as GridViewForeColor.
			/// </summary>
			public static readonly Color GridViewForeColorLight = Color.FromArgb(000, 000, 051).Pastel(0.65);
			
			public static readonly Color GridViewSelectionBackColor = Color.FromArgb(128, 205, 169);
			public static readonly Color GridViewSelectionForeColor = Color.FromArgb(000, 051, 000);
			public static readonly Color GridViewMarkingColor = Color.FromArgb(252, 133, 041).Pastel(0.7);
			public static readonly Color GridViewMarkingOkColor = Color.FromArgb(153, 230, 051).Pastel(0.7);
			public static readonly Color ValueSuggestion = Color.FromArgb(000, 136, 000);
			public static readonly Color ValueHighlight = Color.FromArgb(136, 000, 000);
		}

		/// <summary>
		/// Keys of Colors2017, one entry per value; several carry Description attributes with
		/// spaced labels.
		/// </summary>
		public enum Color2017
		{
			White,
			Dark,
			[Description("Light Blue Grey")]
			LightBlueGrey,
			[Description("Light Turquoise Grey")]
			LightTurquoiseGrey,
			[Description("Main Orange")]
			MainOrange,
			[Description("Main Turquoise")]
			MainTurquoise,
			UEM,
			[Description("Service Management")]
			ServiceManagement,
			MyWorkspace,
			[Description("Software Asset Management")]
			SoftwareAssetManagement,
			[Description("Marketplace Product Line")]
			Mpl
		}

		/// <summary>
		/// Plain RGB values that Colors2017 reads for Dark, LightBlueGrey and LightTurquoiseGrey.
		/// </summary>
		public static Color Pantone541U = Color.FromArgb(029, 058, 083);
		public static Color Pantone538U = Color.FromArgb(223, 234, 241);
		public static Color Pantone642U = Color.FromArgb(232, 240, 243);

		/// <summary>
		/// Holds an entry for each of the eleven Color2017 values, so indexing by any defined value
		/// succeeds; a new enum value needs an entry here or the indexer throws
		/// KeyNotFoundException. Entries are copies taken at class initialization, and the list
		/// stays writable.
		/// </summary>
		public static SortedList<Color2017, Color> Colors2017 = new SortedList<Color2017, Color>
		{
			{ Color2017.White, Color.White },
			{ Color2017.Dark, Pantone541U },
			{ Color2017.LightBlueGrey, Pantone538U },
			{ Color2017.LightTurquoiseGrey, Pantone642U },
			{ Color2017.MainOrange, MainOrange },
			{ Color2017.MainTurquoise, MainTurquoise },
			{ Color2017.UEM, UEM },
			{ Color2017.ServiceManagement, ServiceManagement },
			{ Color2017.MyWorkspace, MyWorkspace },
			{ Color2017.SoftwareAssetManagement, SoftwareAssetManagement },
			{ Color2017.Mpl, Mpl }
		};

		/// <summary>
		/// Nested static classes initialize on first use, so Tints can read Primary and Secondary
		/// wherever they are declared.
		/// </summary>
		public static class Colors2023
		{
			public static Color Black = Color.FromArgb(32, 35, 38);
			public static Color White = Color.FromArgb(253, 253, 249);

			public static class Primary
			{
				public static Color Orange = Color.FromArgb(248, 98, 000);
				public static Color SevilleOrange = Color.FromArgb(243, 151, 70);
				public static Color BloodOrange = Color.FromArgb(243, 125, 98);
			}

			public static class Secondary
			{
				public static Color Blue = Color.FromArgb(75, 166, 253);
				public static Color Teal = Color.FromArgb(68, 215, 213);
				public static Color Purple = Color.FromArgb(160, 117, 253);
				public static Color Lavender = Color.FromArgb(238, 154, 253);
				public static Color Green = Color.FromArgb(21, 205, 203);
				public static Color LimeGreen = Color.FromArgb(109, 239, 189);
			}

			public static class Tints
			{
				/// <summary>
				/// Each tint is computed once from its base when Tints first initializes;
				/// reassigning a Primary or Secondary field afterwards leaves the tint at its old
				/// value.
				/// </summary>
				public static Color Orange = Primary.Orange.Pastel(0.75);
				public static Color SevilleOrange = Primary.SevilleOrange.Pastel(0.75);
				public static Color BloodOrange = Primary.BloodOrange.Pastel(0.75);

				public static Color Blue = Secondary.Blue.Pastel(0.75);
				public static Color Teal = Secondary.Teal.Pastel(0.75);
				public static Color Purple = Secondary.Purple.Pastel(0.75);
				public static Color Lavender = Secondary.Lavender.Pastel(0.75);
				public static Color Green = Secondary.Green.Pastel(0.75);
				public static Color LimeGreen = Secondary.LimeGreen.Pastel(0.75);
			}
		}
	}
}
