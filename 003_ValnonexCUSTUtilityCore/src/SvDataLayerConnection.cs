/*
 * Extends DataLayerConnection with local settings for one installation: installation folders, the
 * Persistence and Monitoring connection strings, HTML export settings and files kept under a local
 * data folder. Credentials are stored encrypted in a file named after ID. The quick-navigation
 * list is stored per server and database, so connections to the same database share it. The
 * uninstall registry entries are built once from the installation folder and the product version,
 * and are then read from or written to both Uninstall\Valnonex keys under HKEY_LOCAL_MACHINE.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Security.Principal;
using System.ServiceProcess;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.Security;



namespace Valnonex.CUSTUtility.Core
{
    public class SvDataLayerConnection : DataLayerConnection
    {
        /// <summary>
        /// Passes no separate storage string; with productionIsStorage true the base Storage getter
        /// returns the production string instead.
        /// </summary>
        public SvDataLayerConnection(string localDataPath, string connectString, string connector = "SQLServer", bool productionIsStorage = false)
            : base(productionConnectString: connectString, connector: connector, productionIsStorage: productionIsStorage, storageConnectString: null, loggingConnectString: null)
        { _localDataPath = localDataPath; }

        public string Company, Vendor, Name, DocPath, SchemaPrefix, StoreUrl, HostUrl, LocalInstallationPath, InstallationSourcePath, AppServerName, AppServerDomain, LocalDevelopmentRootPath;
        private string _localDataPath;
        private List<HtmlExportDescriptor> _htmlExport;

        /// <summary>
        /// All these paths start from LocalInstallationPath, and Path.Combine throws
        /// ArgumentNullException while it is unset.
        /// </summary>
        public string LocalBinPath => Path.Combine(LocalInstallationPath, "bin");
        public string LocalSvcPath => Path.Combine(LocalInstallationPath, "svc");
        public string LocalSvcBinPath => Path.Combine(LocalInstallationPath, "svc", "bin");
        public string LocalHostConfigBinPath => Path.Combine(LocalInstallationPath, "bin", "host.config");
        public string LocalHostConfigSvcPath => Path.Combine(LocalInstallationPath, "svc", "host.config");
        public bool IsLocal => CommonUtils.IsPathLocal(LocalInstallationPath);
        public string LocalDataPath => _localDataPath;
        /// <summary>
        /// Created on first access, so callers never see null.
        /// </summary>
        public List<HtmlExportDescriptor> HtmlExport => _htmlExport ?? (_htmlExport = new List<HtmlExportDescriptor>());

        [Obsolete("Please use Persistence property", true)]
        public string PersistenceConnectString { get => (string)Persistence; set => Persistence = value; }
        [Obsolete("Please use Monitoring property", true)]
        public string MonitoringConnectString { get => (string)Monitoring; set => Monitoring = value; }

        /// <summary>
        /// A fresh Guid for each instance that names the credentials file, so LoadCredentials finds
        /// a file saved earlier only when ID is set back to the value used then.
        /// </summary>
        public Guid ID = Guid.NewGuid();
        public ConnectionString Persistence { get; set; }
        public ConnectionString Monitoring { get; set; }
        public bool SingleSearchField = true;
        public long? DbSize = null;
        public string DbPhysicalName = null;

        public class DataLayerCredentials
        {
            public string Domain;
            public string Account;
            public string Password;
        }
        /// <summary>
        /// Returns an object with all fields null when the file is missing or has fewer than three
        /// lines. Within a file, a line that fails to decrypt becomes an empty string without
        /// affecting the others.
        /// </summary>
        public DataLayerCredentials LoadCredentials()
        {
            var creds = new DataLayerCredentials();
            var cp = GetCredsPath();
            if (File.Exists(cp))
            {
                var lines = File.ReadAllLines(cp);
                if (lines.Length > 2)
                {
                    var bvar = Encryptor.DecryptString(lines[0]);
                    creds.Domain = (bvar.Ok ? bvar.Data : "");
                    bvar = Encryptor.DecryptString(lines[1]);
                    creds.Account = (bvar.Ok ? bvar.Data : "");
                    bvar = Encryptor.DecryptString(lines[2]);
                    creds.Password = (bvar.Ok ? bvar.Data : "");
                }
            }
            return creds;
        }

        /// <summary>
        /// An empty or null Account deletes the credentials file instead of writing one. Otherwise
        /// three encrypted lines are written in the domain, account, password order that
        /// LoadCredentials reads back.
        /// </summary>
        public void SaveCredentials(DataLayerCredentials credentials)
        {
            var cp = GetCredsPath();
            try
            {
                if (!Directory.Exists(_localDataPath)) Directory.CreateDirectory(_localDataPath);
                if (String.IsNullOrEmpty(credentials.Account))
                {
                    if (File.Exists(cp)) File.Delete(cp);
                }
                else
                {
                    var evar = Encryptor.EncryptString(credentials.Domain);
                    var epar = Encryptor.EncryptString(credentials.Account);
                    var gvar = Encryptor.EncryptString(credentials.Password);
                    // A value that fails to encrypt is written as an empty line, so the three-line
                    // layout is kept.
                    var txt = new string[] {
                        (evar.Ok ? evar.Data : ""),
                        (epar.Ok ? epar.Data : ""),
                        (gvar.Ok ? gvar.Data : "")
                    };
                    File.WriteAllLines(cp, txt);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null credentials argument, is rethrown with the
                // original exception as InnerException.
                throw new Exception("Credentials info could not be saved.", ex);
            }
        }

        private string GetCredsPath()
            => Path.Combine(_localDataPath, $"{ID}.creds");
        /// <summary>
        /// Names the file after the production server and database, with backslashes replaced:
        /// server SQL01\INST with database DB gives SQL01_INST_DB.quicknav.
        /// </summary>
        private string GetQuickNavPath()
        {
            var cs = new ConnectionString(Production);
            return Path.Combine(_localDataPath, $"{cs.Server}_{cs.Database}".Replace("\\", "_") + ".quicknav");
        }

        public void SaveQuickNav(string[] quickNavItems)
        {
            try
            {
                if (!Directory.Exists(_localDataPath)) Directory.CreateDirectory(_localDataPath);
                File.WriteAllLines(GetQuickNavPath(), quickNavItems);
            }
            catch (Exception ex)
            {
                throw new Exception("Quick-Naviagtion items could not be saved.", ex);
            }
        }

        public IEnumerable<string> LoadQuickNav()
        {
            var cp = GetQuickNavPath();
            // Blank lines are dropped; without a file the list defaults to the SPSUserClassBase
            // and SPSActivityClassBase class names.
            return File.Exists(cp) ? File.ReadAllLines(cp).Where(a => !String.IsNullOrWhiteSpace(a)) : new string[] { nameof(SPSUserClassBase), nameof(SPSActivityClassBase) };
        }

        private TripletList<string> _localInstallationRegistryEntries;
        /// <summary>
        /// The read and write methods try both keys in this order; when both exist, the read keeps
        /// the values from the later key.
        /// </summary>
        private string[] _localInstallationRegistryPaths = new string[]
        {
            "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Valnonex", // for 64bit-Windows
            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Valnonex" // for 32bit-Windows
        };
        public TripletList<string> LocalInstallationRegistryEntries
        {
            get
            {
                // Built once and cached, including the empty list produced when the installation
                // is not local or its folder is missing, so it is not retried later.
                if (_localInstallationRegistryEntries == null)
                {
                    _localInstallationRegistryEntries = new TripletList<string>();
                    if (IsLocal && Directory.Exists(LocalInstallationPath))
                    {
                        var fiInst = new DirectoryInfo(LocalInstallationPath);
                        var prepInst = fiInst.FullName.TrimEnd('\\');
                        // Quotes the whole switch when the path contains a space: C:\Program
                        // Files\Valnonex gives "-installeddir=C:\Program Files\Valnonex".
                        var prepInstQ = prepInst.ContainsAny(' ') ? $"\"-installeddir={prepInst}\"" : ("-installeddir=" + prepInst);
                        // The setup executable supplies the install date (its last write time in
                        // invariant short date format) as well as the icon and uninstall paths.
                        var fiSetup = new FileInfo(Path.Combine(LocalInstallationPath, @"bin\Valnonex.Setup.exe"));
                        _localInstallationRegistryEntries = new TripletList<string>
                        {
                            { "Contact", "Valnonex Professional Service", null },
                            { "DisplayName", "Valnonex Workspace Management", null },
                            { "DisplayVersion", GetProductVersion().ToString(), null },
                            { "HelpLink", "http://www.vendor.example", null },
                            { "HelpTelephone", "+49 30 5550 1000 0", null },
                            { "InstallDate", fiSetup.LastWriteTime.ToString("d", CultureInfo.InvariantCulture), null },
                            { "InstallLocation", prepInst, null },
                            { "InstallSource", prepInst, null },
                            { "Publisher", "Valnonex", null },
                            { "DisplayIcon", fiSetup.FullName, null },
                            { "UninstallString", $"{fiSetup.FullName} -configuration {prepInstQ}", null }
                        };
                        // Third receives a copy of each value as computed here, before any
                        // registry read replaces entry values.
                        foreach (var pair in _localInstallationRegistryEntries) pair.Third = pair.Second;
                    }
                }
                return _localInstallationRegistryEntries;
            }
        }

        /// <summary>
        /// Fills each entry's Value from the registry; an empty entry list is returned with a
        /// message and the registry is not touched.
        /// </summary>
        public GenericResult<TripletList<string>> GetLocalInstallationRegistry()
        {
            var reg = LocalInstallationRegistryEntries;
            try
            {
                if (reg.Count > 0)
                {
                    // Keys that do not exist are skipped without error; a missing value name reads
                    // as an empty string, because Convert.ToString turns null into String.Empty.
                    foreach (var path in _localInstallationRegistryPaths)
                    {
                        var hklmKey = Registry.LocalMachine.OpenSubKey(path, true);
                        if (hklmKey != null)
                        {
                            foreach (var pair in reg) pair.Value = Convert.ToString(hklmKey.GetValue(pair.Key), CultureInfo.InvariantCulture);
                            hklmKey.Close();
                        }
                    }
                }
                else return new GenericResult<TripletList<string>>(reg, "Registry for Local Installation could not be read because the entry list could not be compiled.");
            }
            catch (Exception ex)
            {
                return new GenericResult<TripletList<string>>(ex, "Registry for Local Installation could not be read.");
            }
            return new GenericResult<TripletList<string>>(reg);
        }

        /// <summary>
        /// Writes every entry as a string value into each key that exists. Keys are not created, so
        /// on a machine without them nothing is written and the list still goes back through the
        /// data constructor.
        /// </summary>
        public GenericResult<TripletList<string>> SetLocalInstallationRegistry()
        {
            var reg = LocalInstallationRegistryEntries;
            try
            {
                if (reg.Count > 0)
                {
                    foreach (var path in _localInstallationRegistryPaths)
                    {
                        var hklmKey = Registry.LocalMachine.OpenSubKey(path, true);
                        if (hklmKey != null)
                        {
                            foreach (var pair in reg) hklmKey.SetValue(pair.Key, pair.Value, RegistryValueKind.String);
                            hklmKey.Close();
                        }
                    }
                }
                else return new GenericResult<TripletList<string>>(reg, "Registry for Local Installation could not be set because the entry list could not be compiled.");
            }
            catch (Exception ex)
            {
                return new GenericResult<TripletList<string>>(ex, "Registry for Local Installation could not be set.");
            }
            return new GenericResult<TripletList<string>>(reg);
        }

        /// <summary>
        /// Returns the first export descriptor, adding an empty one when the list has none, so
        /// repeated calls return the same instance.
        /// </summary>
        public HtmlExportDescriptor GetHtmlExport()
        {
            if (HtmlExport.Count > 0) return HtmlExport[0];
            var res = new HtmlExportDescriptor();
            HtmlExport.Add(res);
            return res;
        }
    }
}
