/*
 * Reports whether a workflow is worker compatible, together with the binary components marked
 * incompatible.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class XamlComponentWorkerCompatibility
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public bool WorkerCompatible { get; set; }

        [DataMember]
        public BinaryComponentInfo[] IncompatibleComponents { get; set; }

        /// <summary>
        /// The defaults are compatible and an empty, non-null list, so a result nobody fills in
        /// reads as having no conflicts.
        /// </summary>
        public XamlComponentWorkerCompatibility()
        {
            WorkerCompatible = true;
            IncompatibleComponents = new BinaryComponentInfo[0];
        }
    }
}
