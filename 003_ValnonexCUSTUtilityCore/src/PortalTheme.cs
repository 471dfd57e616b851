/*
 * Holds a portal theme: theme-wide colors, font, logo and tab-strip settings, plus one style item
 * per element kind kept in _items. Items are created lazily by GetItem and seeded from the theme's
 * Gradient and BaseColor. The named item properties read through GetItem, while SetItem and the
 * property setters replace entries and call Reset so that each item's Kind matches its key.
 * LoadFromXml builds the theme from short XML attribute names and then fills items from Item
 * children. SaveToFile writes the same attributes back, with one Item per kind other than Theme.
 * Extension methods give per-kind radius caps, a prominence test and default foreground colors,
 * and PortalThemeBorder describes one border edge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml;

namespace Valnonex.CUSTUtility.Core
{

    /// <summary>
    /// Theme-wide settings are shown as ordered properties, while the per-kind items are kept out
    /// of the grid with Browsable(false) and are reached through GetItem or the named properties.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty(nameof(Name))]
    public class PortalTheme
    {

        /// <summary>
        /// LoadFromXml sets these two fields to the loaded Name and file path; nothing in this
        /// class updates them later when Name changes or the theme is saved.
        /// </summary>
        public string OriginalName;
        public string OriginalFile;

        /// <summary>
        /// Maps each element kind to its style item, ordered by enum value. Entries appear on first
        /// GetItem, so an empty list simply means no kind has been touched yet.
        /// </summary>
        private SortedList<PortalThemeKind, PortalThemeItem> _items = new SortedList<PortalThemeKind, PortalThemeItem>();

        [DisplayName("Element Kind"), PropertyOrder(0)]
        public string KindName => PortalThemeKind.Theme.ToString(EnumStringChoice.Description);

        [PropertyOrder(1000)]
        public string Name { get; set; }



        [Browsable(false), PropertyOrder(1200)]
        public float Gradient { get; set; }

        [DisplayName("Base Color"), PropertyOrder(1050)]
        public Color BaseColor { get; set; }




        /// <summary>
        /// Same white that LoadFromXml uses when the H attribute gives no color.
        /// </summary>
        private Color _headerColor = Color.FromArgb(0xff, 0xff, 0xff);
        [DisplayName("Header Color"), PropertyOrder(1110)]
        public Color HeaderColor
        {
            get
            {
                return _headerColor;
            }
            set
            {
                _headerColor = value;
            }
        }

        private bool _hasHeaderGradientColor = false;

        /// <summary>
        /// Starts disabled; LoadFromXml enables it only when HHG is exactly "1".
        /// </summary>
        private OptionalColor _headerGradientColor = new OptionalColor(false, 255, 255, 255);
        [DisplayName("Header Gradient Color"), PropertyOrder(1112)]
        public OptionalColor HeaderGradientColor
        {
            get
            {
                return _headerGradientColor;
            }
            set
            {
                _headerGradientColor = value;
            }
        }


        private Color _gradientColor = Color.FromArgb(0xe6, 0xe6, 0xe6);
        [DisplayName("Gradient Color"), PropertyOrder(1120)]
        public Color GradientColor
        {
            get
            {
                return _gradientColor;
            }
            set
            {
                _gradientColor = value;
            }
        }


        /// <summary>
        /// Enabled by default here, but LoadFromXml enables it only when UD is exactly "1", so a
        /// file without UD loads with the drop color disabled even though the gray value is kept.
        /// </summary>
        private OptionalColor _headerDropColor = new OptionalColor(true, 178, 178, 178);
        [DisplayName("Header Drop Color"), PropertyOrder(1140)]
        public OptionalColor HeaderDropColor
        {
            get
            {
                return _headerDropColor;
            }
            set
            {
                _headerDropColor = value;
            }
        }

        /// <summary>
        /// Starts disabled with a light gray that matches the B fallback in LoadFromXml; UB equal
        /// to "1" turns it on.
        /// </summary>
        private OptionalColor _backgroundColor = new OptionalColor(false, 244, 243, 246);
        [DisplayName("Background Color"), PropertyOrder(1150)]
        public OptionalColor BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
            }
        }

        [DisplayName("Tab-strip gap"), PropertyOrder(1800)]
        public int TabStripGap { get; set; }

        [DisplayName("Tab-strip alignment"), PropertyOrder(1810)]
        public bool TabStripAlign { get; set; }

        [DisplayName("Show Container-border"), PropertyOrder(1820)]
        public bool ShowContainerBorder { get; set; }


        private PortalThemeLogo _logo;
        [DisplayName("Custom Logo"), PropertyOrder(1910)]
        public PortalThemeLogo Logo
        {
            get
            {
                // Creates an empty logo on first read. Even after the setter stores null, the
                // getter never returns null, which lets LoadFromXml and SaveToFile dereference it
                // without checks.
                return _logo ?? (_logo = new PortalThemeLogo());
            }
            set
            {
                _logo = value;
            }
        }

        private PortalThemeCustomFont _customFont;
        [DisplayName("Custom Font"), PropertyOrder(2010)]
        public PortalThemeCustomFont CustomFont
        {
            get
            {
                // Lazily created in the same way as Logo, so CustomFont itself is never null when
                // read.
                return _customFont ?? (_customFont = new PortalThemeCustomFont());
            }
            set
            {
                _customFont = value;
            }
        }



        /// <summary>
        /// Returns the cached item for the kind, or creates one with PortalThemeItem.Create, seeds
        /// its Dimming from Gradient and its BaseColor from BaseColor, and caches it. Later calls
        /// return that same instance, so changes made by callers persist in the theme. Example: the
        /// first NavigationBar read creates the item, and a second read returns the already
        /// modified object.
        /// </summary>
        public PortalThemeItem GetItem(PortalThemeKind kind)
        {
            PortalThemeItem result;
            if (!_items.TryGetValue(kind, out result))
            {
                result = PortalThemeItem.Create(this, kind);
                result.Dimming = Gradient;
                result.BaseColor = BaseColor;
                _items[kind] = result;
            }
            return result;
        }

        /// <summary>
        /// Stores the result of item.Copy(kind), not the argument itself, and returns the stored
        /// entry, so callers that want to keep editing the theme should use the return value.
        /// </summary>
        public PortalThemeItem SetItem(PortalThemeKind kind, PortalThemeItem item)
        {
            _items[kind] = item.Copy(kind);
            // Re-stamps Kind on every stored item, not just the one replaced here.
            Reset();
            return _items[kind];
        }

        /// <summary>
        /// Writes each key back into its item's Kind. The property setters store the assigned
        /// object as is, so this keeps Kind in step with the slot it occupies. If one instance sits
        /// under two keys, the key later in enum order wins, because the sorted list is walked in
        /// ascending order.
        /// </summary>
        private void Reset()
        {
            foreach (KeyValuePair<PortalThemeKind, PortalThemeItem> pair in _items)
            {
                pair.Value.Kind = pair.Key;
            }
        }

        /// <summary>
        /// Each item property below follows the same pattern: the getter goes through GetItem and
        /// may create the item, and the setter stores the value without copying it and then calls
        /// Reset. The value must not be null, because Reset dereferences every stored item.
        /// MaxRadius returns 4 for this kind, and it counts as Prominent with a white default
        /// foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem NavigationBar
        {
            get
            {
                return GetItem(PortalThemeKind.NavigationBar);
            }
            set
            {
                _items[PortalThemeKind.NavigationBar] = value;
                Reset();
            }
        }

        /// <summary>
        /// MaxRadius has no case for this kind and returns 0. The kind is Prominent with a white
        /// default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem NavigationBarSelected
        {
            get
            {
                return GetItem(PortalThemeKind.NavigationBarSelected);
            }
            set
            {
                _items[PortalThemeKind.NavigationBarSelected] = value;
                Reset();
            }
        }

        /// <summary>
        /// Also falls to MaxRadius's default of 0, and is Prominent with a white default
        /// foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem NavigationBarHover
        {
            get
            {
                return GetItem(PortalThemeKind.NavigationBarHover);
            }
            set
            {
                _items[PortalThemeKind.NavigationBarHover] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 9, Prominent, white default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem Button
        {
            get
            {
                return GetItem(PortalThemeKind.Button);
            }
            set
            {
                _items[PortalThemeKind.Button] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 9, not Prominent, black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem DecentButton
        {
            get
            {
                return GetItem(PortalThemeKind.DecentButton);
            }
            set
            {
                _items[PortalThemeKind.DecentButton] = value;
                Reset();
            }
        }

        /// <summary>
        /// Radius cap 5, Prominent, white default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem ButtonTouch
        {
            get
            {
                return GetItem(PortalThemeKind.ButtonTouch);
            }
            set
            {
                _items[PortalThemeKind.ButtonTouch] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 5, not Prominent, black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem DecentButtonTouch
        {
            get
            {
                return GetItem(PortalThemeKind.DecentButtonTouch);
            }
            set
            {
                _items[PortalThemeKind.DecentButtonTouch] = value;
                Reset();
            }
        }

        /// <summary>
        /// Radius cap 3 and black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem PanelHeader
        {
            get
            {
                return GetItem(PortalThemeKind.PanelHeader);
            }
            set
            {
                _items[PortalThemeKind.PanelHeader] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 6 and black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem PanelActive
        {
            get
            {
                return GetItem(PortalThemeKind.PanelActive);
            }
            set
            {
                _items[PortalThemeKind.PanelActive] = value;
                Reset();
            }
        }

        /// <summary>
        /// Radius cap 9 like Button, but with a black default foreground and not Prominent.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem PortalChoiceButton
        {
            get
            {
                return GetItem(PortalThemeKind.PortalChoiceButton);
            }
            set
            {
                _items[PortalThemeKind.PortalChoiceButton] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 12 and black default foreground; the active counterpart is Prominent and
        /// white.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabulatorButtonInactive
        {
            get
            {
                return GetItem(PortalThemeKind.TabulatorButtonInactive);
            }
            set
            {
                _items[PortalThemeKind.TabulatorButtonInactive] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 14 and black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabulatorButtonInactiveTouch
        {
            get
            {
                return GetItem(PortalThemeKind.TabulatorButtonInactiveTouch);
            }
            set
            {
                _items[PortalThemeKind.TabulatorButtonInactiveTouch] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 12, Prominent, white default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabulatorButtonActive
        {
            get
            {
                return GetItem(PortalThemeKind.TabulatorButtonActive);
            }
            set
            {
                _items[PortalThemeKind.TabulatorButtonActive] = value;
                Reset();
            }
        }


        /// <summary>
        /// Radius cap 14, Prominent, white default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabulatorButtonActiveTouch
        {
            get
            {
                return GetItem(PortalThemeKind.TabulatorButtonActiveTouch);
            }
            set
            {
                _items[PortalThemeKind.TabulatorButtonActiveTouch] = value;
                Reset();
            }
        }

        /// <summary>
        /// Radius cap 4 and black default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabStripItem
        {
            get
            {
                return GetItem(PortalThemeKind.TabStripItem);
            }
            set
            {
                _items[PortalThemeKind.TabStripItem] = value;
                Reset();
            }
        }

        /// <summary>
        /// Radius cap 4, Prominent, white default foreground.
        /// </summary>
        [Browsable(false)]
        public PortalThemeItem TabStripSelectedItem
        {
            get
            {
                return GetItem(PortalThemeKind.TabStripSelectedItem);
            }
            set
            {
                _items[PortalThemeKind.TabStripSelectedItem] = value;
                Reset();
            }
        }


        /// <summary>
        /// Clearing XmlResolver stops the document's external references from being fetched while
        /// loading. Errors from Load, such as a missing file or malformed XML, propagate to the
        /// caller. fileName is passed on so relative logo paths can be resolved and OriginalFile
        /// can be set.
        /// </summary>
        public static PortalTheme LoadFromFile(string installationRootPath, string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            return LoadFromXml(doc, installationRootPath, fileName);
        }

        public static PortalTheme LoadFromXml(XmlDocument xml, string installationRootPath, string fileName)
        {
            // The root element's name is not checked. Every attribute read below has a fallback
            // applied through ?? whenever ColorFromX or the parser yields nothing usable.
            XmlElement root = xml.DocumentElement;

            // Flags count as on only when the attribute is exactly "1". The header gradient color
            // falls back first to HG, then to H, then to white, so a file with only H gets a
            // gradient color equal to the header color, which stays disabled unless HHG is "1".
            PortalTheme result = new PortalTheme
            {
                Name = root.GetAttribute("N"),
                BaseColor = root.GetAttribute("BC").ColorFromX() ?? M42Colors.Orange.Main,
                BackgroundColor = new OptionalColor(string.Equals("1", root.GetAttribute("UB")),
                    root.GetAttribute("B").ColorFromX() ?? Color.FromArgb(0xf4, 0xf3, 0xf6)),
                GradientColor = root.GetAttribute("G").ColorFromX() ?? Color.FromArgb(0xe6, 0xe6, 0xe6),
                HeaderColor = root.GetAttribute("H").ColorFromX() ?? Color.FromArgb(0xff, 0xff, 0xff),
                HeaderGradientColor = new OptionalColor(string.Equals("1", root.GetAttribute("HHG")),
                    root.GetAttribute("HG").ColorFromX() ?? root.GetAttribute("H").ColorFromX() ??
                    Color.FromArgb(0xff, 0xff, 0xff)),
                HeaderDropColor = new OptionalColor(string.Equals("1", root.GetAttribute("UD")),
                    root.GetAttribute("D").ColorFromX() ?? Color.FromArgb(0xb2, 0xb2, 0xb2)),
                TabStripAlign = string.Equals("1", root.GetAttribute("TSA")),
            };
            result.OriginalName = result.Name;
            result.OriginalFile = fileName;


            // The unit is taken from FU only when it parses as an integer that is a defined
            // GraphicsUnit; for example "3" gives Point, while "99" or a missing value keeps
            // Pixel.
            string ff = root.GetAttribute("F");
            GraphicsUnit fu = GraphicsUnit.Pixel;
            float fs = 12f;
            if (int.TryParse(root.GetAttribute("FU"), out var fuTmp) && Enum.IsDefined(typeof(GraphicsUnit), fuTmp))
                fu = (GraphicsUnit)fuTmp;
            // float.TryParse here uses the invariant culture, matching the writer's
            // ToStringInvariant. An unreadable size falls back to 12.
            if (float.TryParse(root.GetAttribute("FS"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var fsTmp))
                fs = fsTmp;
            // Looks for the family name case-insensitively among the fonts installed on this
            // machine. When none matches, CustomFont.CustomFont keeps whatever
            // PortalThemeCustomFont starts with, so the same file can load differently on another
            // machine.
            FontFamily f = FontFamily.Families.FirstOrDefault(a =>
                string.Equals(a.Name, ff, StringComparison.OrdinalIgnoreCase));
            if (f != null)
                result.CustomFont.CustomFont = new Font(f, fs, fu);

            result.TabStripGap = int.TryParse(root.GetAttribute("TSG"), out var i) ? i : 0;
            result.ShowContainerBorder = string.Equals("1", root.GetAttribute("CB"));
            result.CustomFont.UseCustomFont = string.Equals("1", root.GetAttribute("UF"));
            result.Logo.UseLogo = string.Equals("1", root.GetAttribute("UL"));
            result.Logo.AlignLogo = string.Equals("1", root.GetAttribute("LA"));
            // The logo path goes through three steps. The exact token %locallogo% maps to the
            // installation's default logo image. A relative path is resolved against the theme
            // file's folder. A path whose file does not exist becomes null. Example: theme
            // C:\Themes\a.xml with L="logo.png" becomes C:\Themes\logo.png if that file exists. A
            // whitespace-only path is kept unchanged.
            result.Logo.LogoPath = root.GetAttribute("L");
            if (!string.IsNullOrWhiteSpace(result.Logo.LogoPath))
            {
                if (result.Logo.LogoPath.Equals("%locallogo%"))
                    result.Logo.LogoPath = Path.Combine(installationRootPath, @"Web\App_Themes\Default\Images\LogoBkg.png");
                string fullName = Path.IsPathRooted(result.Logo.LogoPath)
                    ? result.Logo.LogoPath
                    : Path.Combine(Path.GetDirectoryName(fileName) ?? "", result.Logo.LogoPath);
                result.Logo.LogoPath = !File.Exists(fullName) ? null : fullName;
            }

            // Only direct Item children are read. K is parsed case-insensitively, and an entry
            // whose K does not parse is skipped. Two entries for the same kind update the same
            // cached item, so the later one wins. Kinds absent from the file keep the defaults
            // from PortalThemeItem.Create.
            foreach (XmlElement element in root.SelectNodes("Item"))
            {
                if (Enum.TryParse(element.GetAttribute("K"), true, out PortalThemeKind kind))
                {
                    PortalThemeItem item = result.GetItem(kind);
                    PortalThemeShadowItem dropShadowItem = item as PortalThemeShadowItem;
                    PortalThemePanelItem panelItem = item as PortalThemePanelItem;
                    // Missing item colors fall back to the theme's BaseColor, not to the item's
                    // own base color.
                    item.BaseColor = element.GetAttribute("BC").ColorFromX() ?? result.BaseColor;
                    item.TopStart = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HTS")),
                        element.GetAttribute("TS").ColorFromX() ?? result.BaseColor);
                    item.TopEnd = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HTE")),
                        element.GetAttribute("TE").ColorFromX() ?? result.BaseColor);
                    item.BottomStart = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HBS")),
                        element.GetAttribute("BS").ColorFromX() ?? result.BaseColor);
                    item.BottomEnd = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HBE")),
                        element.GetAttribute("BE").ColorFromX() ?? result.BaseColor);
                    item.Reflex = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HRX")),
                        element.GetAttribute("RX").ColorFromX() ?? result.BaseColor);
                    // The box takes its width from W and its color from B. Each side reads W1–W4
                    // and B1–B4 (left, top, right, bottom) with W and B as fallbacks. This mirrors
                    // SaveToFile, which writes a side attribute only when that side differs from
                    // the box.
                    Color borderColor = element.GetAttribute("B").ColorFromX() ?? result.BaseColor;
                    item.Border = new PortalThemeBorderBox(
                        element.GetAttribute("W").ToInt(1),
                        borderColor)
                    {
                        Left = new PortalThemeBorder(Strings.CoalesceW(element.GetAttribute("W1"), element.GetAttribute("W")).ToInt(0),
                            element.GetAttribute("B1").ColorFromX() ?? borderColor),
                        Top = new PortalThemeBorder(Strings.CoalesceW(element.GetAttribute("W2"), element.GetAttribute("W")).ToInt(0),
                            element.GetAttribute("B2").ColorFromX() ?? borderColor),
                        Right = new PortalThemeBorder(Strings.CoalesceW(element.GetAttribute("W3"), element.GetAttribute("W")).ToInt(0),
                            element.GetAttribute("B3").ColorFromX() ?? borderColor),
                        Bottom = new PortalThemeBorder(Strings.CoalesceW(element.GetAttribute("W4"), element.GetAttribute("W")).ToInt(0),
                            element.GetAttribute("B4").ColorFromX() ?? borderColor),
                    };
                    item.Border.Common = string.Equals("1", Strings.CoalesceW(element.GetAttribute("CB"), "1"));
                    // Radius and dimming fall back to 3 and 0.1. Radius is not clamped to the
                    // kind's MaxRadius here.
                    item.Radius = element.GetAttribute("R").ToInt(3);
                    item.Dimming = element.GetAttribute("D").ToFloat(0.1f);
                    // Without a FC color, the foreground uses the kind's DefaultColor: black for
                    // subdued kinds and white for the rest.
                    item.ForeColor = new OptionalColor(
                        string.Equals("1", element.GetAttribute("HFC")),
                        element.GetAttribute("FC").ColorFromX() ?? kind.DefaultColor());

                    // HDS goes through ?? to "1" when EmptyToNull returns null, so the drop shadow
                    // stays on unless the file gives another value.
                    if (dropShadowItem != null)
                    {
                        dropShadowItem.HasDropShadow = string.Equals("1", element.GetAttribute("HDS").EmptyToNull() ?? "1");
                        dropShadowItem.DropShadow = element.GetAttribute("DS").ColorFromX() ?? Color.FromArgb(1, 1, 1);
                    }

                    // Both panel flags are off unless their attributes are exactly "1"; the two
                    // panel colors keep fixed fallbacks.
                    if (panelItem != null)
                    {
                        panelItem.HasPanelBorder = string.Equals("1", element.GetAttribute("HP"));
                        panelItem.HasPanelBackground = string.Equals("1", element.GetAttribute("HPB"));
                        panelItem.PanelBackground = element.GetAttribute("PB").ColorFromX() ?? Color.FromArgb(0xc2, 0xc3, 0xc6);
                        panelItem.PanelBackgroundGradient = element.GetAttribute("PBG").ColorFromX() ?? Color.FromArgb(0xff, 0xff, 0xff);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the whole document in memory and writes the file only at the end with
        /// File.WriteAllText. An exception during serialization therefore leaves any existing file
        /// untouched.
        /// </summary>
        public void SaveToFile(string installationRootPath, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = CommonUtils.XmlWriterWithEncoding(sb, new XmlWriterSettings
            {
                OmitXmlDeclaration = false,
                Indent = true,
            }))
            {
                // Attribute names here are the ones LoadFromXml reads, so any rename must be made
                // in both methods.
                writer.WriteStartElement("PortalTheme");
                writer.WriteAttributeString("BC", BaseColor.ToX());
                writer.WriteAttributeString("UB", BackgroundColor.Enabled.ToStringInvariant());
                writer.WriteAttributeString("B", BackgroundColor.Color.ToX(false));
                writer.WriteAttributeString("G", GradientColor.ToX(false));
                writer.WriteAttributeString("H", HeaderColor.ToX(false));
                writer.WriteAttributeString("HHG", HeaderGradientColor.Enabled.ToStringInvariant());
                writer.WriteAttributeString("HG", HeaderGradientColor.Color.ToX(false));
                writer.WriteAttributeString("UD", HeaderDropColor.Enabled.ToStringInvariant());
                writer.WriteAttributeString("D", HeaderDropColor.Color.ToX());
                writer.WriteAttributeString("UF", CustomFont.UseCustomFont.ToStringInvariant());
                // Requires CustomFont.CustomFont to be set, since its Size, Unit and FontFamily
                // are dereferenced without a null check.
                writer.WriteAttributeString("FS", CustomFont.CustomFont.Size.ToStringInvariant());
                writer.WriteAttributeString("FU", ((int)CustomFont.CustomFont.Unit).ToStringInvariant());
                writer.WriteAttributeString("UL", Logo.UseLogo.ToStringInvariant());
                writer.WriteAttributeString("LA", Logo.AlignLogo.ToStringInvariant());
                writer.WriteAttributeString("TSG", TabStripGap.ToStringInvariant());
                writer.WriteAttributeString("TSA", TabStripAlign.ToStringInvariant());
                writer.WriteAttributeString("CB", ShowContainerBorder.ToStringInvariant());
                writer.WriteAttributeString("F", CustomFont.CustomFont.FontFamily.Name);
                writer.WriteAttributeString("N", Name);
                // The logo is written in one of three forms. The installation's default image
                // becomes the %locallogo% token, matched by exact full name. A logo in the same
                // folder as the target file, compared case-insensitively, is written as a bare
                // file name. Anything else is written as stored. Example: saving to
                // C:\Themes\b.xml with C:\Themes\logo.png writes L="logo.png", which LoadFromXml
                // resolves back against the folder.
                FileInfo fiLogo = string.IsNullOrEmpty(Logo.LogoPath) ? null : new FileInfo(Logo.LogoPath);
                FileInfo fiDefault = new FileInfo(Path.Combine(installationRootPath, @"Web\App_Themes\Default\Images\LogoBkg.png"));
                if (fiLogo != null && fiLogo.Exists && fiDefault.Exists && string.Equals(fiLogo.FullName, fiDefault.FullName))
                    writer.WriteAttributeString("L", "%locallogo%");
                else if (fiLogo != null && fiLogo.Exists)
                {
                    DirectoryInfo diTmp = new DirectoryInfo(Path.GetDirectoryName(fileName));
                    if (string.Equals(fiLogo.Directory.FullName, diTmp.FullName, StringComparison.OrdinalIgnoreCase))
                        writer.WriteAttributeString("L", Path.GetFileName(Logo.LogoPath));
                    else
                        writer.WriteAttributeString("L", Logo.LogoPath);
                }
                else
                    writer.WriteAttributeString("L", Logo.LogoPath);

                // Walks every kind in ascending enum order except Theme. Because GetItem creates
                // missing items, the file always holds one Item per such kind, even for kinds
                // never edited.
                foreach (PortalThemeKind kind in Enum.GetValues(typeof(PortalThemeKind)))
                    if (kind != PortalThemeKind.Theme)
                    {
                        PortalThemeItem item = GetItem(kind);
                        PortalThemeShadowItem dropShadowItem = item as PortalThemeShadowItem;
                        PortalThemePanelItem panelItem = item as PortalThemePanelItem;
                        writer.WriteStartElement("Item");
                        writer.WriteAttributeString("BC", item.BaseColor.ToX());
                        writer.WriteAttributeString("HTS", item.TopStart.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("TS", item.TopStart.Color.ToX());
                        writer.WriteAttributeString("HTE", item.TopEnd.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("TE", item.TopEnd.Color.ToX());
                        writer.WriteAttributeString("HBS", item.BottomStart.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("BS", item.BottomStart.Color.ToX());
                        writer.WriteAttributeString("HBE", item.BottomEnd.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("BE", item.BottomEnd.Color.ToX());
                        writer.WriteAttributeString("HRX", item.Reflex.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("RX", item.Reflex.Color.ToX());
                        writer.WriteAttributeString("CB", item.Border.Common.ToStringInvariant());
                        writer.WriteAttributeString("B", item.Border.Color.ToX());
                        // Side attributes are written only when they differ from the box; for
                        // example, a left width of 2 in a box of width 1 writes W1="2" and omits
                        // the others.
                        writer.WriteAttributeString("W", item.Border.Width.ToStringInvariant());
                        if (item.Border.Left.Color != item.Border.Color)
                            writer.WriteAttributeString("B1", item.Border.Left.Color.ToX());
                        if (item.Border.Left.Width != item.Border.Width)
                            writer.WriteAttributeString("W1", item.Border.Left.Width.ToStringInvariant());
                        if (item.Border.Top.Color != item.Border.Color)
                            writer.WriteAttributeString("B2", item.Border.Top.Color.ToX());
                        if (item.Border.Top.Width != item.Border.Width)
                            writer.WriteAttributeString("W2", item.Border.Top.Width.ToStringInvariant());
                        if (item.Border.Right.Color != item.Border.Color)
                            writer.WriteAttributeString("B3", item.Border.Right.Color.ToX());
                        if (item.Border.Right.Width != item.Border.Width)
                            writer.WriteAttributeString("W3", item.Border.Right.Width.ToStringInvariant());
                        if (item.Border.Bottom.Color != item.Border.Color)
                            writer.WriteAttributeString("B4", item.Border.Bottom.Color.ToX());
                        if (item.Border.Bottom.Width != item.Border.Width)
                            writer.WriteAttributeString("W4", item.Border.Bottom.Width.ToStringInvariant());
                        writer.WriteAttributeString("R", item.Radius.ToStringInvariant());
                        // Written through ToStringInvariant, matching the invariant parsing used
                        // on load.
                        writer.WriteAttributeString("D", item.Dimming.ToStringInvariant());
                        writer.WriteAttributeString("HFC", item.ForeColor.Enabled.ToStringInvariant());
                        writer.WriteAttributeString("FC", item.ForeColor.Color.ToX());
                        // These attributes exist only for the matching item subtypes; the loader
                        // reads them only when the created item has that subtype.
                        if (dropShadowItem != null)
                        {
                            writer.WriteAttributeString("HDS", dropShadowItem.HasDropShadow.ToStringInvariant());
                            writer.WriteAttributeString("DS", dropShadowItem.DropShadow.ToX(false));
                        }
                        if (panelItem != null)
                        {
                            writer.WriteAttributeString("HP", panelItem.HasPanelBorder.ToStringInvariant());
                            writer.WriteAttributeString("HPB", panelItem.HasPanelBackground.ToStringInvariant());
                            writer.WriteAttributeString("PB", panelItem.PanelBackground.ToX(false));
                            writer.WriteAttributeString("PBG", panelItem.PanelBackgroundGradient.ToX(false));
                        }

                        // Written as the enum name, which LoadFromXml parses back
                        // case-insensitively.
                        writer.WriteAttributeString("K", kind.ToString());
                        writer.WriteEndElement();
                    }
                writer.WriteEndElement();
                writer.Flush();
            }

            File.WriteAllText(fileName, sb.ToString());
        }
    }

    public static class PortalThemeExtensions
    {

        /// <summary>
        /// Gives the largest corner radius for each kind. Kinds without a case, such as
        /// NavigationBarSelected, NavigationBarHover and Theme, return 0. Neither LoadFromXml nor
        /// SaveToFile applies it.
        /// </summary>
        public static int MaxRadius(this PortalThemeKind kind)
        {
            switch (kind)
            {
                case PortalThemeKind.Button:
                case PortalThemeKind.DecentButton:
                case PortalThemeKind.PortalChoiceButton:
                    return 9;
                case PortalThemeKind.NavigationBar:
                case PortalThemeKind.TabStripItem:
                case PortalThemeKind.TabStripSelectedItem:
                    return 4;
                case PortalThemeKind.PanelHeader:
                    return 3;
                case PortalThemeKind.PanelActive:
                    return 6;
                case PortalThemeKind.TabulatorButtonInactive:
                case PortalThemeKind.TabulatorButtonActive:
                    return 12;
                case PortalThemeKind.TabulatorButtonInactiveTouch:
                case PortalThemeKind.TabulatorButtonActiveTouch:
                    return 14;
                case PortalThemeKind.ButtonTouch:
                case PortalThemeKind.DecentButtonTouch:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Checks the kind against the eight listed kinds with In. Every kind listed here falls
        /// outside DefaultColor's black list, so all of them default to a white foreground.
        /// </summary>
        public static bool Prominent(this PortalThemeKind kind)
        {
            return kind.In(
                PortalThemeKind.NavigationBar,
                    PortalThemeKind.NavigationBarHover,
                    PortalThemeKind.NavigationBarSelected,
                    PortalThemeKind.TabulatorButtonActive,
                    PortalThemeKind.TabulatorButtonActiveTouch,
                    PortalThemeKind.TabStripSelectedItem,
                    PortalThemeKind.Button,
                    PortalThemeKind.ButtonTouch
                );
        }


        /// <summary>
        /// Black for the listed subdued kinds and white for every other kind, including Theme.
        /// LoadFromXml uses it as the fallback foreground for an item.
        /// </summary>
        public static Color DefaultColor(this PortalThemeKind kind)
        {
            return kind.In(
                PortalThemeKind.DecentButton,
                    PortalThemeKind.DecentButtonTouch,
                    PortalThemeKind.PanelHeader,
                    PortalThemeKind.PanelActive,
                    PortalThemeKind.PortalChoiceButton,
                    PortalThemeKind.TabulatorButtonInactive,
                    PortalThemeKind.TabulatorButtonInactiveTouch,
                    PortalThemeKind.TabStripItem
            )
                ? Color.FromArgb(0, 0, 0)
                : Color.FromArgb(0xff, 0xff, 0xff);
        }
    }

    /// <summary>
    /// Width and color of one border edge. The parameterless constructor leaves Color at its
    /// default and Width at 1 through the property initializer.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty(nameof(Color))]
    public class PortalThemeBorder : ICloneable, ICopyable<PortalThemeBorder>
    {

        public PortalThemeBorder()
        {
        }

        public PortalThemeBorder(int width, int red, int green, int blue)
        {
            Width = width;
            Color = Color.FromArgb(red, green, blue);
        }

        public PortalThemeBorder(int width, int alpha, int red, int green, int blue)
        {
            Width = width;
            Color = Color.FromArgb(alpha, red, green, blue);
        }

        public PortalThemeBorder(int width, Color color)
        {
            Width = width;
            Color = color;
        }

        /// <summary>
        /// A color alone gives a width of 1, the same as the property initializer.
        /// </summary>
        public PortalThemeBorder(Color color)
        {
            Width = 1;
            Color = color;
        }

        [Browsable(true), PropertyOrder(20)]
        [DisplayName("Color")]
        public Color Color { get; set; }

        [Browsable(true), PropertyOrder(10)]
        [DisplayName("Width")]
        public int Width { get; set; } = 1;

        /// <summary>
        /// Builds a new instance from the current Width and Color; Clone wraps it to satisfy
        /// ICloneable.
        /// </summary>
        public PortalThemeBorder Copy()
        {
            return new PortalThemeBorder(Width, Color);
        }

        public object Clone()
        {
            return Copy();
        }

        public override string ToString()
        {
            // A positive width gives text such as "2px " followed by the color's ToNum form; a
            // width of 0 or less shows "---".
            return Width > 0 ? (Width + "px ") + Color.ToNum() : "---";
        }
    }
}
