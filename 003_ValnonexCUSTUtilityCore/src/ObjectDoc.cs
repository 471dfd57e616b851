/*
 * Plain data holders for an object's documentation: its type, id, culture and a list of
 * ObjectDocClass entries, each wrapping one schema class.
 */
using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    public class ObjectDoc
    {
        public ObjectType Type;
        public Guid ObjectId;
        public List<ObjectDocClass> Classes = new List<ObjectDocClass>();
        public System.Globalization.CultureInfo Culture;
    };

    public class ObjectDocClass
    {
        public talnerex.SPS.DataLayer.Schema.Internal.ObjectClass Class;
    }
}
