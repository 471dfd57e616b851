/*
 * Describes one package asset: the serialized Type string maps to the AssetType enum, and Name is
 * the text after the last slash of Source.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class ExgaAssetInfo
    {
        public string Type { get; set; }

        /// <summary>
        /// Kept out of JSON and data contracts. Enum.Parse throws when Type holds a name that is
        /// not in the enum.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public ExgaAssetInfoKind AssetType { get => Type == null ? ExgaAssetInfoKind.Unknown : (ExgaAssetInfoKind)Enum.Parse(typeof(ExgaAssetInfoKind), Type); set => Type = value.ToString(); }

        public string Source { get; set; }

        /// <summary>
        /// Without a slash, LastIndexOf gives -1, so the whole Source is returned. A null Source
        /// gives null.
        /// </summary>
        public string Name => Source?.Substring(Source.LastIndexOf('/') + 1);
    }
}
