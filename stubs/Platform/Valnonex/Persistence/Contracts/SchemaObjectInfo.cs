// Stand-in for the application platform.
using System;
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// A schema object named by id and names (a relation's classes and attributes); the schema service
    /// hands a type out in this form with its main class and related classes.
    /// </summary>
    public class SchemaObjectInfo : ObjectTypeSchema
    {
        /// <summary>The internal name.</summary>
        public string Name
        {
            get => InternalName;
            set => InternalName = value;
        }
    }
}
