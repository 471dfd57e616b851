/*
 * Tests LocalizationItem's static culture helpers and the way LocalizationItemString reads its
 * translations. The helpers map an LCID to its neutral parent and turn a culture into a
 * property-name suffix and back. NormalizeTranslations folds a list of per-LCID values down to one
 * parent entry per language plus the variants that differ from it.
 */
using System.Globalization;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;
using Xunit;

namespace Valnonex.Tests.Part008
{
    public class LocalizationTests
    {
        [Fact]
        public void Culture_helpers_map_lcids_and_value_property_names()
        {
            // 0x409 maps to its neutral parent 9, while 7 is already neutral and maps to itself.
            Assert.Equal(9, LocalizationItem.GetParentCultureLcid(0x409));
            Assert.Equal(7, LocalizationItem.GetParentCultureLcid(7));

            var enUs = new CultureInfo("en-US");
            Assert.Equal("ValueEnUs", LocalizationItem.GetPropertyNameForCulture(enUs));
            Assert.Equal("EnUs", LocalizationItem.GetPropertyNameForCulture(enUs, false));

            Assert.Equal("de-AT", LocalizationItem.GetCultureByPropertyName("ValueDeAt").Name);
            // Only Value followed by a culture suffix maps back. The bare prefix, another prefix
            // and null each give null rather than an exception.
            Assert.Null(LocalizationItem.GetCultureByPropertyName("Value"));
            Assert.Null(LocalizationItem.GetCultureByPropertyName("TitleDe"));
            Assert.Null(LocalizationItem.GetCultureByPropertyName(null));
        }

        [Fact]
        public void NormalizeTranslations_keeps_one_parent_per_language_and_only_differing_variants()
        {
            var enUs = new LocalizationStringValue { Lcid = 0x409, Value = "Color" };
            var input = new[]
            {
                enUs,
                new LocalizationStringValue { Lcid = 0x809, Value = "Colour" },
                new LocalizationStringValue { Lcid = 0xc09, Value = "Color" },
                new LocalizationStringValue { Lcid = 0x407, Value = "" },
                new LocalizationStringValue { Lcid = 0xc07, Value = "Farbe" },
                new LocalizationStringValue { Lcid = 7, Value = "Farbe" },
            };

            var result = LocalizationItem.NormalizeTranslations(input);

            // Tracing the English values: the first one becomes parent 9, 0x809 (2057) stays
            // because Colour differs, and 0xc09 is dropped because it repeats Color. On the German
            // side, the empty 0x407 value and the 0xc07 value that repeats Farbe leave only the
            // neutral 7.
            Assert.Equal(new[] { "9:Color", "2057:Colour", "7:Farbe" }, result.Select(t => t.Lcid + ":" + t.Value));
            // the chosen parent is the caller's object, now under the neutral LCID
            Assert.Same(enUs, result[0]);
            Assert.Equal(9, enUs.Lcid);
        }

        [Fact]
        public void Item_values_are_read_by_lcid()
        {
            var item = new LocalizationItemString
            {
                Translations = new[]
                {
                    new LocalizationStringValue { Lcid = 9, Value = "Name" },
                    new LocalizationStringValue { Lcid = 0x407, Value = "Name DE" },
                }
            };

            // The only entry holding Name is LCID 9, and ValueDeDe reads the 0x407 entry. A null
            // LCID and the invariant culture's LCID find nothing.
            Assert.Equal("Name", item.Value);
            Assert.Equal("Name DE", item.ValueDeDe);
            Assert.Null(item.GetValueByLcid(null));
            Assert.Null(item.GetValueByLcid(CultureInfo.InvariantCulture.LCID));
            Assert.Equal("Global", item.Context);
        }
    }
}
