/*
 * Maps a stored theme onto its single PDRThemeClassBase row, exposed as ThemeFragment, which is
 * null when the record has no adapter. The fragment has one property per column, each reading or
 * writing through the inherited Get and Set. Adding a theme setting means adding a property whose
 * string matches the column name exactly, because on a bound row a column that is missing reads as
 * the type's default instead of failing.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ThemeRecord : PandoraRecord
    {
        /// <summary>
        /// The property shares its type's name; within ThemeRecord the name resolves to the
        /// property. It calls GetFragment on each access, and no field here holds the result.
        /// </summary>
        public ThemeFragment ThemeFragment => Adapter?.GetFragment<ThemeFragment>();
    }

    /// <summary>Row of class PDRThemeClassBase.</summary>
    public class ThemeFragment : PandoraFragment
    {
        public ThemeFragment() : base("PDRThemeClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        /// <summary>
        /// IsActive, IsActiveForNewLook, IsAvailable, IsFallback and IsDefault are independent
        /// columns. The fragment neither checks nor clears one flag when another changes, and none
        /// of them is kept unique across themes here.
        /// </summary>
        public bool IsActive
        {
            get => Get<bool>("IsActive");
            set => Set("IsActive", value);
        }

        public bool IsActiveForNewLook
        {
            get => Get<bool>("IsActiveForNewLook");
            set => Set("IsActiveForNewLook", value);
        }

        public bool IsAvailable
        {
            get => Get<bool>("IsAvailable");
            set => Set("IsAvailable", value);
        }

        public bool IsFallback
        {
            get => Get<bool>("IsFallback");
            set => Set("IsFallback", value);
        }

        public bool IsDefault
        {
            get => Get<bool>("IsDefault");
            set => Set("IsDefault", value);
        }

        /// <summary>
        /// Every color, size and icon setting is held as a string and passed to its column
        /// unparsed, so a value's format is whatever the caller stores. Get yields null for a
        /// column missing from a bound row.
        /// </summary>
        public string HeaderColor
        {
            get => Get<string>("HeaderColor");
            set => Set("HeaderColor", value);
        }

        /// <summary>
        /// Logo is a plain string column like the colors; this class does not fix what form its
        /// content takes.
        /// </summary>
        public string Logo
        {
            get => Get<string>("Logo");
            set => Set("Logo", value);
        }

        public string ActionButtonColor
        {
            get => Get<string>("ActionButtonColor");
            set => Set("ActionButtonColor", value);
        }

        public string ButtonColor
        {
            get => Get<string>("ButtonColor");
            set => Set("ButtonColor", value);
        }

        public string HeaderIconColor
        {
            get => Get<string>("HeaderIconColor");
            set => Set("HeaderIconColor", value);
        }

        public string BodyIconColor
        {
            get => Get<string>("BodyIconColor");
            set => Set("BodyIconColor", value);
        }

        public string BodyTextColor
        {
            get => Get<string>("BodyTextColor");
            set => Set("BodyTextColor", value);
        }

        public string ContentIconColor
        {
            get => Get<string>("ContentIconColor");
            set => Set("ContentIconColor", value);
        }

        public string ContentTextColor
        {
            get => Get<string>("ContentTextColor");
            set => Set("ContentTextColor", value);
        }

        public string ActiveColor
        {
            get => Get<string>("ActiveColor");
            set => Set("ActiveColor", value);
        }

        public string BaseLayoutColor
        {
            get => Get<string>("BaseLayoutColor");
            set => Set("BaseLayoutColor", value);
        }

        public string HeaderBackgroundColor
        {
            get => Get<string>("HeaderBackgroundColor");
            set => Set("HeaderBackgroundColor", value);
        }

        public string BodyBackgroundColor
        {
            get => Get<string>("BodyBackgroundColor");
            set => Set("BodyBackgroundColor", value);
        }

        public string ContentBackgroundColor
        {
            get => Get<string>("ContentBackgroundColor");
            set => Set("ContentBackgroundColor", value);
        }

        public string SuccessColor
        {
            get => Get<string>("SuccessColor");
            set => Set("SuccessColor", value);
        }

        public string WarningColor
        {
            get => Get<string>("WarningColor");
            set => Set("WarningColor", value);
        }

        public string InfoColor
        {
            get => Get<string>("InfoColor");
            set => Set("InfoColor", value);
        }

        public string ErrorColor
        {
            get => Get<string>("ErrorColor");
            set => Set("ErrorColor", value);
        }

        public string DefaultFontColor
        {
            get => Get<string>("DefaultFontColor");
            set => Set("DefaultFontColor", value);
        }

        /// <summary>
        /// Baseline, BaseFontSize and ScaleFactor are strings as well, so no numeric range or
        /// format is checked when they are set.
        /// </summary>
        public string Baseline
        {
            get => Get<string>("Baseline");
            set => Set("Baseline", value);
        }

        public string BaseFontSize
        {
            get => Get<string>("BaseFontSize");
            set => Set("BaseFontSize", value);
        }

        public string ScaleFactor
        {
            get => Get<string>("ScaleFactor");
            set => Set("ScaleFactor", value);
        }

        public string HeaderTextColor
        {
            get => Get<string>("HeaderTextColor");
            set => Set("HeaderTextColor", value);
        }

        /// <summary>
        /// The twelve palette slots are separate columns named PaletteColor1 to PaletteColor12 and
        /// have no indexer. Code that walks them has to name each property, and a thirteenth slot
        /// needs a new property with a matching column.
        /// </summary>
        public string PaletteColor1
        {
            get => Get<string>("PaletteColor1");
            set => Set("PaletteColor1", value);
        }

        public string PaletteColor2
        {
            get => Get<string>("PaletteColor2");
            set => Set("PaletteColor2", value);
        }

        public string PaletteColor3
        {
            get => Get<string>("PaletteColor3");
            set => Set("PaletteColor3", value);
        }

        public string PaletteColor4
        {
            get => Get<string>("PaletteColor4");
            set => Set("PaletteColor4", value);
        }

        public string PaletteColor5
        {
            get => Get<string>("PaletteColor5");
            set => Set("PaletteColor5", value);
        }

        public string PaletteColor6
        {
            get => Get<string>("PaletteColor6");
            set => Set("PaletteColor6", value);
        }

        public string PaletteColor7
        {
            get => Get<string>("PaletteColor7");
            set => Set("PaletteColor7", value);
        }

        public string PaletteColor8
        {
            get => Get<string>("PaletteColor8");
            set => Set("PaletteColor8", value);
        }

        public string PaletteColor9
        {
            get => Get<string>("PaletteColor9");
            set => Set("PaletteColor9", value);
        }

        public string PaletteColor10
        {
            get => Get<string>("PaletteColor10");
            set => Set("PaletteColor10", value);
        }

        public string PaletteColor11
        {
            get => Get<string>("PaletteColor11");
            set => Set("PaletteColor11", value);
        }

        public string PaletteColor12
        {
            get => Get<string>("PaletteColor12");
            set => Set("PaletteColor12", value);
        }

        /// <summary>
        /// The property name and the column string must match exactly, here with the shortened Bg;
        /// a typo in the string makes Get return null on a bound row that lacks that column.
        /// </summary>
        public string UnifiedSearchBgColor
        {
            get => Get<string>("UnifiedSearchBgColor");
            set => Set("UnifiedSearchBgColor", value);
        }

        /// <summary>
        /// A free string like the colors; nothing here checks it against a list of known icon sets.
        /// </summary>
        public string IconSet
        {
            get => Get<string>("IconSet");
            set => Set("IconSet", value);
        }
    }
}
