/*
 * Lets a List<Gender> collection initializer take value, caption, hidden and position entries, as
 * the fallback in Gender.Defaults does.
 */
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    public static class GenderExtensions
    {
        public static void Add(this List<Gender> genders,int value,string caption,bool hidden=false,int? position=null)
        {
            genders.Add(new Gender(value,caption,hidden,position));
        }
    }
}
