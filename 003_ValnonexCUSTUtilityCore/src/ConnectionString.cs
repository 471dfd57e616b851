/*
 * Parses a semicolon-separated key=value connection string into an ordered list of elements. Each
 * element is tied to an entry of a static known-key table, which maps aliases such as Data Source,
 * Server or Addr to one Kind. Typed properties and Set/GetElementValue read and write that list by
 * Kind. Value, CleanValue and the HTML variants rebuild text from it in insertion order. Parse
 * replaces every element and depends on the table the static constructor fills. The class also
 * offers a WMI host reboot and an equality test that compares values by Kind.
 */
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valnonex.Hosting;
using Valnonex.Hosting.Contracts;
using System.IO;
using System.ServiceProcess;
using System.Linq;
using System.Collections;
using System.Management;
using CUST.CommonFunctions;
using System.Web;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Manages connection strings.
    /// </summary>
    public class ConnectionString
    {


        #region " Known Keys (Definition and Lists) "

        /// <summary>
        /// Built once by the static constructor. Entry 0 must stay the Custom entry, because Parse
        /// falls back to _knownKeys[0] for unrecognised keys.
        /// </summary>
        private static List<KnownKey> _knownKeys;

        /// <summary>
        /// Describes one recognised key: its accepted spellings, a caption, whether it is written
        /// out even with a blank value, and optional choice values.
        /// </summary>
        public class KnownKey
        {
            public Kind Kind;
            public string Caption;
            /// <summary>
            /// When true, Value and ValueHtml still emit the key with a blank value; CleanValue and
            /// CleanValueHtml ignore this flag.
            /// </summary>
            public bool KeepIfEmpty;
            /// <summary>
            /// Aliases that Parse matches case-insensitively. The first one is the spelling Set
            /// uses when it has to add a new element.
            /// </summary>
            public string[] PossibleKeys;
            /// <summary>
            /// Assigned in the static constructor only for a few entries, such as the boolean-like
            /// keys and Type System Version; null for the rest.
            /// </summary>
            public string[] Options;
            public string DefaultOption;

            public string DefaultKey => PossibleKeys[0];

            /// <summary>
            /// Caption defaults to the first key, e.g. the Password entry with aliases Password and
            /// Pwd gets the caption Password. keys needs at least one entry, or keys[0] throws.
            /// </summary>
            public KnownKey(Kind kind, bool keepIfEmpty, params string[] keys)
            {
                Kind = kind;
                Caption = keys[0];
                KeepIfEmpty = keepIfEmpty;
                PossibleKeys = keys;
            }
            public KnownKey(Kind kind, string caption, bool keepIfEmpty, params string[] keys)
            {
                Kind = kind;
                Caption = caption;
                KeepIfEmpty = keepIfEmpty;
                PossibleKeys = keys;
            }

            /// <summary>
            /// Joins every alias, e.g. AllKeys(", ") on the Password entry gives "Password, Pwd".
            /// </summary>
            public string AllKeys(string separator)
            {
                return string.Join(separator, PossibleKeys);
            }
        }

        /// <summary>
        /// Order matters twice here. Index 0 is the Custom fallback, and Parse takes the first
        /// entry with a matching alias, so an alias listed under two entries would resolve to the
        /// earlier one. Every Kind value has an entry here, which Set relies on when it adds an
        /// element by Kind.
        /// </summary>
        static ConnectionString()
        {
            List<KnownKey> keys = new List<KnownKey>();

            // Fallback entry for unrecognised keys; its alias Info is the key name
            // Set(Kind.Custom, ...) uses when it adds an element.
            keys.Add(new KnownKey(Kind.Custom, false, "Info"));

            // Server, Database and Integrated Security are the only entries with KeepIfEmpty true,
            // so Value keeps e.g. "Initial Catalog=;" even when the value is blank.
            keys.Add(new KnownKey(Kind.Server, "Server", true, "Data Source", "Server", "Address", "Addr", "Network Address"));
            keys.Add(new KnownKey(Kind.Database, "Database", true, "Initial Catalog", "Database", "Jet OLEDB:System Database"));
            keys.Add(new KnownKey(Kind.IntegratedSecurity, true, "Integrated Security", "Trusted_Connection") { Options = new[] { "True", "False", "Yes", "No", "SSPI" }, DefaultOption = "True" });
            keys.Add(new KnownKey(Kind.UserId, "User ID", false, "User Id", "Uid", "User"));
            keys.Add(new KnownKey(Kind.Password, false, "Password", "Pwd"));
            keys.Add(new KnownKey(Kind.ConnectionTimeout, false, "Connection Timeout", "Connect Timeout", "Timeout"));
            keys.Add(new KnownKey(Kind.ConnectionLifetime, false, "Connection Lifetime", "Load Balance Timeout"));
            keys.Add(new KnownKey(Kind.PersistSecurityInfo, false, "Persist Security Info", "PersistSecurityInfo") { Options = new[] { "", "True", "False", "Yes", "No" } });
            keys.Add(new KnownKey(Kind.NetworkLibrary, false, "Network Library", "Network", "Net"));
            keys.Add(new KnownKey(Kind.MultipleActiveResultSets, "Multiple Result-sets", false, "MultipleActiveResultSets"));
            keys.Add(new KnownKey(Kind.AttachDbFilename, "DB Filename", false, "AttachDbFilename", "Extended Properties", "Initial File Name"));
            keys.Add(new KnownKey(Kind.AsynchronousProcessing, "Async. Processing", false, "Asynchronous Processing", "Async") { Options = new[] { "", "True", "False", "Yes", "No" } });
            keys.Add(new KnownKey(Kind.Language, false, "Language", "Current Language"));
            keys.Add(new KnownKey(Kind.UserInstance, false, "User Instance"));
            keys.Add(new KnownKey(Kind.Provider, false, "Provider"));
            keys.Add(new KnownKey(Kind.MarsConnection, false, "MARS Connection"));
            keys.Add(new KnownKey(Kind.FailoverPartner, false, "Failover Partner"));
            keys.Add(new KnownKey(Kind.Encrypt, false, "Encrypt") { Options = new[] { "", "True", "False", "Yes", "No" } });
            keys.Add(new KnownKey(Kind.TrustServerCertificate, "Trust Server Certificate", false, "TrustServerCertificate") { Options = new[] { "", "True", "False", "Yes", "No" } });
            keys.Add(new KnownKey(Kind.OleDbServices, "OLE-DB Services", false, "OLE DB Services"));
            keys.Add(new KnownKey(Kind.OledbKey1, "OLE-DB Key 1", false, "OleDbKey1"));
            keys.Add(new KnownKey(Kind.OledbKey2, "OLE-DB Key 2", false, "OleDbKey2"));
            keys.Add(new KnownKey(Kind.Driver, false, "Driver"));
            keys.Add(new KnownKey(Kind.SourceDb, "Source DB", false, "SourceDb"));
            keys.Add(new KnownKey(Kind.SourceType, "Source Type", false, "SourceType"));
            keys.Add(new KnownKey(Kind.WorkstationId, "Workstation ID", false, "Workstation Id", "Wsid"));
            keys.Add(new KnownKey(Kind.TypeSystemVersion, "System Version", false, "Type System Version") { Options = new[] { "", "Latest", "SQL Server 2000", "SQL Server 2005", "SQL Server 2008" } });
            keys.Add(new KnownKey(Kind.ApplicationName, false, "Application Name", "App", "ApplicationName"));
            keys.Add(new KnownKey(Kind.ApplicationDatabase, false, "Application Database", "ApplicationDatabase") { Options = new[] { "", "True", "False", "Yes", "No" } });

            _knownKeys = keys;
        }

        /// <summary>
        /// Builds a new list without the Custom entry on each call. The KnownKey objects inside are
        /// the shared table entries, so changing their public fields changes how every instance
        /// parses and prints.
        /// </summary>
        public static List<KnownKey> KnownKeys => _knownKeys.Where(a => a.Kind != Kind.Custom).ToList();


        #endregion

        #region " Enums "

        /// <summary>
        /// These are the most common keys for connection strings.
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// Not standard key, stored as-is.
            /// </summary>
            Custom,

            /// <summary>
            /// Where present, each Description text matches the caption given to the same key in
            /// the static constructor.
            /// </summary>
            [Description("Application Database")] ApplicationDatabase,
            [Description("Application Name")] ApplicationName,
            [Description("Async. Processing")] AsynchronousProcessing,
            [Description("DB Filename")] AttachDbFilename,
            [Description("Connection Lifetime")] ConnectionLifetime,
            [Description("Connection Timeout")] ConnectionTimeout,
            Database,
            Driver,
            Encrypt,
            [Description("Failover Partner")] FailoverPartner,
            [Description("Integrated Security")] IntegratedSecurity,
            Language,
            [Description("MARS Connection")] MarsConnection,
            [Description("Multiple Result-sets")] MultipleActiveResultSets,
            [Description("Network Library")] NetworkLibrary,
            [Description("OLE-DB Key 1")] OledbKey1,
            [Description("OLE-DB Key 2")] OledbKey2,
            [Description("OLE-DB Services")] OleDbServices,
            Password,
            [Description("Persist Security Info")] PersistSecurityInfo,
            Provider,
            Server,
            [Description("Source DB")] SourceDb,
            [Description("Source Type")] SourceType,
            [Description("Trust Server Certificate")] TrustServerCertificate,
            [Description("System Version")] TypeSystemVersion,
            [Description("User ID")] UserId,
            [Description("User Instance")] UserInstance,
            [Description("Workstation ID")] WorkstationId,
        }


        #endregion

        #region " Create, Parse "

        /// <summary>
        /// Initiates a <see cref="ConnectionString"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string you like to parse</param>
        public ConnectionString(string connectionString = null)
        {
            // A null or empty string gives an instance with no elements.
            Parse(connectionString);
        }

        /// <summary>
        /// Deprecated altern method for <see cref="Create"/> method.
        /// </summary>
        [Obsolete("Please use ConnectionString.Create(string server, string database, bool integratedSecurity = true) instead.", true)]
        public ConnectionString(string server, string database, bool integratedSecurity = true)
        {
            // The true flag on Obsolete makes every call to this constructor a compile error.
            Set(Kind.Server, server);
            Set(Kind.Database, database);
            Set(Kind.IntegratedSecurity, integratedSecurity ? "True" : "False");
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConnectionString"/> class.
        /// </summary>
        /// <param name="server">Server name.</param>
        /// <param name="database">Database name.</param>
        /// <returns>A ConnectionString</returns>
        public static ConnectionString Create(string server, string database, bool integratedSecurity = true, bool trustServerCertificate = true, string userId = null, string userPassword = null, int timeout = -1)
        {
            // Elements are added in call order, which is the order Value prints. E.g.
            // Create("srv", "db") gives "Data Source=srv;Initial Catalog=db;Integrated
            // Security=True;TrustServerCertificate=True;".
            var result = new ConnectionString();
            result.Set(Kind.Server, server);
            result.Set(Kind.Database, database);
            result.Set(Kind.IntegratedSecurity, integratedSecurity ? "True" : "False");
            result.Set(Kind.TrustServerCertificate, trustServerCertificate ? "True" : "False");
            // User and password are added only when given. A null server or database still adds an
            // element, which Value prints as an empty pair because those keys are KeepIfEmpty.
            if (userId != null) result.Set(Kind.UserId, userId);
            if (userPassword != null) result.Set(Kind.Password, userPassword);
            // The default -1, and also 0, leave the timeout out.
            if (timeout > 0) result.Set(Kind.ConnectionTimeout, timeout.ToString());
            return result;
        }


        /// <summary>
        /// Elements in the order they were parsed or added; a key that occurs twice stays as two
        /// separate elements.
        /// </summary>
        private readonly List<Element> _elements = new List<Element>();

        /// <summary>
        /// Splits on ';', drops blank pieces and cuts each piece at its first '=', so a value may
        /// itself contain '='. Pieces without '=' or starting with '=' are dropped. The key keeps
        /// the caller's spelling, and its KnownKey is the first table entry with a case-insensitive
        /// alias match, else the Custom entry. E.g. "server=a;Foo=1" yields (Server, "server", "a")
        /// and (Custom, "Foo", "1").
        /// </summary>
        private void Parse(string connectionString)
        {
            // Clearing first makes Parse a full replacement, which the Value setter relies on.
            _elements.Clear();
            var pairs = (connectionString ?? "").Split(';').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            foreach (var pair in pairs)
            {
                int equal = pair.IndexOf('=');
                if (equal > 0)
                {
                    string key = Strings.Trim(pair.Substring(0, equal));
                    string value = Strings.Trim(pair.Substring(equal + 1));

                    var defined = _knownKeys.FirstOrDefault(a => a.PossibleKeys.Any(b => string.Equals(b, key, StringComparison.OrdinalIgnoreCase)));
                    _elements.Add(new Element(defined ?? _knownKeys[0], key, value));
                }
            }
        }


        /// <summary>
        /// Key-to-value view sorted case-insensitively by key as written. When a key occurs twice,
        /// the later value wins; blank values and Custom keys are included.
        /// </summary>
        public SortedList<string, string> ConnectStringElements
        {
            get
            {
                var result = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var ee in _elements) result[ee.Key] = ee.Value;
                return result;
            }
        }

        /// <summary>
        /// Returns the first element of that kind, or null; later duplicates cannot be reached by
        /// Kind.
        /// </summary>
        public Element GetElement(Kind kind)
        {
            return _elements.FirstOrDefault(a => a.Kind == kind);
        }

        [Obsolete("Please use Set().", true)]
        public void SetElementValue(Kind kind, string value)
        {
            Set(kind, value);
        }
        /// <summary>
        /// Updates the first element of the kind, or appends one under the entry's default key,
        /// e.g. Set(Kind.Server, "x") on an empty instance adds "Data Source=x". Returns this so
        /// calls can be chained. Setting a null or blank value keeps the element, but Value omits
        /// it unless the key is KeepIfEmpty.
        /// </summary>
        public ConnectionString Set(Kind kind, string value)
        {
            var element = _elements.FirstOrDefault(a => a.Kind == kind);
            if (element == null)
            {
                var knownKey = _knownKeys.FirstOrDefault(a => a.Kind == kind);
                _elements.Add(new Element(knownKey, knownKey?.PossibleKeys[0], value));
            }
            else
            {
                element.Value = value;
            }
            return this;
        }


        public string GetElementValue(Kind kind)
        {
            return _elements.FirstOrDefault(a => a.Kind == kind)?.Value;
        }
        /// <summary>
        /// Matches the key as written, not its aliases: on "Data Source=x",
        /// GetElementValueByKey("Server") returns null while GetElementValue(Kind.Server) returns
        /// x.
        /// </summary>
        public string GetElementValueByKey(string key)
        {
            return _elements.FirstOrDefault(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase))?.Value;
        }



        /// <summary>
        /// Rebuilds the text in element order, each pair followed by ';'. Blank values are skipped
        /// unless the key is KeepIfEmpty, and Custom keys are kept. E.g. "Data Source=s;Initial
        /// Catalog=;Pwd=;Foo=1" gives "Data Source=s;Initial Catalog=;Foo=1;".
        /// </summary>
        public string Value
        {
            get
            {
                return string.Join("",
                    from element in _elements
                    where (element.KnownKey.KeepIfEmpty || !string.IsNullOrWhiteSpace(element.Value))
                    select element.Key + "=" + element.Value + ";");
            }
            set
            {
                Parse(value);
            }
        }

        /// <summary>
        /// Like Value, but drops Custom elements and every blank value, KeepIfEmpty keys included;
        /// the example above becomes "Data Source=s;".
        /// </summary>
        public string CleanValue
        {
            get
            {
                return string.Join("",
                    from element in _elements
                    where (element.Kind != Kind.Custom && !string.IsNullOrWhiteSpace(element.Value))
                    select element.Key + "=" + element.Value + ";");
            }
        }


        /// <summary>
        /// Same selection as Value, with key and value HTML-encoded and wrapped in spans whose
        /// class names match the selectors HtmlCss returns.
        /// </summary>
        public string ValueHtml
        {
            get
            {
                return string.Join("",
                    from element in _elements
                    where (element.KnownKey.KeepIfEmpty || !string.IsNullOrWhiteSpace(element.Value))
                    select "<span class=\"connectionString\">"
                        + "<span class=\"key\">" + HttpUtility.HtmlEncode(element.Key) + "</span>"
                        + "<span class=\"symbol\">=</span>"
                        + "<span class=\"value\">" + HttpUtility.HtmlEncode(element.Value) + "</span>"
                        + "<span class=\"symbol\">;</span>"
                        + "</span>");
            }
        }

        /// <summary>
        /// Same selection as CleanValue, same markup as ValueHtml.
        /// </summary>
        public string CleanValueHtml
        {
            get
            {
                return string.Join("",
                    from element in _elements
                    where (element.Kind != Kind.Custom && !string.IsNullOrWhiteSpace(element.Value))
                    select "<span class=\"connectionString\">"
                        + "<span class=\"key\">" + HttpUtility.HtmlEncode(element.Key) + "</span>"
                        + "<span class=\"symbol\">=</span>"
                        + "<span class=\"value\">" + HttpUtility.HtmlEncode(element.Value) + "</span>"
                        + "<span class=\"symbol\">;</span>"
                        + "</span>");
            }
        }

        /// <summary>
        /// Returns one CSS rule per span class the HTML properties use; the colours are inserted
        /// into the rules exactly as given.
        /// </summary>
        public string[] HtmlCss(string keyColor = "#990000", string valueColor = "#0000CC", string symbolColor = "#009999")
        {
            return new[]
            {
                "span.connectionString span.key { color: " + keyColor + "; }",
                "span.connectionString span.value { color: " + valueColor + "; }",
                "span.connectionString span.symbol { color: " + symbolColor + "; }"
            };
        }


        public string Server
        {
            get { return GetElementValue(Kind.Server); }
            set { Set(Kind.Server, value); }
        }
        /// <summary>
        /// Second name for Server: both read and write the Kind.Server element.
        /// </summary>
        public string DataSource
        {
            get { return GetElementValue(Kind.Server); }
            set { Set(Kind.Server, value); }
        }
        public string Database
        {
            get { return GetElementValue(Kind.Database); }
            set { Set(Kind.Database, value); }
        }
        /// <summary>
        /// Passes Server and Database to Strings.Join with a backslash separator.
        /// </summary>
        public string FullDatabase
        {
            get { return Strings.Join("\\", true, Server, Database); }
        }

        /// <summary>
        /// Held as text, so callers get whatever was parsed or set, e.g. SSPI or Yes, not a
        /// normalised boolean.
        /// </summary>
        public string IntegratedSecurity
        {
            get { return GetElementValue(Kind.IntegratedSecurity); }
            set { Set(Kind.IntegratedSecurity, value); }
        }
        public string UserId
        {
            get { return GetElementValue(Kind.UserId); }
            set { Set(Kind.UserId, value); }
        }
        public string Password
        {
            get { return GetElementValue(Kind.Password); }
            set { Set(Kind.Password, value); }
        }
        public string ConnectionTimeout
        {
            get { return GetElementValue(Kind.ConnectionTimeout); }
            set { Set(Kind.ConnectionTimeout, value); }
        }
        public string ConnectionLifetime
        {
            get { return GetElementValue(Kind.ConnectionLifetime); }
            set { Set(Kind.ConnectionLifetime, value); }
        }
        public string PersistSecurityInfo
        {
            get { return GetElementValue(Kind.PersistSecurityInfo); }
            set { Set(Kind.PersistSecurityInfo, value); }
        }
        public string NetworkLibrary
        {
            get { return GetElementValue(Kind.NetworkLibrary); }
            set { Set(Kind.NetworkLibrary, value); }
        }
        public string MultipleActiveResultSets
        {
            get { return GetElementValue(Kind.MultipleActiveResultSets); }
            set { Set(Kind.MultipleActiveResultSets, value); }
        }
        public string AttachDbFilename
        {
            get { return GetElementValue(Kind.AttachDbFilename); }
            set { Set(Kind.AttachDbFilename, value); }
        }
        public string AsynchronousProcessing
        {
            get { return GetElementValue(Kind.AsynchronousProcessing); }
            set { Set(Kind.AsynchronousProcessing, value); }
        }
        public string Language
        {
            get { return GetElementValue(Kind.Language); }
            set { Set(Kind.Language, value); }
        }
        public string UserInstance
        {
            get { return GetElementValue(Kind.UserInstance); }
            set { Set(Kind.UserInstance, value); }
        }
        public string Provider
        {
            get { return GetElementValue(Kind.Provider); }
            set { Set(Kind.Provider, value); }
        }
        public string MarsConnection
        {
            get { return GetElementValue(Kind.MarsConnection); }
            set { Set(Kind.MarsConnection, value); }
        }
        public string FailoverPartner
        {
            get { return GetElementValue(Kind.FailoverPartner); }
            set { Set(Kind.FailoverPartner, value); }
        }
        public string Encrypt
        {
            get { return GetElementValue(Kind.Encrypt); }
            set { Set(Kind.Encrypt, value); }
        }
        public string TrustServerCertificate
        {
            get { return GetElementValue(Kind.TrustServerCertificate); }
            set { Set(Kind.TrustServerCertificate, value); }
        }
        public string OleDbServices
        {
            get { return GetElementValue(Kind.OleDbServices); }
            set { Set(Kind.OleDbServices, value); }
        }
        public string OledbKey1
        {
            get { return GetElementValue(Kind.OledbKey1); }
            set { Set(Kind.OledbKey1, value); }
        }
        public string OledbKey2
        {
            get { return GetElementValue(Kind.OledbKey2); }
            set { Set(Kind.OledbKey2, value); }
        }
        public string Driver
        {
            get { return GetElementValue(Kind.Driver); }
            set { Set(Kind.Driver, value); }
        }
        public string SourceDb
        {
            get { return GetElementValue(Kind.SourceDb); }
            set { Set(Kind.SourceDb, value); }
        }
        public string SourceType
        {
            get { return GetElementValue(Kind.SourceType); }
            set { Set(Kind.SourceType, value); }
        }
        public string WorkstationId
        {
            get { return GetElementValue(Kind.WorkstationId); }
            set { Set(Kind.WorkstationId, value); }
        }
        public string TypeSystemVersion
        {
            get { return GetElementValue(Kind.TypeSystemVersion); }
            set { Set(Kind.TypeSystemVersion, value); }
        }
        public string ApplicationName
        {
            get { return GetElementValue(Kind.ApplicationName); }
            set { Set(Kind.ApplicationName, value); }
        }


        /// <summary>
        /// One parsed or added pair. Kind, Key and KnownKey are fixed at creation; only Value can
        /// change.
        /// </summary>
        public class Element
        {
            /// <summary>
            /// knownKey must not be null, because Kind is read from it.
            /// </summary>
            internal Element(KnownKey knownKey, string key, string value = null)
            {
                KnownKey = knownKey;
                Kind = knownKey.Kind;
                Key = key;
                Value = value;
            }

            public Kind Kind { get; }
            public string Caption => KnownKey.Caption;
            public string Key { get; }
            public string Value { get; set; }
            public KnownKey KnownKey { get; }


            /// <summary>
            /// Uses the Kind name, not the stored key: an element parsed from "Data Source=s"
            /// prints "Server=s;".
            /// </summary>
            public override string ToString()
            {
                return Kind + "=" + Value + ";";
            }
        }


        /// <summary>
        /// Same text as Value.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
        /// <summary>
        /// Lets a string stand where a ConnectionString is expected by parsing it; the reverse
        /// conversion yields Value and maps null to null.
        /// </summary>
        public static implicit operator ConnectionString(string value) => new ConnectionString(value);
        public static implicit operator string(ConnectionString value) => value?.Value;


        #endregion


        #region " Host reboot "

        /// <summary>
        /// Reboot target host.
        /// </summary>
        public static GenericResult RebootHost(string hostName, string userName, string userPassword = null, string userDomain = null)
        {
            // Reboots a host through WMI. It connects to root\cimv2 on the host, gets the
            // Win32_OperatingSystem instances and invokes Reboot on the first one. Credentials are
            // supplied only when userName is non-blank; otherwise the connection uses the current
            // process identity.
            UInt32 returnedResult = 0;

            string reboottarget = @"\\" + hostName + @"\root\cimv2";

            ConnectionOptions connectOptions = new ConnectionOptions();
            // Enables the privileges the Reboot method needs on the WMI connection.
            connectOptions.EnablePrivileges = true;

            if (!string.IsNullOrWhiteSpace(userName))
            {
                connectOptions.Username = userName;
                connectOptions.Password = userPassword;
                // Authority takes the form ntlmdomain: followed by the domain.
                connectOptions.Authority = @"ntlmdomain:" + userDomain;
            }

            ManagementScope managementScope = new ManagementScope(reboottarget, connectOptions);
            ManagementPath osPath = new ManagementPath("Win32_OperatingSystem");

            ManagementClass osClass = new ManagementClass(managementScope, osPath, null);

            ManagementObjectCollection objects;

            try
            {
                // Only access-denied and COM exceptions from this call become failed results;
                // other exceptions reach the caller.
                objects = osClass.GetInstances();
            }
            catch (System.UnauthorizedAccessException ex)
            {
                return new GenericResult(ex, $"Not permitted to reboot the host: {hostName}");
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // This one COM error code is reported as an unreachable host; any other COM error
                // is reported as a generic reboot failure.
                if (ex.ErrorCode == -2147023174)
                {
                    return new GenericResult(ex, $"Could not reach the target host: {hostName}");
                }
                return new GenericResult(ex, $"Failed to reboot host: {hostName}");
            }

            // Only the first instance is used, and a non-zero return code from Reboot is a
            // failure. With no instances the loop does nothing and success with code 0 is
            // reported.
            foreach (ManagementObject managementObject in objects.OfType<ManagementObject>())
            {
                object result = managementObject.InvokeMethod("Reboot", new object[] { });
                returnedResult = (UInt32)result;
                if (returnedResult != 0)
                {
                    return new GenericResult(false, $"Failed to reboot host {hostName}, Return-Code is " + returnedResult);
                }
                break;
            }

            return new GenericResult(true, $"Reboot host succeeded for {hostName}, Return-Code is " + returnedResult);
        }


        #endregion


        /// <summary>
        /// Compares by Kind and value, ignoring key spelling and element order. Each Kind with a
        /// non-blank value on either side needs a non-blank value on both sides, and the two must
        /// match under comparison; blank values are ignored. A null argument gives false, even when
        /// both are null. E.g. "Server=A;Database=" equals "Data Source=a" under the default
        /// OrdinalIgnoreCase.
        /// </summary>
        public static bool Equals(ConnectionString connection1, ConnectionString connection2, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            if (connection1 == null || connection2 == null) return false;
            var dict = new SortedPairList<Kind, string>();

            // Per Kind, First holds connection1's value and Second holds connection2's value.
            foreach (var a in connection1._elements) if (!string.IsNullOrWhiteSpace(a.Value)) dict.Add(a.Kind, a.Value, null);
            foreach (var b in connection2._elements) if (!string.IsNullOrWhiteSpace(b.Value))
            {
                    if (dict.TryGetValue(b.Kind, out var pair)) pair.Second = b.Value;
                    else dict.Add(b.Kind, null, b.Value);
                }

            foreach (var pair in dict)
            {
                if (string.IsNullOrWhiteSpace(pair.Value.First) || string.IsNullOrWhiteSpace(pair.Value.Second)) return false;
                if (!string.Equals(pair.Value.First, pair.Value.Second, comparison)) return false;
            }

            return true;
        }

        public bool Equals(ConnectionString connection, StringComparison comparison = StringComparison.OrdinalIgnoreCase) => Equals(this, connection, comparison);
        /// <summary>
        /// True for null, for no elements, and when every value is blank, e.g. "Database=;Server=".
        /// </summary>
        public static bool IsNullOrEmpty(ConnectionString connection) => connection == null || connection._elements.All(a => string.IsNullOrWhiteSpace(a.Value));
        /// <summary>
        /// Same test, also handing back Value, which is null when connection is null.
        /// </summary>
        public static bool IsNullOrEmpty(ConnectionString connection, out string value) { value = connection?.Value; return (connection == null || connection._elements.All(a => string.IsNullOrWhiteSpace(a.Value))); }

    }


}
