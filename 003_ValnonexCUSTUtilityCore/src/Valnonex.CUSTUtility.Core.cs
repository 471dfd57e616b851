/*
 * Describes platform objects, pickup lookups and the services, app pools and web apps of an
 * installation. PickupCorrection merges a built-in table with rows read from the
 * PLCVPickupCorrection class, if the schema has that class. RelatedObjectDescriptor holds a type
 * and an object ID, and resolves the schema type and the loaded object lazily when first read.
 * RelatedUserObjectDescriptor adds a factory that fills it from an account/domain query. The three
 * Definition classes hold fixed default tables that the caller matches by enum, and SortedList<T>
 * is a keyed set whose key and value are the same item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ServiceProcess;
using System.Security.Principal;


using talnerex.SPS.Config;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Json;
using Valnonex.CUSTUtility.Core;
using CommonServiceLocator;
using Valnonex.CUSTUtility.Extensions;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;


namespace Valnonex.CUSTUtility.Core
{
	public class PickupCorrection
	{
		#region Fields...
		public string PickupClassName;
		public string ValueColumn;
		public string DisplayStringColumn;
		public string CompoundExpression;

        /// <summary>
        /// True only when CompoundExpression has visible text. Rows loaded in Defaults never set
        /// it, so only entries built with that argument report true.
        /// </summary>
        public bool HasCompoundExpression => !string.IsNullOrWhiteSpace(CompoundExpression);

        /// <summary>
        /// The initializer gives every instance a fresh random ID. The private constructor replaces
        /// it when it gets a parsable guid string, and Defaults replaces it with the stored Id for
        /// entries that have a database row.
        /// </summary>
        public Guid Id = Guid.NewGuid();
        public List<string> Keys { get; private set; }

        /// <summary>
        /// An expression-bodied property, so each read builds new instances. Changes made to
        /// entries returned by Defaults are therefore never seen by the next read.
        /// </summary>
        private static PickupCorrection[] _defaults => new PickupCorrection[] {
            new PickupCorrection("PDRPickupGridColumnVisibility", "Value", "Name", "416C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PDRPickupWidgetListDefaultViews", "Value", "Name", "426C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PDRWidgetDialogPickupPurpose", "Value", "Name", "3B6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PLWEWorkflowEngineValidityPickup", "Value", "DisplayText", "246C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PLWEWorkflowInstancePickupState", "Value", "DisplayText", "256C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PLWEWorkflowPickupDeciderType", "Value", "DisplayText", "266C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("PLWEWorkflowPickupStepType", "Value", "DisplayText", "276C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSActivityHistorySheetPickupStatus", "Value", "DisplayText", "286C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSActivityPickupAutomationProcess", "Value", "DisplayText", "296C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSActivityPickupPriority", "Priority", "Description", "2A6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSActivityPickupStateCustom", "Value", "DisplayValue", "2B6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSADDomainPickupNamingSchema", "Value", "DisplayName", "4C6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSAffectedObjectsPickupType", "Value", "DisplayText", "386C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSArticlePickupManagedTargetType", "Value", "DisplayValue", "2E6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSAssetPickupLicenseAvailability", "Value", "DisplayValue", "4F6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSContentPickupGridAlign", "Value", "Name", "516C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSContentPickupGridSorting", "Value", "Name", "316C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSContentPickupMainTreeNodes", "Value", "Name", "566C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSContractPickupContractType", "Type", "Description", "406C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSEMailAddressKind", "Value", "Name", "346C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSGeneralPickupActive", "Value", "Displaystring", "376C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSObjectHistoryPickupAction", "Value", "DisplayText", "356C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SPSSoftwarePickupLanguage", "LCID", "DisplayString", "366C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SVMActivityPickupPriorityMapping", "PriorityValue", "Image", "3C6C6230-3F52-EE11-90E0-484D7EF04B9C"),
            new PickupCorrection("SVMCalendarEntryPickupYear", "Value", "Value", "3F6C6230-3F52-EE11-90E0-484D7EF04B9C"),
        };
        /// <summary>
        /// Each read starts from a fresh copy of the built-in table and, if the schema has the
        /// PLCVPickupCorrection class, loads all its rows. This means every Find call also runs
        /// this query.
        /// </summary>
        public static PickupCorrection[] Defaults
        {
            get
            {
                // make sure the known correction values are in there...
                List<PickupCorrection> l = new List<PickupCorrection>(_defaults);
                ObjectClass clCorrectionClass;
                if (SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("PLCVPickupCorrection", out clCorrectionClass))
                {
                    DataTable tblCorrections = FragmentRequestBase.SimpleLoad(clCorrectionClass.ID, "ClassName,ValueColumn,DisplayColumn,Id", "");
                    foreach (DataRow row in tblCorrections.Rows)
                    {
                        string strClassName = row.GetString("ClassName");
                        // Rows are matched to entries by class name, ignoring case. A matching
                        // built-in entry is overwritten in place, so stored rows take precedence
                        // over the built-in columns and IDs.
                        PickupCorrection pc = l.FirstOrDefault(p => string.Equals(p.PickupClassName, strClassName, StringComparison.OrdinalIgnoreCase));
                        if (pc == null)
                        {
                            // An unknown class name gets a new entry with null columns, which the
                            // assignments below then fill from the row.
                            pc = new PickupCorrection(strClassName, null, null);
                            l.Add(pc);
                        }
                        pc.PickupClassName = row.GetString("ClassName");
                        pc.DisplayStringColumn = row.GetString("DisplayColumn");
                        pc.Id = row.GetGuid("Id");
                        pc.ValueColumn = row.GetString("ValueColumn");
                    }
                }
                return l.ToArray();
            }
        }
        #endregion
        #region C'tor ...
        /// <summary>
        /// The public constructor leaves every field except Id and Keys at its default, for callers
        /// that fill the fields themselves.
        /// </summary>
        public PickupCorrection()
        {
            Keys = new List<string>();
        }

        private PickupCorrection(string pickupClassName, string valueColumn, string displayStringColumn, string guid = null, string compoundExpression = null)
        {
            this.PickupClassName = pickupClassName;
            this.ValueColumn = valueColumn;
            this.DisplayStringColumn = displayStringColumn;
            this.Keys = new List<string>();
            Guid id;
            // A null or unparsable guid string fails TryParse and keeps the random Id from the
            // field initializer.
            if (Guid.TryParse(guid, out id)) this.Id = id;
            this.CompoundExpression = compoundExpression;
        }
        #endregion

        /// <summary>
        /// Returns the first entry whose class name equals className ignoring case, or null when
        /// none does.
        /// </summary>
        public static PickupCorrection Find(string className)
        {
            return Defaults.FirstOrDefault(p => string.Equals(p.PickupClassName, className, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Same lookup as the other overload, reporting success through the return value instead of
        /// a null check.
        /// </summary>
        public static bool Find(string className, out PickupCorrection pickupCorrection)
        {
            pickupCorrection = Defaults.FirstOrDefault(p => string.Equals(p.PickupClassName, className, StringComparison.OrdinalIgnoreCase));
            return pickupCorrection != null;
        }
    }
    public class RelatedObjectDescriptor
    {

        private protected Guid _typeID = Guid.Empty;
        private protected Guid _objectID = Guid.Empty;
        private protected string _typeName;
        private protected string _typeDisplayName;
        private protected ObjectType _objectType;
        private protected ObjectClass _objectClass;
        private protected SPSObject _object;
        /// <summary>
        /// Once _objectType has been set, either by a constructor or by a resolving read of
        /// ObjectType, this setter and the two below ignore new values and the getters report the
        /// schema type's own data.
        /// </summary>
        public Guid TypeID { get => ObjectType?.ID ?? _typeID; set => _typeID = (_objectType == null ? value : _typeID); }
        public string TypeName { get => ObjectType?.Name ?? _typeName; set => _typeName = (_objectType == null ? value : _typeName); }
        public string TypeDisplayName { get => ObjectType?.DisplayName ?? _typeDisplayName; set => _typeDisplayName = (_objectType == null ? value : _typeDisplayName); }
        /// <summary>
        /// The setter reads Object, which may trigger a load. The new ID is stored only while no
        /// object is loaded, so a loaded object's ID always wins.
        /// </summary>
        public Guid ObjectID { get => Object?.ID ?? _objectID; set => _objectID = (Object == null ? value : _objectID); }
        /// <summary>
        /// Combines the display name with the technical name. For TypeName "X" and TypeDisplayName
        /// "Foo" it gives "Foo (X)". A blank display name gives just "X", and a display name equal
        /// to the name, ignoring case, is returned alone.
        /// </summary>
        public string TypeFullName
        {
            get
            {
                string n = TypeName, d = TypeDisplayName;
                if (string.IsNullOrWhiteSpace(d)) return n;
                else if (string.Equals(d, n, StringComparison.InvariantCultureIgnoreCase)) return d;
                else return d + " (" + n + ")";
            }
        }

        /// <summary>
        /// Loads on demand only when nothing is cached, the type ID is known and an object ID was
        /// set. A failed load or an empty object leaves the cache null, so the next read tries
        /// again.
        /// </summary>
        public SPSObject Object
        {
            get
            {
                Guid t = TypeID;
                if (_object == null && t != Guid.Empty && _objectID != Guid.Empty)
                {
                    try
                    {
                        SPSObject o = ObjectRequest.GetSPSObject(t, _objectID);
                        if (o != null && !(o.IsEmpty)) _object = o;
                    }
                    catch (Exception)
                    {

                    }
                }
                return _object;
            }
            set => _object = value;
        }

        public Guid ClassID { get; set; }
        public Guid FragmentID { get; set; }
        public string DisplayExpression { get; set; }

        public ObjectType ObjectType
        {
            get
            {
                // Resolves by _typeID only while nothing is cached. After a successful lookup, the
                // type is fixed for the rest of the instance's life.
                if (_objectType == null) SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(_typeID, out _objectType);
                return _objectType;
            }
        }

        public RelatedObjectDescriptor() { }
        /// <summary>
        /// _objectType is assigned first so that the ObjectID setter and the type getters already
        /// see the schema type. Object is not loaded here because _objectID is still empty when the
        /// setter reads it.
        /// </summary>
        public RelatedObjectDescriptor(ObjectType objectType, Guid? objectId = null, string display = null)
        {
            _objectType = objectType;
            ObjectID = objectId ?? Guid.Empty;
            this.DisplayExpression = display;
        }
        /// <summary>
        /// Setting Object directly makes ObjectID report the given object's ID, with no lookup.
        /// </summary>
        public RelatedObjectDescriptor(ObjectType objectType, SPSObject obj, string display = null)
        {
            _objectType = objectType;
            Object = obj;
            this.DisplayExpression = display;
        }
        /// <summary>
        /// Holds extra named values. They are kept sorted by key with the default string comparer.
        /// </summary>
        public SortedList<string, object> AdditionalProperties = new SortedList<string, object>();
    }

    public class RelatedUserObjectDescriptor : RelatedObjectDescriptor
    {
        /// <summary>
        /// Errors of any kind, such as a null accountName or domainName or an unknown user type,
        /// are returned as a failed result carrying the account and domain in its message. When no
        /// account row matches, the result is still a success, with only the type and class set.
        /// </summary>
        public static GenericResult<RelatedUserObjectDescriptor> FromUserAccount(string domainName, string accountName)
        {
            try
            {
                RelatedUserObjectDescriptor rudo = new RelatedUserObjectDescriptor()
                {
                    _objectType = SPSDataEngineSchemaReader.ObjectTypes["SPSUserType"],
                    ClassID = new Guid("7c9df8f2-d564-47ca-8fd9-92fcbed7b58b")
                };
                // The filter matches the account by either account-name field and the domain by
                // its NT4 name, its domain name or the account's own domain fields. Single quotes
                // are doubled so that each value stays inside its quoted literal in the filter
                // text.
                DataTable dt = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAccountClassAD"),
                    "NBAccountName," +
                    "T(SPSAccountClassBase).AccountName AS AccountName," +
                    "NBDomainName," +
                    "DomainName," +
                    "Domain.DomainName AS DomainDomainName," +
                    "Domain.NT4Name AS DomainNT4Name," +
                    "T(SPSAccountClassBase).Owner.LastName AS LastName," +
                    "T(SPSAccountClassBase).Owner.FirstName AS FirstName," +
                    "T(SPSAccountClassBase).Owner.Middleinitial AS MiddleName," +
                    "T(SPSAccountClassBase).Owner.IDNumber AS IDNumber," +
                    "T(SPSAccountClassBase).Owner.MailAddress AS MailAddress," +
                    "T(SPSAccountClassBase).Owner.BusinessPhone AS BusinessPhone," +
                    "T(SPSCommonClassBase).State AS StatusValue," +
                    "T(SPSCommonClassBase).State.DisplayString AS StatusName," +
                    "T(SPSAccountClassBase).Owner AS UserFragmentID," +
                    "T(SPSAccountClassBase).Owner.[Expression-ObjectID] AS UserObjectID"
                    , $"(NBAccountName = '{accountName.Replace("'", "''")}' OR T(SPSAccountClassBase).AccountName = '{accountName.Replace("'", "''")}') AND " +
                       $"(Domain[NT4Name = '{domainName.Replace("'", "''")}' OR DomainName = '{domainName.Replace("'", "''")}'] OR NBDomainName = '{domainName.Replace("'", "''")}' OR DomainName = '{domainName.Replace("'", "''")}')");
                foreach (DataRow row in dt.Rows)
                {
                    // Only the first matching row is used; the break below ends the loop after it.
                    // ObjectID is stored here because no object is loaded yet.
                    rudo.ObjectID = row.GetGuid("UserObjectID");
                    rudo.FragmentID = row.GetGuid("UserFragmentID");
                    // The candidates are passed to Strings.CoalesceW in order of preference, with
                    // the linked domain's NT4 name first and the account's DomainName last.
                    rudo.Domain = Strings.CoalesceW(row.GetString("DomainNT4Name"), row.GetString("NBDomainName"), row.GetString("DomainDomainName"), row.GetString("DomainName"));
                    rudo.Account = Strings.CoalesceW(row.GetString("NBAccountName"), row.GetString("AccountName"));
                    rudo.FirstName = row.GetString("FirstName");
                    rudo.LastName = row.GetString("LastName");
                    rudo.MiddleName = row.GetString("MiddleName");
                    rudo.StaffNumber = row.GetString("IDNumber");
                    rudo.Status = row.GetString("StatusName");
                    rudo.StatusValue = row.GetNInteger("StatusValue");
                    rudo.Phone = row.GetString("BusinessPhone");
                    rudo.Mail = row.GetString("MailAddress");
                    break;
                }
                return new GenericResult<RelatedUserObjectDescriptor>(rudo);
            }
            catch (Exception ex)
            {
                return new GenericResult<RelatedUserObjectDescriptor>(ex, "User could not be loaded by Account '" + accountName + "' and Domain '" + domainName + "'.");
            }
        }
        public string Domain { get; set; }
        public string Account { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string StaffNumber { get; set; }
        public string Mail { get; set; }
        public string Phone { get; set; }
        public string Status { get; set; }
        public int? StatusValue { get; set; }
        /// <summary>
        /// The mail address is appended in parentheses only when it has visible text.
        /// </summary>
        public string FullName => Strings.Join(" ", true, FirstName, MiddleName, LastName) + (string.IsNullOrWhiteSpace(Mail) ? "" : " (" + Mail + ")");
    }

    /// <summary>
    /// A plain data holder with no behavior, filled by its users.
    /// </summary>
    public class RelatedModelDescriptor
    {
        public FakeJoins.Kind Type;
        public Guid ID;
        public string Name;
        public string DisplayName;
        public string ClassName;
        public string ClassDisplayName;
    }

    public class ServiceAppDefinition
    {
        public ServiceApp App;
        public string RelativePath;
        /// <summary>
        /// Readonly, so it can be set only by the two constructors.
        /// </summary>
        public readonly ServiceInstallOperation Operation;
        /// <summary>
        /// Alternative service names for the same app. GetController tries them in order and uses
        /// the first that can be reached.
        /// </summary>
        public string[] Names;
        /// <summary>
        /// A subclass that exists so the Defaults initializer can use brace groups, each of which
        /// calls one of these Add overloads.
        /// </summary>
        internal class List : List<ServiceAppDefinition>
        {
            public void Add(ServiceApp app, ServiceInstallOperation operation, string relPath, params string[] names) => Add(new ServiceAppDefinition(app, operation, relPath, names));
            public void Add(ServiceApp app, ServiceInstallOperation operation, bool showIfMissing, string relPath, params string[] names) => Add(new ServiceAppDefinition(app, operation, showIfMissing, relPath, names));
        }
        private static ServiceAppDefinition[] _defaults = null;
        /// <summary>
        /// Built on first read and then cached in _defaults, so later reads return the same array
        /// and entries. A null RelativePath marks entries, such as Windows system services, that
        /// have no executable in the install folder.
        /// </summary>
        public static ServiceAppDefinition[] Defaults => _defaults ??
            (_defaults = new List()
                { 
                    { ServiceApp.Common, ServiceInstallOperation.Install, @"bin\HostCommon.exe", "Valnonex.SPS.Engines.Common" }, 
                    { ServiceApp.CommonX86, ServiceInstallOperation.Install, false, @"bin\HostCommonX86.exe", "Valnonex.SPS.Engines.CommonX86" }, 
                    { ServiceApp.Scheduler, ServiceInstallOperation.Install, @"bin\HostScheduler.exe", "Valnonex.SPS.Engines.Scheduler" }, 
                    { ServiceApp.Gateway, ServiceInstallOperation.Install, false, @"DataGateway\Host\Valnonex.DataGateway.exe", "Valnonex.Data.Gateway" }, 
                    { ServiceApp.Worker, ServiceInstallOperation.Install, @"Worker\Core\Valnonex.Worker.Host.exe", "Valnonex.Worker", "Valnonex.Worker.Host" }, 
                    { ServiceApp.Uaf, ServiceInstallOperation.Stop, null, "ValnonexUAF", "Valnonex.Platform.Service.Host" }, 
                    { ServiceApp.W3SVC, ServiceInstallOperation.Stop, null, "World Wide Web Publishing Service", "W3SVC" }, 
                    { ServiceApp.WAS, ServiceInstallOperation.None, null, "Was" }, 
                    { ServiceApp.IisAdmin, ServiceInstallOperation.None, null, "IisAdmin" }, 
                    { ServiceApp.AppFabricWorkflowManagementService, ServiceInstallOperation.None, false, null, "AppFabricWorkflowManagementService" }, 
                    { ServiceApp.AppFabricEventCollectionService, ServiceInstallOperation.None, false, null, "AppFabricEventCollectionService" }, 
                    { ServiceApp.AppFabricCachingService, ServiceInstallOperation.None, false, null,  "AppFabricCachingService" }, 
                    { ServiceApp.MessageQueuing, ServiceInstallOperation.None, null, "MSMQ" }, 
                    { ServiceApp.MsmqListenerAdapter, ServiceInstallOperation.None, null, "NetMsmqActivator" }, 
                    { ServiceApp.PipeListenerAdapter, ServiceInstallOperation.None, null, "NetPipeActivator" }, 
                    { ServiceApp.TcpListenerAdapter, ServiceInstallOperation.None, null, "NetTcpActivator" }, 
                    { ServiceApp.TcpPortSharingService, ServiceInstallOperation.None, null, "NetTcpPortSharing" }, 
                    { ServiceApp.WebDeploymentAgentService, ServiceInstallOperation.None, null, "MsDepSvc" }, 
                }
            .ToArray());
        public ServiceAppDefinition(ServiceApp app, ServiceInstallOperation operation, string relativePath, params string[] names)
        {
            // Names must have at least one entry because GetController has nothing else to look a
            // service up by.
            if (names.IsNullOrEmpty()) throw new Exception("The constructor of ServiceAppDefinition must be called with a non-empty names parameter.");
            this.App = app;
            this.Names = names;
            this.RelativePath = relativePath;
            this.Operation = operation;
        }
        public ServiceAppDefinition(ServiceApp app, ServiceInstallOperation operation, bool showIfMissing, string relativePath, params string[] names)
        {
            if (names.IsNullOrEmpty()) throw new Exception("The constructor of ServiceAppDefinition must be called with a non-empty names parameter.");
            this.App = app;
            this.Names = names;
            this.RelativePath = relativePath;
            this.Operation = operation;
            this.ShowIfMissing = showIfMissing;
        }
        /// <summary>
        /// The field initializer runs before either constructor body, so only the constructor with
        /// a showIfMissing parameter changes this from true.
        /// </summary>
        public bool ShowIfMissing = true;
        /// <summary>
        /// Loops until a controller is found or all names are used.
        /// </summary>
        public GenericResult<ServiceController> GetController()
        {
            ServiceController t = null;
            Exception x = null;
            for (int i = 0; i < Names.Length && t == null; i++)
            {
                var name = Names[i];
                try
                {
                    t = new ServiceController(name);
                    t.Refresh();
                    // Reading Status makes the lookup actually contact the service, so a name that
                    // is not installed throws here and the loop moves on to the next name.
                    var st = t.Status;
                }
                catch (Exception ex)
                {
                    // Only the last failure is kept. If every name fails, that exception goes into
                    // the failed result together with the app's enum description.
                    x = ex;
                    t = null;
                }
            }
            if (t == null) return new GenericResult<ServiceController>(x, App.ToString(EnumStringChoice.Description) + " could not be accessed.");
            return new GenericResult<ServiceController>(t);
        }
        public override string ToString()
        {
            return App.ToString(EnumStringChoice.Description);
        }
    }
    public class AppPoolDefinition
    {
        public AppPool Pool;
        public string Name;
        public class List : List<AppPoolDefinition>
        {
            public void Add(AppPool pool, string name)
            {
                base.Add(new AppPoolDefinition() { Pool = pool, Name = name });
            }
        }
        private static AppPoolDefinition[] _defaults = null;
        /// <summary>
        /// A static field initializer, evaluated once when the type is initialized. Each entry
        /// pairs a pool enum with its app pool name.
        /// </summary>
        public static AppPoolDefinition[] Defaults = _defaults ??
            (_defaults = new List() {
                { AppPool.Svc, "m42svc" }, 
                { AppPool.Wm, "WM" },
                { AppPool.Web, "M42Web" }, 
                { AppPool.Mpm, "mpm42" }, 
                { AppPool.Installer, "WMInstaller" },
            }.ToArray());
    }
    public class IisAppDefinition
    {
        public IisApp App;
        public AppPool Pool;
        public string Name;
        public string Path;
        public class List : List<IisAppDefinition>
        {
            public void Add(IisApp app, AppPool pool, string name, string path)
            {
                base.Add(new IisAppDefinition() { App = app, Name = name, Pool = pool, Path = path });
            }
        }
        private static IisAppDefinition[] _defaults = null;
        /// <summary>
        /// Built once at type initialization. Each entry links an app enum to the pool it runs in,
        /// its application name and its path relative to the install folder.
        /// </summary>
        public static IisAppDefinition[] Defaults = _defaults ??
            (_defaults = new List() {
                { IisApp.Sps, AppPool.Web, "SPS", @"Web" }, 
                { IisApp.Svc, AppPool.Svc, "M42Services", "svc" }, 
                { IisApp.Wm, AppPool.Wm,"WM", "WM" }, 
                { IisApp.Installer, AppPool.Installer, "WMInstaller", "Installer" },
            }.ToArray());
    }

    /// <summary>
    /// A sorted set-like list in which every item is both key and value, ordered by the given
    /// comparer or by T's default one.
    /// </summary>
    public class SortedList<T> : SortedList<T, T>
    {
        public SortedList() : base()
        { }
        public SortedList(int capacity) : base(capacity)
        { }
        public SortedList(IComparer<T> comparer) : base(comparer)
        { }
        public SortedList(int capacity, IComparer<T> comparer) : base(capacity, comparer)
        { }
        public SortedList(IDictionary<T, T> dictionary) : base(dictionary)
        { }
        public SortedList(IDictionary<T, T> dictionary, IComparer<T> comparer) : base(dictionary, comparer)
        { }
        /// <summary>
        /// Uses the indexer instead of base Add, so adding a duplicate replaces the stored item
        /// instead of throwing.
        /// </summary>
        public void Add(T value)
        {
            this[value] = value;
        }
    }
}
