/*
 * Exposes a localized string's translations, stored as LCID and value pairs in the base class's
 * Translations, as one read-only string property per culture, plus static helpers that map between
 * cultures, LCIDs and those property names. GetPropertyNameForCulture turns a culture into a name
 * such as "ValueEnUs", and GetCultureByPropertyName parses such a name back into a CultureInfo.
 * NormalizeTranslations collapses translations onto their neutral-language LCID before storage,
 * using GetParentCultureLcid to group them. Every per-culture property, Value and
 * SelectedCultureValue goes through GetValueByLcid, an exact LCID match with no fallback to a
 * parent culture.
 */
using Valnonex.Contracts.Common;
using Valnonex.Services.Description.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    /// <summary>
    /// Abstract base whose subclasses supply the item id, context and item type through the
    /// abstract methods below. The attribute's Name matches the settable TypeDisplayName property
    /// declared further down.
    /// </summary>
    [Valnonex.Services.Description.Contracts.DisplayName(Name = "TypeDisplayName")]
    public abstract class LocalizationItem : LocalizationItemBase
    {
        /// <summary>
        /// Same LCID that ValueEn reads, so Value and ValueEn return the same string for any item.
        /// </summary>
        public static readonly int OriginalLcid = 9;
        /// <summary>
        /// Public mutable static shared by every instance. It starts as null, so ApplicationsFilter
        /// yields null for items with no applications unless some code assigns this field first.
        /// </summary>
        public static string AllApplications = null;

        /// <summary>
        /// JsonIgnore keeps this and the other marked members out of Newtonsoft output. Unmarked
        /// public get-only properties, including every Value* property, are still serialized, so
        /// serialization evaluates each of them.
        /// </summary>
        [JsonIgnore]
        public Guid ObjectId { get; set; } = Guid.Empty;
        [JsonIgnore]
        public Dictionary<Guid, ContentWidgetType> RelatedWidgets { get; set; }

        /// <summary>
        /// Recomputed on every read through the abstract GetLocalizationItemType; Type exposes the
        /// same value cast to int.
        /// </summary>
        [JsonIgnore]
        public LocalizationItemType LocalizationItemType => GetLocalizationItemType();
        /// <summary>
        /// Single backing field for both Applications and ApplicationsFilter; the two getters
        /// differ only in what they return when it is null or empty.
        /// </summary>
        private string _applications;
        /// <summary>
        /// Null or empty falls back to the static AllApplications, while the Applications getter
        /// falls back to the literal "All" instead, so an unset item reads as "All" for display but
        /// as AllApplications for filtering.
        /// </summary>
        [JsonIgnore]
        public string ApplicationsFilter => string.IsNullOrEmpty(this._applications) ? AllApplications : this._applications;

        /// <summary>
        /// Maps an LCID to the LCID of its neutral language, used as the grouping key in
        /// NormalizeTranslations. A neutral culture is returned unchanged.
        /// </summary>
        public static int GetParentCultureLcid(int lcid)
        {
            // The CultureInfo constructor throws for an LCID the runtime does not know, and
            // nothing here catches it, so callers such as NormalizeTranslations see the exception.
            CultureInfo info = new CultureInfo(lcid);
            // A specific culture returns its parent's LCID. When the parent has no LCID of its
            // own, .NET reports 4096, so the grandparent is used instead. Example: 0x409 (en-US)
            // is not neutral; its parent en has LCID 9, which is not 4096, so 9 is returned.
            return info.IsNeutralCulture ? lcid : (info.Parent.LCID == 4096 ? info.Parent.Parent.LCID : info.Parent.LCID);
        }

        /// <summary>
        /// Builds the property name used by the per-culture properties of this class from the
        /// culture's IETF tag; GetCultureByPropertyName does the reverse.
        /// </summary>
        public static string GetPropertyNameForCulture(CultureInfo culture, bool withPrefix = true)
        {
            // Splits the IETF tag into its hyphen-separated segments, for example "en-US" into
            // "en" and "US".
            var parts = culture.IetfLanguageTag.Split('-');
            // Each segment becomes its first character upper-cased plus the rest lower-cased.
            // "en-US" gives "En" + "Us" = "EnUs", "zh-Hans" gives "ZhHans", and "es-419" gives
            // "Es" + "4" + "19" = "Es419".
            var value = parts.Aggregate("", (current, part) => current + part.ToUpper()[0] + part.ToLower().Substring(1));
            // Tags with more than two segments are also written to the console; the returned name
            // is the same either way.
            if (parts.Length > 2)
            {
                Console.WriteLine(culture.IetfLanguageTag);
            }
            // Without the prefix the bare form such as "EnUs" is returned; with it, "ValueEnUs",
            // which matches the property names below.
            if (!withPrefix)
            {
                return value;
            }
            return "Value" + value;
        }

        /// <summary>
        /// Inverse of GetPropertyNameForCulture. It returns null instead of throwing for any name
        /// it cannot turn into a culture.
        /// </summary>
        public static CultureInfo GetCultureByPropertyName(string propertyName)
        {
            // Null, empty, or any name not starting with "Value" is rejected before any parsing.
            if (string.IsNullOrEmpty(propertyName) || !propertyName.StartsWith("Value"))
                return null;
            // Drops the five-character "Value" prefix, so "ValueEnUs" leaves "EnUs".
            var ietfPart = propertyName.Substring(5);
            // The bare name "Value" has nothing after the prefix and maps to no culture.
            if (ietfPart == "")
                return null;
            // The split happens before every capital letter except the first one. "EnUs" becomes
            // "En-Us", which CultureInfo accepts regardless of case. A run of digits after a letter
            // also starts a segment, so "En029" becomes "En-029".
            var decamelled = string.Join("-", Regex.Split(ietfPart, "(?<!^)(?=[A-Z])|(?<=[A-Za-z])(?=[0-9])"));
            // Any exception from the CultureInfo constructor for a decamelled name it rejects is
            // swallowed and reported as null.
            try
            {
                return new CultureInfo(decamelled);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Groups translations by neutral language and keeps one entry per language under the
        /// neutral LCID, plus only those specific-culture entries whose text differs from it. The
        /// array must not be null. The chosen entry's Lcid is rewritten in place, so the caller's
        /// objects change as well as the returned array.
        /// </summary>
        public static LocalizationStringValue[] NormalizeTranslations(LocalizationStringValue[] translations)
        {
            var newTranslations = new List<LocalizationStringValue>();
            // Null or empty values are dropped first, so they can neither become a group's parent
            // nor survive into the result.
            var filtered = translations.Where(t => !string.IsNullOrEmpty(t.Value));
            // GroupBy keeps groups in order of first appearance, so output order follows the
            // input. An unknown LCID makes GetParentCultureLcid throw here, during enumeration in
            // the loop.
            var groupedByLanaguage = filtered.GroupBy(t => GetParentCultureLcid(t.Lcid));
            foreach (var languageGroup in groupedByLanaguage)
            {
                // Prefers an entry already stored under the neutral LCID, otherwise takes the
                // group's first entry. Example: only {0x409, "Color"} gives key 9, no entry with
                // LCID 9, so that entry is chosen.
                var parent = languageGroup.FirstOrDefault(t => t.Lcid == languageGroup.Key) ?? languageGroup.First();
                // Moves the chosen entry onto the neutral LCID; in the example above the result is
                // {9, "Color"}, later read by ValueEn and Value rather than ValueEnUs.
                parent.Lcid = languageGroup.Key;
                newTranslations.Add(parent);
                // Reference comparison skips the parent itself; value comparison drops specifics
                // that repeat it. Example: {9,"Color"}, {0x409,"Color"}, {0x809,"Colour"} gives
                // {9,"Color"}, {0x809,"Colour"}. A second entry on the parent's LCID with
                // different text is kept too, and GetValueByLcid then returns whichever comes
                // first.
                newTranslations.AddRange(languageGroup.Where(t => t != parent && t.Value != parent.Value));
            }
            return newTranslations.ToArray();
        }

        /// <summary>
        /// Exact-match lookup used by every culture property. It returns the first translation with
        /// that LCID, or null when none matches. No parent fallback is attempted, so after
        /// NormalizeTranslations a specific culture whose text equalled its language's text reads
        /// as null.
        /// </summary>
        public string GetValueByLcid(int? lcid)
        {
            // A missing LCID or the invariant culture's LCID never matches anything and yields
            // null before Translations is searched.
            if (!lcid.HasValue || lcid.Value == CultureInfo.InvariantCulture.LCID)
                return null;
            else
                return Translations.Where(e => e.Lcid == lcid.Value).FirstOrDefault()?.Value;
        }

        /// <summary>
        /// Subclass-supplied text exposed through the Context property.
        /// </summary>
        protected abstract string GetLocalizationItemContext();
        /// <summary>
        /// Subclass-supplied kind of item, read through LocalizationItemType and Type on every
        /// access.
        /// </summary>
        protected abstract LocalizationItemType GetLocalizationItemType();
        /// <summary>
        /// Uses the current thread culture's exact LCID. With en-US current and only LCID 9 stored,
        /// this returns null. Subclasses may override it to pick the value another way.
        /// </summary>
        protected virtual string GetSelectedCultureValue()
        {
            return GetValueByLcid(CultureInfo.CurrentCulture.LCID);
        }

        /// <summary>
        /// Subclass-supplied identifier, exposed through Id and recomputed on each read.
        /// </summary>
        protected abstract string GetItemId();
        /// <summary>
        /// Get-only and created with the instance, so callers add to this list rather than
        /// replacing it.
        /// </summary>
        public List<Guid> WidgetIds { get; } = new List<Guid>();
        public string Id => GetItemId();
        /// <summary>
        /// Text under OriginalLcid, the same lookup ValueEn performs; DisplayName returns this too.
        /// </summary>
        public string Value => GetValueByLcid(OriginalLcid);
        /// <summary>
        /// Starts as null, unlike ObjectLinks, which is created empty with the instance.
        /// </summary>
        public ObjectInfo ObjectLink { get; set; }
        public List<ObjectInfo> ObjectLinks { get; set; } = new List<ObjectInfo>();
        public string Widgets { get; set; }

        /// <summary>
        /// Stores whatever is assigned, including null or empty. Either of those makes this getter
        /// show "All" and ApplicationsFilter return AllApplications.
        /// </summary>
        public string Applications
        {
            get => string.IsNullOrEmpty(this._applications) ? "All" : this._applications;

            set => this._applications = value;
        }
        /// <summary>
        /// Same text as Value, so an item with no LCID 9 translation has a null display name.
        /// </summary>
        public string DisplayName => this.Value;
        public string Context => GetLocalizationItemContext();

        /// <summary>
        /// Cast of LocalizationItemType; DefaultValue(-1) is metadata only and does not change what
        /// the getter returns.
        /// </summary>
        [Valnonex.Services.Description.Contracts.ServiceAttribute("PDRLocalizationStringTypePickup")]
        [DefaultValue(-1)]
        public int Type => (int)this.LocalizationItemType;
        /// <summary>
        /// Delegates to the virtual GetSelectedCultureValue, so the result depends on the calling
        /// thread's culture at read time.
        /// </summary>
        public string SelectedCultureValue => GetSelectedCultureValue();
        /// <summary>
        /// Plain settable text, not derived from LocalizationItemType.
        /// </summary>
        public string TypeDisplayName { get; set; }
        /// <summary>
        /// From here on, each property returns the translation stored under exactly one LCID. Each
        /// name is what GetPropertyNameForCulture would build for that culture, so the name can be
        /// produced from a CultureInfo and parsed back with GetCultureByPropertyName.
        /// </summary>
        public string ValueAf => GetValueByLcid(0x36);
        public string ValueAfZa => GetValueByLcid(0x436);
        public string ValueAm => GetValueByLcid(0x5e);
        public string ValueAmEt => GetValueByLcid(0x45e);
        public string ValueAr => GetValueByLcid(0x01);
        public string ValueArAe => GetValueByLcid(0x3801);
        public string ValueArBh => GetValueByLcid(0x3c01);
        public string ValueArDz => GetValueByLcid(0x1401);
        public string ValueArEg => GetValueByLcid(0xc01);
        public string ValueArIq => GetValueByLcid(0x801);
        public string ValueArJo => GetValueByLcid(0x2c01);
        public string ValueArKw => GetValueByLcid(0x3401);
        public string ValueArLb => GetValueByLcid(0x3001);
        public string ValueArLy => GetValueByLcid(0x1001);
        public string ValueArMa => GetValueByLcid(0x1801);
        public string ValueArOm => GetValueByLcid(0x2001);
        public string ValueArQa => GetValueByLcid(0x4001);
        public string ValueArSa => GetValueByLcid(0x401);
        public string ValueArSy => GetValueByLcid(0x2801);
        public string ValueArTn => GetValueByLcid(0x1c01);
        public string ValueArYe => GetValueByLcid(0x2401);
        public string ValueArn => GetValueByLcid(0x7a);
        public string ValueArnCl => GetValueByLcid(0x47a);
        public string ValueAs => GetValueByLcid(0x4d);
        public string ValueAsIn => GetValueByLcid(0x44d);
        public string ValueAz => GetValueByLcid(0x2c);
        public string ValueAzCyrl => GetValueByLcid(0x742c);
        public string ValueAzCyrlAz => GetValueByLcid(0x82c);
        public string ValueAzLatn => GetValueByLcid(0x782c);
        public string ValueAzLatnAz => GetValueByLcid(0x42c);
        public string ValueBa => GetValueByLcid(0x6d);
        public string ValueBaRu => GetValueByLcid(0x46d);
        public string ValueBe => GetValueByLcid(0x23);
        public string ValueBeBy => GetValueByLcid(0x423);
        public string ValueBg => GetValueByLcid(0x02);
        public string ValueBgBg => GetValueByLcid(0x402);
        public string ValueBin => GetValueByLcid(0x66);
        public string ValueBinNg => GetValueByLcid(0x466);
        public string ValueBn => GetValueByLcid(0x45);
        public string ValueBnBd => GetValueByLcid(0x845);
        public string ValueBnIn => GetValueByLcid(0x445);
        public string ValueBo => GetValueByLcid(0x51);
        public string ValueBoCn => GetValueByLcid(0x451);
        public string ValueBr => GetValueByLcid(0x7e);
        public string ValueBrFr => GetValueByLcid(0x47e);
        /// <summary>
        /// Neutral-language properties such as this one are where NormalizeTranslations places a
        /// group's chosen entry; specific ones like the two Bs*Ba properties only hold text that
        /// differs from it.
        /// </summary>
        public string ValueBs => GetValueByLcid(0x781a);
        public string ValueBsCyrl => GetValueByLcid(0x641a);
        public string ValueBsCyrlBa => GetValueByLcid(0x201a);
        public string ValueBsLatn => GetValueByLcid(0x681a);
        public string ValueBsLatnBa => GetValueByLcid(0x141a);
        public string ValueCa => GetValueByLcid(0x03);
        public string ValueCaEs => GetValueByLcid(0x403);
        public string ValueCaESvalencia => GetValueByLcid(0x803);
        public string ValueChr => GetValueByLcid(0x5c);
        public string ValueChrCher => GetValueByLcid(0x7c5c);
        public string ValueChrCherUs => GetValueByLcid(0x45c);
        public string ValueCo => GetValueByLcid(0x83);
        public string ValueCoFr => GetValueByLcid(0x483);
        public string ValueCs => GetValueByLcid(0x05);
        public string ValueCsCz => GetValueByLcid(0x405);
        public string ValueCy => GetValueByLcid(0x52);
        public string ValueCyGb => GetValueByLcid(0x452);
        public string ValueDa => GetValueByLcid(0x06);
        public string ValueDaDk => GetValueByLcid(0x406);
        public string ValueDe => GetValueByLcid(0x07);
        public string ValueDeAt => GetValueByLcid(0xc07);
        public string ValueDeCh => GetValueByLcid(0x807);
        public string ValueDeDe => GetValueByLcid(0x407);
        public string ValueDeLi => GetValueByLcid(0x1407);
        public string ValueDeLu => GetValueByLcid(0x1007);
        public string ValueDsb => GetValueByLcid(0x7c2e);
        public string ValueDsbDe => GetValueByLcid(0x82e);
        public string ValueDv => GetValueByLcid(0x65);
        public string ValueDvMv => GetValueByLcid(0x465);
        public string ValueDzBt => GetValueByLcid(0xc51);
        public string ValueEl => GetValueByLcid(0x08);
        public string ValueElGr => GetValueByLcid(0x408);
        /// <summary>
        /// Same LCID as OriginalLcid, so this always equals Value and DisplayName.
        /// </summary>
        public string ValueEn => GetValueByLcid(0x09);
        /// <summary>
        /// A digit run in the name becomes its own segment on parsing: "En029" is split into
        /// "En-029" before CultureInfo is built.
        /// </summary>
        public string ValueEn029 => GetValueByLcid(0x2409);
        public string ValueEnAu => GetValueByLcid(0xc09);
        public string ValueEnBz => GetValueByLcid(0x2809);
        public string ValueEnCa => GetValueByLcid(0x1009);
        public string ValueEnGb => GetValueByLcid(0x809);
        public string ValueEnHk => GetValueByLcid(0x3c09);
        public string ValueEnId => GetValueByLcid(0x3809);
        public string ValueEnIe => GetValueByLcid(0x1809);
        public string ValueEnIn => GetValueByLcid(0x4009);
        public string ValueEnJm => GetValueByLcid(0x2009);
        public string ValueEnMy => GetValueByLcid(0x4409);
        public string ValueEnNz => GetValueByLcid(0x1409);
        public string ValueEnPh => GetValueByLcid(0x3409);
        public string ValueEnSg => GetValueByLcid(0x4809);
        public string ValueEnTt => GetValueByLcid(0x2c09);
        /// <summary>
        /// Returns null whenever the en-US text equalled the neutral English text at normalization
        /// time, because that duplicate was dropped.
        /// </summary>
        public string ValueEnUs => GetValueByLcid(0x409);
        public string ValueEnZa => GetValueByLcid(0x1c09);
        public string ValueEnZw => GetValueByLcid(0x3009);
        public string ValueEs => GetValueByLcid(0x0a);
        /// <summary>
        /// "Es419" parses back as "Es-419", as the regional code is digits.
        /// </summary>
        public string ValueEs419 => GetValueByLcid(0x580a);
        public string ValueEsAr => GetValueByLcid(0x2c0a);
        public string ValueEsBo => GetValueByLcid(0x400a);
        public string ValueEsCl => GetValueByLcid(0x340a);
        public string ValueEsCo => GetValueByLcid(0x240a);
        public string ValueEsCr => GetValueByLcid(0x140a);
        public string ValueEsCu => GetValueByLcid(0x5c0a);
        public string ValueEsDo => GetValueByLcid(0x1c0a);
        public string ValueEsEc => GetValueByLcid(0x300a);
        public string ValueEsEs => GetValueByLcid(0xc0a);
        public string ValueEsGt => GetValueByLcid(0x100a);
        public string ValueEsHn => GetValueByLcid(0x480a);
        public string ValueEsMx => GetValueByLcid(0x80a);
        public string ValueEsNi => GetValueByLcid(0x4c0a);
        public string ValueEsPa => GetValueByLcid(0x180a);
        public string ValueEsPe => GetValueByLcid(0x280a);
        public string ValueEsPr => GetValueByLcid(0x500a);
        public string ValueEsPy => GetValueByLcid(0x3c0a);
        public string ValueEsSv => GetValueByLcid(0x440a);
        public string ValueEsUs => GetValueByLcid(0x540a);
        public string ValueEsUy => GetValueByLcid(0x380a);
        public string ValueEsVe => GetValueByLcid(0x200a);
        public string ValueEt => GetValueByLcid(0x25);
        public string ValueEtEe => GetValueByLcid(0x425);
        public string ValueEu => GetValueByLcid(0x2d);
        public string ValueEuEs => GetValueByLcid(0x42d);
        public string ValueFa => GetValueByLcid(0x29);
        public string ValueFaIr => GetValueByLcid(0x429);
        public string ValueFf => GetValueByLcid(0x67);
        public string ValueFfLatn => GetValueByLcid(0x7c67);
        public string ValueFfLatnSn => GetValueByLcid(0x867);
        public string ValueFfNg => GetValueByLcid(0x467);
        public string ValueFi => GetValueByLcid(0x0b);
        public string ValueFiFi => GetValueByLcid(0x40b);
        public string ValueFil => GetValueByLcid(0x64);
        public string ValueFilPh => GetValueByLcid(0x464);
        public string ValueFo => GetValueByLcid(0x38);
        public string ValueFoFo => GetValueByLcid(0x438);
        public string ValueFr => GetValueByLcid(0x0c);
        public string ValueFr029 => GetValueByLcid(0x1c0c);
        public string ValueFrBe => GetValueByLcid(0x80c);
        public string ValueFrCa => GetValueByLcid(0xc0c);
        public string ValueFrCd => GetValueByLcid(0x240c);
        public string ValueFrCh => GetValueByLcid(0x100c);
        public string ValueFrCi => GetValueByLcid(0x300c);
        public string ValueFrCm => GetValueByLcid(0x2c0c);
        public string ValueFrFr => GetValueByLcid(0x40c);
        public string ValueFrHt => GetValueByLcid(0x3c0c);
        public string ValueFrLu => GetValueByLcid(0x140c);
        public string ValueFrMa => GetValueByLcid(0x380c);
        public string ValueFrMc => GetValueByLcid(0x180c);
        public string ValueFrMl => GetValueByLcid(0x340c);
        public string ValueFrRe => GetValueByLcid(0x200c);
        public string ValueFrSn => GetValueByLcid(0x280c);
        public string ValueFy => GetValueByLcid(0x62);
        public string ValueFyNl => GetValueByLcid(0x462);
        public string ValueGa => GetValueByLcid(0x3c);
        public string ValueGaIe => GetValueByLcid(0x83c);
        public string ValueGd => GetValueByLcid(0x91);
        public string ValueGdGb => GetValueByLcid(0x491);
        public string ValueGl => GetValueByLcid(0x56);
        public string ValueGlEs => GetValueByLcid(0x456);
        public string ValueGn => GetValueByLcid(0x74);
        public string ValueGnPy => GetValueByLcid(0x474);
        public string ValueGsw => GetValueByLcid(0x84);
        public string ValueGswFr => GetValueByLcid(0x484);
        public string ValueGu => GetValueByLcid(0x47);
        public string ValueGuIn => GetValueByLcid(0x447);
        public string ValueHa => GetValueByLcid(0x68);
        public string ValueHaLatn => GetValueByLcid(0x7c68);
        public string ValueHaLatnNg => GetValueByLcid(0x468);
        public string ValueHaw => GetValueByLcid(0x75);
        public string ValueHawUs => GetValueByLcid(0x475);
        public string ValueHe => GetValueByLcid(0x0d);
        public string ValueHeIl => GetValueByLcid(0x40d);
        public string ValueHi => GetValueByLcid(0x39);
        public string ValueHiIn => GetValueByLcid(0x439);
        public string ValueHr => GetValueByLcid(0x1a);
        public string ValueHrBa => GetValueByLcid(0x101a);
        public string ValueHrHr => GetValueByLcid(0x41a);
        public string ValueHsb => GetValueByLcid(0x2e);
        public string ValueHsbDe => GetValueByLcid(0x42e);
        public string ValueHu => GetValueByLcid(0x0e);
        public string ValueHuHu => GetValueByLcid(0x40e);
        public string ValueHy => GetValueByLcid(0x2b);
        public string ValueHyAm => GetValueByLcid(0x42b);
        public string ValueIbb => GetValueByLcid(0x69);
        public string ValueIbbNg => GetValueByLcid(0x469);
        public string ValueId => GetValueByLcid(0x21);
        public string ValueIdId => GetValueByLcid(0x421);
        public string ValueIg => GetValueByLcid(0x70);
        public string ValueIgNg => GetValueByLcid(0x470);
        public string ValueIi => GetValueByLcid(0x78);
        public string ValueIiCn => GetValueByLcid(0x478);
        public string ValueIs => GetValueByLcid(0x0f);
        public string ValueIsIs => GetValueByLcid(0x40f);
        public string ValueIt => GetValueByLcid(0x10);
        public string ValueItCh => GetValueByLcid(0x810);
        public string ValueItIt => GetValueByLcid(0x410);
        public string ValueIu => GetValueByLcid(0x5d);
        public string ValueIuCans => GetValueByLcid(0x785d);
        public string ValueIuCansCa => GetValueByLcid(0x45d);
        public string ValueIuLatn => GetValueByLcid(0x7c5d);
        public string ValueIuLatnCa => GetValueByLcid(0x85d);
        public string ValueJa => GetValueByLcid(0x11);
        public string ValueJaJp => GetValueByLcid(0x411);
        public string ValueKa => GetValueByLcid(0x37);
        public string ValueKaGe => GetValueByLcid(0x437);
        public string ValueKk => GetValueByLcid(0x3f);
        public string ValueKkKz => GetValueByLcid(0x43f);
        public string ValueKl => GetValueByLcid(0x6f);
        public string ValueKlGl => GetValueByLcid(0x46f);
        public string ValueKm => GetValueByLcid(0x53);
        public string ValueKmKh => GetValueByLcid(0x453);
        public string ValueKn => GetValueByLcid(0x4b);
        public string ValueKnIn => GetValueByLcid(0x44b);
        public string ValueKo => GetValueByLcid(0x12);
        public string ValueKoKr => GetValueByLcid(0x412);
        public string ValueKok => GetValueByLcid(0x57);
        public string ValueKokIn => GetValueByLcid(0x457);
        public string ValueKr => GetValueByLcid(0x71);
        public string ValueKrNg => GetValueByLcid(0x471);
        public string ValueKs => GetValueByLcid(0x60);
        public string ValueKsArab => GetValueByLcid(0x460);
        public string ValueKsDevaIn => GetValueByLcid(0x860);
        public string ValueKu => GetValueByLcid(0x92);
        public string ValueKuArab => GetValueByLcid(0x7c92);
        public string ValueKuArabIq => GetValueByLcid(0x492);
        public string ValueKy => GetValueByLcid(0x40);
        public string ValueKyKg => GetValueByLcid(0x440);
        public string ValueLa => GetValueByLcid(0x76);
        /// <summary>
        /// "La001" decamels to "La-001" through the letter-to-digit split.
        /// </summary>
        public string ValueLa001 => GetValueByLcid(0x476);
        public string ValueLb => GetValueByLcid(0x6e);
        public string ValueLbLu => GetValueByLcid(0x46e);
        public string ValueLo => GetValueByLcid(0x54);
        public string ValueLoLa => GetValueByLcid(0x454);
        public string ValueLt => GetValueByLcid(0x27);
        public string ValueLtLt => GetValueByLcid(0x427);
        public string ValueLv => GetValueByLcid(0x26);
        public string ValueLvLv => GetValueByLcid(0x426);
        public string ValueMi => GetValueByLcid(0x81);
        public string ValueMiNz => GetValueByLcid(0x481);
        public string ValueMk => GetValueByLcid(0x2f);
        public string ValueMkMk => GetValueByLcid(0x42f);
        public string ValueMl => GetValueByLcid(0x4c);
        public string ValueMlIn => GetValueByLcid(0x44c);
        public string ValueMn => GetValueByLcid(0x50);
        public string ValueMnCyrl => GetValueByLcid(0x7850);
        public string ValueMnMn => GetValueByLcid(0x450);
        public string ValueMnMong => GetValueByLcid(0x7c50);
        public string ValueMnMongCn => GetValueByLcid(0x850);
        public string ValueMnMongMn => GetValueByLcid(0xc50);
        public string ValueMni => GetValueByLcid(0x58);
        public string ValueMniIn => GetValueByLcid(0x458);
        public string ValueMoh => GetValueByLcid(0x7c);
        public string ValueMohCa => GetValueByLcid(0x47c);
        public string ValueMr => GetValueByLcid(0x4e);
        public string ValueMrIn => GetValueByLcid(0x44e);
        public string ValueMs => GetValueByLcid(0x3e);
        public string ValueMsBn => GetValueByLcid(0x83e);
        public string ValueMsMy => GetValueByLcid(0x43e);
        public string ValueMt => GetValueByLcid(0x3a);
        public string ValueMtMt => GetValueByLcid(0x43a);
        public string ValueMy => GetValueByLcid(0x55);
        public string ValueMyMm => GetValueByLcid(0x455);
        public string ValueNb => GetValueByLcid(0x7c14);
        public string ValueNbNo => GetValueByLcid(0x414);
        public string ValueNe => GetValueByLcid(0x61);
        public string ValueNeIn => GetValueByLcid(0x861);
        public string ValueNeNp => GetValueByLcid(0x461);
        public string ValueNl => GetValueByLcid(0x13);
        public string ValueNlBe => GetValueByLcid(0x813);
        public string ValueNlNl => GetValueByLcid(0x413);
        public string ValueNn => GetValueByLcid(0x7814);
        public string ValueNnNo => GetValueByLcid(0x814);
        public string ValueNo => GetValueByLcid(0x14);
        public string ValueNso => GetValueByLcid(0x6c);
        public string ValueNsoZa => GetValueByLcid(0x46c);
        public string ValueOc => GetValueByLcid(0x82);
        public string ValueOcFr => GetValueByLcid(0x482);
        public string ValueOm => GetValueByLcid(0x72);
        public string ValueOmEt => GetValueByLcid(0x472);
        public string ValueOr => GetValueByLcid(0x48);
        public string ValueOrIn => GetValueByLcid(0x448);
        public string ValuePa => GetValueByLcid(0x46);
        public string ValuePaArab => GetValueByLcid(0x7c46);
        public string ValuePaArabPk => GetValueByLcid(0x846);
        public string ValuePaIn => GetValueByLcid(0x446);
        public string ValuePap => GetValueByLcid(0x79);
        /// <summary>
        /// "Pap029" becomes "Pap-029"; the split before the first capital is excluded, so no empty
        /// leading segment appears.
        /// </summary>
        public string ValuePap029 => GetValueByLcid(0x479);
        public string ValuePl => GetValueByLcid(0x15);
        public string ValuePlPl => GetValueByLcid(0x415);
        public string ValuePrs => GetValueByLcid(0x8c);
        public string ValuePrsAf => GetValueByLcid(0x48c);
        public string ValuePs => GetValueByLcid(0x63);
        public string ValuePsAf => GetValueByLcid(0x463);
        public string ValuePt => GetValueByLcid(0x16);
        public string ValuePtBr => GetValueByLcid(0x416);
        public string ValuePtPt => GetValueByLcid(0x816);
        public string ValueQuc => GetValueByLcid(0x86);
        public string ValueQucLatn => GetValueByLcid(0x7c86);
        public string ValueQucLatnGt => GetValueByLcid(0x486);
        public string ValueQuz => GetValueByLcid(0x6b);
        public string ValueQuzBo => GetValueByLcid(0x46b);
        public string ValueQuzEc => GetValueByLcid(0x86b);
        public string ValueQuzPe => GetValueByLcid(0xc6b);
        public string ValueRm => GetValueByLcid(0x17);
        public string ValueRmCh => GetValueByLcid(0x417);
        public string ValueRo => GetValueByLcid(0x18);
        public string ValueRoMd => GetValueByLcid(0x818);
        public string ValueRoRo => GetValueByLcid(0x418);
        public string ValueRu => GetValueByLcid(0x19);
        public string ValueRuMd => GetValueByLcid(0x819);
        public string ValueRuRu => GetValueByLcid(0x419);
        public string ValueRw => GetValueByLcid(0x87);
        public string ValueRwRw => GetValueByLcid(0x487);
        public string ValueSa => GetValueByLcid(0x4f);
        public string ValueSaIn => GetValueByLcid(0x44f);
        public string ValueSah => GetValueByLcid(0x85);
        public string ValueSahRu => GetValueByLcid(0x485);
        public string ValueSd => GetValueByLcid(0x59);
        public string ValueSdArab => GetValueByLcid(0x7c59);
        public string ValueSdArabPk => GetValueByLcid(0x859);
        public string ValueSdDevaIn => GetValueByLcid(0x459);
        public string ValueSe => GetValueByLcid(0x3b);
        public string ValueSeFi => GetValueByLcid(0xc3b);
        public string ValueSeNo => GetValueByLcid(0x43b);
        public string ValueSeSe => GetValueByLcid(0x83b);
        public string ValueSi => GetValueByLcid(0x5b);
        public string ValueSiLk => GetValueByLcid(0x45b);
        public string ValueSk => GetValueByLcid(0x1b);
        public string ValueSkSk => GetValueByLcid(0x41b);
        public string ValueSl => GetValueByLcid(0x24);
        public string ValueSlSi => GetValueByLcid(0x424);
        public string ValueSma => GetValueByLcid(0x783b);
        public string ValueSmaNo => GetValueByLcid(0x183b);
        public string ValueSmaSe => GetValueByLcid(0x1c3b);
        public string ValueSmj => GetValueByLcid(0x7c3b);
        public string ValueSmjNo => GetValueByLcid(0x103b);
        public string ValueSmjSe => GetValueByLcid(0x143b);
        public string ValueSmn => GetValueByLcid(0x703b);
        public string ValueSmnFi => GetValueByLcid(0x243b);
        public string ValueSms => GetValueByLcid(0x743b);
        public string ValueSmsFi => GetValueByLcid(0x203b);
        public string ValueSo => GetValueByLcid(0x77);
        public string ValueSoSo => GetValueByLcid(0x477);
        public string ValueSq => GetValueByLcid(0x1c);
        public string ValueSqAl => GetValueByLcid(0x41c);
        public string ValueSr => GetValueByLcid(0x7c1a);
        public string ValueSrCyrl => GetValueByLcid(0x6c1a);
        public string ValueSrCyrlBa => GetValueByLcid(0x1c1a);
        public string ValueSrCyrlMe => GetValueByLcid(0x301a);
        public string ValueSrCyrlRs => GetValueByLcid(0x281a);
        public string ValueSrLatn => GetValueByLcid(0x701a);
        public string ValueSrLatnBa => GetValueByLcid(0x181a);
        public string ValueSrLatnMe => GetValueByLcid(0x2c1a);
        public string ValueSrLatnRs => GetValueByLcid(0x241a);
        public string ValueSt => GetValueByLcid(0x30);
        public string ValueStZa => GetValueByLcid(0x430);
        public string ValueSv => GetValueByLcid(0x1d);
        public string ValueSvFi => GetValueByLcid(0x81d);
        public string ValueSvSe => GetValueByLcid(0x41d);
        public string ValueSw => GetValueByLcid(0x41);
        public string ValueSwKe => GetValueByLcid(0x441);
        public string ValueSyr => GetValueByLcid(0x5a);
        public string ValueSyrSy => GetValueByLcid(0x45a);
        public string ValueTa => GetValueByLcid(0x49);
        public string ValueTaIn => GetValueByLcid(0x449);
        public string ValueTaLk => GetValueByLcid(0x849);
        public string ValueTe => GetValueByLcid(0x4a);
        public string ValueTeIn => GetValueByLcid(0x44a);
        public string ValueTg => GetValueByLcid(0x28);
        public string ValueTgCyrl => GetValueByLcid(0x7c28);
        /// <summary>
        /// Three segments here: parsing splits "TgCyrlTj" before each later capital into
        /// "Tg-Cyrl-Tj".
        /// </summary>
        public string ValueTgCyrlTj => GetValueByLcid(0x428);
        public string ValueTh => GetValueByLcid(0x1e);
        public string ValueThTh => GetValueByLcid(0x41e);
        public string ValueTi => GetValueByLcid(0x73);
        public string ValueTiEr => GetValueByLcid(0x873);
        public string ValueTiEt => GetValueByLcid(0x473);
        public string ValueTk => GetValueByLcid(0x42);
        public string ValueTkTm => GetValueByLcid(0x442);
        public string ValueTn => GetValueByLcid(0x32);
        public string ValueTnBw => GetValueByLcid(0x832);
        public string ValueTnZa => GetValueByLcid(0x432);
        public string ValueTr => GetValueByLcid(0x1f);
        public string ValueTrTr => GetValueByLcid(0x41f);
        public string ValueTs => GetValueByLcid(0x31);
        public string ValueTsZa => GetValueByLcid(0x431);
        public string ValueTt => GetValueByLcid(0x44);
        public string ValueTtRu => GetValueByLcid(0x444);
        public string ValueTzm => GetValueByLcid(0x5f);
        public string ValueTzmArabMa => GetValueByLcid(0x45f);
        public string ValueTzmLatn => GetValueByLcid(0x7c5f);
        public string ValueTzmLatnDz => GetValueByLcid(0x85f);
        public string ValueTzmTfng => GetValueByLcid(0x785f);
        public string ValueTzmTfngMa => GetValueByLcid(0x105f);
        public string ValueUg => GetValueByLcid(0x80);
        public string ValueUgCn => GetValueByLcid(0x480);
        public string ValueUk => GetValueByLcid(0x22);
        public string ValueUkUa => GetValueByLcid(0x422);
        public string ValueUr => GetValueByLcid(0x20);
        public string ValueUrIn => GetValueByLcid(0x820);
        public string ValueUrPk => GetValueByLcid(0x420);
        public string ValueUz => GetValueByLcid(0x43);
        public string ValueUzCyrl => GetValueByLcid(0x7843);
        public string ValueUzCyrlUz => GetValueByLcid(0x843);
        public string ValueUzLatn => GetValueByLcid(0x7c43);
        public string ValueUzLatnUz => GetValueByLcid(0x443);
        public string ValueVe => GetValueByLcid(0x33);
        public string ValueVeZa => GetValueByLcid(0x433);
        public string ValueVi => GetValueByLcid(0x2a);
        public string ValueViVn => GetValueByLcid(0x42a);
        public string ValueWo => GetValueByLcid(0x88);
        public string ValueWoSn => GetValueByLcid(0x488);
        public string ValueXh => GetValueByLcid(0x34);
        public string ValueXhZa => GetValueByLcid(0x434);
        public string ValueYi => GetValueByLcid(0x3d);
        /// <summary>
        /// "Yi001" parses as "Yi-001" via the digit split.
        /// </summary>
        public string ValueYi001 => GetValueByLcid(0x43d);
        public string ValueYo => GetValueByLcid(0x6a);
        public string ValueYoNg => GetValueByLcid(0x46a);
        public string ValueZh => GetValueByLcid(0x7804);
        public string ValueZhCn => GetValueByLcid(0x804);
        /// <summary>
        /// "ZhHans" decamels to "Zh-Hans".
        /// </summary>
        public string ValueZhHans => GetValueByLcid(0x04);
        public string ValueZhHant => GetValueByLcid(0x7c04);
        public string ValueZhHk => GetValueByLcid(0xc04);
        public string ValueZhMo => GetValueByLcid(0x1404);
        public string ValueZhSg => GetValueByLcid(0x1004);
        public string ValueZhTw => GetValueByLcid(0x404);
        public string ValueZu => GetValueByLcid(0x35);
        /// <summary>
        /// Like every per-culture property, this is read again on each access and during
        /// serialization, each time scanning Translations in order.
        /// </summary>
        public string ValueZuZa => GetValueByLcid(0x435);

    }
}
