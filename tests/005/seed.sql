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
-- organisational units (type SPSOrgUnitType): OU1 is no tenant, OU2 is one
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000001', 'SPSOrgUnitClassBase', 'Organizational Unit', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000001', 'SPSOrgUnitType', 'Organizational Unit', '05000000-0000-4000-8c00-000000000001');
CREATE TABLE SPSOrgUnitClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), IsTenant BIT);
CREATE TABLE SPSOrgUnitType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO SPSOrgUnitType (ID) VALUES ('05000000-0000-4000-8f00-000000000001'), ('05000000-0000-4000-8f00-000000000002');
INSERT INTO SPSOrgUnitClassBase (ID, [Expression-ObjectID], Name, IsTenant) VALUES
 ('05000000-0000-4000-8e00-000000000001', '05000000-0000-4000-8f00-000000000001', 'OU1', 0),
 ('05000000-0000-4000-8e00-000000000002', '05000000-0000-4000-8f00-000000000002', 'OU2', 1);
-- fingerprints (type SPSApplicationType): F1 and F2, not classified
INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('05000000-0000-4000-8c00-000000000002', 'SPSApplicationClassBase', 'Application', 1);
INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('05000000-0000-4000-8d00-000000000002', 'SPSApplicationType', 'Application', '05000000-0000-4000-8c00-000000000002');
CREATE TABLE SPSApplicationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Software UNIQUEIDENTIFIER, IgnoreReason INT);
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
CREATE TABLE SPSCommonClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, OU UNIQUEIDENTIFIER, CostCenter UNIQUEIDENTIFIER, Location UNIQUEIDENTIFIER);
INSERT INTO SPSSoftwareType (ID) VALUES ('05000000-0000-4000-8f00-000000000041');
INSERT INTO SPSSoftwareClassBase (ID, [Expression-ObjectID], Name, Version, ToLicense, LISAutoSync, AutomaticApproval, LISState) VALUES
 ('05000000-0000-4000-8e00-000000000041', '05000000-0000-4000-8f00-000000000041', 'S1', '1.0', 1, 0, 0, 0);
INSERT INTO SPSCommonClassBase (ID, [Expression-ObjectID], OU) VALUES ('05000000-0000-4000-8e00-000000000042', '05000000-0000-4000-8f00-000000000041', '05000000-0000-4000-8f00-000000000002');
