/*
 * Reads the .NET versions and .NET Framework updates recorded under the 32-bit view of the local
 * machine registry, and answers whether a minimum version is installed. The first access to
 * NetVersions or Updates fills two static caches through ReadVersions. GetSubVersions walks the
 * setup keys recursively and turns each key holding a Version or Release value into an entry.
 * Release numbers and versions are matched against the newest-first _knownReleases table to fill
 * Runtime and ReleaseDate. The version list is then sorted with NetVersionComparer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Valnonex.CUSTUtility.Core
{
    public class DotNetVersion
    {
        /// <summary>
        /// LCID 127 is the invariant culture, which is also the default when no numeric culture key
        /// closes the path.
        /// </summary>
        public string LanguageName => Language.LCID == 127 ? "Invariant" : Language.EnglishName;
        /// <summary>
        /// Mapping invariant to -1 makes invariant entries sort ahead of every real culture code in
        /// NetVersionComparer.
        /// </summary>
        internal int LanguageCode => Language.LCID == 127 ? -1 : Language.LCID;

        public static bool MinVersionInstalled(int major, int minor, bool full = true)
        {
            return MinVersionInstalled(new Version(major, minor), full);
        }

        /// <summary>
        /// A negative build yields a two-part Version whose Build is -1, so MinVersionInstalled(4,
        /// 7, -1) is also met by a 4.7.0 entry.
        /// </summary>
        public static bool MinVersionInstalled(int major, int minor, int build, bool full = true)
        {
            var version = build >= 0 ? new Version(major, minor, build) : new Version(major, minor);
            return MinVersionInstalled(version, full);
        }

        /// <summary>
        /// When full is true, only Full entries count; when it is false, Client entries count too.
        /// Entries must also have Installed set.
        /// </summary>
        public static bool MinVersionInstalled(Version minVersion, bool full = true)
        {
            return NetVersions.Any(a => a.Installed && a.VersionValue >= minVersion &&
                                        (!full || a.Kind == NetVersionKind.Full || !full));
        }

        /// <summary>
        /// Both caches stay null until the first read and are filled only once; later registry
        /// changes are not seen.
        /// </summary>
        private static List<DotNetVersion> _netVersions = null;
        private static List<UpdateInfo> _updates = null;

        /// <summary>
        /// Returns a copy on each call, so callers cannot change the cached list.
        /// </summary>
        public static DotNetVersion[] NetVersions
        {
            get
            {
                ReadVersions();
                return _netVersions.ToArray();
            }
        }

        public static UpdateInfo[] Updates
        {
            get
            {
                ReadVersions();
                return _updates.ToArray();
            }
        }

        private static void ReadVersions()
        {
            //check .NET versions
            if (_netVersions == null)
            {
                _netVersions = new List<DotNetVersion>();
                // The setup tree is read through the 32-bit registry view, and read-only.
                using (var rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                           .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP", false))
                {
                    if (rootKey != null)
                    {
                        GetSubVersions(_netVersions, rootKey);

                        rootKey.Close();
                    }
                }

                // After sorting, the highest version comes first.
                _netVersions.Sort(new NetVersionComparer());
            }

            //check hotfixes
            if (_updates == null)
            {
                _updates = new List<UpdateInfo>();
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                           .OpenSubKey(@"SOFTWARE\Microsoft\Updates"))
                {
                    // A missing Updates key gives an empty loop, leaving the cached list empty
                    // rather than null.
                    foreach (var name in root?.GetSubKeyNames() ?? new string[0])
                    {
                        // This is an ordinal, case-sensitive match on the product key name.
                        if (name.Contains(".NET Framework"))
                        {
                            using (var product = root.OpenSubKey(name))
                            {
                                var item = new UpdateInfo()
                                {
                                    Name = name
                                };
                                foreach (var key in product.GetSubKeyNames())
                                {
                                    using (var hotfix = product.OpenSubKey(key))
                                    {
                                        // Convert.ToString turns a missing value into an empty
                                        // string, so such a hotfix counts as not installed.
                                        item.Items.Add(new UpdateInfo.Item()
                                        {
                                            Name = key,
                                            Installed = Convert.ToString(hotfix.GetValue("ThisVersionInstalled")).Trim()
                                                .In("y", "Y")
                                        });
                                    }
                                }

                                _updates.Add(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// keyPath carries the slash-joined names of the ancestor keys, for example "v4/Client",
        /// and is empty at the top level.
        /// </summary>
        private static void GetSubVersions(List<DotNetVersion> result, RegistryKey parentKey, string keyPath = "")
        {
            var keyPath2 = string.IsNullOrWhiteSpace(keyPath) ? "" : "/";
            foreach (var key in parentKey.GetSubKeyNames())
            {
                // Spaces and colons are trimmed from key names only for the path; the untrimmed
                // name is still used to open the key.
                var key2 = key.Trim(' ', ':');
                var path = keyPath + keyPath2 + key2;
                var subKey = parentKey.OpenSubKey(key, false);
                if (subKey != null)
                {
                    var version = subKey.GetValue("Version");
                    var release = subKey.GetValue("Release");
                    if (release != null || version != null)
                    {
                        Version vr = null;
                        VersionInfo known = null;
                        if (release != null)
                        {
                            // A Release value takes precedence: its version comes from the table,
                            // and the Version string is kept only as the display name.
                            known = CheckFor45PlusVersion((int) release);
                            vr = known?.Version;
                        }

                        // This path is taken when no Release is present, or when no table row
                        // matched it; the Version string such as "2.0.50727" is then parsed.
                        if (vr == null)
                        {
                            vr = new Version(version.ToString());
                            known = _knownReleases.FirstOrDefault(a => a.Version.EqualsTo(vr, 2));
                        }

                        var sp = subKey.GetValue("SP");
                        var item = new DotNetVersion()
                        {
                            VersionName = (version as string) ?? vr.ToString(),
                            VersionValue = vr,
                            Path = path,
                            Installed = 1.Equals(subKey.GetValue("Install")),
                            Kind = path.IndexOf("/Client", StringComparison.OrdinalIgnoreCase) >= 0
                                ? NetVersionKind.Client
                                : NetVersionKind.Full,
                            Release = (int?) release
                        };

                        if (sp != null) item.ServicePack = Convert.ToInt32(sp, CultureInfo.InvariantCulture);

                        if (known != null)
                        {
                            item.Runtime = known.Runtime;
                            item.ReleaseDate = known.ReleaseDate;
                        }

                        // A numeric last segment, such as "1033" in "v2.0.50727/1033", is taken as
                        // an LCID; codes that CultureInfo rejects keep the invariant default.
                        var cultureCodes = (path ?? "").Split('/');
                        if (cultureCodes.Length > 0)
                        {
                            var last = cultureCodes.Last();
                            if (int.TryParse(last, out var code))
                            {
                                try
                                {
                                    var culture = CultureInfo.GetCultureInfo(code);
                                    item.Language = culture;
                                }
                                catch (Exception)
                                {
                                    // Nothing to do
                                }
                            }
                        }

                        result.Add(item);
                    }

                    // The recursion runs whether or not this key held a version, so nested keys
                    // such as Client and Full under v4 are still reached.
                    GetSubVersions(result, subKey, path);

                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// The table is scanned newest first, so a release key of 461814 skips 558040 and 528040
        /// and stops at 461808, giving 4.7.2. Rows without a release compare as 0, so any key of
        /// zero or more that is below every listed release falls to the 4.0 row.
        /// </summary>
        private static VersionInfo CheckFor45PlusVersion(int releaseKey)
        {
            return _knownReleases.FirstOrDefault(a => releaseKey >= a.Release.GetValueOrDefault());
        }

        /// <summary>
        /// This gives text such as "4.7.2 Full (Release 461808) Invariant", or "2.0.50727 SP2 Full
        /// Invariant" when a service pack is present.
        /// </summary>
        public override string ToString()
        {
            return string.Join("",
                VersionValue?.ToString(),
                ServicePack == null ? "" : " SP" + ServicePack.Value,
                " ",
                Kind,
                Release != null ? " (Release " + Release + ")" : "",
                " ",
                LanguageName);
        }

        public enum NetVersionKind
        {
            Client,
            Full
        }

        public string Path;
        public string VersionName;
        public Version VersionValue;
        public Version Runtime;
        public bool Installed;
        public NetVersionKind Kind = NetVersionKind.Full;
        public int? ServicePack;
        public CultureInfo Language = CultureInfo.InvariantCulture;
        public int? Release;
        public DateTime? ReleaseDate;

        private class VersionInfo
        {
            public Version Version { get; }
            public Version Runtime { get; }
            public int? Release { get; }
            public DateTime ReleaseDate { get; }

            public VersionInfo(int major, int minor, int build, int release, int runtimeMajor, int runtimeMinor,
                DateTime releaseDate)
            {
                // A build below 1 is stored as 0, so every table version has three parts.
                Version = new Version(major, minor, build < 1 ? 0 : build);
                Runtime = new Version(runtimeMajor, runtimeMinor);
                // A release of 0 means the row has no release number, and it is stored as null.
                Release = release >= 1 ? release : default(int?);
                ReleaseDate = releaseDate;
            }

            /// <summary>
            /// This Add overload lets the collection initializer below take nine plain numbers per
            /// row.
            /// </summary>
            internal class List : List<VersionInfo>
            {
                public void Add(int major, int minor, int build, int release, int runtimeMajor, int runtimeMinor,
                    int year, int month, int day)
                {
                    Add(new VersionInfo(major, minor, build, release, runtimeMajor, runtimeMinor,
                        new DateTime(year, month, day)));
                }
            }
        }


        public class UpdateInfo
        {
            public string Name;
            public List<Item> Items = new List<Item>();

            public class Item
            {
                public string Name;
                public bool Installed;
            }
        }

        private class NetVersionComparer : IComparer<DotNetVersion>
        {
            /// <summary>
            /// The ordering is: higher version first, then Full before Client, then higher service
            /// pack, then installed before not installed, then ascending language code.
            /// </summary>
            public int Compare(DotNetVersion x, DotNetVersion y)
            {
                var res = y.VersionValue.CompareTo(x.VersionValue);
                if (res == 0) res = y.Kind.CompareTo(x.Kind);
                if (res == 0) res = Nullable.Compare(y.ServicePack, x.ServicePack);
                if (res == 0) res = y.Installed.CompareTo(x.Installed);
                if (res == 0) res = x.LanguageCode.CompareTo(y.LanguageCode);
                return res;
            }
        }

        /// <summary>
        /// Each row holds the major, minor and build numbers, the release, the runtime major and
        /// minor, and the year, month and day. CheckFor45PlusVersion relies on the rows staying in
        /// descending release order.
        /// </summary>
        private static VersionInfo.List _knownReleases = new VersionInfo.List
        {
            //NET 5
            {5, 0, 0, 558040, 5, 0, 2020, 11, 10},

            {4, 8, 0, 528040, 4, 0, 2019, 5, 10},
            {4, 7, 2, 461808, 4, 0, 2018, 4, 10},
            {4, 7, 1, 461308, 4, 0, 2017, 10, 17},
            {4, 7, 0, 460798, 4, 0, 2017, 4, 5},
            {4, 6, 2, 394802, 4, 0, 2016, 8, 2},
            {4, 6, 1, 394254, 4, 0, 2015, 11, 30},
            {4, 6, 0, 393295, 4, 0, 2015, 7, 20},
            {4, 5, 2, 379893, 4, 0, 2014, 5, 5},
            {4, 5, 1, 378675, 4, 0, 2013, 10, 17},
            {4, 5, 0, 378389, 4, 0, 2012, 8, 15},
            {4, 0, 0, 0, 4, 0, 2010, 4, 12},
            {3, 5, 0, 0, 2, 0, 2007, 11, 19},
            {3, 0, 0, 0, 2, 0, 2006, 11, 6},
            {2, 0, 0, 0, 2, 0, 2005, 11, 7},
            {1, 1, 0, 0, 1, 1, 2003, 4, 24},
            {1, 0, 0, 0, 1, 0, 2002, 2, 13},
        };
    }
}
