/*
 * Fragment record for one localized key/value resource of a XAML component version, reading and
 * writing Key, Value and the owning version through its fragment adapter.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class XamlComponentVersionResourceRecord : FragmentRecord
    {

        /// <summary>
        /// The same class name is used by the repository when deleting a component's resources and
        /// their localizations.
        /// </summary>
        public static readonly String PLSLXamlComponentClassVersionResource = "PLSLXamlComponentClassVersionResource";

        public XamlComponentVersionResourceRecord(IFragmentAdapter adapter)
            : base(adapter)
        {
        }
        /// <summary>
        /// See <see cref="IXamlComponentVersionResourceRecord.Key"/>.
        /// </summary>
        public virtual String Key
        {
            // Values go through the adapter rather than a field, so reads reflect whatever the
            // adapter currently holds.
            get { return Adapter.GetValue<String>("Key"); }
            set { Adapter.SetValue<String>("Key", value); }
        }
        /// <summary>
        /// See <see cref="IXamlComponentVersionResourceRecord.Value"/>.
        /// </summary>
        public virtual String Value
        {
            get { return Adapter.GetValue<String>("Value"); }
            set { Adapter.SetValue<String>("Value", value); }
        }
        /// <summary>
        /// See <see cref="IXamlComponentVersionResourceRecord.ComponentId"/>.
        /// </summary>
        public virtual Guid ComponentId { get; set; }
        /// <summary>
        /// See <see cref="IXamlComponentVersionResourceRecord.VersionId"/>.
        /// </summary>
        public virtual Guid VersionId
        {
            // Maps to the "Version" column, the column the repository filters on when reading a
            // version's localized strings.
            get { return Adapter.GetValue<Guid>("Version"); }
            set { Adapter.SetValue<Guid>("Version", value); }
        }
    }
}
