-- platform schema: the data engine's schema tables (see stubs/Platform/Stubs/Data/SqlDb.cs).
-- A class is a table named after it with [ID] (fragment), [Expression-ObjectID] (object) and one column
-- per attribute; a type is a table named after it holding its objects' IDs (made empty when missing).
-- Declare GUID columns UNIQUEIDENTIFIER, flags BIT, integers INT, dates DATETIME.
CREATE TABLE IF NOT EXISTS SchemaObjectType (ID UNIQUEIDENTIFIER PRIMARY KEY, Name NVARCHAR(200) NOT NULL UNIQUE COLLATE NOCASE, DisplayName NVARCHAR(400), BaseClass UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS SchemaObjectClass (ID UNIQUEIDENTIFIER PRIMARY KEY, Name NVARCHAR(200) NOT NULL UNIQUE COLLATE NOCASE, DisplayName NVARCHAR(400), ClassType INT, DisplayExpression NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS SchemaObjectTypeClass (TypeID UNIQUEIDENTIFIER NOT NULL, ClassID UNIQUEIDENTIFIER NOT NULL, PRIMARY KEY (TypeID, ClassID));
CREATE TABLE IF NOT EXISTS SchemaObjectAttribute (ID UNIQUEIDENTIFIER PRIMARY KEY, ClassID UNIQUEIDENTIFIER NOT NULL, Name NVARCHAR(200) NOT NULL COLLATE NOCASE, Type INT, TargetClassID UNIQUEIDENTIFIER, TargetColumn NVARCHAR(200), RelationTable NVARCHAR(400), RelationTargetColumn NVARCHAR(200),
  BelongsToSchemaObjectClass UNIQUEIDENTIFIER AS (ClassID), ValueType INT AS (Type));
CREATE TABLE IF NOT EXISTS SchemaMetaInfo (Target NVARCHAR(10) NOT NULL, Name NVARCHAR(200) NOT NULL COLLATE NOCASE, [Key] NVARCHAR(200) NOT NULL COLLATE NOCASE, Value NVARCHAR(4000), PRIMARY KEY (Target, Name, [Key]));
CREATE VIEW IF NOT EXISTS BasicSchemaObjectType AS SELECT * FROM SchemaObjectType;
CREATE VIEW IF NOT EXISTS BasicSchemaObjectClass AS SELECT * FROM SchemaObjectClass;
-- the names the modules' raw SQL reads the meta information by

-- 005 Valnonex.LicenseManager.BizLogic
-- the background operations the overnight run reports its progress in
CREATE TABLE IF NOT EXISTS AsyncOperation (ID UNIQUEIDENTIFIER PRIMARY KEY, Name NVARCHAR(200), StatusDetails NVARCHAR(1000),
  CancellationUrl NVARCHAR(500), InitiatedBy UNIQUEIDENTIFIER, AllowedRoles NVARCHAR(1000), Progress INT, StartTime DATETIME, FinishTime DATETIME);
CREATE TABLE IF NOT EXISTS AsyncOperationState (OperationID UNIQUEIDENTIFIER PRIMARY KEY, Status INT, ChangedBy UNIQUEIDENTIFIER);
-- organisational units (type SPSOrgUnitType): OU1 is no tenant, OU2 is one, for OU1 (OUFor)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000001', 'SPSOrgUnitClassBase', 'Organizational Unit', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000001', 'SPSOrgUnitType', 'Organizational Unit', '05000000-0000-4000-8c00-000000000001');
CREATE TABLE SPSOrgUnitClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), IsTenant BIT, OUFor UNIQUEIDENTIFIER);
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn) VALUES
 ('05000000-0000-4000-8a00-0000000000a4', '05000000-0000-4000-8c00-000000000001', 'OUFor', '05000000-0000-4000-8c00-000000000001', 'Expression-ObjectID');
CREATE TABLE SPSOrgUnitType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO SPSOrgUnitType (ID) VALUES ('05000000-0000-4000-8f00-000000000001'), ('05000000-0000-4000-8f00-000000000002');
INSERT INTO SPSOrgUnitClassBase (ID, [Expression-ObjectID], Name, IsTenant, OUFor) VALUES
 ('05000000-0000-4000-8e00-000000000001', '05000000-0000-4000-8f00-000000000001', 'OU1', 0, NULL),
 ('05000000-0000-4000-8e00-000000000002', '05000000-0000-4000-8f00-000000000002', 'OU2', 1, '05000000-0000-4000-8f00-000000000001');
-- fingerprints (type SPSApplicationType): F1 and F2, not classified
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000002', 'SPSApplicationClassBase', 'Application', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000002', 'SPSApplicationType', 'Application', '05000000-0000-4000-8c00-000000000002');
CREATE TABLE SPSApplicationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Software UNIQUEIDENTIFIER, IgnoreReason INT,
  ClassifiedUsing UNIQUEIDENTIFIER, GlobalApp UNIQUEIDENTIFIER, ReportAs UNIQUEIDENTIFIER);
CREATE TABLE SPSApplicationType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO SPSApplicationType (ID) VALUES ('05000000-0000-4000-8f00-000000000011'), ('05000000-0000-4000-8f00-000000000012');
INSERT INTO SPSApplicationClassBase (ID, [Expression-ObjectID], Name, Software, IgnoreReason) VALUES
 ('05000000-0000-4000-8e00-000000000011', '05000000-0000-4000-8f00-000000000011', 'F1', NULL, 0),
 ('05000000-0000-4000-8e00-000000000012', '05000000-0000-4000-8f00-000000000012', 'F2', NULL, 0);
-- the catalogue (LIS) update connector configuration C1 (type SPSGenericConnectorConfigurationTypeLisUpdate)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000003', 'SPSLisUpdateConnectorConfigurationClassBase', 'LIS Update Connector Configuration', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000003', 'SPSGenericConnectorConfigurationTypeLisUpdate', 'LIS Update Connector', '05000000-0000-4000-8c00-000000000003');
CREATE TABLE SPSLisUpdateConnectorConfigurationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, OperationId UNIQUEIDENTIFIER);
CREATE TABLE SPSGenericConnectorConfigurationTypeLisUpdate (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO SPSGenericConnectorConfigurationTypeLisUpdate (ID) VALUES ('05000000-0000-4000-8f00-000000000021');
INSERT INTO SPSLisUpdateConnectorConfigurationClassBase (ID, [Expression-ObjectID], OperationId) VALUES ('05000000-0000-4000-8e00-000000000021', '05000000-0000-4000-8f00-000000000021', NULL);
-- the queue of objects whose licence state is recalculated (State 0 queued, 1 running, 2 completed)
CREATE TABLE LCMObjectStateWorkQueue (ID UNIQUEIDENTIFIER PRIMARY KEY, ObjectID UNIQUEIDENTIFIER, State INT);
INSERT INTO LCMObjectStateWorkQueue (ID, ObjectID, State) VALUES
 ('05000000-0000-4000-8b00-000000000001', '05000000-0000-4000-8f00-000000000011', 0),
 ('05000000-0000-4000-8b00-000000000002', '05000000-0000-4000-8f00-000000000012', 0),
 ('05000000-0000-4000-8b00-000000000003', '05000000-0000-4000-8f00-000000000021', 1);
-- global configuration G1 (type SPSGlobalConfigurationType): licence management settings and the network ranges (several rows)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000010', 'SPSGlobalConfigurationClassLicenseManagement', 'License Management', 1),
 ('05000000-0000-4000-8c00-000000000011', 'SPSGlobalConfigurationClassNetworkSettings', 'Network Settings', 0);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000010', 'SPSGlobalConfigurationType', 'Global Configuration', '05000000-0000-4000-8c00-000000000010');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('05000000-0000-4000-8d00-000000000010', '05000000-0000-4000-8c00-000000000011');
INSERT INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'SPSGlobalConfigurationClassNetworkSettings', 'Multiple', 'True');
CREATE TABLE SPSGlobalConfigurationType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE SPSGlobalConfigurationClassLicenseManagement (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, RelevantForSoftwareStatuses NVARCHAR(200),
  UseComplianceReconciliationWorkflow BIT, RemoteUsageNetworkCredentialsUser NVARCHAR(200), RemoteUsageNetworkCredentialsPassword NVARCHAR(400), RemoteUsageAPIToken NVARCHAR(400));
CREATE TABLE SPSGlobalConfigurationClassNetworkSettings (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, StartIPAddress NVARCHAR(50), EndIPAddress NVARCHAR(50), StartIPAddressNum INT, EndIPAddressNum INT);
INSERT INTO SPSGlobalConfigurationType (ID) VALUES ('05000000-0000-4000-8f00-000000000031');
INSERT INTO SPSGlobalConfigurationClassLicenseManagement (ID, [Expression-ObjectID], RelevantForSoftwareStatuses, UseComplianceReconciliationWorkflow) VALUES
 ('05000000-0000-4000-8e00-000000000031', '05000000-0000-4000-8f00-000000000031', '0,5', 0);
-- software S1 (type SPSSoftwareType) of tenant OU2, reported, not synchronised with a catalogue template
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000020', 'SPSSoftwareClassBase', 'Software', 1),
 ('05000000-0000-4000-8c00-000000000021', 'SPSCommonClassBase', 'Common', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000020', 'SPSSoftwareType', 'Software', '05000000-0000-4000-8c00-000000000020');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('05000000-0000-4000-8d00-000000000020', '05000000-0000-4000-8c00-000000000021');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn) VALUES
 ('05000000-0000-4000-8a00-000000000020', '05000000-0000-4000-8c00-000000000021', 'OU', '05000000-0000-4000-8c00-000000000001', 'Expression-ObjectID');
CREATE TABLE SPSSoftwareType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE SPSSoftwareClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Version NVARCHAR(50), LicenseModel UNIQUEIDENTIFIER,
  LicenseProvider UNIQUEIDENTIFIER, GlobalSoftware UNIQUEIDENTIFIER, ToLicense BIT, LISAutoSync BIT, Template UNIQUEIDENTIFIER, AutomaticApproval INT, LISState INT);
CREATE TABLE SPSCommonClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, OU UNIQUEIDENTIFIER, CostCenter UNIQUEIDENTIFIER, Location UNIQUEIDENTIFIER, State INT);
INSERT INTO SPSSoftwareType (ID) VALUES ('05000000-0000-4000-8f00-000000000041');
INSERT INTO SPSSoftwareClassBase (ID, [Expression-ObjectID], Name, Version, ToLicense, LISAutoSync, AutomaticApproval, LISState) VALUES
 ('05000000-0000-4000-8e00-000000000041', '05000000-0000-4000-8f00-000000000041', 'S1', '1.0', 1, 0, 0, 0);
INSERT INTO SPSCommonClassBase (ID, [Expression-ObjectID], OU) VALUES ('05000000-0000-4000-8e00-000000000042', '05000000-0000-4000-8f00-000000000041', '05000000-0000-4000-8f00-000000000002');
-- Oracle instance I1 (installed on computer PC1) with the usage of option O1 (Partitioning): its summary and the
-- analysis note (entries separated by a doubled backslash line break, lines by a backslash line break)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000060', 'ASMOracleInstanceClassBase', 'Oracle Instance', 1),
 ('05000000-0000-4000-8c00-000000000061', 'ASMOracleOptionClassUsage', 'Oracle Option Usage', 0), ('05000000-0000-4000-8c00-000000000062', 'ASMOracleOptionClassBase', 'Oracle Option', 1),
 ('05000000-0000-4000-8c00-000000000063', 'SPSApplicationClassInstance', 'Installation', 0), ('05000000-0000-4000-8c00-000000000064', 'SPSComputerClassBase', 'Computer', 1);
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn) VALUES
 ('05000000-0000-4000-8a00-000000000061', '05000000-0000-4000-8c00-000000000061', 'Option', '05000000-0000-4000-8c00-000000000062', 'Expression-ObjectID'),
 ('05000000-0000-4000-8a00-000000000063', '05000000-0000-4000-8c00-000000000063', 'InstalledOn', '05000000-0000-4000-8c00-000000000064', 'Expression-ObjectID');
CREATE TABLE ASMOracleInstanceClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200));
CREATE TABLE ASMOracleOptionClassUsage (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, [Option] UNIQUEIDENTIFIER, Summary NVARCHAR(400), Note NVARCHAR(4000));
CREATE TABLE ASMOracleOptionClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Abbrv NVARCHAR(50), Name NVARCHAR(200));
CREATE TABLE SPSApplicationClassInstance (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, InstalledOn UNIQUEIDENTIFIER);
CREATE TABLE SPSComputerClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200));
INSERT INTO ASMOracleInstanceClassBase (ID, [Expression-ObjectID], Name) VALUES ('05000000-0000-4000-8e00-000000000061', '05000000-0000-4000-8f00-000000000061', 'I1');
INSERT INTO SPSApplicationClassInstance (ID, [Expression-ObjectID], InstalledOn) VALUES ('05000000-0000-4000-8e00-000000000063', '05000000-0000-4000-8f00-000000000061', '05000000-0000-4000-8f00-000000000064');
INSERT INTO SPSComputerClassBase (ID, [Expression-ObjectID], Name) VALUES ('05000000-0000-4000-8e00-000000000064', '05000000-0000-4000-8f00-000000000064', 'PC1');
INSERT INTO ASMOracleOptionClassBase (ID, [Expression-ObjectID], Abbrv, Name) VALUES ('05000000-0000-4000-8e00-000000000062', '05000000-0000-4000-8f00-000000000062', 'PART', 'Partitioning');
INSERT INTO ASMOracleOptionClassUsage (ID, [Expression-ObjectID], [Option], Summary, Note) VALUES ('05000000-0000-4000-8e00-000000000065', '05000000-0000-4000-8f00-000000000061',
 '05000000-0000-4000-8f00-000000000062', 'Used', 'Table T&nbsp;1\' || char(13, 10) || 'Partitioned\' || char(13, 10) || 'PART: 3 tables PART: 1 index\' || char(13, 10) || '\' || char(13, 10) || 'Index X\' || char(13, 10) || 'Local');
-- C1's connector settings: enabled, run by agent A1 through connector K1 (a catalogue update connector in state 10)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000004', 'SPSGenericConnectorConfigurationClassBase', 'Connector Configuration', 0),
 ('05000000-0000-4000-8c00-000000000005', 'SPSGenericConnectorClassBase', 'Connector', 1);
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('05000000-0000-4000-8d00-000000000003', '05000000-0000-4000-8c00-000000000004');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn) VALUES
 ('05000000-0000-4000-8a00-000000000004', '05000000-0000-4000-8c00-000000000004', 'Connector', '05000000-0000-4000-8c00-000000000005', 'Expression-ObjectID');
CREATE TABLE SPSGenericConnectorConfigurationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Agent UNIQUEIDENTIFIER, Connector UNIQUEIDENTIFIER, Enabled BIT);
CREATE TABLE SPSGenericConnectorClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, ConfigurationCI NVARCHAR(200));
INSERT INTO SPSGenericConnectorConfigurationClassBase (ID, [Expression-ObjectID], Agent, Connector, Enabled) VALUES
 ('05000000-0000-4000-8e00-000000000022', '05000000-0000-4000-8f00-000000000021', '05000000-0000-4000-8f00-000000000023', '05000000-0000-4000-8f00-000000000024', 1);
INSERT INTO SPSGenericConnectorClassBase (ID, [Expression-ObjectID], ConfigurationCI) VALUES ('05000000-0000-4000-8e00-000000000024', '05000000-0000-4000-8f00-000000000024', 'SPSGenericConnectorConfigurationTypeLisUpdate');
INSERT INTO SPSCommonClassBase (ID, [Expression-ObjectID], State) VALUES ('05000000-0000-4000-8e00-000000000025', '05000000-0000-4000-8f00-000000000024', 10);
-- the catalogue (LIS) data: match entries ME1 (standard) and ME2 (premium), F3 (of S1) classified by ME2 (state 10); catalogue
-- items CI1 (standard) and CI2 (premium); software templates P1 (with premium attributes, a suite of P2) and P2 (obsolete);
-- a catalogue publisher and a catalogue licence model; one volume licence agreement
CREATE TABLE LISApplicationMatchEntryType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE LISApplicationMatchEntryClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, StandardSLA BIT, Obsolete BIT);
INSERT INTO LISApplicationMatchEntryType (ID) VALUES ('05000000-0000-4000-8f00-000000000071'), ('05000000-0000-4000-8f00-000000000072');
INSERT INTO LISApplicationMatchEntryClassBase (ID, [Expression-ObjectID], StandardSLA, Obsolete) VALUES
 ('05000000-0000-4000-8e00-000000000071', '05000000-0000-4000-8f00-000000000071', 1, 0), ('05000000-0000-4000-8e00-000000000072', '05000000-0000-4000-8f00-000000000072', 0, 0);
CREATE TABLE SPSApplicationClassState (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, State INT, Reason INT);
INSERT INTO SPSApplicationType (ID) VALUES ('05000000-0000-4000-8f00-000000000013');
INSERT INTO SPSApplicationClassBase (ID, [Expression-ObjectID], Name, Software, IgnoreReason, ClassifiedUsing, ReportAs) VALUES ('05000000-0000-4000-8e00-000000000013',
 '05000000-0000-4000-8f00-000000000013', 'F3', '05000000-0000-4000-8f00-000000000041', 0, '05000000-0000-4000-8e00-000000000072', '05000000-0000-4000-8f00-000000000041');
INSERT INTO SPSApplicationClassState (ID, [Expression-ObjectID], State, Reason) VALUES ('05000000-0000-4000-8e00-000000000014', '05000000-0000-4000-8f00-000000000013', 10, NULL);
CREATE TABLE LISLicenseCatalogItemType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE LISLicenseCatalogItemClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, StandardSLA BIT, Obsolete BIT);
INSERT INTO LISLicenseCatalogItemType (ID) VALUES ('05000000-0000-4000-8f00-000000000073'), ('05000000-0000-4000-8f00-000000000074');
INSERT INTO LISLicenseCatalogItemClassBase (ID, [Expression-ObjectID], StandardSLA, Obsolete) VALUES
 ('05000000-0000-4000-8e00-000000000073', '05000000-0000-4000-8f00-000000000073', 1, 0), ('05000000-0000-4000-8e00-000000000074', '05000000-0000-4000-8f00-000000000074', 0, 0);
CREATE TABLE LISSoftwareProductClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, PID NVARCHAR(50), Obsolete BIT, ReleaseDate DATETIME,
  EndOfSupport DATETIME, Discontinued BIT, ECLASS_ID NVARCHAR(50), ECLASS_Text NVARCHAR(200), UNSPSC_ID NVARCHAR(50), UNSPSC_Text NVARCHAR(200), ECCN NVARCHAR(50), LicenseLibrary NVARCHAR(400));
INSERT INTO LISSoftwareProductClassBase (ID, [Expression-ObjectID], PID, Obsolete, Discontinued, UNSPSC_ID, ECCN) VALUES
 ('05000000-0000-4000-8e00-000000000075', '05000000-0000-4000-8f00-000000000075', 'P1', 0, 0, '43230000', '5D992'), ('05000000-0000-4000-8e00-000000000076', '05000000-0000-4000-8f00-000000000076', 'P2', 1, 0, NULL, NULL);
CREATE TABLE [SchemaRelation-LISSoftwareProductClassBase2LISSoftwareProductClassBase] (ID UNIQUEIDENTIFIER PRIMARY KEY, IncludedIntoSuite UNIQUEIDENTIFIER, SuiteSoftware UNIQUEIDENTIFIER);
CREATE TABLE [SchemaRelation-LISSoftwareProductClassBase2LISSoftwareProductClassBase0] (ID UNIQUEIDENTIFIER PRIMARY KEY, LicensesValidFor UNIQUEIDENTIFIER, LicensesValidFrom UNIQUEIDENTIFIER);
INSERT INTO [SchemaRelation-LISSoftwareProductClassBase2LISSoftwareProductClassBase] (ID, IncludedIntoSuite, SuiteSoftware) VALUES
 ('05000000-0000-4000-8b00-000000000075', '05000000-0000-4000-8e00-000000000076', '05000000-0000-4000-8e00-000000000075');
CREATE TABLE SPSSupplierClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), SourceID NVARCHAR(100), Obsolete BIT);
INSERT INTO SPSSupplierClassBase (ID, [Expression-ObjectID], Name, SourceID, Obsolete) VALUES ('05000000-0000-4000-8e00-000000000077', '05000000-0000-4000-8f00-000000000077', 'Publisher', 'LIS-1', 0);
CREATE TABLE LCMLicenseModelClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), SourceID NVARCHAR(100), Obsolete BIT);
INSERT INTO LCMLicenseModelClassBase (ID, [Expression-ObjectID], Name, SourceID, Obsolete) VALUES ('05000000-0000-4000-8e00-000000000078', '05000000-0000-4000-8f00-000000000078', 'Per device', 'LIS-2', 0);
CREATE TABLE LISVolumeLicenseAgreementClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, SourceID NVARCHAR(100));
INSERT INTO LISVolumeLicenseAgreementClassBase (ID, [Expression-ObjectID], SourceID) VALUES ('05000000-0000-4000-8e00-000000000079', '05000000-0000-4000-8f00-000000000079', 'LIS-3');
-- SaaS applications (type SCIApplicationType): A1 (source "a1"); usages U1 (of "a1") and U2 (of "a2", no such application), both used
-- today; the application class as the usage sync reads it (SCIApplicationClass)
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000093', 'SCIApplicationClassBase', 'SaaS Application', 1),
 ('05000000-0000-4000-8c00-000000000094', 'SCIApplicationUsageClassBase', 'SaaS Application Usage', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000093', 'SCIApplicationType', 'SaaS Application', '05000000-0000-4000-8c00-000000000093'),
 ('05000000-0000-4000-8d00-000000000094', 'SCIApplicationUsageType', 'SaaS Application Usage', '05000000-0000-4000-8c00-000000000094');
CREATE TABLE SCIApplicationType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE SCIApplicationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, SourceID NVARCHAR(100));
CREATE TABLE SCIApplicationUsageType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE SCIApplicationUsageClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, ApplicationID NVARCHAR(100), Application UNIQUEIDENTIFIER, LastUsed DATETIME);
CREATE VIEW SCIApplicationClass AS SELECT * FROM SCIApplicationClassBase;
INSERT INTO SCIApplicationType (ID) VALUES ('05000000-0000-4000-8f00-000000000097');
INSERT INTO SCIApplicationClassBase (ID, [Expression-ObjectID], SourceID) VALUES ('05000000-0000-4000-8e00-000000000097', '05000000-0000-4000-8f00-000000000097', 'a1');
INSERT INTO SCIApplicationUsageType (ID) VALUES ('05000000-0000-4000-8f00-000000000095'), ('05000000-0000-4000-8f00-000000000096');
INSERT INTO SCIApplicationUsageClassBase (ID, [Expression-ObjectID], ApplicationID, LastUsed) VALUES
 ('05000000-0000-4000-8e00-000000000095', '05000000-0000-4000-8f00-000000000095', 'a1', datetime('now')), ('05000000-0000-4000-8e00-000000000096', '05000000-0000-4000-8f00-000000000096', 'a2', datetime('now'));
-- licence pools (type LCMLicensePoolType): LP1 covers OU1 only; LP2 covers OU2, location X1 and the global cost centre. The pool's
-- relations as its record reads them: OUs, Locations, CostCenters (the pool's column of each relation table under the attribute's
-- name) and Licenses (the licences in the pool).
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000081', 'LCMLicensePoolClassBase', 'License Pool', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000081', 'LCMLicensePoolType', 'License Pool', '05000000-0000-4000-8c00-000000000081');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('05000000-0000-4000-8a00-0000000000a5', '05000000-0000-4000-8c00-000000000081', 'OUs', '05000000-0000-4000-8c00-000000000001', 'Expression-ObjectID', 'SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase', 'LicensePools'),
 ('05000000-0000-4000-8a00-0000000000a6', '05000000-0000-4000-8c00-000000000081', 'Locations', NULL, 'Expression-ObjectID', 'SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase', 'LicensePools'),
 ('05000000-0000-4000-8a00-0000000000a7', '05000000-0000-4000-8c00-000000000081', 'CostCenters', NULL, 'Expression-ObjectID', 'SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase', 'LicensePools'),
 ('05000000-0000-4000-8a00-0000000000a8', '05000000-0000-4000-8c00-000000000081', 'Licenses', NULL, 'ID', 'LCMLicensePoolLicenses', 'License');
CREATE TABLE LCMLicensePoolType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE LCMLicensePoolClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200));
CREATE TABLE [SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] (ID UNIQUEIDENTIFIER PRIMARY KEY, UsageOrgUnits UNIQUEIDENTIFIER, LicensePools UNIQUEIDENTIFIER, OUs UNIQUEIDENTIFIER AS (UsageOrgUnits));
CREATE TABLE [SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] (ID UNIQUEIDENTIFIER PRIMARY KEY, UsageLocations UNIQUEIDENTIFIER, LicensePools UNIQUEIDENTIFIER, Locations UNIQUEIDENTIFIER AS (UsageLocations));
CREATE TABLE [SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] (ID UNIQUEIDENTIFIER PRIMARY KEY, UsageCostCenters UNIQUEIDENTIFIER, LicensePools UNIQUEIDENTIFIER, CostCenters UNIQUEIDENTIFIER AS (UsageCostCenters));
CREATE TABLE SPSAssetClassLicense (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, LicensePool UNIQUEIDENTIFIER);
CREATE VIEW LCMLicensePoolLicenses AS SELECT LicensePool AS Licenses, ID AS License FROM SPSAssetClassLicense;
INSERT INTO LCMLicensePoolType (ID) VALUES ('05000000-0000-4000-8f00-000000000081'), ('05000000-0000-4000-8f00-000000000088');
INSERT INTO LCMLicensePoolClassBase (ID, [Expression-ObjectID], Name) VALUES ('05000000-0000-4000-8e00-000000000081', '05000000-0000-4000-8f00-000000000081', 'LP1'),
 ('05000000-0000-4000-8e00-000000000088', '05000000-0000-4000-8f00-000000000088', 'LP2');
INSERT INTO [SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] (ID, UsageOrgUnits, LicensePools) VALUES
 ('05000000-0000-4000-8b00-000000000081', '05000000-0000-4000-8e00-000000000081', '05000000-0000-4000-8f00-000000000001'),
 ('05000000-0000-4000-8b00-000000000088', '05000000-0000-4000-8e00-000000000088', '05000000-0000-4000-8f00-000000000002');
INSERT INTO [SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] (ID, UsageLocations, LicensePools) VALUES ('05000000-0000-4000-8b00-000000000089', '05000000-0000-4000-8e00-000000000088', '05000000-0000-4000-8f00-000000000089');
INSERT INTO [SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] (ID, UsageCostCenters, LicensePools) VALUES ('05000000-0000-4000-8b00-00000000008a', '05000000-0000-4000-8e00-000000000088', '816361e3-13e6-4b44-96a9-fb44c63a8e36');
