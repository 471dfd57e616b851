/*
 * Serializable node of a progress display: text fields, Active and Failed flags and an optional
 * date, with child steps nesting a tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// A step of a workflow's progress as shown to users.
    /// </summary>
    [DataContract]
    public class ProgressStep
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Icon { get; set; }

        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public bool Failed { get; set; }

        /// <summary>
        /// Nullable, so a step without a date carries no value instead of DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Children are of the same type, so steps nest to any depth; nothing initializes the
        /// array, so it is null unless set.
        /// </summary>
        [DataMember]
        public ProgressStep[] Steps { get; set; }
    }
}
