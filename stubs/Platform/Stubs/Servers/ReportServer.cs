// Stand-in for the SQL Server Reporting Services report server: ReportService2010 over SOAP 1.1 on 127.0.0.1, catalog kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.Servers
{
    /// <summary>
    /// Answers the ReportService2010 operations the deployment sends (folders, reports with their definition,
    /// parameters and data source bindings, shared data sources, permissions). Errors are SOAP faults with the
    /// report server's error codes.
    /// </summary>
    public sealed class ReportServer
    {
        private const string Ns = "http://schemas.microsoft.com/sqlserver/reporting/2010/03/01/ReportServer";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ErrorNs = "http://www.microsoft.com/sql/reportingservices";
        private static readonly object StartLock = new object();
        private static ReportServer _current;

        private readonly Dictionary<string, Item> _items = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);
        private readonly TcpListener _listener;

        private ReportServer(string url)
        {
            Url = url;
            var uri = new Uri(url);
            _items["/"] = new Item { Path = "/", TypeName = "Folder" };
            _listener = ListenerLoop.Start(uri, Handle, "ReportServer");
        }

        /// <summary>The running server (null before <see cref="Start"/>).</summary>
        public static ReportServer Current => _current;

        public string Url { get; }

        /// <summary>The operations the caller holds on every item (GetPermissions).</summary>
        public List<string> Operations { get; } = new List<string> { "Read Properties", "Update Properties", "Delete", "Create Folder", "Create Report", "Create DataSource", "Create Resource", "Update Parameters", "Update Definition", "Read Security Policies", "Update Security Policies" };

        /// <summary>Starts the server at <paramref name="url"/> once; a later start at the same address keeps it and its catalog.</summary>
        public static ReportServer Start(string url)
        {
            lock (StartLock)
            {
                if (_current != null && _current.Url == url) return _current;
                _current?._listener.Stop();
                return _current = new ReportServer(url);
            }
        }


        /// <summary>
        /// Requests are not authenticated here, unlike the report server, which checks the caller's
        /// credentials before it answers.
        /// </summary>
        private void Handle(ListenerLoop.Context context)
        {
            var doc = new XmlDocument();
            string operation = "Unknown", body;
            int status = 200;
            try
            {
                doc.Load(context.Request.InputStream);
                XmlElement op = (doc.GetElementsByTagName("Body", SoapNs).Cast<XmlElement>().FirstOrDefault()?.ChildNodes.OfType<XmlElement>().FirstOrDefault())
                    ?? throw new Fault("rsInvalidRequest", "The request has no SOAP body.");
                operation = op.LocalName;
                lock (_items) body = "<" + operation + "Response xmlns=\"" + Ns + "\">" + Dispatch(op) + "</" + operation + "Response>";
            }
            catch (Exception ex)
            {
                status = 500;
                string code = (ex as Fault)?.Code ?? "rsInternalError";
                body = "<soap:Fault><faultcode>soap:" + (ex is Fault ? "Client" : "Server") + "</faultcode><faultstring>" + Esc(ex.Message) + "</faultstring><detail><ErrorCode xmlns=\"" + ErrorNs
                    + "\">" + code + "</ErrorCode><Message xmlns=\"" + ErrorNs + "\">" + Esc(ex.Message) + "</Message></detail></soap:Fault>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNs
                + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Dispatch(XmlElement op)
        {
            string path = Arg(op, "ItemPath");
            switch (op.LocalName)
            {
                case "GetItemType":
                    return El("Type", Find(path)?.TypeName ?? "Unknown");
                case "ListChildren":
                    Item folder = Get(path, "Folder");
                    string prefix = folder.Path.TrimEnd('/') + "/";
                    bool recursive = Arg(op, "Recursive") == "true";
                    return "<CatalogItems>" + string.Concat(_items.Values.Where(i => i != folder && i.Path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                        && (recursive || i.Path.IndexOf('/', prefix.Length) < 0)).OrderBy(i => i.Path).Select(i => Catalog("CatalogItem", i))) + "</CatalogItems>";
                case "DeleteItem":
                    Item deleted = Get(path, null);
                    if (deleted.Path == "/") throw new Fault("rsCannotDeleteRootFolder", "The root folder cannot be deleted.");
                    foreach (string key in _items.Keys.Where(k => k.Equals(deleted.Path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(deleted.Path + "/", StringComparison.OrdinalIgnoreCase)).ToList())
                        _items.Remove(key);
                    return "";
                case "CreateFolder":
                    return Catalog("ItemInfo", Create(Arg(op, "Parent"), Arg(op, "Folder"), "Folder", false, op));
                case "CreateCatalogItem":
                    // Only the Report item type is accepted, unlike the report server, which also
                    // creates other catalog item types such as Resource and DataSet through
                    // CreateCatalogItem.
                    if (Arg(op, "ItemType") != "Report") throw new Fault("rsNotSupported", "Item type '" + Arg(op, "ItemType") + "' is not supported.");
                    byte[] definition = Convert.FromBase64String(Arg(op, "Definition") ?? "");
                    var report = new Item { TypeName = "Report", Path = Arg(op, "Parent")?.TrimEnd('/') + "/" + Arg(op, "Name") };
                    string warnings = LoadDefinition(report, definition);
                    report = Create(Arg(op, "Parent"), Arg(op, "Name"), "Report", Arg(op, "Overwrite") == "true", op, report);
                    return Catalog("ItemInfo", report) + "<Warnings>" + warnings + "</Warnings>";
                case "SetItemDefinition":
                    Item changed = Get(path, "Report");
                    string updateWarnings = LoadDefinition(changed, Convert.FromBase64String(Arg(op, "Definition") ?? ""));
                    changed.Modified = DateTime.Now;
                    return "<Warnings>" + updateWarnings + "</Warnings>";
                case "GetItemDefinition":
                    return El("Definition", Convert.ToBase64String(Get(path, "Report").Definition));
                case "GetItemParameters":
                    return "<Parameters>" + string.Concat(Get(path, "Report").Parameters.Select(p => "<ItemParameter>" + El("Name", p.Name) + El("ParameterTypeName", p.Type)
                        + El("Nullable", p.Nullable) + El("AllowBlank", p.AllowBlank) + El("MultiValue", p.MultiValue) + El("Prompt", p.Prompt) + El("PromptUser", p.Prompt != null)
                        + (p.Defaults == null ? "" : "<DefaultValues>" + string.Concat(p.Defaults.Select(v => El("Value", v))) + "</DefaultValues>") + "</ItemParameter>")) + "</Parameters>";
                case "SetItemParameters":
                    Item withParameters = Get(path, "Report");
                    foreach (XmlElement given in Children(op, "Parameters"))
                    {
                        Parameter parameter = withParameters.Parameters.FirstOrDefault(p => p.Name.Equals(Arg(given, "Name"), StringComparison.OrdinalIgnoreCase))
                            ?? throw new Fault("rsUnknownReportParameter", "The report parameter '" + Arg(given, "Name") + "' is not defined in the report.");
                        if (Child(given, "DefaultValues") != null) parameter.Defaults = Children(given, "DefaultValues").Select(v => v.InnerText).ToArray();
                        if (Child(given, "Prompt") != null) parameter.Prompt = Arg(given, "Prompt");
                    }
                    return "";
                case "GetItemDataSources":
                    return "<DataSources>" + string.Concat(Get(path, "Report").DataSources.Select(b => "<DataSource>" + El("Name", b.Name)
                        + (b.Reference != null ? "<DataSourceReference>" + El("Reference", b.Reference) + "</DataSourceReference>"
                        : b.Definition != null ? Definition(b.Definition) : "<InvalidDataSourceReference />") + "</DataSource>")) + "</DataSources>";
                case "SetItemDataSources":
                    Item bound = Get(path, "Report");
                    foreach (XmlElement given in Children(op, "DataSources"))
                    {
                        Binding binding = bound.DataSources.FirstOrDefault(b => b.Name.Equals(Arg(given, "Name"), StringComparison.OrdinalIgnoreCase))
                            ?? throw new Fault("rsDataSourceNotFound", "The data source '" + Arg(given, "Name") + "' cannot be found in the report.");
                        XmlElement reference = Child(given, "DataSourceReference"), embedded = Child(given, "DataSourceDefinition");
                        if (reference != null) binding.Reference = Get(Arg(reference, "Reference"), "DataSource").Path;
                        if (embedded != null) { binding.Definition = Fields(embedded); binding.Reference = null; }
                    }
                    return "";
                case "CreateDataSource":
                    XmlElement def = Child(op, "Definition") ?? throw new Fault("rsMissingElement", "The required field Definition is missing from the input structure.");
                    Dictionary<string, string> fields = Fields(def);
                    if (string.IsNullOrEmpty(fields.TryGetValue("Extension", out string extension) ? extension : null))
                        throw new Fault("rsMissingElement", "The required field Extension is missing from the input structure.");
                    if (fields.TryGetValue("CredentialRetrieval", out string retrieval) && retrieval == "Store" && string.IsNullOrEmpty(fields.TryGetValue("UserName", out string user) ? user : null))
                        throw new Fault("rsInvalidDataSourceCredentialSetting", "Stored credentials need a user name.");
                    return Catalog("ItemInfo", Create(Arg(op, "Parent"), Arg(op, "DataSource"), "DataSource", Arg(op, "Overwrite") == "true", op, new Item { TypeName = "DataSource", DataSourceDefinition = fields }));
                case "GetPermissions":
                    Get(path, null);
                    // The same Operations list is returned for every item and every caller, unlike
                    // the report server, which derives the list from the caller's role assignments
                    // on that item.
                    return "<Permissions>" + string.Concat(Operations.Select(o => El("Operation", o))) + "</Permissions>";
                // Any other ReportService2010 operation, such as GetProperties or SetPolicies,
                // gets this fault here; the report server supports them.
                default:
                    throw new Fault("rsOperationNotSupported", "The operation '" + op.LocalName + "' is not supported.");
            }
        }

        private Item Create(string parentPath, string name, string typeName, bool overwrite, XmlElement op, Item item = null)
        {
            if (string.IsNullOrEmpty(name) || name.Length > 260 || name.IndexOfAny("/\\;?:@&=+$,*<>|\"".ToCharArray()) >= 0)
                throw new Fault("rsInvalidItemName", "The name of the item '" + name + "' is not valid.");
            Item parent = Get(parentPath, "Folder");
            string path = parent.Path.TrimEnd('/') + "/" + name;
            Item existing = Find(path);
            if (existing != null && (!overwrite || existing.TypeName != typeName))
                throw new Fault("rsItemAlreadyExists", "The item '" + path + "' already exists.");
            item = item ?? new Item { TypeName = typeName };
            item.Path = path;
            // Only the Description property is kept from the given Properties, unlike the report
            // server, which also stores the other properties it is given, such as Hidden.
            item.Description = Children(op, "Properties").Where(p => Arg(p, "Name") == "Description").Select(p => Arg(p, "Value")).FirstOrDefault();
            return _items[path] = item;
        }

        /// <summary>Reads parameters and data sources from an RDL definition; shared data sources are looked up next to the report.</summary>
        private string LoadDefinition(Item report, byte[] definition)
        {
            var rdl = new XmlDocument();
            try { rdl.Load(new MemoryStream(definition)); }
            catch (XmlException ex) { throw new Fault("rsInvalidReportDefinition", "The definition of this report is not valid: " + ex.Message); }
            // The only checks are that the definition is well-formed XML with a Report root; the
            // report server also validates the definition against the RDL schema and rejects it on
            // errors.
            if (rdl.DocumentElement.LocalName != "Report") throw new Fault("rsInvalidReportDefinition", "The definition of this report is not valid: the root element is not Report.");
            string folder = report.Path.Substring(0, report.Path.LastIndexOf('/'));
            var warnings = new StringBuilder();
            var old = report.DataSources;
            report.Definition = definition;
            report.Parameters = Descendants(rdl, "ReportParameter").Select(p => new Parameter
            {
                Name = p.GetAttribute("Name"), Type = Arg(p, "DataType"), Prompt = Arg(p, "Prompt"), Nullable = Arg(p, "Nullable") == "true",
                AllowBlank = Arg(p, "AllowBlank") == "true", MultiValue = Arg(p, "MultiValue") == "true",
                Defaults = Child(p, "DefaultValue") == null ? null : Children(Child(p, "DefaultValue"), "Values").Select(v => v.InnerText).ToArray(),
            }).ToList();
            report.DataSources = Descendants(rdl, "DataSource").Where(d => d.ParentNode.LocalName == "DataSources").Select(d =>
            {
                var binding = new Binding { Name = d.GetAttribute("Name") };
                Binding kept = old.FirstOrDefault(b => b.Name.Equals(binding.Name, StringComparison.OrdinalIgnoreCase) && (b.Reference == null || Find(b.Reference) != null));
                string reference = Arg(d, "DataSourceReference");
                if (Child(d, "ConnectionProperties") is XmlElement embedded)
                    binding.Definition = new Dictionary<string, string> { ["Extension"] = Arg(embedded, "DataProvider"), ["ConnectString"] = Arg(embedded, "ConnectString"),
                        ["CredentialRetrieval"] = Arg(embedded, "IntegratedSecurity") == "true" ? "Integrated" : "None" };
                else if (kept?.Reference != null)
                    binding.Reference = kept.Reference;
                else if (reference != null && Find(reference.StartsWith("/") ? reference : folder + "/" + reference)?.TypeName == "DataSource")
                    binding.Reference = Find(reference.StartsWith("/") ? reference : folder + "/" + reference).Path;
                else
                    warnings.Append("<Warning>" + El("Code", "rsDataSourceReferenceNotPublished") + El("Severity", "Warning") + El("ObjectName", binding.Name) + El("ObjectType", "DataSource")
                        + El("Message", "The report '" + report.Path + "' refers to the shared data source '" + reference + "', which is not published on the report server.") + "</Warning>");
                return binding;
            }).ToList();
            return warnings.ToString();
        }

        private Item Find(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/")) throw new Fault("rsInvalidItemPath", "The path of the item '" + path + "' is not valid.");
            return _items.TryGetValue(path.Length > 1 ? path.TrimEnd('/') : path, out Item item) ? item : null;
        }

        private Item Get(string path, string typeName)
        {
            Item item = Find(path) ?? throw new Fault("rsItemNotFound", "The item '" + path + "' cannot be found.");
            if (typeName != null && item.TypeName != typeName) throw new Fault("rsWrongItemType", "The operation you are attempting on item '" + path + "' is not allowed for this item type.");
            return item;
        }

        private static string Catalog(string element, Item i) => "<" + element + ">" + El("ID", i.ID.ToString()) + El("Name", i.Path == "/" ? "" : i.Path.Substring(i.Path.LastIndexOf('/') + 1))
            + El("Path", i.Path) + El("TypeName", i.TypeName) + El("Size", i.Definition?.Length ?? 0) + (i.Description == null ? "" : El("Description", i.Description))
            + El("CreationDate", XmlConvert.ToString(i.Created, XmlDateTimeSerializationMode.RoundtripKind)) + El("ModifiedDate", XmlConvert.ToString(i.Modified, XmlDateTimeSerializationMode.RoundtripKind)) + "</" + element + ">";

        private static string Definition(Dictionary<string, string> fields) => "<DataSourceDefinition>" + string.Concat(fields.Where(f => f.Key != "Password" && f.Value != null).Select(f => El(f.Key, f.Value))) + "</DataSourceDefinition>";

        private static Dictionary<string, string> Fields(XmlElement element) => element.ChildNodes.OfType<XmlElement>().ToDictionary(e => e.LocalName, e => e.InnerText);

        private static IEnumerable<XmlElement> Descendants(XmlDocument doc, string name) => doc.GetElementsByTagName("*").Cast<XmlElement>().Where(e => e.LocalName == name);

        private static XmlElement Child(XmlElement parent, string name) => parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);

        private static IEnumerable<XmlElement> Children(XmlElement parent, string name) => Child(parent, name)?.ChildNodes.OfType<XmlElement>() ?? Enumerable.Empty<XmlElement>();

        private static string Arg(XmlElement parent, string name)
        {
            XmlElement e = Child(parent, name);
            return e == null || e.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true" ? null : e.InnerText;
        }

        private static string El(string name, object value) => "<" + name + ">" + Esc(value is bool b ? (b ? "true" : "false") : Convert.ToString(value)) + "</" + name + ">";

        private static string Esc(string text) => SecurityElement.Escape(text ?? "");

        private sealed class Item
        {
            public string Path, TypeName, Description;
            public Guid ID = Guid.NewGuid();
            public DateTime Created = DateTime.Now, Modified = DateTime.Now;
            public byte[] Definition;
            public List<Parameter> Parameters = new List<Parameter>();
            public List<Binding> DataSources = new List<Binding>();
            public Dictionary<string, string> DataSourceDefinition;
        }

        private sealed class Parameter
        {
            public string Name, Type, Prompt;
            public bool Nullable, AllowBlank, MultiValue;
            public string[] Defaults;
        }

        /// <summary>A report's data source: a shared one (Reference), its own (Definition) or neither (not published).</summary>
        private sealed class Binding
        {
            public string Name, Reference;
            public Dictionary<string, string> Definition;
        }

        private sealed class Fault : Exception
        {
            public Fault(string code, string message) : base(message) { Code = code; }

            public string Code { get; }
        }
    }
}
