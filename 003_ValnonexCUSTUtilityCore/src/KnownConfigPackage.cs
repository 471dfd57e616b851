/*
 * Describes a catalogue of configuration packages and turns each entry into the texts needed to
 * ship and register it: a JSON manifest, SQL upsert scripts, a batch deploy section, and a C#
 * initializer line that recreates the entry. The static Defaults getter builds the catalogue once.
 * It resolves the space/comma/semicolon-separated dependency keys of each entry into
 * DependentPackages and ReversePackages, then orders the entries with Comparer. DefaultsSql and
 * the instance generators read DependentPackages, so they expect packages that came through
 * Defaults or had that array set some other way. The catalogue is held in the static _defaults
 * field, which the Defaults setter can replace.
 */
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.ConfigurationProject;
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// One catalogue entry. It is either built from the literal table in Defaults via the private
    /// constructor, or created empty and filled through its public fields.
    /// </summary>
    public class KnownConfigPackage
    {
        public ConfigPackageClassification Classification;
        public Guid ID;
        public string Key;
        public string Package;
        public string Name;
        public string ShortName;
        public string Description;
        /// <summary>
        /// Default vendor text for instances made with the parameterless constructor. The private
        /// constructor always overwrites it, including with null when an entry passes null for
        /// vendor.
        /// </summary>
        public string Vendor = "Valnonex GmbH";
        public bool HasSchema;
        public string SchemaPath;
        public string Documentation;

        /// <summary>
        /// These three flags feed only DefaultsSql. ToJson writes its setup directives as fixed
        /// literals instead of reading them.
        /// </summary>
        public bool MaintenanceMode = false;
        public bool RecycleWebApplication = false;
        public bool RestartM42WindowsServices = true;

        /// <summary>
        /// Raw dependency keys split by the constructor. They are resolved against the catalogue
        /// only inside the Defaults getter, and keys that match no entry are dropped there.
        /// </summary>
        private string[] _dependentKeys;

        /// <summary>
        /// Packages this one requires. The constructor leaves it null, and the Defaults getter
        /// assigns it, possibly as an empty array. ToJson, DefaultsSql and Comparer enumerate it
        /// without a null check.
        /// </summary>
        public KnownConfigPackage[] DependentPackages;

        /// <summary>
        /// False both when Assemblies is null and when the split produced no names, for example
        /// from a null or all-separator dll list.
        /// </summary>
        public bool HasAssemblies { get { return Assemblies != null && Assemblies.Length != 0; } }

        public string[] Assemblies;

        /// <summary>
        /// When not blank, DefaultsSql starts its script with a USE statement for this database.
        /// </summary>
        public static string DatabaseName;
        /// <summary>
        /// Cache behind the Defaults property. Null means the next Defaults read rebuilds the
        /// catalogue from the literal table.
        /// </summary>
        public static KnownConfigPackage[] _defaults;

        /// <summary>
        /// Packages that list this one as a dependency, appended by AddReversePackage while
        /// Defaults resolves dependencies.
        /// </summary>
        private List<KnownConfigPackage> _reversePackages = new List<KnownConfigPackage>();

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the internal list through it.
        /// </summary>
        public KnownConfigPackage[] ReversePackages { get { return _reversePackages.ToArray(); } }
        
        /// <summary>
        /// True only for the two utility classifications. Application, Customer and Obsolete return
        /// false.
        /// </summary>
        public bool IsUtility
        {
            get
            {
                return Classification.In(KnownConfigPackage.ConfigPackageClassification.BasicUtility, KnownConfigPackage.ConfigPackageClassification.Utility);
            }
        }

        /// <summary>
        /// Written as the TypeID column of every row that DefaultsSql inserts.
        /// </summary>
        private static Guid _typeId = new Guid("2A73272F-251B-4656-959B-F234DAF5D636");

        /// <summary>
        /// Catalogue keyed by package Key. The collection initializer in Defaults calls Add once
        /// per literal entry.
        /// </summary>
        public class List : SortedList<string, KnownConfigPackage>
        {
            /// <summary>
            /// Parameters follow the literal table's column order, which is also the order
            /// ToAddStatement emits. Assigning through the indexer means a repeated key replaces
            /// the earlier entry instead of throwing.
            /// </summary>
            internal void Add(string name, string key, string id, bool schema, string package, string description, string dependentKeys, string dlls, string schemaPath = null, ConfigPackageClassification classification = ConfigPackageClassification.Utility, string vendor = "Valnonex GmbH", string shortName = null)
            {
                this[key] = new KnownConfigPackage(id, key, schema, package, name, description, dependentKeys, dlls, schemaPath, classification, vendor, shortName);
            }
        }

        /// <summary>
        /// Declaration order matters, because Comparer sorts by the underlying enum value:
        /// BasicUtility before Utility before Application before Customer before Obsolete.
        /// Description attributes carry display texts for three of the members.
        /// </summary>
        public enum ConfigPackageClassification
        {
            [Description("Basic Utility")]
            BasicUtility,
            [Description("Common Utility")]
            Utility,
            Application,
            [Description("Customer Solution")]
            Customer,
            Obsolete
        }

        /// <summary>
        /// Passes ShortName ahead of Name to Strings.CoalesceW, so ShortName is the preferred
        /// display text.
        /// </summary>
        public override string ToString()
        {
            return Strings.CoalesceW(new[] { ShortName, Name });
        }

        /// <summary>
        /// Leaves every list field null, including Assemblies and DependentPackages, until the
        /// caller fills them.
        /// </summary>
        public KnownConfigPackage() { }

        /// <summary>
        /// Receives one row of the literal table through List.Add. The dependency and assembly
        /// lists arrive as single delimited strings.
        /// </summary>
        private KnownConfigPackage(string id, string key, bool schema, string package, string name, string description, string dependentKeys, string dlls, string schemaPath, ConfigPackageClassification classification = ConfigPackageClassification.Utility, string vendor = "Valnonex GmbH", string shortName = null)
        {
            // Parsing the text id throws for null or malformed GUID text, so a bad table row fails
            // the whole Defaults build.
            ID = new Guid(id);
            Key = key;
            HasSchema = schema;
            Package = package;
            Name = name;
            Vendor = vendor;
            Description = description;
            // A null list becomes an empty string before splitting, so _dependentKeys and
            // Assemblies end up as arrays rather than null. For example,
            // "MPL_Utility_Core,MPL_Utility_Web" yields two keys.
            _dependentKeys = (dependentKeys ?? "").Split(StringSplitOptions.RemoveEmptyEntries, new[] { ' ', ',', ';' });
            Assemblies = (dlls ?? "").Split(StringSplitOptions.RemoveEmptyEntries, new[] { ' ', ',', ';' });
            SchemaPath = schemaPath;
            Classification = classification;
            ShortName = shortName;
        }

        /// <summary>
        /// Called by the Defaults getter on each resolved dependency. Nothing prevents the same
        /// package from being added twice if Defaults resolution runs again on the same objects.
        /// </summary>
        public void AddReversePackage(KnownConfigPackage package)
        {
            _reversePackages.Add(package);
        }

        /// <summary>
        /// The true argument of the Obsolete attribute turns every call to this overload into a
        /// compile error. It remains only to forward to the three-argument version with a fixed
        /// timestamp.
        /// </summary>
        [Obsolete("Please use this method with the lastUpdatedDate parameter.", true)]
        public string ToJson(Version minimalRequiredProductVersion, Version currentVersion)
            => ToJson(minimalRequiredProductVersion, currentVersion, new DateTime(2023, 6, 1, 12, 0, 0));

        public string ToJson(Version minimalRequiredProductVersion, Version currentVersion, DateTime lastUpdatedDate)
        {
            // Each dependency entry gets a fixed vendor text and a minimal version of "1.0.0"
            // rather than the dependency's own values.
            var dependentPackages = DependentPackages.Select(d => new DependentPackageInfo { PackageName = d.Name, Id = d.ID, Vendor = "Valnonex GmbH", MinimalRequiredVersion = "1.0.0" }).ToList();
            // Nulling an empty list lets the Ignore null-handling setting drop the
            // DependentPackages property from the JSON entirely instead of writing an empty array.
            if (dependentPackages.Count < 1) dependentPackages = null;
            var obj = new PackageInfo
            {
                Id = ID,
                Name = Name,
                TechnicalName = Key,
                Vendor = Vendor,
                Description = Description,
                Version = currentVersion.ToString(3),
                LastUpdatedDate = lastUpdatedDate,
                SetupDirectives = new PackageSetupDirectives { MaintenanceMode = false, RestartM42WindowsServices = true, RecycleWebApplication = false, Scripts = null },
                Prerequisites = new PackagePrerequisites { MinimalRequiredProductVersion = minimalRequiredProductVersion.ToString(3), DependentPackages = dependentPackages?.ToArray() },
                MigratedPackage = true
            };
            // Null fields such as a missing Description or a null Scripts value are omitted from
            // the indented output.
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
        }


        /// <summary>
        /// Emits an IF EXISTS … UPDATE … ELSE INSERT block keyed on PackageID.
        /// minimalRequiredProductVersion is not read here.
        /// </summary>
        public string ToSql(Version minimalRequiredProductVersion, Version currentVersion, DateTime lastUpdatedDate)
        {
            // The same id value fills the ID and PackageID columns on insert and serves as the
            // lookup key in both WHERE clauses.
            var id = this.ID.ToSqlOrNull();
            var statement = new PairList<string>
            {
                { "Name", Name.ToSqlOrNull(true) },
                { "Description", Description.ToSqlOrNull(true) },
                { "Version", currentVersion.ToString(3).ToSqlOrNull(true) },
                { "LastUpdatedDate", lastUpdatedDate.ToSqlOrNull() },
                { "Vendor", Vendor.ToSqlOrNull(true) }
            };
            // The UPDATE column list is rendered from the five shared columns before the
            // insert-only columns are added to the statement. Reordering these steps would make
            // the UPDATE overwrite ID, TypeID, InstalledDate and LicensingStatus.
            var strFull = new StringBuilder();
            strFull.AppendLine("IF EXISTS (SELECT [ID] FROM [PDRConfigurationPackageClassBase] WHERE [PackageID]=" + id + ")");
            strFull.AppendLine("BEGIN");
            strFull.AppendLine("  UPDATE [PDRConfigurationPackageClassBase] SET");
            strFull.AppendLine("    " + statement.Select(a => "["+a.First+"]="+a.Second).Join(",\r\n    "));
            strFull.AppendLine("  WHERE [PackageID]=" + id);
            strFull.AppendLine("END");
            strFull.AppendLine("ELSE");
            strFull.AppendLine("BEGIN");
            strFull.AppendLine("  INSERT INTO [PDRConfigurationPackageClassBase]");
            // Each Insert(0, …) goes to the front, so the three calls leave the columns in the
            // order ID, PackageID, TypeID, followed by the five shared ones. InstalledDate and
            // LicensingStatus are then appended at the end.
            statement.Insert(0, "TypeID", "'6be7500a-978f-ea11-3381-005056908d68'");
            statement.Insert(0, "PackageID", id);
            statement.Insert(0, "ID", id);
            statement.Add("InstalledDate", lastUpdatedDate.ToSqlOrNull());
            statement.Add("LicensingStatus", "1");

            // Column names and values both come from the same PairList in the same order, which
            // keeps each value aligned with its column.
            strFull.AppendLine("  ( " + statement.Select(a => "[" + a.First + "]").Join(",\r\n    ") + " )");
            strFull.AppendLine("VALUES");
            strFull.AppendLine("  ( " + statement.Select(a => a.Second).Join(",\r\n    ") + " )");
            strFull.AppendLine("END;");
            return strFull.ToString();
        }

        /// <summary>
        /// Produces a batch-file fragment that stages this package under Deploy\Key_version and
        /// zips it. The fragment relies on the surrounding script to define %basedir% and
        /// %roboOptions%. The version in the folder and zip names comes from
        /// minimalRequiredProductVersion, not from the package's own version.
        /// </summary>
        public string ToDeployAllSection(Version minimalRequiredProductVersion)
        {
            // Each assembly name contributes a .dll and a .pdr file mask for robocopy. For
            // example, ["A","B"] yields "A.dll A.pdr B.dll B.pdr", and no assemblies yields an
            // empty string.
            var roboSource = Assemblies.Select(a => a + ".dll " + a + ".pdr").Join(" ");
            var str = new StringBuilder();
            str.AppendLine("set packageVersion=" + minimalRequiredProductVersion.ToString(3));
            str.AppendLine();

            // %~dps0 expands to the short drive and path of the running batch file, so all paths
            // are relative to where the script lives.
            str.AppendLine("set coreDir=\"%~dps0Deploy\\" + Key + "_%packageVersion%\"");
            // The core folder and its install subfolder are only pre-created for schema packages,
            // because only those get install content copied below.
            if (HasSchema)
            {
                str.AppendLine("if not exist \"%coreDir%\" mkdir \"%coreDir%\"");
                str.AppendLine("if not exist \"%coreDir%\\install\" mkdir \"%coreDir%\\install\"");
            }
            // An empty mask string skips all four assembly targets, so packages without DLLs get
            // no Assemblies tree.
            if (roboSource.Length > 0)
            {
                str.AppendLine("if not exist \"%coreDir%\\Assemblies\\bin\" mkdir \"%coreDir%\\Assemblies\\bin\"");
                str.AppendLine("if not exist \"%coreDir%\\Assemblies\\svc\\bin\" mkdir \"%coreDir%\\Assemblies\\svc\\bin\"");
                str.AppendLine("if not exist \"%coreDir%\\Assemblies\\Web\\bin\" mkdir \"%coreDir%\\Assemblies\\Web\\bin\"");
                str.AppendLine("if not exist \"%coreDir%\\Assemblies\\ServiceRepository\\BinaryComponents\" mkdir \"%coreDir%\\Assemblies\\ServiceRepository\\BinaryComponents\"");

                str.AppendLine();

                //doesn't matter if there's no schema included but an assembly
                str.AppendLine("%basedir%robocopy \"%~dps0Deploy\\Root\\bin\" \"%coreDir%\\Assemblies\\bin\" " + roboSource + " %roboOptions%");
                str.AppendLine("%basedir%robocopy \"%~dps0Deploy\\Root\\bin\" \"%coreDir%\\Assemblies\\svc\\bin\" " + roboSource + " %roboOptions%");
                str.AppendLine("%basedir%robocopy \"%~dps0Deploy\\Root\\bin\" \"%coreDir%\\Assemblies\\Web\\bin\" " + roboSource + " %roboOptions%");
                str.AppendLine("%basedir%robocopy \"%~dps0Deploy\\Root\\bin\" \"%coreDir%\\Assemblies\\ServiceRepository\\BinaryComponents\" " + roboSource + " %roboOptions%");
            }
            str.AppendLine();
            // Copies the schema folder named after Key into install, then copies Key.xml to a file
            // named install plus the source's extension.
            if (HasSchema)
            {
                str.AppendLine("%basedir%robocopy \"%~dps0Deploy\\Root\\Config\\" + Key + "\" \"%coreDir%\\install\" *.* %roboOptions%");
                str.AppendLine("xcopy \"%~dps0Deploy\\Root\\Config\\" + Key + ".xml\" \"%coreDir%\\install.*\" /Y");
            }

            // The manifest is taken from three levels above the script and named after the Package
            // path. It is written into the staging folder as package plus its extension.
            str.AppendLine("xcopy \"%~dps0\\..\\..\\..\\" + Package + ".json\" \"%coreDir%\\package.*\" /Y");
            str.AppendLine();
            // Archives everything staged under the core folder into
            // Deploy\Key_version.ConfPack.zip beside it.
            str.AppendLine("%basedir%pacomp.exe -a -r -p -c1 -o -w -q -f \"%~dps0Deploy\\" + Key + "_%packageVersion%.ConfPack.zip\" \"%coreDir%\\*.*\"");

            return str.ToString();
        }

        /// <summary>
        /// Renders this entry as a C# collection-initializer item whose arguments line up with
        /// List.Add. Pasting the output into the Defaults table reproduces the entry. Optional
        /// trailing arguments are written only when they differ from Add's defaults.
        /// </summary>
        public string ToAddStatement()
        {
            // Dependencies are written back as one comma-joined key string, the form the
            // constructor splits. A missing or empty array is written as the literal null.
            string packages = DependentPackages.IsNullOrEmpty() ? "null" : "\"" + DependentPackages.Select(a => a.Key).Join(",") + "\"";
            string assemblies = (!Assemblies.IsNullOrEmpty() ? "\"" + Assemblies.Join(",") + "\"" : "null");
            // Verbatim string syntax keeps the backslashes in the path unescaped.
            string schemaPath = (string.IsNullOrWhiteSpace(SchemaPath) ? "null" : "@\"" + SchemaPath + "\"");
            // The default vendor, compared case-insensitively, or a blank vendor produces no
            // argument, so Add falls back to its default vendor.
            var vendorExtra = string.IsNullOrWhiteSpace(Vendor) || Vendor.In(StringComparison.OrdinalIgnoreCase, "Valnonex GmbH", "Valnonex GmbH") ? "" : ",\r\n  \"" + Vendor + "\"";
            if (!string.IsNullOrWhiteSpace(ShortName))
            {
                // A short name has to follow a vendor argument. When the vendor was omitted, an
                // explicit null fills that position so the short name lands in the shortName
                // parameter.
                if (string.IsNullOrWhiteSpace(vendorExtra)) vendorExtra = ", null";
                vendorExtra += ", \"" + ShortName + "\"";
            }
            // Classification is always written, so any vendor or short name argument that follows
            // has a preceding positional argument.
            string classification = ",\r\n  ConfigPackageClassification." + Classification.ToString() + vendorExtra;
            // Trims surrounding quotes and spaces and collapses doubled quotes, then doubles every
            // quote for a verbatim literal. For example, A "b" c becomes @"A ""b"" c". A quote at
            // either end is lost by the trim.
            string description = String.IsNullOrWhiteSpace(Description) ? "null" : ("@\"" + Description.Trim('"', ' ').Replace("\"\"", "\"").Replace("\"\"", "\"").Replace("\"", "\"\"") + "\"");
            // Unlike the other optional values, a missing package is emitted together with its
            // leading comma, so the argument positions stay fixed.
            string package = string.IsNullOrWhiteSpace(Package) ? ", null" : ",\r\n  @\"" + Package + "\"";
            // Argument order: name, key, id, schema flag, package, description, dependencies,
            // assemblies, schema path, then the classification tail.
            return "{ \"" + Name + "\",\r\n  \"" + Key + "\", \"" + ID.ToString() + "\", " + (HasSchema ? "true" : "false") + package + ",\r\n  " + description + ", " + packages + ",\r\n  " + assemblies + ",\r\n  " + schemaPath + classification + " }";
        }

        /// <summary>
        /// Lets a package be used directly where a DependentPackageInfo is expected. The required
        /// version is always "1.0.0", and a null package throws on member access.
        /// </summary>
        public static implicit operator DependentPackageInfo(KnownConfigPackage d)
        {
            return new DependentPackageInfo { PackageName = d.Name, Id = d.ID, Vendor = d.Vendor, MinimalRequiredVersion = "1.0.0" };
        }

        /// <summary>
        /// Builds an upsert script for every catalogue package into the customizing package table,
        /// then links the dependency rows. Reading it triggers the Defaults build if none is
        /// cached.
        /// </summary>
        public static string DefaultsSql
        {
            get
            {
                var pairs = new PairList<Guid>();
                var str = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(DatabaseName))
                    str.AppendLine("USE [" + DatabaseName + "];");
                // SortOrder counts from 1 in the order of Defaults, so the sorted catalogue order
                // becomes the stored order.
                var order = 0;
                foreach (var package in Defaults)
                {
                    // The SortedList orders columns alphabetically by name. The column list and
                    // the value list below are both read from it, so they stay paired.
                    var mappings = new SortedList<string, string>
                    {
                        { "Name", package.Name.ToSqlOrNull() },
                        { "Assemblies", package.Assemblies.Join(",").EmptyToNull().ToSqlOrNull() },
                        { "Description", package.Description.ToSqlOrNull() },
                        { "Key", package.Key.ToSqlOrNull() },
                        { "RelativePath", package.Package.ToSqlOrNull() },
                        { "Vendor", package.Vendor.ToSqlOrNull() },
                        { "SortOrder", (++order).ToSqlOrNull() },
                        { "MaintenanceMode", package.MaintenanceMode.ToSqlOrNull() },
                        { "RecycleWebApplication", package.RecycleWebApplication.ToSqlOrNull() },
                        { "RestartM42WindowsServices", package.RestartM42WindowsServices.ToSqlOrNull() },
                        { "Documentation", package.Documentation.ToSqlOrNull() }
                    };
                    // The GUID here is inlined as quoted text directly. The other values go
                    // through ToSqlOrNull.
                    str.AppendLine("IF EXISTS ( SELECT [ID] FROM [MPLCustomizingConfigPackage] WHERE [ID] = '" + package.ID.ToString() + "' )");
                    str.AppendLine("UPDATE [MPLCustomizingConfigPackage] SET ");
                    str.AppendLine(mappings.Select(a => "[" + a.Key + "]=" + a.Value).Join(",\r\n"));
                    str.AppendLine("WHERE [ID] = '" + package.ID.ToString() + "'");

                    str.AppendLine("ELSE");
                    // ID and TypeID are added only after the UPDATE text is emitted, so they
                    // appear only in the INSERT branch. The SortedList places them at their
                    // alphabetical positions in both lists.
                    mappings.Add("ID", package.ID.ToSqlOrNull());
                    mappings.Add("TypeID", _typeId.ToSqlOrNull());
                    str.AppendLine("INSERT INTO [MPLCustomizingConfigPackage]");
                    str.AppendLine("(" + mappings.Select(a => "[" + a.Key + "]").Join(",\r\n") + ")");
                    str.AppendLine("VALUES");
                    str.AppendLine("(" + mappings.Select(a => a.Value).Join(",\r\n") + ");");
                    // Dependency pairs are collected while the package rows are written and
                    // emitted after the loop, so every referenced row exists when the relation
                    // inserts run. This line throws if a package's DependentPackages is null.
                    foreach (var dependentPackage in package.DependentPackages)
                        pairs.Add(package.ID, dependentPackage.ID);
                }
                str.AppendLine();
                foreach (var pair in pairs)
                {
                    // Each pair stores the requiring package in RequiredPackages and the package
                    // it depends on in DerivedPackages. The NOT EXISTS guard makes rerunning the
                    // script leave existing links untouched.
                    str.AppendLine("IF NOT EXISTS (SELECT [ID] FROM [SchemaRelation-MPLCustomizingConfigPackage2MPLCustomizingConfigPackage] WHERE [RequiredPackages]='" + pair.First.ToString() + "' and [DerivedPackages]='" + pair.Second.ToString() + "')");
                    str.AppendLine("INSERT INTO [SchemaRelation-MPLCustomizingConfigPackage2MPLCustomizingConfigPackage] ([ID],[RequiredPackages],[DerivedPackages]) VALUES (NEWID(),'" + pair.First.ToString() + "','" + pair.Second.ToString() + "');");

                }
                return str.ToString();
            }
        }

        /// <summary>
        /// Lazily builds the catalogue from the literal table on first read and reuses it
        /// afterwards. Setting null forces a rebuild with fresh instances on the next read.
        /// </summary>
        public static KnownConfigPackage[] Defaults
        {
            get
            {
                if (_defaults == null)
                {
                    // Each row supplies name, key, id, schema flag, package path, description,
                    // dependency keys, assembly names and optional schema path, classification,
                    // vendor and short name, in List.Add order.
                    var mapping = new KnownConfigPackage.List
                    {
                        { "MPL Utility Core", "MPL_Utility_Core", "26be480d-a949-439b-a542-9130317d7086", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Core\\_core_package", "Shared basic functionality for MPL Applications", null, "Valnonex.CUSTUtility.Core", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Utility_Core", ConfigPackageClassification.BasicUtility, null, "Core" },
                        { "MPL Database-Logging", "MPL_Utility_DbLog", "7300efb6-03b0-4bdd-8c90-11a32897b6e1", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.DbLogging\\_dblog_package", "Basic functionality for MPL logging", "MPL_Utility_Core", "Valnonex.CUSTUtility.DbLogging", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Utility_DbLog", ConfigPackageClassification.BasicUtility, null, "DB-Log" },
                        { "MPL Cascading Deletion", "MPL_Utility_CascDel", "a4359c00-9cf8-4b70-b1c3-f90bf1dc13a8", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Core\\_cascdel_package", "Schema extension for mass deletions", "MPL_Utility_Core", "Valnonex.CUSTCascDel.Core", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Utility_CascDel", ConfigPackageClassification.Utility, null, "CascDel" },
                        { "MPL Legacy UI utility", "MPL_Utility_Web", "403e7011-9b34-4cc5-8bea-33fbc290f86c", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Web\\_legacy_package", null, "MPL_Utility_Core", "Valnonex.CUSTUtility.Web", null },
                        { "MPL Geo-Location", "MPL_Utility_Geo", "4a51d473-6457-4929-892d-056db2d62264", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Core\\_geo_package", null, "MPL_Utility_Core,MPL_Utility_Web", "Valnonex.CUSTUtility.GeoLocWeb", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Utility_Geo" },
                        { "MPL Platform Convenience", "MPL_Platform_Convenience", "469691b6-b546-4ce7-977a-0b62bdc141ec", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Core\\_convenience_package", null, "MPL_Utility_Core", null, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Platform_Convenience" },
                        { "MPL Transport Operations", "MPL_Transport_Operations", "d8fb2fce-9b1a-409d-a6c3-db4ffc607f57", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Transfer\\_transfer_package", "Functionality for MPL SchemaTransfer", "MPL_Utility_Core", "Valnonex.CUSTUtility.Transfer,Valnonex.CUSTUtility.TransferServices", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Transport_Operations" },
                        { "MPL Utility BarcodeLib", "MPL_Utility_BarcodeLib", "c1ed097e-564d-478c-af85-85a658883d2d", false, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.BarcodeLib\\_barcode_package", "Basic functionality for Barcode exports", "MPL_Utility_Core", "Valnonex.CUSTUtility.BarcodeLib" },
                        { "MPL Utility Classification", "MPL_Utility_Classification", "16010efa-10ea-4270-9ebf-141dce53ac6d", true, null, "Components to define ownership of Customizations", null, null },
                        { "MPL Utility Controllers", "MPL_Utility_WM", "1c207aaa-c935-4a5f-bc0f-20a3661496e8", false, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.WM\\_utilwm_package", "Webservices and Operations", "MPL_Utility_Core", "Valnonex.CUSTUtility.WM" },
                        { "MPL Utility WinForms", "MPL_Utility_WinForms", "9e19c9ef-6ff7-424e-afcb-c1b074cf50e4", false, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.WinForms\\_winforms_package", "Shared functionality for WinForms applications", "MPL_Utility_Core", "Valnonex.CUSTUtility.WinForms" },
                        { "MPL View-based DD for SchemaScripts", "MPL_SchemaScripts_View", "88367e7c-f514-4882-aeb5-f7ba08bd585a", true, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Core\\_scriptsview_package", null, null, null, "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_SchemaScripts_View" },
                        { "MPL Barcode labels generation", "Valnonex.MPL.BarcodeLabel", "8c241179-47e1-46e0-ae60-ae19e2c84521", false, "Common Solutions\\WebUI\\BarcodeLabels\\package", "Valnonex Barcode Label", "MPL_Utility_BarcodeLib,MPL_Utility_Core", null, null, ConfigPackageClassification.Application },
                        { "MPL BPMN Workflow Integration", "Valnonex.CUST.BpmnWorkflowIntegration", "82f1e6a0-2a5d-4c39-90b6-71a61b82f3ed", false, "Common Solutions\\Wizards\\RegisterNewBpmnWorkflowUUX\\package", "Valnonex.CUST.BpmnWorkflowIntegration", null, null, null, ConfigPackageClassification.Application },
                        { "MPL Check Certificate Workflow-Activity", "Valnonex.MPL.CheckCertificateWorkflowActivity", "a3159946-6074-46cb-a2dc-45ffab08f955", true, "Common Solutions\\Workflows\\CheckCertificateActivity\\package", "Checks a certificate by its name", null, "Valnonex.MPL.CheckCertificateActivity.Services,Valnonex.MPL.CheckCertificateActivity.WM", "Common Solutions\\Workflows\\CheckCertificateActivity\\Valnonex.MPL.CheckCertificateActivity.Schema\\Config\\Install", ConfigPackageClassification.Application },
                        { "MPL Database-Logging Viewer+Archiver", "MPL_Utility_DbLogVA", "1319e475-5738-460d-a7b8-1fbd997e229f", true, "Common Solutions\\Utility\\Valnonex.CUSTDbLogging\\Valnonex.CUSTUtility.DbLoggingViewer\\_dblog_va_package", "UI functionality for MPL logging", "MPL_Utility_Core,MPL_Utility_DbLog,MPL_Utility_WinForms", "Valnonex.CUSTUtility.DbLoggingViewer,Valnonex.CUSTUtility.DbLoggingArchiver", null, ConfigPackageClassification.Application },
                        { "MPL Extended Copy", "Valnonex.MPL.ExtendedCopy", "f939614e-4977-4a21-9115-e8e37bdc5545", false, "Common Solutions\\Actions\\CopyObjects_UUX\\package", "Define actions to create copies of an object where specific attributes get preconfigured values.", null, null, null, ConfigPackageClassification.Application },
                        { "MPL Extended Email Robot", "Valnonex.MPL.EmailRobotExtended", "f5584f38-be56-4da0-aeff-fa17bed8e4d4", false, "Common Solutions\\Engines\\MailRobotExtUUX\\package", "Create new users upon incoming e-mails from unknown addresses and assign them to the newly created ticket.", null, null, null, ConfigPackageClassification.Application },
                        { "MPL Journal Extended", "Valnonex.MPL.JournalExtended", "9c3dae2d-7ad2-4678-81d2-53b09424832d", true, "Common Solutions\\Actions\\JournalExtended\\package", "Hashtag and additional filtering functionality for the journal", null, "Valnonex.MPL.JournalExtended.Services,Valnonex.MPL.JournalExtended.UUX", "Common Solutions\\Actions\\JournalExtended\\Valnonex.MPL.JournalExtended.Schema\\Config\\Install", ConfigPackageClassification.Application },
                        { "MPL navigable Schema documentation", "MPL_Utility_SchemaDoc", "2b714fb5-4b79-4740-9f91-74dd49c382d3", true, null, null, "MPL_Utility_Core", "Valnonex.SchemaDoc.WebUI", "Common Solutions\\Utility\\Valnonex.CUSTUtility\\Valnonex.CUSTUtility.Schema\\Config\\MPL_Utility_SchemaDoc", ConfigPackageClassification.Application },
                        { "MPL SchemaViewer", "SchemaViewer", "def5e021-89ad-434a-a7e6-4572f47e0db1", true, "Tools\\SchemaViewer\\Valnonex.SchemaViewer\\SchemaViewer\\_schemaviewer_package", "Multi-purpose tool for administrators", "MPL_Utility_Core,MPL_Utility_CascDel,MPL_Utility_Geo,MPL_Utility_WinForms,MPL_Utility_DbLog,MPL_Utility_DbLogVA", "Valnonex.CUSTUtility.ModelScript,Valnonex.CUSTUtility.SgiWin,Valnonex.Localisator,Valnonex.Localisator.Forms,Valnonex.MultiUpload,Valnonex.MultiUpload.Forms,Valnonex.PortalThemes,Valnonex.SchemaDoc.WebUI,Microsoft.ColorCode,SchemaViewer", "Tools\\SchemaViewer\\Valnonex.SchemaViewer\\Valnonex.SchemaViewer.Schema\\Config\\SchemaViewer", ConfigPackageClassification.Application },
                        { "MPL Send Email with Journal", "Valnonex.MPL.SendEmailWithJournal", "8c241179-47e1-46e0-ae60-ae19e2c94100", false, "Common Solutions\\Actions\\SendEmailUUX\\package", "Valnonex_Action_SendEmailWithJournalUUX", null, null, null, ConfigPackageClassification.Application },
                        { "MPL Solution-Manager synchronization", "MPL_SolMan", "6511688d-0e3f-46f2-b96f-4b7a0311c49b", true, null, "Connector to the SAP SolMan", "MPL_Utility_Core", null, null, ConfigPackageClassification.Application },
                        { "MPL Ticket Translator", "Valnonex.MPL.Translator", "8c241179-47e1-46e0-ae60-ae19e2c94129", true, "Common Solutions\\Actions\\TranslatorUUX\\package", "Translation functionality for displayable objects", null, "Valnonex.MPL.Translator.BizLayer,Valnonex.MPL.Translator.WebServices", "Common Solutions\\Actions\\TranslatorUUX\\Valnonex.MPL.Translator.Schema\\Config\\Install", ConfigPackageClassification.Application },
                        { "MPL TRIX", "MPL_TRIX", "537c7c65-c796-423a-946e-36be267be1ad", true, "Tools\\SchemaViewer\\Valnonex.SchemaViewer\\SchemaViewer\\_mpl_trix_package", "Convenience extensions", "MPL_Utility_Core", null, "Tools\\SchemaViewer\\Valnonex.SchemaViewer\\Valnonex.SchemaViewer.Schema\\Config\\MPL_TRIX", ConfigPackageClassification.Application },
                        { "MPL Workflow Activities Cloud", "MPL_Workflow_Activities_Cloud", "c02594ac-e57b-41f1-bfbd-0846271ebfc8", false, "Tools\\WorkflowActivityCloud\\Valnonex.WorkflowActivityCloud\\package", "Collection of Workflow-Activities", "MPL_Utility_Core,MPL_Transport_Operations", null, null, ConfigPackageClassification.Application },
                        { "Dr.Zallanex SolMan", "Dr_Zallanex_UG", "e3d213f0-49f4-4144-870f-68ad167be686", true, null, "Connector to the SAP SolMan", "MPL_Utility_Core,MPL_SolMan", null, null, ConfigPackageClassification.Customer },
                        { "RaldeRa SolMan Integration", "RaldeRa", "eee36e0d-4787-4df1-9f82-904e71f34190", true, null, "Connector to the SAP SolMan", "MPL_Utility_Core,MPL_SolMan", null, null, ConfigPackageClassification.Customer },
                        { "LORNETIX Saat SolMan", "LORNETIX", "56b1886f-e167-4b87-9278-99ec5de02545", true, null, "Connector to the SAP SolMan", "MPL_Utility_Core,MPL_SolMan", null, null, ConfigPackageClassification.Customer },
                        { "BRIVOVO SolMan", "BRIVOVO_Powertrain", "db436d4f-3a3b-4832-aeea-94095a037a89", true, null, "Connector to the SAP SolMan", "MPL_Utility_Core,MPL_SolMan", null, null, ConfigPackageClassification.Customer },
                        { "Valnonex Internal Service-Store", "Valnonex.MPL.ISS", "c84cb505-6234-43e9-a6cb-82b7e9992ec3", false, "Customer solutions\\Valnonex\\M42MPL-CUSTISS\\package", "ISS customizations from Marketplace Team", "MPL_Utility_Core", null, null, ConfigPackageClassification.Customer },
                        { "MPL TaskTimeTracker WebService", "Valnonex.TaskTimeTracker.WebService", "8a4df2e2-075d-4cf9-b322-368a814e212a", false, null, "Task-Time-Tracker (T3) Webservice" , null, null, null, ConfigPackageClassification.Application },
                    };
                    // now register dependencies
                    foreach (var package in mapping.Values)
                    {
                        // A new list per package means resolution replaces, rather than extends,
                        // any earlier DependentPackages value.
                        var dependentPackages = new List<KnownConfigPackage>();
                        if (package._dependentKeys != null)
                        {
                            // Keys are looked up in the finished map, so a dependency may appear
                            // anywhere in the table. An unknown key is ignored without error.
                            foreach (var key in package._dependentKeys)
                                if (mapping.TryGetValue(key, out KnownConfigPackage dependent))
                                {
                                    dependentPackages.Add(dependent);
                                    // Records the inverse link, so the required package can list
                                    // what depends on it through ReversePackages.
                                    dependent.AddReversePackage(package);
                                }
                        }
                        package.DependentPackages = dependentPackages.ToArray();
                    }
                    // Sorting needs DependentPackages on every entry, which is why it runs only
                    // after the resolution loop has finished.
                    var sorted = mapping.Values.Sorted(Comparer.Singleton);
                    _defaults = sorted.ToArray();
                }
                return _defaults;
            }

            // Replacing the catalogue bypasses dependency resolution, so assigned packages must
            // already have DependentPackages set for DefaultsSql and Comparer to work.
            set
            {
                _defaults = value;
            }
        }

        /// <summary>
        /// Orders packages by classification, then puts a direct dependency ahead of the package
        /// that needs it, then orders by name.
        /// </summary>
        public class Comparer : IComparer<KnownConfigPackage>
        {
            public int Compare(KnownConfigPackage x, KnownConfigPackage y)
            {
                // Classification wins over dependencies, so a package is never placed after a
                // dependency of a higher enum value because of that dependency.
                var i = x.Classification.CompareTo(y.Classification);
                if (i != 0) return i;
                // x comes first when y lists x directly. For example, Compare(Core, DbLog) returns
                // -1 because DbLog names MPL_Utility_Core. Only direct links are checked, not
                // chains through other packages.
                if (x.ID.In(y.DependentPackages.Select(n => n.ID))) return -1;
                if (y.ID.In(x.DependentPackages.Select(n => n.ID))) return 1;
                // Falls back to a case-insensitive ordinal comparison of Name for unrelated
                // packages of the same classification.
                return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Shared instance used by the Defaults sort. The comparer holds no state, so one
            /// instance serves every caller.
            /// </summary>
            public static Comparer Singleton = new Comparer();
        }
    }
}
