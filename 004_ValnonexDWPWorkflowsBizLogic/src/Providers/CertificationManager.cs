using Valnonex.DWP.Workflows.Contracts.Services;
using System.Collections.Generic;
using talnerex.SPS.Licensing;

namespace Valnonex.DWP.Workflows.BizLogic.Providers
{
    public class CertificationManager : ICertificationManager
    {
        /// <summary>
        /// Names absent from the dictionary count as licensed, so only the listed CI names are
        /// checked against the licensing provider.
        /// </summary>
        public bool IsLicensed(string ciName)
        {
            string license;
            var isFound = _ciToCertificateLicensingDictionary.TryGetValue(ciName, out license);

            return !isFound || Provider.Instance.IsLicensed(license);
        }

        /// <summary>
        /// The root key is the CI public name, the value is the license string
        /// </summary>
        private readonly Dictionary<string, string> _ciToCertificateLicensingDictionary = new Dictionary<string, string>
        {
              {"DWPWorkflowType", "m42WebWorkflowDesigner"}
        };
    }
}
