/*
 * Extends the base package record with a launch URL, a list of categories and a list of assets.
 */
using System.Collections.Generic;
using Valnonex.Contracts.Common.ConfigurationProject;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class ExgaPackageInfo : PackageInfo
    {
        public string LaunchUrl { get; set; }
        public List<string> Categories { get; set; }
        /// <summary>
        /// Assets starts as an empty list, while Categories starts as null.
        /// </summary>
        public List<ExgaAssetInfo> Assets { get; set; } = new List<ExgaAssetInfo>();
    }
}
