-- Seed of the part 007 tests (the platform schema tables, then the 007 rows).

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

-- 007 Valnonex.Pandora.BizLogic (tests): audiences of navigation items, the location and org unit trees,
-- workspaces with roles, users and assets counted by the licence manager.
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES
 ('07000000-0000-4000-8c00-000000000001', 'PDRNavigationItemClassBase', 0), ('07000000-0000-4000-8c00-000000000002', 'PDRAudienceClass', 0),
 ('07000000-0000-4000-8c00-000000000003', 'ESMWorkspaceClassBase', 0), ('07000000-0000-4000-8c00-000000000004', 'SPSSecurityClassRole', 0),
 ('07000000-0000-4000-8c00-000000000005', 'SPSLocationClassBase', 0), ('07000000-0000-4000-8c00-000000000006', 'SPSOrgUnitClassBase', 0),
 ('07000000-0000-4000-8c00-000000000007', 'SPSCommonClassBase', 0), ('07000000-0000-4000-8c00-000000000008', 'SPSUserClassBase', 0),
 ('07000000-0000-4000-8c00-000000000009', 'SPSAssetClassBase', 0);
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES
 ('07000000-0000-4000-8e00-000000000001', 'PDRNavigationItemType', '07000000-0000-4000-8c00-000000000001'),
 ('07000000-0000-4000-8e00-000000000002', 'ESMWorkspaceType', '07000000-0000-4000-8c00-000000000003');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES
 ('07000000-0000-4000-8e00-000000000001', '07000000-0000-4000-8c00-000000000001'), ('07000000-0000-4000-8e00-000000000001', '07000000-0000-4000-8c00-000000000002'),
 ('07000000-0000-4000-8e00-000000000002', '07000000-0000-4000-8c00-000000000003');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID, RelationTable, RelationTargetColumn) VALUES
 ('07000000-0000-4000-8a00-000000000001', '07000000-0000-4000-8c00-000000000003', 'Roles', 0, '07000000-0000-4000-8c00-000000000004', 'ESMWorkspaceRoles', 'Role');

CREATE TABLE PDRNavigationItemClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Title NVARCHAR(200), Description NVARCHAR(4000),
 Parent UNIQUEIDENTIFIER, Application UNIQUEIDENTIFIER, Widget UNIQUEIDENTIFIER, Structure UNIQUEIDENTIFIER, ImplementationType NVARCHAR(10), Url NVARCHAR(400), Position INT,
 VisibilityCondition NVARCHAR(4000), Owner UNIQUEIDENTIFIER, Icon NVARCHAR(200));
INSERT INTO PDRNavigationItemClassBase (ID, [Expression-ObjectID], Name, Title) VALUES ('07000000-0000-4000-8f01-000000000001', '07000000-0000-4000-8f00-000000000001', 'Tickets', 'Tickets'),
 ('07000000-0000-4000-8f01-000000000002', '07000000-0000-4000-8f00-000000000002', 'Reports', 'Reports');
INSERT INTO PDRNavigationItemType (ID) VALUES ('07000000-0000-4000-8f00-000000000001'), ('07000000-0000-4000-8f00-000000000002');
CREATE TABLE PDRAudienceClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Unrestricted BIT, Configured BIT, ConsiderRelated BIT,
 StrictAdminControl BIT, Users NVARCHAR(4000), Roles NVARCHAR(4000), Locations NVARCHAR(4000), OrgUnits NVARCHAR(4000), InheritedFrom NVARCHAR(4000));

-- locations: Berlin (L2) in Germany (L1); org units: Sales (O2) in Headquarters (O1)
CREATE TABLE SPSLocationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Parent UNIQUEIDENTIFIER);
INSERT INTO SPSLocationClassBase VALUES ('07000000-0000-4000-8f11-000000000001', '07000000-0000-4000-8f10-000000000001', 'Germany', NULL),
 ('07000000-0000-4000-8f11-000000000002', '07000000-0000-4000-8f10-000000000002', 'Berlin', '07000000-0000-4000-8f10-000000000001');
CREATE TABLE SPSOrgUnitClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Parent UNIQUEIDENTIFIER);
INSERT INTO SPSOrgUnitClassBase VALUES ('07000000-0000-4000-8f13-000000000001', '07000000-0000-4000-8f12-000000000001', 'Headquarters', NULL),
 ('07000000-0000-4000-8f13-000000000002', '07000000-0000-4000-8f12-000000000002', 'Sales', '07000000-0000-4000-8f12-000000000001');

-- roles R1 (Agents) and R2 (Managers); workspace WS1 (public, roles R1) and WS2 (deactivated)
CREATE TABLE SPSSecurityClassRole (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200));
INSERT INTO SPSSecurityClassRole VALUES ('07000000-0000-4000-8f21-000000000001', '07000000-0000-4000-8f20-000000000001', 'Agents'),
 ('07000000-0000-4000-8f21-000000000002', '07000000-0000-4000-8f20-000000000002', 'Managers');
CREATE TABLE ESMWorkspaceClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Title NVARCHAR(200), Visibility INT, Activated BIT);
INSERT INTO ESMWorkspaceClassBase VALUES ('07000000-0000-4000-8f31-000000000001', '07000000-0000-4000-8f30-000000000001', 'Service desk', 1, 1),
 ('07000000-0000-4000-8f31-000000000002', '07000000-0000-4000-8f30-000000000002', 'Old desk', 0, 0);
CREATE TABLE ESMWorkspaceRoles (Roles UNIQUEIDENTIFIER, Role UNIQUEIDENTIFIER);
INSERT INTO ESMWorkspaceRoles VALUES ('07000000-0000-4000-8f31-000000000001', '07000000-0000-4000-8f21-000000000001');

-- the counted objects of the licence manager: two active users, one inactive user (state 2024), one asset in use
CREATE TABLE SPSCommonClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, State INT, TypeID UNIQUEIDENTIFIER, UsedInType UNIQUEIDENTIFIER);
CREATE TABLE SPSUserClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, LastName NVARCHAR(200));
CREATE TABLE SPSAssetClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200));
INSERT INTO SPSUserClassBase VALUES ('07000000-0000-4000-8f41-000000000001', '07000000-0000-4000-8f40-000000000001', 'Doe'),
 ('07000000-0000-4000-8f41-000000000002', '07000000-0000-4000-8f40-000000000002', 'Roe'), ('07000000-0000-4000-8f41-000000000003', '07000000-0000-4000-8f40-000000000003', 'Gone');
INSERT INTO SPSAssetClassBase VALUES ('07000000-0000-4000-8f51-000000000001', '07000000-0000-4000-8f50-000000000001', 'Laptop');
INSERT INTO SPSCommonClassBase (ID, [Expression-ObjectID], State) VALUES ('07000000-0000-4000-8f42-000000000001', '07000000-0000-4000-8f40-000000000001', 2023),
 ('07000000-0000-4000-8f42-000000000002', '07000000-0000-4000-8f40-000000000002', 2023), ('07000000-0000-4000-8f42-000000000003', '07000000-0000-4000-8f40-000000000003', 2024),
 ('07000000-0000-4000-8f52-000000000001', '07000000-0000-4000-8f50-000000000001', 700);

-- the navigation items show their title; change sessions of the solution builder
INSERT INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'PDRNavigationItemClassBase', 'DisplayExpression', 'Title');
CREATE TABLE PDRSolutionBuilderChangeSession (UserId UNIQUEIDENTIFIER PRIMARY KEY, Data NVARCHAR(100000));

-- navigation items keep their controller in PDRControllerClass; the description may hold HTML
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-8c00-00000000000a', 'PDRControllerClass', 0);
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('07000000-0000-4000-8e00-000000000001', '07000000-0000-4000-8c00-00000000000a');
CREATE TABLE PDRControllerClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Controller NVARCHAR(200), ControllerAs NVARCHAR(200), ControllerUrl NVARCHAR(400));
INSERT INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Attribute', 'PDRNavigationItemClassBase.Description', 'ContainsHtml', 'True');

-- stored background operations (AsyncOperationRepository) and their changed states
CREATE TABLE IF NOT EXISTS AsyncOperation (ID UNIQUEIDENTIFIER PRIMARY KEY, Name NVARCHAR(200), StatusDetails NVARCHAR(1000),
  CancellationUrl NVARCHAR(500), InitiatedBy UNIQUEIDENTIFIER, AllowedRoles NVARCHAR(1000), Progress INT, StartTime DATETIME, FinishTime DATETIME);
CREATE TABLE IF NOT EXISTS AsyncOperationState (OperationID UNIQUEIDENTIFIER PRIMARY KEY, Status INT, ChangedBy UNIQUEIDENTIFIER);
INSERT INTO AsyncOperation (ID, Name, StatusDetails, InitiatedBy, AllowedRoles, Progress, StartTime, FinishTime) VALUES
 ('07000000-0000-4000-8f70-000000000001', 'Shared import', 'running', '07000000-0000-4000-8f40-000000000002', '07000000-0000-4000-8f21-000000000002', 10, '2020-01-01 00:00:00', NULL),
 ('07000000-0000-4000-8f70-000000000002', 'Old import', 'done', '07000000-0000-4000-8f40-000000000002', NULL, 100, '2020-01-01 00:00:00', '2020-01-01 01:00:00');

-- user directories (DirectoryRepository)
CREATE TABLE PDRDirectory (ID UNIQUEIDENTIFIER PRIMARY KEY, ServiceID UNIQUEIDENTIFIER, Name NVARCHAR(200), DirectoryType INT, TenantId NVARCHAR(100), ScopeId UNIQUEIDENTIFIER,
  Nt4DomainName NVARCHAR(100), DomainController NVARCHAR(200), BackupDomainController NVARCHAR(200), LoginEnabled BIT, EntityId NVARCHAR(400), IdentityProviderUrl NVARCHAR(400),
  Certificate NVARCHAR(4000), Created DATETIME);
CREATE TABLE PDRDirectoryImport (ID UNIQUEIDENTIFIER PRIMARY KEY, GenericConfigurationID UNIQUEIDENTIFIER, ServiceID UNIQUEIDENTIFIER, TenantId NVARCHAR(100),
  ServiceConnectionID UNIQUEIDENTIFIER, EnableImport BIT, ImportUsers BIT, ImportGroups BIT, UserFilter NVARCHAR(1000), GroupFilter NVARCHAR(1000));

-- role security settings (RoleSecurityGateway): roles as objects of SPSSecurityTypeRole with their type rules
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-8c00-00000000000b', 'PLSCTypeRule', 0);
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES ('07000000-0000-4000-8e00-000000000003', 'SPSSecurityTypeRole', '07000000-0000-4000-8c00-000000000004');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('07000000-0000-4000-8e00-000000000003', '07000000-0000-4000-8c00-000000000004'),
 ('07000000-0000-4000-8e00-000000000003', '07000000-0000-4000-8c00-00000000000b');
CREATE TABLE PLSCTypeRule (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, TypeID UNIQUEIDENTIFIER, ReadAccess INT, WriteAccess INT, CreateAccess INT, DeleteAccess INT);
INSERT INTO PLSCTypeRule VALUES ('07000000-0000-4000-8f22-000000000001', '07000000-0000-4000-8f20-000000000001', '07000000-0000-4000-8e00-000000000002', 2, 1, 0, 0);

-- 007 configuration projects: the exportable structure type PDRContentStructureType, configuration project P1 with
-- the update of structure S1 (build 40) and the creation of S2 (build 20, owned by user U1), designer D1 (fragment ID = object ID) recording into P1, D2 recording nothing, and configuration
-- packages whose required licences the package licence manager evaluates
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES
 ('07000000-0000-4000-8c07-000000000001', 'PDRContentStructureClassBase', 0), ('07000000-0000-4000-8c07-000000000002', 'PDRConfigurationProjectClassBase', 0),
 ('07000000-0000-4000-8c07-000000000003', 'PDRConfigurationProjectClassChange', 0), ('07000000-0000-4000-8c07-000000000004', 'PDRConfigurationProjectClassFile', 0),
 ('07000000-0000-4000-8c07-000000000005', 'PDRConfigurationPackageClassBase', 0);
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES
 ('07000000-0000-4000-8e07-000000000001', 'PDRContentStructureType', '07000000-0000-4000-8c07-000000000001'),
 ('07000000-0000-4000-8e07-000000000002', 'PDRConfigurationProjectType', '07000000-0000-4000-8c07-000000000002'),
 ('07000000-0000-4000-8e07-000000000003', 'PDRConfigurationPackageType', '07000000-0000-4000-8c07-000000000005');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES
 ('07000000-0000-4000-8e07-000000000001', '07000000-0000-4000-8c07-000000000001'), ('07000000-0000-4000-8e07-000000000002', '07000000-0000-4000-8c07-000000000002'),
 ('07000000-0000-4000-8e07-000000000002', '07000000-0000-4000-8c07-000000000003'), ('07000000-0000-4000-8e07-000000000002', '07000000-0000-4000-8c07-000000000004'),
 ('07000000-0000-4000-8e07-000000000003', '07000000-0000-4000-8c07-000000000005');
INSERT INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Type', 'PDRContentStructureType', 'ProtectionLevel', '1'), ('Class', 'PDRContentStructureClassBase', 'DisplayExpression', 'Name');
CREATE TABLE IF NOT EXISTS PDRContentStructureClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Owner UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS PDRConfigurationProjectClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), TechnicalName NVARCHAR(200),
 Description NVARCHAR(4000), Owner UNIQUEIDENTIFIER, CreatedDate DATETIME, LastUpdateDate DATETIME, ExternalReferenceResolution NVARCHAR(100000),
 MajorCurrentVersion INT, MinorCurrentVersion INT, MajorReleaseVersion INT, MinorReleaseVersion INT, UUXWorkspaces NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS PDRConfigurationProjectClassChange (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, ArtifactType INT, Descriptor NVARCHAR(100000),
 SchemaName NVARCHAR(200), ObjectId UNIQUEIDENTIFIER, ObjectIds NVARCHAR(4000), ObjectName NVARCHAR(400), Operation INT, Date DATETIME, ChangedBy UNIQUEIDENTIFIER,
 MajorPackageVersion INT, MinorPackageVersion INT, SchemaScriptBuild INT, SchemaScriptMajor INT, SchemaScriptMinor INT, SchemaScriptName NVARCHAR(200),
 SchemaScriptType NVARCHAR(50), FullExport BIT, AlwaysFullImport BIT);
CREATE TABLE IF NOT EXISTS PDRConfigurationProjectClassFile (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, FileFolder INT, FilePath NVARCHAR(400), IsDeleted BIT);
CREATE TABLE IF NOT EXISTS PDRConfigurationPackageClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), RequiredLicenses NVARCHAR(400), LicensingStatus INT);
ALTER TABLE SPSUserClassBase ADD COLUMN ActiveConfigurationProject UNIQUEIDENTIFIER;
INSERT INTO PDRContentStructureType (ID) VALUES ('07000000-0000-4000-c700-000000000010'), ('07000000-0000-4000-c700-000000000011');
INSERT INTO PDRContentStructureClassBase (ID, [Expression-ObjectID], Name, Owner) VALUES ('07000000-0000-4000-c700-000000000010', '07000000-0000-4000-c700-000000000010', 'Portal', NULL),
 ('07000000-0000-4000-c700-000000000011', '07000000-0000-4000-c700-000000000011', 'Intranet', '07000000-0000-4000-8f40-000000000001');
INSERT INTO PDRConfigurationProjectType (ID) VALUES ('07000000-0000-4000-c700-000000000001');
INSERT INTO PDRConfigurationProjectClassBase (ID, [Expression-ObjectID], Name, TechnicalName, MajorCurrentVersion, MinorCurrentVersion) VALUES
 ('07000000-0000-4000-c700-000000000001', '07000000-0000-4000-c700-000000000001', 'Portal package', 'PortalPackage', 1, 2);
INSERT INTO PDRConfigurationProjectClassChange (ID, [Expression-ObjectID], ArtifactType, SchemaName, ObjectId, ObjectIds, Operation, Date, MajorPackageVersion, MinorPackageVersion, SchemaScriptBuild, Descriptor) VALUES
 ('07000000-0000-4000-c702-000000000001', '07000000-0000-4000-c700-000000000001', 3, 'PDRContentStructureType', '07000000-0000-4000-c700-000000000010', '07000000-0000-4000-c700-000000000010', 1, '2024-01-01 00:00:00', 1, 2, 40,
  '[{"Type":1,"Id":"07000000-0000-4000-8a07-000000000001","Data":"Name","Operation":1}]'),
 ('07000000-0000-4000-c702-000000000002', '07000000-0000-4000-c700-000000000001', 3, 'PDRContentStructureType', '07000000-0000-4000-c700-000000000011', '07000000-0000-4000-c700-000000000011', 2, '2024-01-02 00:00:00', 1, 2, 20, NULL);
INSERT INTO SPSUserClassBase (ID, [Expression-ObjectID], LastName, ActiveConfigurationProject) VALUES
 ('07000000-0000-4000-c700-000000000021', '07000000-0000-4000-c700-000000000021', 'Designer', '07000000-0000-4000-c700-000000000001'),
 ('07000000-0000-4000-c700-000000000022', '07000000-0000-4000-c700-000000000022', 'Tester', NULL);
INSERT INTO PDRConfigurationPackageClassBase (ID, [Expression-ObjectID], Name, RequiredLicenses, LicensingStatus) VALUES
 ('07000000-0000-4000-c703-000000000001', '07000000-0000-4000-c704-000000000001', 'Licensed add-on', 'A&B|C', 1),
 ('07000000-0000-4000-c703-000000000002', '07000000-0000-4000-c704-000000000002', 'Free add-on', '', 0);

-- 007 localization: localization strings (global G1 "Save" named by the view of template T1, G2/G3 with frontend keys,
-- L1 of T1) and their translations; widget W1 of T1 opened in application A1 by navigation item N1; the translated
-- texts of navigation items (system data), of articles (white-listed generic data), of class display names and of a
-- pickup; the localization settings (assets black-listed) and the export's language columns (De shown, Fr hidden).
CREATE TABLE IF NOT EXISTS PDRLocalizationStringClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Value NVARCHAR(4000), FrontendKey NVARCHAR(200));
CREATE TABLE IF NOT EXISTS [PDRLocalizationStringClass-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Value NVARCHAR(4000));
INSERT INTO PDRLocalizationStringClass (ID, [Expression-ObjectID], Value, FrontendKey) VALUES
 ('07000000-0000-4000-1a05-000000000001', NULL, 'Save', NULL), ('07000000-0000-4000-1a05-000000000002', NULL, 'Welcome', 'login.title'),
 ('07000000-0000-4000-1a05-000000000003', NULL, 'Cancel', 'login.btn.cancel'), ('07000000-0000-4000-1a05-000000000004', '07000000-0000-4000-1a02-000000000001', 'Ticket', NULL);
INSERT INTO [PDRLocalizationStringClass-CI] (ID, Owner, LCID, Value) VALUES
 ('07000000-0000-4000-1a06-000000000001', '07000000-0000-4000-1a05-000000000001', 7, 'Speichern'),
 ('07000000-0000-4000-1a06-000000000002', '07000000-0000-4000-1a05-000000000002', 7, 'Willkommen'),
 ('07000000-0000-4000-1a06-000000000003', '07000000-0000-4000-1a05-000000000002', 2055, 'Grüezi');
CREATE TABLE IF NOT EXISTS PDRApplicationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Title NVARCHAR(200));
INSERT INTO PDRApplicationClassBase (ID, [Expression-ObjectID], Name) VALUES ('07000000-0000-4000-1a01-000000000001', '07000000-0000-4000-1a00-000000000001', 'Service Desk');
CREATE TABLE IF NOT EXISTS PDRContentWidgetClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Template UNIQUEIDENTIFIER, Tag UNIQUEIDENTIFIER);
INSERT INTO PDRContentWidgetClassBase (ID, [Expression-ObjectID], Template) VALUES ('07000000-0000-4000-1a04-000000000001', '07000000-0000-4000-1a03-000000000001', '07000000-0000-4000-1a02-000000000001');
CREATE TABLE IF NOT EXISTS PDRContentWidgetTemplateViewClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Template UNIQUEIDENTIFIER, Title NVARCHAR(200), Content NVARCHAR(100000));
INSERT INTO PDRContentWidgetTemplateViewClassBase (ID, [Expression-ObjectID], Template, Content) VALUES
 ('07000000-0000-4000-1a07-000000000001', '07000000-0000-4000-1a07-000000000001', '07000000-0000-4000-1a02-000000000001', '{"text":"07000000-0000-4000-1a05-000000000001"}');
UPDATE PDRNavigationItemClassBase SET Application = '07000000-0000-4000-1a00-000000000001', Widget = '07000000-0000-4000-1a03-000000000001' WHERE ID = '07000000-0000-4000-8f01-000000000001';
CREATE TABLE IF NOT EXISTS [PDRNavigationItemClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Title NVARCHAR(200));
INSERT INTO [PDRNavigationItemClassBase-CI] (ID, Owner, LCID, Title) VALUES ('07000000-0000-4000-1a08-000000000001', '07000000-0000-4000-8f01-000000000001', 9, 'Tickets'),
 ('07000000-0000-4000-1a08-000000000002', '07000000-0000-4000-8f01-000000000001', 7, 'Vorgänge');
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-1a0c-000000000001', 'SPSArticleClassBase', 0);
CREATE TABLE IF NOT EXISTS SPSArticleClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Title NVARCHAR(200));
CREATE TABLE IF NOT EXISTS [SPSArticleClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Title NVARCHAR(200));
INSERT INTO SPSArticleClassBase (ID, [Expression-ObjectID], Title) VALUES ('07000000-0000-4000-1a09-000000000001', '07000000-0000-4000-1a09-000000000002', 'Printer');
INSERT INTO [SPSArticleClassBase-CI] (ID, Owner, LCID, Title) VALUES ('07000000-0000-4000-1a0a-000000000001', '07000000-0000-4000-1a09-000000000001', 9, 'Printer'),
 ('07000000-0000-4000-1a0a-000000000002', '07000000-0000-4000-1a09-000000000001', 7, 'Drucker');
CREATE TABLE IF NOT EXISTS [SchemaObjectClass-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, DisplayName NVARCHAR(400));
CREATE TABLE IF NOT EXISTS [SchemaObjectAttribute-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, DisplayName NVARCHAR(400));
CREATE TABLE IF NOT EXISTS [SchemaObjectType-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, DisplayName NVARCHAR(400));
INSERT INTO [SchemaObjectClass-CI] (ID, Owner, LCID, DisplayName) VALUES ('07000000-0000-4000-1a0b-000000000001', '07000000-0000-4000-1a0c-000000000001', 7, 'Artikel');
-- (the enumeration reader takes the text shown from DisplayExpression)
CREATE TABLE IF NOT EXISTS PDRLocalizationStringTypePickup (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(100), DisplayExpression NVARCHAR(100), Hidden BIT);
CREATE TABLE IF NOT EXISTS [PDRLocalizationStringTypePickup-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, DisplayString NVARCHAR(100));
INSERT INTO PDRLocalizationStringTypePickup (ID, Value, DisplayString, DisplayExpression) VALUES ('07000000-0000-4000-1a0d-000000000001', 0, 'Localization string', 'Localization string'),
 ('07000000-0000-4000-1a0d-000000000002', 1, 'Class display name', 'Class display name'), ('07000000-0000-4000-1a0d-000000000003', 7, 'System data', 'System data');
INSERT INTO [PDRLocalizationStringTypePickup-CI] (ID, Owner, LCID, DisplayString) VALUES ('07000000-0000-4000-1a0e-000000000001', '07000000-0000-4000-1a0d-000000000001', 7, 'Lokalisierungstext');
CREATE TABLE IF NOT EXISTS SPSGlobalConfigurationClassLocalization (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, LocalizationBlackList NVARCHAR(4000), LocalizationClassesList NVARCHAR(4000));
INSERT INTO SPSGlobalConfigurationClassLocalization (ID, [Expression-ObjectID], LocalizationBlackList, LocalizationClassesList) VALUES
 ('07000000-0000-4000-1a0f-000000000001', '07000000-0000-4000-1a0f-000000000002', 'SPSAssetClassBase', 'SPSArticleClassBase');
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-1a0c-000000000002', 'PDRDataQueryClassColumn', 0);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) VALUES ('e35932d0-de1f-e511-9282-60d819b5ce8f', 'PDRDataQueryType', NULL);
CREATE TABLE IF NOT EXISTS PDRDataQueryClassColumn (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Expression NVARCHAR(400), DisplayType INT);
INSERT INTO PDRDataQueryClassColumn (ID, [Expression-ObjectID], Expression, DisplayType) VALUES
 ('07000000-0000-4000-1a10-000000000001', 'b2ae1485-6360-cdb3-4806-08d61fcecd2a', 'ValueDe', 0), ('07000000-0000-4000-1a10-000000000002', 'b2ae1485-6360-cdb3-4806-08d61fcecd2a', 'ValueFr', 1);
CREATE TABLE IF NOT EXISTS PDRUserStorage (ID UNIQUEIDENTIFIER PRIMARY KEY, UserId UNIQUEIDENTIFIER, [Key] NVARCHAR(200), Value NVARCHAR(100000));
INSERT INTO PDRUserStorage (ID, UserId, [Key], Value) VALUES ('07000000-0000-4000-1a11-000000000001', '07000000-0000-4000-8f40-000000000001', 'gridPersonalization', '{"ValueDe":{"visible":true}}');

-- 007 web services: the web-service catalogue (ServiceManager, WebServiceRepositorySecurity): web servers
-- (type PLSLWebServerType), WebAPI services (PLSLServiceTypeWebAPI, class PLSLServiceClassBase, whose
-- TimeStamp the triggers raise on every write, as a row version) and their operations
-- (PLSLWebServiceOperationType, class PLSLWebServiceOperation, audience in PDRAudienceClass).
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-8c00-000000000002', 'PDRAudienceClass', 0);
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES
 ('07000000-0000-4000-8c57-000000000001', 'PLSLWebServerClassBase', 0), ('07000000-0000-4000-8c57-000000000002', 'PLSLServiceClassBase', 0),
 ('07000000-0000-4000-8c57-000000000003', 'PLSLWebServiceOperation', 0);
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES
 ('07000000-0000-4000-8e57-000000000001', 'PLSLWebServerType', '07000000-0000-4000-8c57-000000000001'),
 ('07000000-0000-4000-8e57-000000000002', 'PLSLServiceTypeWebAPI', '07000000-0000-4000-8c57-000000000002'),
 ('07000000-0000-4000-8e57-000000000003', 'PLSLWebServiceOperationType', '07000000-0000-4000-8c57-000000000003');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES
 ('07000000-0000-4000-8e57-000000000001', '07000000-0000-4000-8c57-000000000001'), ('07000000-0000-4000-8e57-000000000002', '07000000-0000-4000-8c57-000000000002'),
 ('07000000-0000-4000-8e57-000000000003', '07000000-0000-4000-8c57-000000000003');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) SELECT '07000000-0000-4000-8e57-000000000003', ID FROM SchemaObjectClass WHERE Name = 'PDRAudienceClass';
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID) VALUES
 ('07000000-0000-4000-8a57-000000000001', '07000000-0000-4000-8c57-000000000003', 'Service', 0, '07000000-0000-4000-8c57-000000000002'),
 ('07000000-0000-4000-8a57-000000000002', '07000000-0000-4000-8c57-000000000002', 'WebServer', 0, '07000000-0000-4000-8c57-000000000001');
CREATE TABLE IF NOT EXISTS PDRAudienceClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Unrestricted BIT, Configured BIT, ConsiderRelated BIT,
 StrictAdminControl BIT, Users NVARCHAR(4000), Roles NVARCHAR(4000), Locations NVARCHAR(4000), OrgUnits NVARCHAR(4000), InheritedFrom NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS PLSLWebServerClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Description NVARCHAR(4000),
 ConnectionId UNIQUEIDENTIFIER, BaseUrl NVARCHAR(400), MetaInfoUrl NVARCHAR(400), AllowSynchronization BIT, ProxyBaseUrl NVARCHAR(400), Url NVARCHAR(400));
CREATE TABLE IF NOT EXISTS PLSLServiceClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), ImplementationType NVARCHAR(400),
 ImplementationAssembly NVARCHAR(200), Documentation NVARCHAR(4000), RoutePrefix NVARCHAR(400), WebServer UNIQUEIDENTIFIER, IsPublished BIT, RunOnWorker BIT, SourceType INT,
 TimeStamp INT DEFAULT 0);
CREATE TRIGGER IF NOT EXISTS PLSLServiceClassBaseInserted AFTER INSERT ON PLSLServiceClassBase
BEGIN UPDATE PLSLServiceClassBase SET TimeStamp = (SELECT IFNULL(MAX(TimeStamp), 0) + 1 FROM PLSLServiceClassBase) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER IF NOT EXISTS PLSLServiceClassBaseUpdated AFTER UPDATE ON PLSLServiceClassBase
BEGIN UPDATE PLSLServiceClassBase SET TimeStamp = (SELECT IFNULL(MAX(TimeStamp), 0) + 1 FROM PLSLServiceClassBase) WHERE rowid = NEW.rowid; END;
CREATE TABLE IF NOT EXISTS PLSLWebServiceOperation (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Service UNIQUEIDENTIFIER,
 RouteTemplate NVARCHAR(400), Type NVARCHAR(10), Documentation NVARCHAR(4000), RequestContract NTEXT, ResponseContract NTEXT, SupportedOperation INT, IsPublic BIT,
 IsScripted BIT, Script NTEXT, ReturnType NVARCHAR(200), IsArray BIT, ProxyHttpMethod NVARCHAR(10), ProxyRouteTemplate NVARCHAR(400), ResponsePlainText BIT, Timeout INT);
-- servers: the default web server (this host) and Remote, whose catalogue the local replacement at 127.0.0.1:18917 serves
INSERT INTO PLSLWebServerClassBase (ID, [Expression-ObjectID], Name, AllowSynchronization) VALUES ('a90d7a09-0fa9-e711-a182-f079595b3ec7', '07000000-0000-4000-8f57-000000000100', 'Default web server', 1);
INSERT INTO PLSLWebServerClassBase (ID, [Expression-ObjectID], Name, BaseUrl, MetaInfoUrl, AllowSynchronization) VALUES
 ('07000000-0000-4000-8f57-000000000011', '07000000-0000-4000-8f57-000000000101', 'Remote', 'http://127.0.0.1:18917', 'http://127.0.0.1:18917/api/meta/services', 1);
INSERT INTO PLSLWebServerType (ID) VALUES ('07000000-0000-4000-8f57-000000000100'), ('07000000-0000-4000-8f57-000000000101');
-- services of Remote: Tickets (published) and Archive (not published)
INSERT INTO PLSLServiceClassBase (ID, [Expression-ObjectID], Name, ImplementationType, ImplementationAssembly, Documentation, RoutePrefix, WebServer, IsPublished, RunOnWorker, SourceType) VALUES
 ('07000000-0000-4000-8f57-000000000021', '07000000-0000-4000-8f57-000000000201', 'Tickets', 'Remote.TicketsController', 'Remote.Api', 'Tickets of the service desk', 'api/tickets', '07000000-0000-4000-8f57-000000000011', 1, 0, 1000),
 ('07000000-0000-4000-8f57-000000000022', '07000000-0000-4000-8f57-000000000202', 'Archive', 'Remote.ArchiveController', 'Remote.Api', '', 'api/archive', '07000000-0000-4000-8f57-000000000011', 0, 0, 1000);
INSERT INTO PLSLServiceTypeWebAPI (ID) VALUES ('07000000-0000-4000-8f57-000000000201'), ('07000000-0000-4000-8f57-000000000202');
-- operations of Tickets: GetTicket (GET {id}, query parameter full; open to everyone) and AddTicket (POST, ticket in the body;
-- audience: role Managers); of Archive: Purge (DELETE)
INSERT INTO PLSLWebServiceOperation (ID, [Expression-ObjectID], Name, Service, RouteTemplate, Type, Documentation, SupportedOperation, IsPublic, RequestContract, ResponseContract) VALUES
 ('07000000-0000-4000-8f57-000000000301', '07000000-0000-4000-8f57-000000000301', 'GetTicket', '07000000-0000-4000-8f57-000000000021', '{id}', 'GET', 'Reads one ticket', 1, 1,
  '{"ContractDescriptor":{"Type":"RequestContract"},"UsedTypes":{"RequestContract":{"Descriptor":{"id":{"Type":"GuidType","Required":true},"full":{"Type":"BoolType"}}}}}',
  '{"ContractDescriptor":{"Type":"Remote_Ticket"},"UsedTypes":{"Remote_Ticket":{"Documentation":"A ticket","Descriptor":{"Subject":{"Type":"StringType"},"Priority":{"Type":"Remote_Priority"}}},"Remote_Priority":{"Enum":{"Low":{"Value":"0"},"High":{"Value":"1"}}}}}'),
 ('07000000-0000-4000-8f57-000000000302', '07000000-0000-4000-8f57-000000000302', 'AddTicket', '07000000-0000-4000-8f57-000000000021', '', 'POST', 'Opens a ticket', 4, 1,
  '{"ContractDescriptor":{"Type":"RequestContract"},"UsedTypes":{"RequestContract":{"Descriptor":{"ticket":{"Type":"Remote_Ticket","Source":true}}},"Remote_Ticket":{"Descriptor":{"Subject":{"Type":"StringType"},"Priority":{"Type":"Remote_Priority"}}},"Remote_Priority":{"Enum":{"Low":{"Value":"0"},"High":{"Value":"1"}}}}}',
  '{"ContractDescriptor":{"Type":"GuidType"},"UsedTypes":{}}'),
 ('07000000-0000-4000-8f57-000000000303', '07000000-0000-4000-8f57-000000000303', 'Purge', '07000000-0000-4000-8f57-000000000022', '', 'DELETE', '', 0, 1, NULL, NULL);
INSERT INTO PLSLWebServiceOperationType (ID) VALUES ('07000000-0000-4000-8f57-000000000301'), ('07000000-0000-4000-8f57-000000000302'), ('07000000-0000-4000-8f57-000000000303');
INSERT INTO PDRAudienceClass (ID, [Expression-ObjectID], Unrestricted, Configured, Roles) VALUES
 ('07000000-0000-4000-8f57-000000000401', '07000000-0000-4000-8f57-000000000301', 1, 1, NULL),
 ('07000000-0000-4000-8f57-000000000402', '07000000-0000-4000-8f57-000000000302', 0, 1, '07000000-0000-4000-8f20-000000000002');
-- the data API's Objects service on Remote (GetObject: its code example is a text resource of the module)
INSERT INTO PLSLServiceClassBase (ID, [Expression-ObjectID], Name, ImplementationType, ImplementationAssembly, Documentation, RoutePrefix, WebServer, IsPublished, RunOnWorker, SourceType) VALUES
 ('07000000-0000-4000-8f57-000000000023', '07000000-0000-4000-8f57-000000000203', 'Objects', 'Remote.ObjectsController', 'Remote.Api', 'Objects', 'api/data/objects', '07000000-0000-4000-8f57-000000000011', 1, 0, 1000);
INSERT INTO PLSLServiceTypeWebAPI (ID) VALUES ('07000000-0000-4000-8f57-000000000203');
INSERT INTO PLSLWebServiceOperation (ID, [Expression-ObjectID], Name, Service, RouteTemplate, Type, Documentation, SupportedOperation, IsPublic, RequestContract, ResponseContract) VALUES
 ('07000000-0000-4000-8f57-000000000304', '07000000-0000-4000-8f57-000000000304', 'GetObject', '07000000-0000-4000-8f57-000000000023', '{ciname}/{objectid}', 'GET', 'Reads one object', 1, 1,
  '{"ContractDescriptor":{"Type":"RequestContract"},"UsedTypes":{"RequestContract":{"Descriptor":{"ciname":{"Type":"StringType"},"objectid":{"Type":"GuidType"},"full":{"Type":"BoolType"}}}}}',
  '{"ContractDescriptor":{"Type":"StringType"},"UsedTypes":{}}');
INSERT INTO PLSLWebServiceOperationType (ID) VALUES ('07000000-0000-4000-8f57-000000000304');

-- 007 content widgets: tickets T1 (state 1) and T2 (state 2) of type CWTicketType; dialogs D1 (edit, visible when
-- State = 1) and D2 (create), preview P1 and list L1 of tickets (over data query Q below; each widget's fragments have the widget's
-- object ID, as the delete behaviours name them), all of template TPL (data model, one view V1 whose
-- text boxes, in a column of a row of its rows container, name the ticket's Subject and State and the data source src.Subject), unrestricted audiences of the
-- dialogs, the preview and the view, and the control descriptors the data descriptor builder looks up.
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, ClassType) VALUES
 ('07000000-0000-4000-9a00-000000000001', 'PDRContentWidgetClassBase', 0), ('07000000-0000-4000-9a00-000000000002', 'PDRContentWidgetClassDialog', 0),
 ('07000000-0000-4000-9a00-000000000003', 'PDRContentWidgetClassList', 0), ('07000000-0000-4000-9a00-000000000004', 'PDRContentWidgetTemplateClassBase', 0),
 ('07000000-0000-4000-9a00-000000000005', 'PDRContentWidgetTemplateCustom', 0), ('07000000-0000-4000-9a00-000000000006', 'PDRContentWidgetTemplateViewClassBase', 0),
 ('07000000-0000-4000-9a00-000000000007', 'CWTicketClassBase', 0), ('07000000-0000-4000-9a00-000000000008', 'PDRControlDescriptorClassBase', 0);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) SELECT '07000000-0000-4000-9a01-000000000001', 'PDRContentWidgetTypeDialog', ID FROM SchemaObjectClass WHERE Name = 'PDRContentWidgetClassBase';
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) SELECT '07000000-0000-4000-9a01-000000000002', 'PDRContentWidgetTypeObjectDetails', ID FROM SchemaObjectClass WHERE Name = 'PDRContentWidgetClassBase';
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) SELECT '07000000-0000-4000-9a01-000000000003', 'PDRContentWidgetTypeList', ID FROM SchemaObjectClass WHERE Name = 'PDRContentWidgetClassBase';
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) SELECT '07000000-0000-4000-9a01-000000000004', 'PDRContentWidgetTemplateType', ID FROM SchemaObjectClass WHERE Name = 'PDRContentWidgetTemplateClassBase';
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) SELECT '07000000-0000-4000-9a01-000000000005', 'PDRContentWidgetTemplateViewType', ID FROM SchemaObjectClass WHERE Name = 'PDRContentWidgetTemplateViewClassBase';
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, BaseClass) VALUES ('07000000-0000-4000-9a01-000000000006', 'CWTicketType', '07000000-0000-4000-9a00-000000000007');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) SELECT t.ID, c.ID FROM SchemaObjectType t JOIN SchemaObjectClass c ON
 (t.Name IN ('PDRContentWidgetTypeDialog', 'PDRContentWidgetTypeObjectDetails') AND c.Name IN ('PDRContentWidgetClassBase', 'PDRContentWidgetClassDialog', 'PDRAudienceClass'))
 OR (t.Name = 'PDRContentWidgetTypeList' AND c.Name IN ('PDRContentWidgetClassBase', 'PDRContentWidgetClassList'))
 OR (t.Name = 'PDRContentWidgetTemplateType' AND c.Name IN ('PDRContentWidgetTemplateClassBase', 'PDRContentWidgetTemplateCustom'))
 OR (t.Name = 'PDRContentWidgetTemplateViewType' AND c.Name = 'PDRContentWidgetTemplateViewClassBase') OR (t.Name = 'CWTicketType' AND c.Name = 'CWTicketClassBase');
CREATE TABLE IF NOT EXISTS PDRContentWidgetClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Template UNIQUEIDENTIFIER, Tag UNIQUEIDENTIFIER);
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Description NVARCHAR(4000);
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Title NVARCHAR(200);
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Category UNIQUEIDENTIFIER;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN System BIT;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Enabled BIT;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Applications NVARCHAR(400);
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN VisibleByCondition BIT;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN EnablePersonalization BIT;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN IgnoreWorkspace BIT;
ALTER TABLE PDRContentWidgetClassBase ADD COLUMN Owner UNIQUEIDENTIFIER;
CREATE TABLE IF NOT EXISTS PDRContentWidgetClassDialog (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Entity NVARCHAR(200), VisibilityCondition NVARCHAR(4000),
 Priority INT, Service UNIQUEIDENTIFIER, Purpose INT, ShowOwnership BIT, IconAdd NVARCHAR(200));
CREATE TABLE IF NOT EXISTS PDRContentWidgetClassList (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, DefaultView INT, EntityClass NVARCHAR(200), SchemaTypes NVARCHAR(400),
 FilterExpression NVARCHAR(4000), GridViewEnabled BIT, ListViewEnabled BIT, TileViewEnabled BIT, CalendarViewEnabled BIT, BoardViewEnabled BIT, DataQuery UNIQUEIDENTIFIER,
 RedFilter UNIQUEIDENTIFIER, YellowFilter UNIQUEIDENTIFIER, GreenFilter UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS PDRContentWidgetTemplateClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, NonVisualControls NVARCHAR(100000), DataModelExtensions NVARCHAR(100000));
CREATE TABLE IF NOT EXISTS PDRContentWidgetTemplateCustom (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, NonVisualControlsDiff NVARCHAR(100000),
 DataModelExtentionDiff NVARCHAR(100000), Published BIT, Owner UNIQUEIDENTIFIER, [Order] INT, PartnerCustomization BIT);
CREATE TABLE IF NOT EXISTS PDRContentWidgetTemplateViewClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Template UNIQUEIDENTIFIER, Title NVARCHAR(200), Content NVARCHAR(100000));
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Header NVARCHAR(200);
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Description NVARCHAR(4000);
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Type INT;
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Position INT;
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN [Key] NVARCHAR(200);
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN System BIT;
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Owner UNIQUEIDENTIFIER;
ALTER TABLE PDRContentWidgetTemplateViewClassBase ADD COLUMN Published BIT;
CREATE TABLE IF NOT EXISTS PDRContentWidgetTemplateViewCustomClass (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, [View] UNIQUEIDENTIFIER, Template UNIQUEIDENTIFIER,
 TemplateDiff NVARCHAR(100000), DataModelExtentionDiff NVARCHAR(100000), Published BIT, Owner UNIQUEIDENTIFIER, Position INT, [Order] INT, PartnerCustomization BIT);
CREATE TABLE IF NOT EXISTS PDRControlDescriptorClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Title NVARCHAR(200), Description NVARCHAR(4000),
 Category NVARCHAR(200), Icon NVARCHAR(200), TagName NVARCHAR(200), Position INT, Hidden BIT, NonVisual BIT, Inherits NVARCHAR(400));
CREATE TABLE IF NOT EXISTS PDRControlDescriptorClassProperty (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Title NVARCHAR(200), Category NVARCHAR(200),
 RelatedProperty NVARCHAR(200), Position INT, Required BIT, Hidden BIT, Description NVARCHAR(4000), Editor NVARCHAR(200));
CREATE TABLE IF NOT EXISTS PDRControlDescriptorClassStyle (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), StyleParts NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS CWTicketClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Subject NVARCHAR(200), State INT);
INSERT INTO CWTicketType (ID) VALUES ('07000000-0000-4000-9a06-000000000001'), ('07000000-0000-4000-9a06-000000000002');
INSERT INTO CWTicketClassBase (ID, [Expression-ObjectID], Subject, State) VALUES ('07000000-0000-4000-9a06-000000000001', '07000000-0000-4000-9a06-000000000001', 'Printer broken', 1),
 ('07000000-0000-4000-9a06-000000000002', '07000000-0000-4000-9a06-000000000002', 'VPN down', 2);
INSERT INTO PDRContentWidgetTemplateType (ID) VALUES ('07000000-0000-4000-9a04-000000000001');
INSERT INTO PDRContentWidgetTemplateClassBase (ID, [Expression-ObjectID], DataModelExtensions, NonVisualControls) VALUES ('07000000-0000-4000-9a04-000000000001', '07000000-0000-4000-9a04-000000000001',
 '{"Properties":[],"ExtraProperties":[],"Sources":[]}', '{"Id":"07000000-0000-4000-9a0b-000000000007","Name":"nonvisual","ControlName":"layout-container-nonvisual","Type":1,"Items":[]}');
INSERT INTO PDRContentWidgetTemplateViewType (ID) VALUES ('07000000-0000-4000-9a05-000000000001');
INSERT INTO PDRContentWidgetTemplateViewClassBase (ID, [Expression-ObjectID], Template, Title, Type, Position, System, Published, Content) VALUES
 ('07000000-0000-4000-9a05-000000000001', '07000000-0000-4000-9a05-000000000001', '07000000-0000-4000-9a04-000000000001', 'Ticket', 1, 0, 1, 1,
 '{"Id":"07000000-0000-4000-9a0b-000000000001","Name":"form","ControlName":"rows","Type":1008,"Items":[{"Id":"07000000-0000-4000-9a0b-000000000005","Name":"row","ControlName":"row","Type":1007,"Items":[{"Id":"07000000-0000-4000-9a0b-000000000006","Name":"column","ControlName":"column","Type":1003,"Items":[{"Id":"07000000-0000-4000-9a0b-000000000002","Name":"subject","ControlName":"textbox","Type":1014,"Properties":[{"Name":"value","Value":{"path":"CWTicketType.CWTicketClassBase.Subject"}}]},{"Id":"07000000-0000-4000-9a0b-000000000003","Name":"state","ControlName":"textbox","Type":1014,"Properties":[{"Name":"value","Value":{"path":"CWTicketType.CWTicketClassBase.State"}}]},{"Id":"07000000-0000-4000-9a0b-000000000004","Name":"source","ControlName":"textbox","Type":1014,"Properties":[{"Name":"value","Value":{"path":"src.Subject"}}]}]}]}]}');
INSERT INTO PDRControlDescriptorClassBase (ID, [Expression-ObjectID], Name, Title, Position) VALUES
 ('07000000-0000-4000-9a08-000000000001', '07000000-0000-4000-9a08-000000000001', 'textbox', 'Text box', 1), ('07000000-0000-4000-9a08-000000000002', '07000000-0000-4000-9a08-000000000002', 'rows', 'Rows', 0),
 ('07000000-0000-4000-9a08-000000000003', '07000000-0000-4000-9a08-000000000003', 'row', 'Row', 0), ('07000000-0000-4000-9a08-000000000004', '07000000-0000-4000-9a08-000000000004', 'column', 'Column', 0);
INSERT INTO PDRContentWidgetTypeDialog (ID) VALUES ('07000000-0000-4000-9a02-000000000001'), ('07000000-0000-4000-9a02-000000000002');
INSERT INTO PDRContentWidgetTypeObjectDetails (ID) VALUES ('07000000-0000-4000-9a02-000000000003');
INSERT INTO PDRContentWidgetTypeList (ID) VALUES ('07000000-0000-4000-9a02-000000000004');
INSERT INTO PDRContentWidgetClassBase (ID, [Expression-ObjectID], Name, Template, Enabled, System) VALUES
 ('07000000-0000-4000-9a02-000000000001', '07000000-0000-4000-9a02-000000000001', 'Ticket edit', '07000000-0000-4000-9a04-000000000001', 1, 1),
 ('07000000-0000-4000-9a02-000000000002', '07000000-0000-4000-9a02-000000000002', 'Ticket create', '07000000-0000-4000-9a04-000000000001', 1, 1),
 ('07000000-0000-4000-9a02-000000000003', '07000000-0000-4000-9a02-000000000003', 'Ticket preview', '07000000-0000-4000-9a04-000000000001', 1, 1),
 ('07000000-0000-4000-9a02-000000000004', '07000000-0000-4000-9a02-000000000004', 'Tickets', '07000000-0000-4000-9a04-000000000001', 1, 1);
INSERT INTO PDRContentWidgetClassDialog (ID, [Expression-ObjectID], Entity, VisibilityCondition, Priority, Purpose) VALUES
 ('07000000-0000-4000-9a02-000000000001', '07000000-0000-4000-9a02-000000000001', 'CWTicketType', 'State = 1', 1, 2),
 ('07000000-0000-4000-9a02-000000000002', '07000000-0000-4000-9a02-000000000002', 'CWTicketType', NULL, 2, 1),
 ('07000000-0000-4000-9a02-000000000003', '07000000-0000-4000-9a02-000000000003', 'CWTicketType', NULL, 0, 0);
INSERT INTO PDRContentWidgetClassList (ID, [Expression-ObjectID], DefaultView, SchemaTypes, GridViewEnabled, DataQuery) VALUES
 ('07000000-0000-4000-9a02-000000000004', '07000000-0000-4000-9a02-000000000004', 0, 'CWTicketType', 1, '07000000-0000-4000-9a0a-000000000001');
INSERT INTO PDRAudienceClass (ID, [Expression-ObjectID], Unrestricted, Configured) VALUES ('07000000-0000-4000-9a07-000000000001', '07000000-0000-4000-9a02-000000000001', 1, 1),
 ('07000000-0000-4000-9a07-000000000002', '07000000-0000-4000-9a02-000000000002', 1, 1), ('07000000-0000-4000-9a07-000000000003', '07000000-0000-4000-9a02-000000000003', 1, 1),
 ('07000000-0000-4000-9a07-000000000004', '07000000-0000-4000-9a05-000000000001', 1, 1);
-- the navigation item columns the navigation service reads; N1 and N2 open widgets (implementation type D)
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN Enabled BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN DataQuery UNIQUEIDENTIFIER;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN DefaultFilter UNIQUEIDENTIFIER;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN AvailableInSearch BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN Disabled BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN OpenInNewWindow BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN HideLeftSideNavigation BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN M42UserRequired BIT;
ALTER TABLE PDRNavigationItemClassBase ADD COLUMN Look INT;
UPDATE PDRNavigationItemClassBase SET ImplementationType = 'D' WHERE ID IN ('07000000-0000-4000-8f01-000000000001', '07000000-0000-4000-8f01-000000000002');
-- the data query filters a saved list detaches from other queries (none stored)
CREATE TABLE IF NOT EXISTS PDRDataQueryFilterClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Title NVARCHAR(200), TitleNeutral NVARCHAR(200),
 Description NVARCHAR(4000), ConsiderParentFilters BIT, DataQuery UNIQUEIDENTIFIER, Parent UNIQUEIDENTIFIER, Position INT, QuickFilter BIT, ShowInNavigation BIT, Hidden BIT,
 DatasetView UNIQUEIDENTIFIER, Owner UNIQUEIDENTIFIER, System BIT, NavigationItem UNIQUEIDENTIFIER);
-- the agents (role R1) may read and create tickets, but not edit them
INSERT INTO PLSCTypeRule VALUES ('07000000-0000-4000-9a09-000000000001', '07000000-0000-4000-8f20-000000000001', '07000000-0000-4000-9a01-000000000006', 1, 0, 1, 0);

-- 007 data queries: tickets of type DQTicketType (class DQTicketClassBase: subject, priority, cost, closed flag, owner user);
-- data definition Q1 "Tickets" over them (columns Subject (keyword), Priority, Cost, Closed, Owner), SQL data query Q2
-- "Open tickets" over the open ones; both open to everyone. Data queries are objects of PDRDataQueryType (fragment ID = object ID,
-- as the delete behaviours name them); IsDefault is an integer flag (read as int by the delete behaviour).
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-1d00-000000000001', 'DQTicketClassBase', 0), ('07000000-0000-4000-1d00-000000000002', 'PDRDataQueryClassBase', 0);
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES ('07000000-0000-4000-1d00-000000000003', 'DQTicketType', '07000000-0000-4000-1d00-000000000001');
UPDATE SchemaObjectType SET BaseClass = '07000000-0000-4000-1d00-000000000002' WHERE Name = 'PDRDataQueryType';
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('07000000-0000-4000-1d00-000000000003', '07000000-0000-4000-1d00-000000000001'),
 ('e35932d0-de1f-e511-9282-60d819b5ce8f', '07000000-0000-4000-1d00-000000000002'), ('e35932d0-de1f-e511-9282-60d819b5ce8f', '07000000-0000-4000-1a0c-000000000002'),
 ('e35932d0-de1f-e511-9282-60d819b5ce8f', '07000000-0000-4000-8c00-000000000002');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID) VALUES ('07000000-0000-4000-1d00-000000000004', '07000000-0000-4000-1d00-000000000001', 'Owner', 0, '07000000-0000-4000-8c00-000000000008');
INSERT INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'SPSUserClassBase', 'DisplayExpression', 'LastName'), ('Class', 'PDRDataQueryClassColumn', 'Multiple', 'True');
CREATE TABLE DQTicketClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Subject NVARCHAR(200), Priority INT, Cost DECIMAL(18,2), Closed BIT, Owner UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS DQTicketType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO DQTicketType (ID) VALUES ('07000000-0000-4000-1d10-000000000001'), ('07000000-0000-4000-1d10-000000000002'), ('07000000-0000-4000-1d10-000000000003'), ('07000000-0000-4000-1d10-000000000004');
INSERT INTO DQTicketClassBase VALUES ('07000000-0000-4000-1d11-000000000001', '07000000-0000-4000-1d10-000000000001', 'Printer jam', 1, 10.5, 0, '07000000-0000-4000-8f41-000000000001'),
 ('07000000-0000-4000-1d11-000000000002', '07000000-0000-4000-1d10-000000000002', 'Mail down', 2, 20, 0, '07000000-0000-4000-8f41-000000000002'),
 ('07000000-0000-4000-1d11-000000000003', '07000000-0000-4000-1d10-000000000003', 'New laptop', 2, 700, 1, '07000000-0000-4000-8f41-000000000001'),
 ('07000000-0000-4000-1d11-000000000004', '07000000-0000-4000-1d10-000000000004', 'VPN slow', 3, NULL, 0, NULL);
CREATE TABLE IF NOT EXISTS PDRDataQueryType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS PDRDataQueryClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), SchemaClassName NVARCHAR(200), IsDefault INT,
 Tag UNIQUEIDENTIFIER, AllowCache BIT, CacheInterval INT, CultureSensitive BIT, ImplementationType NVARCHAR(10), Operation UNIQUEIDENTIFIER, PrimaryFilter NVARCHAR(4000), Priority INT,
 SqlQuery NVARCHAR(4000), SubCollection NVARCHAR(200));
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN Name NVARCHAR(200);
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN Title NVARCHAR(200);
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN TitleType INT;
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN Position INT;
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN IsDeleted BIT;
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN IsSystem BIT;
ALTER TABLE PDRDataQueryClassColumn ADD COLUMN IsKeyword BIT;
INSERT INTO PDRDataQueryType (ID) VALUES ('07000000-0000-4000-1d20-000000000001'), ('07000000-0000-4000-1d20-000000000002');
INSERT INTO PDRDataQueryClassBase (ID, [Expression-ObjectID], Name, SchemaClassName, IsDefault, ImplementationType, SqlQuery) VALUES
 ('07000000-0000-4000-1d20-000000000001', '07000000-0000-4000-1d20-000000000001', 'Tickets', 'DQTicketClassBase', 1, 'd', NULL),
 ('07000000-0000-4000-1d20-000000000002', '07000000-0000-4000-1d20-000000000002', 'Open tickets', NULL, 0, 'q', 'SELECT ID, Subject, Priority, Cost FROM DQTicketClassBase WHERE Closed = 0');
INSERT INTO PDRDataQueryClassColumn (ID, [Expression-ObjectID], Name, Expression, Title, TitleType, Position, IsKeyword, DisplayType) VALUES
 ('07000000-0000-4000-1d22-000000000001', '07000000-0000-4000-1d20-000000000001', 'Subject', 'Subject', 'Subject', 0, 10, 1, 0),
 ('07000000-0000-4000-1d22-000000000002', '07000000-0000-4000-1d20-000000000001', 'Priority', 'Priority', 'Priority', 0, 20, 0, 0),
 ('07000000-0000-4000-1d22-000000000003', '07000000-0000-4000-1d20-000000000001', 'Cost', 'Cost', 'Cost', 0, 30, 0, 0),
 ('07000000-0000-4000-1d22-000000000004', '07000000-0000-4000-1d20-000000000001', 'Closed', 'Closed', 'Closed', 0, 40, 0, 0),
 ('07000000-0000-4000-1d22-000000000005', '07000000-0000-4000-1d20-000000000001', 'Owner', 'Owner', 'Owner', 0, 50, 0, 0),
 ('07000000-0000-4000-1d22-000000000006', '07000000-0000-4000-1d20-000000000002', 'Subject', 'Subject', 'Subject', 0, 10, 0, 0),
 ('07000000-0000-4000-1d22-000000000007', '07000000-0000-4000-1d20-000000000002', 'Priority', 'Priority', 'Priority', 0, 20, 0, 0);
-- stored data query filters (objects of PDRDataQueryFilterType; the condition, a filter group as JSON, in PDRDataQueryClassFilter)
CREATE TABLE IF NOT EXISTS PDRDataQueryFilterType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS PDRDataQueryFilterClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Title NVARCHAR(200), TitleNeutral NVARCHAR(200),
 Description NVARCHAR(4000), ConsiderParentFilters BIT, DataQuery UNIQUEIDENTIFIER, Parent UNIQUEIDENTIFIER, Position INT, QuickFilter BIT, ShowInNavigation BIT, Hidden BIT,
 DatasetView UNIQUEIDENTIFIER, Owner UNIQUEIDENTIFIER, System BIT, NavigationItem UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS PDRDataQueryClassFilter (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, QueryFilter NVARCHAR(4000));
INSERT INTO PDRAudienceClass (ID, [Expression-ObjectID], Unrestricted) VALUES ('07000000-0000-4000-1d23-000000000001', '07000000-0000-4000-1d20-000000000001', 1),
 ('07000000-0000-4000-1d23-000000000002', '07000000-0000-4000-1d20-000000000002', 1);
-- (007 configuration projects) a second class of the structure type, with the attributes offered as layout properties;
-- role membership maintenance of the roles (UserRoleBehavoir)
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-8c07-000000000006', 'PDRContentStructureClassStyle', 0);
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('07000000-0000-4000-8e07-000000000001', '07000000-0000-4000-8c07-000000000006');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID) VALUES ('07000000-0000-4000-8a07-000000000004', '07000000-0000-4000-8c07-000000000001', 'Owner', 0, '07000000-0000-4000-8c00-000000000008');
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type) VALUES ('07000000-0000-4000-8a07-000000000001', '07000000-0000-4000-8c07-000000000001', 'Name', 1),
 ('07000000-0000-4000-8a07-000000000002', '07000000-0000-4000-8c07-000000000006', 'Name', 1), ('07000000-0000-4000-8a07-000000000003', '07000000-0000-4000-8c07-000000000006', 'Color', 1);
CREATE TABLE IF NOT EXISTS PDRContentStructureClassStyle (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Color NVARCHAR(50));
ALTER TABLE SPSSecurityClassRole ADD COLUMN MembershipMaintenance INT;
ALTER TABLE SPSSecurityClassRole ADD COLUMN SecurityGroup UNIQUEIDENTIFIER;
-- (007 configuration projects) the folders a project's package files may come from (a pickup)
CREATE TABLE IF NOT EXISTS PDRConfigurationProjectPickupFilesFolders (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(200), DisplayExpression NVARCHAR(200));
INSERT INTO PDRConfigurationProjectPickupFilesFolders (ID, Value, DisplayString, DisplayExpression) VALUES ('07000000-0000-4000-c705-000000000001', 0, 'Bin', 'Bin');

-- 007 content widgets (after the data query tables): data query Q (fragment ID = object ID) over the tickets of the
-- content widgets block, for the user interface generated over it; the display names of the widget and navigation types
INSERT INTO PDRDataQueryType (ID) VALUES ('07000000-0000-4000-9a0a-000000000001');
INSERT INTO PDRDataQueryClassBase (ID, [Expression-ObjectID], Name, SchemaClassName, ImplementationType) VALUES ('07000000-0000-4000-9a0a-000000000001', '07000000-0000-4000-9a0a-000000000001', 'Ticket list', 'CWTicketClassBase', 'd');
-- the relations the delete behaviours of data queries and widgets follow (a list's data query, and from a widget: templates, template
-- views (under the class name the module's queries use), actions, lists that edit with it, filters of a dataset view), and the type of
-- the stored data query filters (the filter, its condition, its audience)
INSERT INTO SchemaObjectClass (ID, Name, ClassType) VALUES ('07000000-0000-4000-7a23-000000000003', 'PDRContentWidgetTemplateView', 0),
 ('07000000-0000-4000-7a23-000000000004', 'PDRDataQueryFilterClassBase', 0), ('07000000-0000-4000-7a23-000000000006', 'PDRDataQueryClassFilter', 0),
 ('07000000-0000-4000-7a23-000000000007', 'PDRActionClassBase', 0);
CREATE VIEW PDRContentWidgetTemplateView AS SELECT * FROM PDRContentWidgetTemplateViewClassBase;
CREATE TABLE PDRActionClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Widget UNIQUEIDENTIFIER);
ALTER TABLE PDRContentWidgetTemplateClassBase ADD COLUMN ContentWidget UNIQUEIDENTIFIER;
ALTER TABLE PDRContentWidgetClassList ADD COLUMN EditWidget UNIQUEIDENTIFIER;
INSERT INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID) VALUES
 ('07000000-0000-4000-7a23-000000000021', '07000000-0000-4000-9a00-000000000003', 'DataQuery', 0, '07000000-0000-4000-1d00-000000000002'),
 ('07000000-0000-4000-7a23-000000000022', '07000000-0000-4000-9a00-000000000004', 'ContentWidget', 0, '07000000-0000-4000-9a00-000000000001'),
 ('07000000-0000-4000-7a23-000000000023', '07000000-0000-4000-7a23-000000000003', 'Template', 0, '07000000-0000-4000-9a00-000000000004'),
 ('07000000-0000-4000-7a23-000000000024', '07000000-0000-4000-7a23-000000000007', 'Widget', 0, '07000000-0000-4000-9a00-000000000001'),
 ('07000000-0000-4000-7a23-000000000025', '07000000-0000-4000-9a00-000000000003', 'EditWidget', 0, '07000000-0000-4000-9a00-000000000001'),
 ('07000000-0000-4000-7a23-000000000026', '07000000-0000-4000-7a23-000000000004', 'DatasetView', 0, '07000000-0000-4000-9a00-000000000001');
INSERT INTO SchemaObjectType (ID, Name, BaseClass) VALUES ('07000000-0000-4000-7a23-000000000005', 'PDRDataQueryFilterType', '07000000-0000-4000-7a23-000000000004');
INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) SELECT '07000000-0000-4000-7a23-000000000005', ID FROM SchemaObjectClass
 WHERE Name IN ('PDRDataQueryFilterClassBase', 'PDRDataQueryClassFilter', 'PDRAudienceClass');
UPDATE SchemaObjectType SET DisplayName = CASE Name WHEN 'PDRContentWidgetTypeList' THEN 'Dataset View' WHEN 'PDRContentWidgetTypeDialog' THEN 'Dialog'
 WHEN 'PDRContentWidgetTypeObjectDetails' THEN 'Preview' ELSE 'Navigation Item' END WHERE Name IN ('PDRContentWidgetTypeList', 'PDRContentWidgetTypeDialog', 'PDRContentWidgetTypeObjectDetails', 'PDRNavigationItemType');
-- dashboard widget instances: I1 of user U2 on page 9a0d-01
CREATE TABLE IF NOT EXISTS PDRWidgetInstanceClass (ID UNIQUEIDENTIFIER PRIMARY KEY, Title NVARCHAR(200), TitleString UNIQUEIDENTIFIER, Priority INT, Hidden BIT, Width INT, Height INT,
 Configuration NVARCHAR(100000), Customization NVARCHAR(100000), Widget UNIQUEIDENTIFIER, Owner UNIQUEIDENTIFIER, NavigationItem UNIQUEIDENTIFIER, Editors NVARCHAR(4000));
INSERT INTO PDRWidgetInstanceClass (ID, Title, Owner, NavigationItem) VALUES ('07000000-0000-4000-9a0e-000000000001', 'Tickets', '07000000-0000-4000-8f40-000000000002', '07000000-0000-4000-9a0d-000000000001');
