/*
 * Represents a virtual configuration project change that carries the meta-info dictionary of an
 * IConfigurationProjectMetaInfoChange, with its ArtifactType set to CiMetaInfo.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
    public class ConfigurationProjectCiMetaInfoChange : ConfigurationProjectChangeBase
    {
        /// <summary>
        /// Chains with a null item, so the base receives Guid.Empty and MetaInfos stays null.
        /// </summary>
        public ConfigurationProjectCiMetaInfoChange() : this((IConfigurationProjectMetaInfoChange)null)
        {
        }

        /// <summary>
        /// "key":"value" dictionary
        /// </summary>
        public IDictionary<string, string> MetaInfos { get; set; }


        /// <inheritdoc />
        public override bool IsVirtual => true;

        public ConfigurationProjectCiMetaInfoChange(IConfigurationProjectMetaInfoChange item) : base(item?.Id ?? Guid.Empty)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.CiMetaInfo;
            if (item != null)
            {
                MetaInfos = item.MetaInfo;
            }
        }

        /// <inheritdoc />
        public override string Identifier => ObjectId.HasValue ? ObjectId.ToString() : base.Identifier;

        /// <inheritdoc />
        public override object GetJsonData
        {
            get
            {
                // Insert, Update and Delete all produce no JSON payload, and any other Operation
                // value throws ArgumentOutOfRangeException.
                switch (Operation)
                {
                    case ConfigurationProjectChangeOperation.Insert:
                        return null;
                    case ConfigurationProjectChangeOperation.Update:
                        return null;
                    case ConfigurationProjectChangeOperation.Delete:
                        return null;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
