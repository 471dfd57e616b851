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
CREATE VIEW IF NOT EXISTS [Schema-MetaInfo] AS SELECT Target, Name AS Owner, [Key] AS Name, Value FROM SchemaMetaInfo;

-- 003 Valnonex.CUSTUtility.Core: global configuration, file table, product versions, custom settings.
-- global configuration: the one object (type SPSGlobalConfigurationType) with its settings class and the key/value class
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('a3f0c2d1-0003-4000-8000-000000000301', 'SPSGlobalConfigurationClassBase', 'Global Configuration', 1);
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('a3f0c2d1-0003-4000-8000-000000000302', 'PDRDwpConfigurationClass', 'Configuration Values', 0);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('383bfa4a-188d-4f5e-aa71-f01ad7191354', 'SPSGlobalConfigurationType', 'Global Configuration', 'a3f0c2d1-0003-4000-8000-000000000301');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('383bfa4a-188d-4f5e-aa71-f01ad7191354', 'a3f0c2d1-0003-4000-8000-000000000302');
INSERT OR IGNORE INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'PDRDwpConfigurationClass', 'Multiple', 'True');
CREATE TABLE IF NOT EXISTS SPSGlobalConfigurationType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS SPSGlobalConfigurationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, CompanyName NVARCHAR(200));
CREATE TABLE IF NOT EXISTS PDRDwpConfigurationClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, [Key] NVARCHAR(200), [Value] NVARCHAR(4000));
INSERT INTO SPSGlobalConfigurationType (ID) VALUES ('cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1');
INSERT INTO SPSGlobalConfigurationClassBase (ID, [Expression-ObjectID], CompanyName) VALUES ('a3f0c2d1-0003-4000-8000-000000000311', 'cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1', 'Example Ltd');
INSERT INTO PDRDwpConfigurationClass (ID, [Expression-ObjectID], [Key], [Value]) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000001', 'cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1', 'CUST.Host-Text', 'hello'),
 ('a3f0c2d1-0003-4000-8000-000000000002', 'cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1', 'talnerex.SPS.History-databaseConnectString', 'Data Source=127.0.0.1;Initial Catalog=History;Integrated Security=True');
-- the Yes/No pickup
CREATE TABLE IF NOT EXISTS SPSGeneralPickupYesNo (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(100));
INSERT INTO SPSGeneralPickupYesNo (ID, Value, DisplayString) VALUES ('a3f0c2d1-0003-4000-8000-000000000401', 0, 'no'), ('a3f0c2d1-0003-4000-8000-000000000402', 1, 'yes');
-- platform file table: the storage service's rows of the files attached to objects
CREATE TABLE IF NOT EXISTS DWPFileInfo (ID UNIQUEIDENTIFIER PRIMARY KEY, Name NVARCHAR(400), BindAttribute NVARCHAR(200), Comment NVARCHAR(4000), FileId UNIQUEIDENTIFIER, ObjectId UNIQUEIDENTIFIER, ObjectTypeId UNIQUEIDENTIFIER, Size BIGINT, Storage UNIQUEIDENTIFIER, Thumbnail NVARCHAR(4000), TypeID UNIQUEIDENTIFIER, UniqueFileId UNIQUEIDENTIFIER, UpdatedBy NVARCHAR(200), UpdatedOn DATETIME, Uploaded BIT);
-- the installed product version
CREATE TABLE IF NOT EXISTS PLBAProductVersionClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, VersionNumber NVARCHAR(50), MajorVersion INT, ServicePack INT, Patch INT, BuildNumber INT, InstallationDate DATETIME);
INSERT INTO PLBAProductVersionClassBase (ID, [Expression-ObjectID], VersionNumber, MajorVersion, ServicePack, Patch, BuildNumber, InstallationDate) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000102', 'a3f0c2d1-0003-4000-8000-000000000102', '12.2.0.4200', 12, 2, 0, 4200, '2025-02-01 10:00:00');
-- custom settings: type MPLProjectSettingsType (main class MPLProjectSettings = the namespace, values in MPLProjectSettingsCustomValue)
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType, DisplayExpression) VALUES ('a3f0c2d1-0003-4000-8000-000000000201', 'MPLProjectSettings', 'Project Settings', 1, 'Namespace');
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('a3f0c2d1-0003-4000-8000-000000000202', 'MPLProjectSettingsCustomValue', 'Custom Value', 12);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('dc19c606-419c-4cc7-8986-fff9b592e3fe', 'MPLProjectSettingsType', 'Project Settings', 'a3f0c2d1-0003-4000-8000-000000000201');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('dc19c606-419c-4cc7-8986-fff9b592e3fe', 'a3f0c2d1-0003-4000-8000-000000000202');
CREATE TABLE IF NOT EXISTS MPLProjectSettingsType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS MPLProjectSettings (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Namespace NVARCHAR(200), UsedInTypeMPLProjectSettingsType UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS MPLProjectSettingsCustomValue (ID UNIQUEIDENTIFIER PRIMARY KEY DEFAULT (NEWID()), [Expression-ObjectID] UNIQUEIDENTIFIER, [Key] NVARCHAR(200), Value NVARCHAR(4000), DisplayValue NVARCHAR(4000), DataType INT, MaxLength INT, Nullable BIT, SortOrder INT, UsedInTypeMPLProjectSettingsType UNIQUEIDENTIFIER);
-- a value added with only its namespace object (UsedInType...) belongs to that object
CREATE TRIGGER IF NOT EXISTS MPLProjectSettingsCustomValueOwner AFTER INSERT ON MPLProjectSettingsCustomValue WHEN NEW.[Expression-ObjectID] IS NULL
 BEGIN UPDATE MPLProjectSettingsCustomValue SET [Expression-ObjectID] = NEW.UsedInTypeMPLProjectSettingsType WHERE ID = NEW.ID; END;
INSERT INTO MPLProjectSettingsType (ID) VALUES ('a3f0c2d1-0003-4000-8000-000000000210');
INSERT INTO MPLProjectSettings (ID, [Expression-ObjectID], Namespace, UsedInTypeMPLProjectSettingsType) VALUES ('a3f0c2d1-0003-4000-8000-000000000211', 'a3f0c2d1-0003-4000-8000-000000000210', 'CUST.Demo', 'a3f0c2d1-0003-4000-8000-000000000210');
INSERT INTO MPLProjectSettingsCustomValue (ID, [Expression-ObjectID], [Key], Value, DataType, MaxLength, Nullable, SortOrder, UsedInTypeMPLProjectSettingsType) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000221', 'a3f0c2d1-0003-4000-8000-000000000210', 'Greeting', 'hello', 0, 100, 1, 10, 'a3f0c2d1-0003-4000-8000-000000000210'),
 ('a3f0c2d1-0003-4000-8000-000000000222', 'a3f0c2d1-0003-4000-8000-000000000210', 'Retries', '3', 2, -1, 0, 20, 'a3f0c2d1-0003-4000-8000-000000000210'),
 ('a3f0c2d1-0003-4000-8000-000000000223', 'a3f0c2d1-0003-4000-8000-000000000210', 'Enabled', 'True', 9, -1, 0, 30, 'a3f0c2d1-0003-4000-8000-000000000210'),
 ('a3f0c2d1-0003-4000-8000-000000000224', 'a3f0c2d1-0003-4000-8000-000000000210', 'Retries', '5', 2, -1, 0, 40, 'a3f0c2d1-0003-4000-8000-000000000210'),
 ('a3f0c2d1-0003-4000-8000-000000000225', 'a3f0c2d1-0003-4000-8000-000000000210', 'Secret', '', 20, -1, 1, 50, 'a3f0c2d1-0003-4000-8000-000000000210');
-- tickets: the ticket-like types, incident I1 (number I-1001) and ticket T1 (number T-2001)
INSERT INTO SchemaObjectType (ID, Name) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000501', 'SPSActivityTypeBase'), ('a3f0c2d1-0003-4000-8000-000000000502', 'SPSActivityTypeIncident'),
 ('a3f0c2d1-0003-4000-8000-000000000503', 'SPSActivityTypeTicket'), ('a3f0c2d1-0003-4000-8000-000000000504', 'SPSActivityTypeServiceRequest'),
 ('a3f0c2d1-0003-4000-8000-000000000505', 'SPSActivityTypeGroupTicket'), ('a3f0c2d1-0003-4000-8000-000000000506', 'SVMChangeRequestType'),
 ('a3f0c2d1-0003-4000-8000-000000000507', 'SVMChangeApprovalType'), ('a3f0c2d1-0003-4000-8000-000000000508', 'SPSActivityTypeWorkflowTask'),
 ('a3f0c2d1-0003-4000-8000-000000000509', 'SVCApprovalTaskType'), ('a3f0c2d1-0003-4000-8000-000000000510', 'SVMKBArticleType');
CREATE TABLE SPSActivityClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, TicketNumber NVARCHAR(50));
CREATE TABLE SPSCommonClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, TypeID UNIQUEIDENTIFIER);
CREATE TABLE SPSActivityTypeIncident (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE SPSActivityTypeTicket (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO SPSActivityTypeIncident (ID) VALUES ('a3f0c2d1-0003-4000-8000-000000000601');
INSERT INTO SPSActivityTypeTicket (ID) VALUES ('a3f0c2d1-0003-4000-8000-000000000602');
INSERT INTO SPSActivityClassBase (ID, [Expression-ObjectID], TicketNumber) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000611', 'a3f0c2d1-0003-4000-8000-000000000601', 'I-1001'),
 ('a3f0c2d1-0003-4000-8000-000000000612', 'a3f0c2d1-0003-4000-8000-000000000602', 'T-2001');
INSERT INTO SPSCommonClassBase (ID, [Expression-ObjectID], TypeID) VALUES
 ('a3f0c2d1-0003-4000-8000-000000000621', 'a3f0c2d1-0003-4000-8000-000000000601', 'a3f0c2d1-0003-4000-8000-000000000502'),
 ('a3f0c2d1-0003-4000-8000-000000000622', 'a3f0c2d1-0003-4000-8000-000000000602', 'a3f0c2d1-0003-4000-8000-000000000503');
-- form publishing: a dialog page (type SPSObjectDialogTabType) with its publishing XML (gzip of <Form Name="Contact"><Field Name="Phone" /></Form>) and a custom string
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('a3f0c2d1-0003-4000-8000-000000000701', 'SPSContentClassObjectDialogTab', 'Dialog Page', 1);
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName, ClassType) VALUES ('a3f0c2d1-0003-4000-8000-000000000702', 'SPSCustomStringsClass', 'Custom Strings', 12);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('835dbf3e-4d03-49c1-87cb-bbdaa0dcfebe', 'SPSObjectDialogTabType', 'Dialog Page', 'a3f0c2d1-0003-4000-8000-000000000701');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('835dbf3e-4d03-49c1-87cb-bbdaa0dcfebe', 'a3f0c2d1-0003-4000-8000-000000000702');
CREATE TABLE IF NOT EXISTS SPSObjectDialogTabType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS SPSContentClassObjectDialogTab (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), FormXml BLOB, ObjectsType INT, IsPublished BIT, PublishingDate DATETIME, PublishingUser UNIQUEIDENTIFIER, ContentUserControl NVARCHAR(400));
CREATE TABLE IF NOT EXISTS SPSCustomStringsClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Culture NVARCHAR(20), Value NVARCHAR(4000));
INSERT INTO SPSObjectDialogTabType (ID) VALUES ('a3f0c2d1-0003-4000-8000-000000000710');
INSERT INTO SPSContentClassObjectDialogTab (ID, [Expression-ObjectID], Name, FormXml, ObjectsType, IsPublished, ContentUserControl) VALUES ('a3f0c2d1-0003-4000-8000-000000000711', 'a3f0c2d1-0003-4000-8000-000000000710', 'Contact',
 X'1F8B08000000000002FFB371CB2FCA55F04BCC4DB55572CECF2B494C2E51B2B371CB4CCD49818A0664E4E7A52A29E8DBD9E883D4DA0100C3D7484432000000', 0, 0, '/SPS/Forms/Contact.ascx');
INSERT INTO SPSCustomStringsClass (ID, [Expression-ObjectID], Name, Culture, Value) VALUES ('a3f0c2d1-0003-4000-8000-000000000721', 'a3f0c2d1-0003-4000-8000-000000000710', 'Phone', 'en', 'Phone number');
