/*
 * Small helpers for schema documentation. They hold a fixed list of class names, give UML
 * multiplicity text for a Cardinality, and parse a URL query into a sorted key/value list.
 */
using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;
using System.Web;
 
namespace Valnonex.SchemaDoc.Common
{
    public static class Utility
    {
        public static readonly string[] Collapsed = new[] {
            "SPSCommonClassBase",
            "SPSActivityClassTimeTracking",
            "SPSActivityClassUnitOfWork",
            "SPSAddressClassBase"
        };
        
        public static string CardinalityAsUml(Cardinality c)
        {
            // Any other Cardinality value returns the literal "ERROR" instead of throwing.
            switch (c)
            {
                case Cardinality.One: return "1";
                case Cardinality.OneToMany: return "1..n";
                case Cardinality.ZeroToOne: return "0..1";
                case Cardinality.ZeroToMany: return "0..n";
                default: return "ERROR";
            }
        }

        public static SortedList<string, string> UrlQueryCollection(string query)
        {
            var result = new SortedList<string, string>();
            // Splitting on both '?' and '&' lets a whole URL be passed. For example,
            // "p.aspx?a=1&b=x%20y" gives a="1" and b="x y", and "p.aspx" is skipped because it has
            // no '='. A null query throws.
            string[] args = query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string i in args)
            {
                int j = i.IndexOf('=');
                if (j < 0) continue;
                // Only the value is URL-decoded. It is everything after the first '=', and a
                // repeated key keeps its last value.
                result[i.Substring(0, j)] = HttpUtility.UrlDecode(i.Substring(j + 1));
            }
            return result;
        }
    }
}
