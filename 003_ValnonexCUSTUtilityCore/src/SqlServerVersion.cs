/*
 * Maps a SQL Server version number to the nearest known release name. The table is built through
 * SqlServerVersionList's five-argument Add and then sorted from newest to oldest.
 * GetClosestVersion returns the first entry that is not newer than the input, which is the highest
 * known release at or below it.
 */
using System;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public class SqlServerVersion
    {
        /// <summary>
        /// The comparison is reversed (b against a), so the newest versions come first, which
        /// GetClosestVersion depends on.
        /// </summary>
        public static SqlServerVersion[] KnownVersions = new SqlServerVersionList
        {
            { "SQL Server 2019 CTP", 15, 0, 0, 0 },
            { "SQL Server 2017 RTM", 14, 0, 1000, 169 },
            { "SQL Server 2017 CTP", 14, 0, 0, 0 },

            { "SQL Server 2016 Service Pack 2", 13, 0, 5264, 0 },
            { "SQL Server 2016 Service Pack 1", 13, 0, 4001, 0 },
            { "SQL Server 2016 RTM", 13, 0, 1601, 5 },
            { "SQL Server 2016 CTP", 13, 0, 0, 0 },

            { "SQL Server 2014 Service Pack 3", 12, 0, 6024, 0 },
            { "SQL Server 2014 Service Pack 2", 12, 0, 5000, 0 },
            { "SQL Server 2014 Service Pack 1", 12, 0, 4100, 1 },
            { "SQL Server 2014 RTM", 12, 0, 2000, 80 },
            { "SQL Server 2014 CTP", 12, 0, 0, 80 },

            { "SQL Server 2012 Service Pack 4", 11, 0, 7001, 0 },
            { "SQL Server 2012 Service Pack 3", 11, 0, 6020, 0 },
            { "SQL Server 2012 Service Pack 2", 11, 0, 5058, 0 },
            { "SQL Server 2012 Service Pack 1", 11, 0, 3000, 0 },
            { "SQL Server 2012 RTM", 11, 0, 2100, 60 },
            { "SQL Server 2012 CTP", 11, 0, 0, 60 },

            { "SQL Server 2008 R2 Service Pack 3", 10, 50, 6000, 34 },
            { "SQL Server 2008 R2 Service Pack 2", 10, 50, 4000, 0 },
            { "SQL Server 2008 R2 Service Pack 1", 10, 50, 2500, 0 },
            { "SQL Server 2008 R2 RTM", 10, 50, 1600, 1 },

            { "SQL Server 2008 Service Pack 4", 10, 0, 6000, 29 },
            { "SQL Server 2008 Service Pack 3", 10, 0, 5500, 0 },
            { "SQL Server 2008 Service Pack 2", 10, 0, 4000, 0 },
            { "SQL Server 2008 Service Pack 1", 10, 0, 2531, 0 },
            { "SQL Server 2008 RTM", 10, 0, 1600, 22 },
            { "SQL Server 2008 CTP", 10, 0, 0, 0 },

            { "SQL Server 2005 Service Pack 4", 9, 0, 5000, 0 },
            { "SQL Server 2005 Service Pack 3", 9, 0, 4035, 0 },
            { "SQL Server 2005 Service Pack 2", 9, 0, 3042, 0 },
            { "SQL Server 2005 Service Pack 1", 9, 0, 2047, 0 },
            { "SQL Server 2005 RTM", 9, 0, 1399, 0 },
            { "SQL Server 2005 CTP", 9, 0, 0, 0 },

            { "SQL Server 2000 Service Pack 4", 8, 0, 2039, 0 },
            { "SQL Server 2000 Service Pack 3", 8, 0, 760, 0 },
            { "SQL Server 2000 Service Pack 2", 8, 0, 534, 0 },
            { "SQL Server 2000 Service Pack 1", 8, 0, 384, 0 },
            { "SQL Server 2000 RTM", 8, 0, 194, 0 },
            { "SQL Server 2000 CTP", 8, 0, 0, 0 },
        }.Sorted((a, b) => b.Version.CompareTo(a.Version)).ToArray();


        public string Product { get; private set; }
        public Version Version { get; private set; }

        /// <summary>
        /// Only code in this assembly can create instances. The four numbers become one Version,
        /// compared field by field: major, minor, build, then revision.
        /// </summary>
        internal SqlServerVersion(string product, int major, int minor, int build, int iteration)
        {
            Product = product;
            Version = new Version(major, minor, build, iteration);
        }

        public static SqlServerVersion GetClosestVersion(Version version)
        {
            return KnownVersions.FirstOrDefault(a => version >= a.Version);
        }
    }

    public class SqlServerVersionList : System.Collections.Generic.List<SqlServerVersion>
    {
        /// <summary>
        /// This overload lets a collection initializer take five values per entry, as in
        /// KnownVersions. It also returns the entry it created.
        /// </summary>
        public SqlServerVersion Add(string product, int major, int minor, int build, int iteration)
        {
            var version = new SqlServerVersion(product, major, minor, build, iteration);
            Add(version);
            return version;
        }
    }
}
