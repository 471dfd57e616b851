/*
 * Holds a Guid, a class name and attribute names, all fixed at construction, plus the settable
 * IsIncluded flag.
 */
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizableDataResource
    {
        public Guid Id { get; }
        public string ClassName { get; }
        public bool IsIncluded { get; set; }
        public LocalizableDataResource(Guid id, string className,string[] attributes, bool isIncluded)
        {
            Id = id;
            ClassName = className;
            Attributes = attributes;
            IsIncluded = isIncluded;
        }
        /// <summary>
        /// Newtonsoft.Json skips this property, so serialized output carries only Id, ClassName and
        /// IsIncluded.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string[] Attributes { get; }
    }
}
