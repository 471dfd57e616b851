/*
 * Serializable listing form of a component: it repeats the describing fields of ComponentDetails
 * instead of inheriting them. It adds IconUri, State, the category's name, description and icon
 * copied in, and ChangeInfo stamps for creation and lock. BinaryComponentInfo extends it with
 * assembly and implementation fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A repository component as listed: identity, state, category, creation and lock.
    /// </summary>
    [DataContract]
    public class ComponentInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Icon { get; set; }

        [DataMember]
        public string IconUri { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ComponentType Type { get; set; }

        /// <summary>
        /// In ComponentState, Activated and Deactivated share the values of Active and Inactive, so
        /// a received value cannot tell those names apart.
        /// </summary>
        [DataMember]
        public ComponentState State { get; set; }

        [DataMember]
        public Guid CategoryId { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string CategoryDescription { get; set; }

        [DataMember]
        public string CategoryIcon { get; set; }

        [DataMember]
        public ChangeInfo Created { get; set; }

        /// <summary>
        /// A ChangeInfo reference; nothing initializes it, so it is null unless set.
        /// </summary>
        [DataMember]
        public ChangeInfo Lock { get; set; }

        /// <summary>
        /// System and Hidden are ints, not bools, and the contract sets no allowed range.
        /// </summary>
        [DataMember]
        public int System { get; set; }

        [DataMember]
        public int Hidden { get; set; }
    }
}
