// Stand-in for the software-distribution server (its Core Service over SOAP 1.1 and its SDK sessions) on 127.0.0.1, objects kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using Valnonex.SDK.Contracts;
using Valnonex.SDK.Contracts.Models;

namespace Stubs.Servers
{
    /// <summary>
    /// Keeps the objects it is told about (groups, computers, software), their assignments to groups,
    /// the actions performed on them and the distribution options of groups. Any non-empty user name
    /// gets a session token; every other operation needs a token it issued. It commands no machine.
    /// </summary>
    public sealed class EmpirumServer
    {
        public const string Ns = "urn:valnonex:uem:coreservice";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly object StartLock = new object();
        private static readonly Dictionary<string, EmpirumServer> Running = new Dictionary<string, EmpirumServer>(StringComparer.OrdinalIgnoreCase);

        private readonly object _gate = new object();
        private readonly TcpListener _listener;
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private int _nextClientId = 1000;

        private EmpirumServer(string url)
        {
            Url = url;
            var uri = new Uri(url);
            Host = uri.Host;
            Port = uri.Port;
            _listener = ListenerLoop.Start(uri, Handle, "EmpirumServer");
        }

        public string Url { get; }
        public string Host { get; }
        public int Port { get; }

        /// <summary>The objects by ID.</summary>
        public Dictionary<string, CoreObject> Objects { get; } = new Dictionary<string, CoreObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Group ID to the IDs of the objects assigned to it.</summary>
        public Dictionary<string, HashSet<string>> Assignments { get; } = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Group ID to its distribution options (Core Service).</summary>
        public Dictionary<string, DistributionOption> GroupOptions { get; } = new Dictionary<string, DistributionOption>(StringComparer.OrdinalIgnoreCase);

        /// <summary>"groupId|packageId" to the options saved by SDK sessions.</summary>
        public Dictionary<string, DistributionOptions> PackageOptions { get; } = new Dictionary<string, DistributionOptions>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Actions performed, in order: "Activate Group 1234 {OS=True,...}".</summary>
        public List<string> ActionLog { get; } = new List<string>();

        /// <summary>Starts (once per address) the server at <paramref name="url"/>; a later start at the same address keeps it and its objects.</summary>
        public static EmpirumServer Start(string url)
        {
            lock (StartLock)
            {
                var uri = new Uri(url);
                string key = uri.Host + ":" + uri.Port;
                if (Running.TryGetValue(key, out EmpirumServer running)) return running;
                return Running[key] = new EmpirumServer(url);
            }
        }

        /// <summary>The server running at host:port, or null.</summary>
        public static EmpirumServer Find(string host, int port)
        {
            lock (StartLock)
                return Running.TryGetValue(host + ":" + port, out EmpirumServer server) ? server : null;
        }

        /// <summary>Adds an object as if created on the server (e.g. a software package imported there); returns its ID.</summary>
        public string Add(string objectType, string name, string parentId = null, Dictionary<string, string> customProps = null, string objectId = null)
        {
            lock (_gate)
            {
                var obj = new CoreObject { ObjectType = objectType, Name = name, ParentObjectId = parentId, CustomProps = customProps ?? new Dictionary<string, string>() };
                obj.ObjectId = objectId ?? NewId(objectType);
                Objects[obj.ObjectId] = obj;
                return obj.ObjectId;
            }
        }

        /// <summary>Adds the objects listed in a JSON file ([{ "ObjectId", "ObjectType", "Name", "ParentObjectId", "CustomProps" }]); no path: none.</summary>
        public EmpirumServer Load(string jsonPath)
        {
            if (string.IsNullOrEmpty(jsonPath)) return this;
            foreach (CoreObject o in Newtonsoft.Json.JsonConvert.DeserializeObject<List<CoreObject>>(File.ReadAllText(jsonPath)))
                Add(o.ObjectType, o.Name, o.ParentObjectId, o.CustomProps, o.ObjectId);
            return this;
        }

        public ISession OpenSession(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName)) throw new UnauthorizedAccessException("No user name given");
            return new Session(this);
        }

        private string NewId(string objectType)
            => string.Equals(objectType, "Computer", StringComparison.OrdinalIgnoreCase) ? (_nextClientId++).ToString() : Guid.NewGuid().ToString();


        private void Handle(ListenerLoop.Context context)
        {
            var doc = new XmlDocument();
            doc.Load(context.Request.InputStream);
            XmlElement op = doc.GetElementsByTagName("Body", SoapNs).Cast<XmlElement>().First().ChildNodes.OfType<XmlElement>().First();
            XmlElement requestElement = op.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            string body;
            int status = 200;
            try
            {
                object result;
                lock (_gate) result = Dispatch(op.LocalName, requestElement);
                body = Envelope(w =>
                {
                    w.WriteStartElement(op.LocalName + "Response", Ns);
                    new DataContractSerializer(result.GetType(), op.LocalName + "Result", Ns).WriteObject(w, result);
                    w.WriteEndElement();
                });
            }
            catch (Exception e)
            {
                status = 500;
                body = Envelope(w =>
                {
                    w.WriteStartElement("s", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "s:Client");
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteEndElement();
                });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private static string Envelope(Action<XmlWriter> writeBody)
        {
            var sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static T Read<T>(XmlElement element)
        {
            using (var reader = new XmlNodeReader(element))
                return (T)new DataContractSerializer(typeof(T), element.LocalName, element.NamespaceURI).ReadObject(reader);
        }

        private void CheckToken(SessionContext context)
        {
            if (context == null || context.Token == null || !_tokens.Contains(context.Token))
                throw new UnauthorizedAccessException("The session token is missing or unknown.");
        }

        private object Dispatch(string operation, XmlElement request)
        {
            switch (operation)
            {
                case "GetClientToken":
                {
                    var r = Read<TokenRequest>(request);
                    if (r.Credentials == null || string.IsNullOrEmpty(r.Credentials.UserName))
                        throw new UnauthorizedAccessException("No user name given.");
                    string token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    return token;
                }
                case "GetClientID":
                {
                    var r = Read<GetClientIDRequest>(request);
                    CheckToken(r.SessionContext);
                    CoreObject computer = Objects.Values.FirstOrDefault(o => Is(o, "Computer") && Eq(o.Name, r.Name) && Eq(Prop(o, "Domain"), r.Domain));
                    return computer == null
                        ? new GetClientIDResponse { StatusCode = ResponseStatusCode.InvalidInputData, FaultReason = "No computer " + r.Domain + "\\" + r.Name }
                        : new GetClientIDResponse { StatusCode = ResponseStatusCode.Success, ClientID = int.Parse(computer.ObjectId) };
                }
                case "GetObject":
                {
                    var r = Read<CoreFilterRequest>(request);
                    CheckToken(r.SessionContext);
                    var filters = r.RequestObjects ?? new CoreObjectFilter[0];
                    foreach (CoreObjectFilter filter in filters)
                        filter.FilteredObjects = Objects.Values.Where(o => Matches(o, filter)).Select(Copy).ToArray();
                    return new CoreFilterResponse { StatusCode = ResponseStatusCode.Success, ResponseObjects = filters, FailedObjects = new FailedObject[0] };
                }
                case "CreateObject":
                {
                    var r = Read<CoreRequest>(request);
                    CheckToken(r.SessionContext);
                    var created = new List<CoreObject>();
                    var failed = new List<FailedObject>();
                    foreach (CoreObject o in r.RequestObjects ?? new CoreObject[0])
                    {
                        if (Objects.Values.Any(x => Is(x, o.ObjectType) && Eq(x.Name, o.Name) && Eq(x.ParentObjectId, o.ParentObjectId)))
                        {
                            failed.Add(new FailedObject { ObjectId = o.ObjectId, ErrorMessage = "An object " + o.Name + " exists already." });
                            continue;
                        }
                        o.ObjectId = NewId(o.ObjectType);
                        o.CustomProps = o.CustomProps ?? new Dictionary<string, string>();
                        Objects[o.ObjectId] = o;
                        created.Add(Copy(o));
                    }
                    return Response(created, failed);
                }
                case "UpdateObject":
                {
                    var r = Read<CoreRequest>(request);
                    CheckToken(r.SessionContext);
                    var updated = new List<CoreObject>();
                    var failed = new List<FailedObject>();
                    foreach (CoreObject o in r.RequestObjects ?? new CoreObject[0])
                    {
                        if (o.ObjectId == null || !Objects.TryGetValue(o.ObjectId, out CoreObject stored) || !Is(stored, o.ObjectType))
                        {
                            failed.Add(new FailedObject { ObjectId = o.ObjectId, ErrorMessage = "No " + o.ObjectType + " " + o.ObjectId });
                            continue;
                        }
                        stored.Name = o.Name ?? stored.Name;
                        stored.ParentObjectId = o.ParentObjectId ?? stored.ParentObjectId;
                        if (o.CustomProps != null) foreach (var p in o.CustomProps) stored.CustomProps[p.Key] = p.Value;
                        updated.Add(Copy(stored));
                    }
                    return Response(updated, failed);
                }
                case "DeleteObject":
                {
                    var r = Read<CoreFilterRequest>(request);
                    CheckToken(r.SessionContext);
                    var failed = new List<FailedObject>();
                    var done = new List<CoreObjectFilter>();
                    foreach (CoreObjectFilter f in r.RequestObjects ?? new CoreObjectFilter[0])
                    {
                        if (f.ObjectId == null || !Objects.TryGetValue(f.ObjectId, out CoreObject stored) || !Is(stored, f.ObjectType))
                        {
                            failed.Add(new FailedObject { ObjectId = f.ObjectId, ErrorMessage = "No " + f.ObjectType + " " + f.ObjectId });
                            continue;
                        }
                        bool force = f.FilterProps != null && f.FilterProps.TryGetValue("Force", out string v) && Eq(v, "true");
                        bool hasContent = Objects.Values.Any(o => Eq(o.ParentObjectId, stored.ObjectId)) || Assignments.TryGetValue(stored.ObjectId, out var a) && a.Count > 0;
                        if (hasContent && !force)
                        {
                            failed.Add(new FailedObject { ObjectId = f.ObjectId, ErrorMessage = "The group is not empty." });
                            continue;
                        }
                        Remove(stored.ObjectId);
                        done.Add(f);
                    }
                    return new CoreFilterResponse
                    {
                        StatusCode = failed.Count == 0 ? ResponseStatusCode.Success : done.Count == 0 ? ResponseStatusCode.GeneralFailure : ResponseStatusCode.PartialSuccess,
                        ResponseObjects = done.ToArray(),
                        FailedObjects = failed.ToArray()
                    };
                }
                case "AssignObjectsToTarget":
                case "UnassignObjectsFromTarget":
                {
                    var r = Read<CoreAssignmentRequest>(request);
                    CheckToken(r.SessionContext);
                    if (r.TargetObject?.ObjectId == null || !Objects.TryGetValue(r.TargetObject.ObjectId, out CoreObject target) || !Is(target, "Group"))
                        return new CoreResponse { StatusCode = ResponseStatusCode.InvalidInputData, FaultReason = "No target group " + r.TargetObject?.ObjectId, ResponseObjects = new CoreObject[0], FailedObjects = new FailedObject[0] };
                    if (!Assignments.TryGetValue(target.ObjectId, out HashSet<string> members)) Assignments[target.ObjectId] = members = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    var ok = new List<CoreObject>();
                    var failed = new List<FailedObject>();
                    foreach (CoreObject o in r.RequestObjects ?? new CoreObject[0])
                    {
                        if (o.ObjectId == null || !Objects.TryGetValue(o.ObjectId, out CoreObject stored) || !Is(stored, o.ObjectType))
                        {
                            failed.Add(new FailedObject { ObjectId = o.ObjectId, ErrorMessage = "No " + o.ObjectType + " " + o.ObjectId });
                            continue;
                        }
                        if (operation == "AssignObjectsToTarget") members.Add(stored.ObjectId); else members.Remove(stored.ObjectId);
                        ok.Add(Copy(stored));
                    }
                    return Response(ok, failed);
                }
                case "PerformAction":
                {
                    var r = Read<ActionCoreRequest>(request);
                    CheckToken(r.SessionContext);
                    if (!Eq(r.ActionType, "Activate") && !Eq(r.ActionType, "Deactivate"))
                        return new CoreResponse { StatusCode = ResponseStatusCode.InvalidInputData, FaultReason = "Unknown action " + r.ActionType, ResponseObjects = new CoreObject[0], FailedObjects = new FailedObject[0] };
                    var ok = new List<CoreObject>();
                    var failed = new List<FailedObject>();
                    string props = "{" + string.Join(",", (r.ActionProps ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)) + "}";
                    foreach (CoreObject o in r.RequestObjects ?? new CoreObject[0])
                    {
                        if (o.ObjectId == null || !Objects.TryGetValue(o.ObjectId, out CoreObject stored) || !Is(stored, o.ObjectType))
                        {
                            failed.Add(new FailedObject { ObjectId = o.ObjectId, ErrorMessage = "No " + o.ObjectType + " " + o.ObjectId });
                            continue;
                        }
                        stored.CustomProps["Active"] = Eq(r.ActionType, "Activate").ToString();
                        ActionLog.Add(r.ActionType + " " + stored.ObjectType + " " + stored.ObjectId + " " + props);
                        ok.Add(Copy(stored));
                    }
                    return Response(ok, failed);
                }
                case "SetDistributionOptions":
                {
                    var r = Read<DistributionOptionRequest>(request);
                    CheckToken(r.SessionContext);
                    if (r.GroupId == null || !Objects.TryGetValue(r.GroupId, out CoreObject group) || !Is(group, "Group"))
                        return new DistributionOptionResponse { StatusCode = ResponseStatusCode.InvalidInputData, FaultReason = "No group " + r.GroupId };
                    GroupOptions[group.ObjectId] = r.Options;
                    return new DistributionOptionResponse { StatusCode = ResponseStatusCode.Success };
                }
                default:
                    throw new InvalidOperationException("Unknown operation " + operation);
            }
        }

        private static CoreResponse Response(List<CoreObject> ok, List<FailedObject> failed) => new CoreResponse
        {
            StatusCode = failed.Count == 0 ? ResponseStatusCode.Success : ok.Count == 0 ? ResponseStatusCode.GeneralFailure : ResponseStatusCode.PartialSuccess,
            FaultReason = failed.Count == 0 ? null : string.Join("; ", failed.Select(f => f.ErrorMessage)),
            ResponseObjects = ok.ToArray(),
            FailedObjects = failed.ToArray()
        };

        private void Remove(string id)
        {
            foreach (string child in Objects.Values.Where(o => Eq(o.ParentObjectId, id)).Select(o => o.ObjectId).ToList()) Remove(child);
            Objects.Remove(id);
            Assignments.Remove(id);
            GroupOptions.Remove(id);
            foreach (var members in Assignments.Values) members.Remove(id);
        }

        private bool Matches(CoreObject o, CoreObjectFilter f)
        {
            if (!Is(o, f.ObjectType)) return false;
            if (f.ObjectId != null && !Eq(o.ObjectId, f.ObjectId)) return false;
            if (f.Name != null && !Eq(o.Name, f.Name)) return false;
            // a parent is the folder the object lies in, or a group it is assigned to
            if (f.ParentObjectId != null && !Eq(o.ParentObjectId, f.ParentObjectId)
                && !(Assignments.TryGetValue(f.ParentObjectId, out var members) && members.Contains(o.ObjectId))) return false;
            if (f.CustomProps != null && f.CustomProps.Any(p => !Eq(Prop(o, p.Key), p.Value))) return false;
            return true;
        }

        private static bool Is(CoreObject o, string type) => type == null || Eq(o.ObjectType, type);

        private static bool Eq(string a, string b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);

        private static string Prop(CoreObject o, string key) => o.CustomProps != null && o.CustomProps.TryGetValue(key, out string v) ? v : null;

        private static CoreObject Copy(CoreObject o) => new CoreObject
        {
            ObjectId = o.ObjectId, ObjectType = o.ObjectType, Name = o.Name, ParentObjectId = o.ParentObjectId,
            CustomProps = new Dictionary<string, string>(o.CustomProps ?? new Dictionary<string, string>())
        };

        private sealed class Session : ISession
        {
            private readonly EmpirumServer _server;
            private readonly Dictionary<string, DistributionOptions> _pending = new Dictionary<string, DistributionOptions>();

            public Session(EmpirumServer server) { _server = server; }

            public IEnumerable<SdkGroup> Groups
            {
                get { lock (_server._gate) return _server.Objects.Values.Where(o => Is(o, "Group")).Select(o => new SdkGroup { Id = o.ObjectId, Name = o.Name }).ToList(); }
            }

            public IEnumerable<SdkPackage> Packages
            {
                get { lock (_server._gate) return _server.Objects.Values.Where(o => Is(o, "Software")).Select(o => new SdkPackage { Id = o.ObjectId, Name = o.Name }).ToList(); }
            }

            public void SetDistributionCommands(SdkGroup group, SdkPackage package, DistributionOptions options)
                => _pending[group.Id + "|" + package.Id] = options;

            public void Save()
            {
                lock (_server._gate)
                    foreach (var p in _pending) _server.PackageOptions[p.Key] = p.Value;
                _pending.Clear();
            }

            public void Dispose() { }
        }

        // The Core Service's data contracts (the same names and namespace as the client's proxy).

        [DataContract(Name = "ResponseStatusCode", Namespace = Ns)]
        public enum ResponseStatusCode
        {
            [EnumMember] Success = 0,
            [EnumMember] PartialSuccess = 1,
            [EnumMember] GeneralFailure = 2,
            [EnumMember] InvalidInputData = 3,
            [EnumMember] BusinessLogicFault = 4,
            [EnumMember] Exception = 5,
            [EnumMember] EndpointError = 6,
            [EnumMember] MasterError = 7
        }

        [DataContract(Name = "DistributionCommand", Namespace = Ns)]
        public enum DistributionCommand
        {
            [EnumMember] Collect = 0,
            [EnumMember] LocalInstall = 1,
            [EnumMember] Uninstall = 2,
            [EnumMember] UserCanPostpone = 3
        }

        [DataContract(Name = "CoreObject", Namespace = Ns)]
        public class CoreObject
        {
            [DataMember] public string ObjectId { get; set; }
            [DataMember] public string ObjectType { get; set; }
            [DataMember] public string Name { get; set; }
            [DataMember] public string ParentObjectId { get; set; }
            [DataMember] public Dictionary<string, string> CustomProps { get; set; }
        }

        [DataContract(Name = "CoreObjectFilter", Namespace = Ns)]
        public class CoreObjectFilter
        {
            [DataMember] public string ObjectId { get; set; }
            [DataMember] public string ObjectType { get; set; }
            [DataMember] public string Name { get; set; }
            [DataMember] public string ParentObjectId { get; set; }
            [DataMember] public Dictionary<string, string> CustomProps { get; set; }
            [DataMember] public Dictionary<string, string> FilterProps { get; set; }
            [DataMember] public CoreObject[] FilteredObjects { get; set; }
        }

        [DataContract(Name = "FailedObject", Namespace = Ns)]
        public class FailedObject
        {
            [DataMember] public string ObjectId { get; set; }
            [DataMember] public string ErrorMessage { get; set; }
        }

        [DataContract(Name = "SessionContext", Namespace = Ns)]
        public class SessionContext
        {
            [DataMember] public string Token { get; set; }
        }

        [DataContract(Name = "Credentials", Namespace = Ns)]
        public class Credentials
        {
            [DataMember] public string Domain { get; set; }
            [DataMember] public string UserName { get; set; }
            [DataMember] public string Password { get; set; }
            [DataMember] public string ComputerName { get; set; }
            [DataMember] public string LoggedInUserName { get; set; }
        }

        [DataContract(Name = "TokenRequest", Namespace = Ns)]
        public class TokenRequest
        {
            [DataMember] public Credentials Credentials { get; set; }
        }

        [DataContract(Name = "GetClientIDRequest", Namespace = Ns)]
        public class GetClientIDRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public string Domain { get; set; }
            [DataMember] public string Name { get; set; }
        }

        [DataContract(Name = "GetClientIDResponse", Namespace = Ns)]
        public class GetClientIDResponse
        {
            [DataMember] public ResponseStatusCode StatusCode { get; set; }
            [DataMember] public string FaultReason { get; set; }
            [DataMember] public int ClientID { get; set; }
        }

        [DataContract(Name = "CoreRequest", Namespace = Ns)]
        public class CoreRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public CoreObject[] RequestObjects { get; set; }
        }

        [DataContract(Name = "ActionCoreRequest", Namespace = Ns)]
        public class ActionCoreRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public CoreObject[] RequestObjects { get; set; }
            [DataMember] public string ActionType { get; set; }
            [DataMember] public Dictionary<string, string> ActionProps { get; set; }
        }

        [DataContract(Name = "CoreAssignmentRequest", Namespace = Ns)]
        public class CoreAssignmentRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public CoreObject[] RequestObjects { get; set; }
            [DataMember] public CoreObject TargetObject { get; set; }
        }

        [DataContract(Name = "CoreFilterRequest", Namespace = Ns)]
        public class CoreFilterRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public CoreObjectFilter[] RequestObjects { get; set; }
        }

        [DataContract(Name = "CoreResponse", Namespace = Ns)]
        public class CoreResponse
        {
            [DataMember] public ResponseStatusCode StatusCode { get; set; }
            [DataMember] public string FaultReason { get; set; }
            [DataMember] public CoreObject[] ResponseObjects { get; set; }
            [DataMember] public FailedObject[] FailedObjects { get; set; }
        }

        [DataContract(Name = "CoreFilterResponse", Namespace = Ns)]
        public class CoreFilterResponse
        {
            [DataMember] public ResponseStatusCode StatusCode { get; set; }
            [DataMember] public string FaultReason { get; set; }
            [DataMember] public CoreObjectFilter[] ResponseObjects { get; set; }
            [DataMember] public FailedObject[] FailedObjects { get; set; }
        }

        [DataContract(Name = "DistributionOption", Namespace = Ns)]
        public class DistributionOption
        {
            [DataMember] public string ScheduleString { get; set; }
            [DataMember] public bool Wol { get; set; }
            [DataMember] public int? RevokeCount { get; set; }
            [DataMember] public DateTime? RevokeDate { get; set; }
            [DataMember] public DistributionCommand[] Commands { get; set; }
            [DataMember] public bool ApplyToChildElements { get; set; }
        }

        [DataContract(Name = "DistributionOptionRequest", Namespace = Ns)]
        public class DistributionOptionRequest
        {
            [DataMember] public SessionContext SessionContext { get; set; }
            [DataMember] public string GroupId { get; set; }
            [DataMember] public DistributionOption Options { get; set; }
        }

        [DataContract(Name = "DistributionOptionResponse", Namespace = Ns)]
        public class DistributionOptionResponse
        {
            [DataMember] public ResponseStatusCode StatusCode { get; set; }
            [DataMember] public string FaultReason { get; set; }
        }
    }
}
