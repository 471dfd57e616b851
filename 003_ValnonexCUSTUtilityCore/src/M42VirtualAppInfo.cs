/*
 * Describes virtual applications, each with a name, application pool, local path, read-only flag
 * and optional relative URL, and keeps a default table of them keyed by M42VirtualApp.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using System.Management;
using System.Net.Sockets;
using Microsoft.Win32;
using MM = Valnonex.CUSTUtility.Core.MDMaker;
using System.Xml.XPath;



namespace Valnonex.CUSTUtility.Core
{
    public class M42VirtualAppInfo
    {
        public string Name, AppPool, LocalPath, RelativeUrl;
        public bool ReadOnly;

        public M42VirtualAppInfo(string name, string pool, string path, bool readOnly = false, string url = null)
        {
            Name = name;
            AppPool = pool;
            LocalPath = path;
            ReadOnly = readOnly;
            RelativeUrl = url;
        }

        /// <summary>
        /// RelativeUrl wins when set and Name is the fallback, so among the defaults only
        /// WMInstaller has a Url that differs from its name.
        /// </summary>
        public string Url => Strings.CoalesceW(RelativeUrl, Name);

        private static List _defaults = null;
        /// <summary>
        /// Built on first read and cached in a static field, so every caller gets the same list,
        /// and changes made to it are seen by all later readers.
        /// </summary>
        public static List Defaults
        {
            get
            {
                var res = _defaults;
                if (res == null)
                {
                    res = new List();
                    res.Add(M42VirtualApp.wm, "WM", "WM", "WM");
                    res.Add(M42VirtualApp.WMInstaller, "WMInstaller", "WMInstaller", "Installer", url: "wminstaller/packages");
                    res.Add(M42VirtualApp.M42Services, "M42Services", "m42svc", "svc");
                    res.Add(M42VirtualApp.mpm, "MPM", "mpm42", "mpm");
                    res.Add(M42VirtualApp.MSMQ, "MSMQ", "DefaultAppPool", "MSMQ", readOnly: true);
                    res.Add(M42VirtualApp.SPS, "SPS", "M42Web", "Web", readOnly: true);
                    _defaults = res;
                }
                return res;
            }
        }

        /// <summary>
        /// Ordered by the M42VirtualApp enum value, since SortedList sorts by key.
        /// </summary>
        public class List : SortedList<M42VirtualApp, M42VirtualAppInfo>
        {
            public void Add(M42VirtualApp app, string name, string pool, string path, bool readOnly = false, string url = null)
            {
                // Assigns through the indexer, so adding an app twice replaces the earlier entry
                // where SortedList.Add would throw.
                this[app] = new M42VirtualAppInfo(name, pool, path, readOnly, url);
            }
        }
    }
}
