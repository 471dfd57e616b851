/*
 * Bundles a workflow version's localized strings with the cultures they cover. Assigning
 * SupportedCultures also hands the same array to the string collection, so both agree.
 */
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The localized strings of a workflow version, for the given cultures.
    /// </summary>
    [DataContract]
    public class XamlComponentVersionLocalizedResourceSet
    {
        private int[] _supportedCultures;

        public XamlComponentVersionLocalizedResourceSet()
        {
            VersionLocalizedStrings = new LocalizedResourceCollection<StringResource, StringResourceLocalization>();
        }

        public XamlComponentVersionLocalizedResourceSet(int[] supportedCultures) : this()
        {
            SupportedCultures = supportedCultures;
        }

        [DataMember]
        public int[] SupportedCultures
        {
            get { return _supportedCultures; }
            // VersionLocalizedStrings may be null here, as during data contract deserialization,
            // which skips constructors and sets SupportedCultures first. In that case only the
            // field is written.
            set { _supportedCultures = value; if (VersionLocalizedStrings != null) VersionLocalizedStrings.SupportedCultures = value; }
        }

        [DataMember]
        public LocalizedResourceCollection<StringResource, StringResourceLocalization> VersionLocalizedStrings { get; set; }
    }
}
