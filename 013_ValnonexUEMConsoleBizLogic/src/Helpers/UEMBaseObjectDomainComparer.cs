/*
 * Equality comparer that treats two domain objects as equal when their ObjectID values match, for
 * use with LINQ set operations or hashed collections. Two nulls are equal and a null never equals
 * a non-null, and the hash comes from the upper-cased ObjectID text.
 */
using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.BizLogic.Helpers
{
    public class UEMBaseObjectDomainComparer<T> : IEqualityComparer<T> where T : UEMBaseObjectDomain
    {
        public bool Equals(T item1, T item2)
        {
            if (item1 == null && item2 == null)
                return true;
            if ((item1 == null && item2 != null) || (item1 != null && item2 == null))
                return false;
            return item1.ObjectID == item2.ObjectID;
        }

        public int GetHashCode(T item)
        {
            var hashCodeString = String.Format("ObjectID:{0};",
                                                item.ObjectID.ToString().ToUpper());
            return hashCodeString.GetHashCode();
        }
    }
}
