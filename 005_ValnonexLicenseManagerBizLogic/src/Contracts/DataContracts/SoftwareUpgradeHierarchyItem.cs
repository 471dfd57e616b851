/*
 * Models one software and its optional parent in an upgrade hierarchy as an immutable pair, with
 * value equality so that duplicate pairs collapse in sets and dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A software of an upgrade hierarchy.
    /// </summary>
    public class SoftwareUpgradeHierarchyItem
    {
        public SoftwareUpgradeHierarchyItem(Guid id, Guid? parentId)
        {
            Id = id;
            ParentId = parentId;
        }

        public Guid Id { get; }
        public Guid? ParentId { get; }

        public override bool Equals(object obj) => obj is SoftwareUpgradeHierarchyItem other && other.Id == Id && other.ParentId == ParentId;

        /// <summary>
        /// Combines both hashes by XOR. A null ParentId hashes to zero, so equal pairs always share
        /// a hash.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode() ^ ParentId.GetHashCode();
    }
}
