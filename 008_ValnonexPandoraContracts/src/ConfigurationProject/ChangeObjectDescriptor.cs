/*
 * Identifies one changed object either by a schema table name and a Guid, or by a pickup list name
 * and an integer value. The static factories fill exactly one of Id and PickupValue. Equals,
 * GetHashCode and ToString treat the three fields as the descriptor's value, so descriptors can
 * serve as dictionary keys and set members.
 */
using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ChangeObjectDescriptor
    {
        private const string CiTable = "SchemaObjectType";
        private const string DdTable = "SchemaObjectClass";
        private const string AttributeTable = "SchemaObjectAttribute";

        public ChangeObjectDescriptor(string name, Guid? id, int? pickupValue = null)
        {
            Name = name;
            Id = id;
            PickupValue = pickupValue;
        }

        public string Name { get; }
        public Guid? Id { get; }
        public int? PickupValue { get; }

        /// <summary>
        /// Equality is ordinal on Name and exact on both nullable fields, and two nulls count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var descriptor = obj as ChangeObjectDescriptor;
            return descriptor != null
                   && string.Equals(Name, descriptor.Name)
                   && Id == descriptor.Id
                   && PickupValue == descriptor.PickupValue;
        }

        public override int GetHashCode()
        {
            var hashCode = (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ Id.GetHashCode();
            hashCode = (hashCode * 397) ^ PickupValue.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Prints the Id when present and the pickup value otherwise, so
        /// CreateForPickupValue("Status", 3) prints "Status: 3".
        /// </summary>
        public override string ToString()
        {
            return $"{Name}: {Id?.ToString() ?? PickupValue?.ToString()}";
        }

        /// <summary>
        /// The schema factories name the object by a fixed table constant and leave PickupValue
        /// null.
        /// </summary>
        public static ChangeObjectDescriptor CreateForSchemaCi(Guid ciId)
        {
            return new ChangeObjectDescriptor(CiTable, ciId, null);
        }

        public static ChangeObjectDescriptor CreateForSchemaDd(Guid ddId)
        {
            return new ChangeObjectDescriptor(DdTable, ddId, null);
        }

        public static ChangeObjectDescriptor CreateForSchemaAttribute(Guid attrId)
        {
            return new ChangeObjectDescriptor(AttributeTable, attrId, null);
        }

        public static ChangeObjectDescriptor CreateForPickupValue(string pickupName, int pickupValue)
        {
            return new ChangeObjectDescriptor(pickupName, null, pickupValue);
        }
    }
}
