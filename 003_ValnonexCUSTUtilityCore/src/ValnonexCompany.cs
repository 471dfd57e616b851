/*
 * Supplies the company name through a static property that is evaluated on each read against a
 * fixed cutoff date.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System;

    public static class ValnonexCompany
    {
        private static DateTime _changeDate = new DateTime(2022, 11, 7);
        public static string Name
        {
            get
            {
                return DateTime.Now < _changeDate ? "Valnonex GmbH" : "Valnonex GmbH";
            }
        }
    }
}
