/*
 * Finds the product names listed in the subscription XML files under the Licensing folder. A name
 * is reported only when it is not itself a subscription in any loaded file and the license
 * provider says it is licensed. The result is cached under one key until ClearCache removes it,
 * and the next call then rescans the folder. Each file has everything up to its first " -->"
 * stripped before it is deserialized. Files without that marker, or with nothing after it, are
 * skipped.
 */
namespace Valnonex.Pandora.BizLogic.Licensing
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Valnonex.Common;
    using Valnonex.Common.Collections;
    using Valnonex.Contracts.Platform.Licensing;
    using Valnonex.Pandora.Contracts.Licensing;
    using talnerex.SPS.Licensing;
    using Provider = talnerex.SPS.Config.Provider;

    internal sealed class LicenseSubscriptionsManager : ILicenseSubscriptionsManager
    {
        private const string AvailableProductsCacheKey = "AvailableProducts";
        private readonly ICollectionCache<string, string[]> _availableProductsCache;

        public LicenseSubscriptionsManager(ILog log, ICacheProvider cacheProvider, ILicenseProvider licenseProvider)
        {
            this.Log = log;
            this.LicenseProvider = licenseProvider;
            this._availableProductsCache = cacheProvider.Create<string, string[]>();
        }

        public string[] GetAvailableProducts()
        {
            // Computes the list on the first call, or the first call after ClearCache, and reuses
            // the cached array afterwards.
            return this._availableProductsCache.AddOrGetExisting(AvailableProductsCacheKey, this.GetAvailableProductsFromSubscriptions);
        }

        private string[] GetAvailableProductsFromSubscriptions()
        {
            string[] subscriptionFiles = Directory.GetFiles(SubscriptionsPath.Value, "*.xml");

            // Files that yield no content are dropped here. A file that fails to deserialize
            // throws and stops the whole scan.
            SubscriptionItemList[] subscriptions = subscriptionFiles.Select(this.LoadSubscriptionFile).Where(item => item != null).ToArray();

            var subscribedProducts = from subscription in subscriptions
                                     from product in subscription.Products
                                     select product.Name;

            // Distinct gives each product name once, even when several files list it.
            var notUsedSubscribedProducts = from subscribedProduct in subscribedProducts.Distinct()
                                            where
                                                subscriptions.FirstOrDefault(s => s.Subscription == subscribedProduct) == null
                                                && this.LicenseProvider.IsLicensed(subscribedProduct)
                                            select subscribedProduct;

            return notUsedSubscribedProducts.ToArray();
        }

        /// <summary>
        /// The Licensing folder under the application base path.
        /// </summary>
        private static readonly Lazy<string> SubscriptionsPath = new Lazy<string>(() => Path.Combine(Path.GetFullPath(Provider.Instance.ApplicationBasePath), "Licensing"));

        private readonly ILog Log;

        private readonly ILicenseProvider LicenseProvider;

        private SubscriptionItemList LoadSubscriptionFile(string filePath)
        {
            var serializer = new XmlSerializer(typeof(SubscriptionItemList));
            string fileContent = this.ReadSubscriptionFile(filePath);
            if (string.IsNullOrWhiteSpace(fileContent))
            {
                return null;
            }
            using (var reader = new StringReader(fileContent))
            {
                return (SubscriptionItemList) serializer.Deserialize(reader);
            }
        }

        private string ReadSubscriptionFile(string fileName)
        {
            // Reads the whole file into memory.
            string content = File.ReadAllText(fileName);
            const string startPattern = " -->";
            // Searches ignoring case, though " -->" has no letters. Only the first occurrence
            // counts.
            int startPos = content.IndexOf(startPattern, StringComparison.InvariantCultureIgnoreCase);
            if (startPos == -1)
            {
                this.Log.Error("Subscription file format '" + fileName + "' is invalid.");
                return null;
            }
            // Returns the text after the marker, with leading spaces, tabs and line breaks removed
            // so the XML declaration or root element comes first.
            return content.Substring(startPos + startPattern.Length).TrimStart(' ', '\n', '\r', '\t');
        }

        public void ClearCache()
        {
            // The null-conditional makes this call harmless if the cache field is null.
            this._availableProductsCache?.RemoveEntry(AvailableProductsCacheKey);
        }
    }
}
