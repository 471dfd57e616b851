/*
 * Records a reference from an exported object to an external object, with a change name and order,
 * a conflicting attribute and an operation code. It offers two equality checks: IsReferenceEqual
 * compares only the identifying fields, and IsFullyEqual adds ChangeOrder on top of that.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts.Export
{
    public class ExternalReference
    {
        public Guid ExternalReferenceId { get; set; }

        public string ExternalReferenceSchemaName { get; set; }

        public string ExportedObjectSchemaName { get; set; }

        public string ChangeName { get; set; }

        public int ChangeOrder { get; set; }

        public string ConflictingAttribute { get; set; } = string.Empty;

        public Guid ExportedObjectId { get; set; } = Guid.Empty;

        public int Operation { get; set; } = 0;

        /// <summary>
        /// Include makes Json.NET write this flag even when it equals the CLR default of false,
        /// whatever default-value setting the serializer uses.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsNotMandatory { get; set; } = true;
        public ExternalReference()
        {


        }

        /// <summary>
        /// Copy constructor; c must not be null.
        /// </summary>
        public ExternalReference(ExternalReference c)
        {
            ChangeName = c.ChangeName;
            ExternalReferenceId = c.ExternalReferenceId;
            ExternalReferenceSchemaName = c.ExternalReferenceSchemaName;
            ExportedObjectSchemaName = c.ExportedObjectSchemaName;
            ConflictingAttribute = c.ConflictingAttribute;
            ExportedObjectId = c.ExportedObjectId;
            Operation = c.Operation;
            IsNotMandatory = c.IsNotMandatory;
        }

        /// <summary>
        /// Creates a reference to objectId with empty strings, an empty exported object id,
        /// operation 0 and IsNotMandatory set to true.
        /// </summary>
        public ExternalReference(Guid objectId) : this()
        {
            ChangeName = string.Empty;
            ExternalReferenceId = objectId;
            ExternalReferenceSchemaName = string.Empty;
            ExportedObjectSchemaName = string.Empty;
            ConflictingAttribute = string.Empty;
            ExportedObjectId = Guid.Empty;
            Operation = 0;
            IsNotMandatory = true;
        }

        /// <summary>
        /// For example, two references with the same four identifying fields but ChangeOrder values
        /// of 1 and 2 are reference-equal yet not fully equal. A null other gives false.
        /// </summary>
        public bool IsFullyEqual(ExternalReference other)
        {
            return other != null
                   && IsReferenceEqual(other)
                   && ChangeOrder == other.ChangeOrder;
        }

        /// <summary>
        /// Compares ExternalReferenceId, ExternalReferenceSchemaName, ConflictingAttribute and
        /// ExportedObjectId, and ignores ChangeName, ExportedObjectSchemaName, Operation and
        /// IsNotMandatory. The string == comparison is ordinal and case-sensitive.
        /// </summary>
        public bool IsReferenceEqual(ExternalReference other)
        {
            return other != null
                   && ExternalReferenceId == other.ExternalReferenceId
                   && ExternalReferenceSchemaName == other.ExternalReferenceSchemaName
                   && ConflictingAttribute == other.ConflictingAttribute
                   && ExportedObjectId == other.ExportedObjectId;
        }
    }
}
