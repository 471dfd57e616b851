-- Seed of the part 004 tests (the platform schema tables, then the 004 block of Host/seed.sql).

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

-- 004 Valnonex.DWP.Workflows.BizLogic: the workflow designer's catalogue: action categories, functions (with their
-- category pickup), journal entry templates, workflow steps and triggers with their properties, each with German
-- (LCID 7) translations in the classes' -CI tables; one XAML workflow that was never released.
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES
 ('04000000-0000-4000-8c00-000000000001', 'PLSLComponentCategoryClassBase'), ('04000000-0000-4000-8c00-000000000002', 'DWPWorkflowFunctionClassBase'),
 ('04000000-0000-4000-8c00-000000000003', 'DWPWorkflowActionClassBase'), ('04000000-0000-4000-8c00-000000000004', 'DWPWorkflowActionClassProperty'),
 ('04000000-0000-4000-8c00-000000000005', 'DWPWorkflowFunctionPickupCategory'), ('04000000-0000-4000-8c00-000000000006', 'SPSJournalEntryPickupType'),
 ('04000000-0000-4000-8c00-000000000007', 'PLSLXamlComponentClassBase');
CREATE TABLE IF NOT EXISTS PLSLComponentCategoryClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Description NVARCHAR(4000), Icon NVARCHAR(400), Parent UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS [PLSLComponentCategoryClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Name NVARCHAR(200), Description NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS DWPWorkflowFunctionClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Description NVARCHAR(4000),
  Code NVARCHAR(4000), Category INT, Enabled BIT, Parameters NVARCHAR(4000), ReturnType NVARCHAR(400));
CREATE TABLE IF NOT EXISTS [DWPWorkflowFunctionClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Description NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS DWPWorkflowFunctionPickupCategory (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(200));
CREATE TABLE IF NOT EXISTS SPSJournalEntryPickupType (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(200), HeaderTemplate NVARCHAR(4000), BodyTemplate NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS DWPWorkflowActionClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), TechnicalName NVARCHAR(200),
  Description NVARCHAR(4000), CaptionTemplate NVARCHAR(400), IsTrigger BIT, Category UNIQUEIDENTIFIER, IntegrationContext INT, ImplementationType INT,
  WorkflowActivity UNIQUEIDENTIFIER, XamlWorkflow UNIQUEIDENTIFIER, PowershellScript NTEXT);
CREATE TABLE IF NOT EXISTS [DWPWorkflowActionClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Name NVARCHAR(200), Description NVARCHAR(4000), CaptionTemplate NVARCHAR(400));
CREATE TABLE IF NOT EXISTS DWPWorkflowActionClassProperty (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, TechnicalName NVARCHAR(200), Title NVARCHAR(200),
  EditorTitle NVARCHAR(200), Description NVARCHAR(4000), DataType INT, Editor INT, EditorConfig NVARCHAR(4000), RequiredGroup NVARCHAR(200), Required BIT, Hidden BIT,
  IsOutput BIT, IsCi BIT, IsMultiple BIT, EntityName NVARCHAR(200), TakeCiFromProperty NVARCHAR(200), Position INT);
CREATE TABLE IF NOT EXISTS [DWPWorkflowActionClassProperty-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Title NVARCHAR(200), EditorTitle NVARCHAR(200), Description NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS PLSLXamlComponentClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, CurrentVersion UNIQUEIDENTIFIER, ReleasedVersion UNIQUEIDENTIFIER, IntegrationContext INT, UseWorkflowWorker INT DEFAULT 0);

-- categories C1 (Tickets, German "Tickets (de)") and C2 (Users, no translation)
INSERT INTO PLSLComponentCategoryClassBase (ID, [Expression-ObjectID], Name, Description) VALUES
 ('04000000-0000-4000-8a01-000000000001', '04000000-0000-4000-8a00-000000000001', 'Tickets', 'Ticket steps'),
 ('04000000-0000-4000-8a01-000000000002', '04000000-0000-4000-8a00-000000000002', 'Users', 'User steps');
INSERT INTO [PLSLComponentCategoryClassBase-CI] (ID, Owner, LCID, Name, Description) VALUES
 ('04000000-0000-4000-8a02-000000000001', '04000000-0000-4000-8a01-000000000001', 7, 'Tickets (de)', NULL);
-- function categories 1 Text, 2 Date; functions F1 Upper (enabled, category Text, German description) and F2 AddDays (disabled)
INSERT INTO DWPWorkflowFunctionPickupCategory (ID, Value, DisplayString) VALUES
 ('04000000-0000-4000-8b03-000000000001', 1, 'Text'), ('04000000-0000-4000-8b03-000000000002', 2, 'Date');
INSERT INTO DWPWorkflowFunctionClassBase (ID, [Expression-ObjectID], Name, Description, Code, Category, Enabled, Parameters, ReturnType) VALUES
 ('04000000-0000-4000-8b01-000000000001', '04000000-0000-4000-8b00-000000000001', 'Upper', 'Upper case', 'text.ToUpper()', 1, 1,
  '[{"Name":"text","Type":{"DataType":"String"}}]', '{"DataType":"String"}'),
 ('04000000-0000-4000-8b01-000000000002', '04000000-0000-4000-8b00-000000000002', 'AddDays', 'Adds days', 'date.AddDays(days)', 2, 0,
  '[{"Name":"date","Type":{"DataType":"DateTime"}},{"Name":"days","Type":{"DataType":"Integer"}}]', '{"DataType":"DateTime"}');
INSERT INTO [DWPWorkflowFunctionClassBase-CI] (ID, Owner, LCID, Description) VALUES
 ('04000000-0000-4000-8b02-000000000001', '04000000-0000-4000-8b01-000000000001', 7, 'Grossbuchstaben');
-- journal entry templates: 1 (two placeholders in the header, one in the body), 2 (none)
INSERT INTO SPSJournalEntryPickupType (ID, Value, DisplayString, HeaderTemplate, BodyTemplate) VALUES
 ('04000000-0000-4000-8c03-000000000001', 1, 'Status changed', 'Ticket {TicketNumber} changed by {User}', 'New status: {Status}'),
 ('04000000-0000-4000-8c03-000000000002', 2, 'Note', 'Note', 'No placeholders');
-- trigger T1 OnRecordCreation (integration context 10003) with properties CI (CI picker, required) and Condition;
-- step S1 create_ticket (activity, category C1, caption "{Subject} for {required-group:who}", German name) with
-- properties Subject (text), User and Group (required group "who"), TicketId (output)
INSERT INTO DWPWorkflowActionClassBase (ID, [Expression-ObjectID], Name, TechnicalName, Description, CaptionTemplate, IsTrigger, Category, IntegrationContext, ImplementationType, WorkflowActivity, XamlWorkflow) VALUES
 ('04000000-0000-4000-8d00-000000000001', '04000000-0000-4000-8d00-000000000001', 'Record created', 'OnRecordCreation', 'Starts when a record is created', NULL, 1, NULL, 10003, 0, NULL, NULL),
 ('04000000-0000-4000-8d00-000000000002', '04000000-0000-4000-8d00-000000000002', 'Create ticket', 'create_ticket', 'Creates a ticket', '{Subject} for {required-group:who}', 0,
  '04000000-0000-4000-8a01-000000000001', NULL, 0, NULL, NULL);
INSERT INTO [DWPWorkflowActionClassBase-CI] (ID, Owner, LCID, Name, Description, CaptionTemplate) VALUES
 ('04000000-0000-4000-8d02-000000000001', '04000000-0000-4000-8d00-000000000002', 7, 'Ticket anlegen', NULL, NULL);
INSERT INTO DWPWorkflowActionClassProperty (ID, [Expression-ObjectID], TechnicalName, Title, DataType, Editor, EditorConfig, RequiredGroup, Required, Hidden, IsOutput, IsCi, IsMultiple, EntityName, Position) VALUES
 ('04000000-0000-4000-8d03-000000000001', '04000000-0000-4000-8d00-000000000001', 'CI', 'Configuration Item', 42, 5, NULL, NULL, 1, 0, 0, 1, 1, NULL, 1),
 ('04000000-0000-4000-8d03-000000000002', '04000000-0000-4000-8d00-000000000001', 'Condition', 'Condition', 3, 12, NULL, NULL, 0, 0, 0, 0, 0, NULL, 2),
 ('04000000-0000-4000-8d03-000000000011', '04000000-0000-4000-8d00-000000000002', 'Subject', 'Subject', 4, 1, NULL, NULL, 1, 0, 0, 0, 0, NULL, 1),
 ('04000000-0000-4000-8d03-000000000012', '04000000-0000-4000-8d00-000000000002', 'User', 'User', 42, 5, '{"Dd":"SPSUserClassBase"}', 'who', 0, 0, 0, 1, 0, 'SPSUserType', 2),
 ('04000000-0000-4000-8d03-000000000013', '04000000-0000-4000-8d00-000000000002', 'Group', 'Group', 42, 5, NULL, 'who', 0, 0, 0, 1, 0, 'SPSGroupType', 3),
 ('04000000-0000-4000-8d03-000000000014', '04000000-0000-4000-8d00-000000000002', 'TicketId', 'Ticket', 27, 0, NULL, NULL, 0, 0, 1, 0, 0, NULL, 4);
INSERT INTO [DWPWorkflowActionClassProperty-CI] (ID, Owner, LCID, Title, EditorTitle, Description) VALUES
 ('04000000-0000-4000-8d04-000000000001', '04000000-0000-4000-8d03-000000000011', 7, 'Betreff', NULL, NULL);
-- the steps' type DWPWorkflowActionType (main class DWPWorkflowActionClassBase, the properties in DWPWorkflowActionClassProperty)
-- holding T1 and S1 (a step's main fragment has the step's object ID)
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES
 ('5b1a6d2e-0004-4000-8000-000000000002', 'DWPWorkflowActionType', 'Workflow Step', '04000000-0000-4000-8c00-000000000003');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES
 ('5b1a6d2e-0004-4000-8000-000000000002', '04000000-0000-4000-8c00-000000000003'), ('5b1a6d2e-0004-4000-8000-000000000002', '04000000-0000-4000-8c00-000000000004');
INSERT OR IGNORE INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'DWPWorkflowActionClassProperty', 'Multiple', 'True');
-- (the steps' integration context as an integer attribute)
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, Type) VALUES ('04000000-0000-4000-8a00-000000000031', '04000000-0000-4000-8c00-000000000003', 'IntegrationContext', 2);
CREATE TABLE IF NOT EXISTS DWPWorkflowActionType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO DWPWorkflowActionType (ID) VALUES ('04000000-0000-4000-8d00-000000000001'), ('04000000-0000-4000-8d00-000000000002');
-- XAML workflow X1 without a released version
INSERT INTO PLSLXamlComponentClassBase (ID, [Expression-ObjectID], CurrentVersion, ReleasedVersion, IntegrationContext) VALUES
 ('04000000-0000-4000-8e01-000000000001', '04000000-0000-4000-8e00-000000000001', NULL, NULL, 1);

-- the user type (a configuration item) the steps' User property picks from
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name, DisplayName) VALUES ('04000000-0000-4000-8c00-000000000021', 'SPSUserClassBase', 'User data');
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('04000000-0000-4000-8f00-000000000001', 'SPSUserType', 'User', '04000000-0000-4000-8c00-000000000021');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('04000000-0000-4000-8f00-000000000001', '04000000-0000-4000-8c00-000000000021');
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, Type, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('04000000-0000-4000-8a00-000000000021', '04000000-0000-4000-8c00-000000000021', 'Manager', 19, '04000000-0000-4000-8c00-000000000021', NULL, NULL, NULL),
 ('04000000-0000-4000-8a00-000000000022', '04000000-0000-4000-8c00-000000000021', 'LastName', 1, NULL, NULL, NULL, NULL);
CREATE TABLE IF NOT EXISTS SPSUserClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, LastName NVARCHAR(200), Manager UNIQUEIDENTIFIER);

-- designer workflows (type DWPWorkflowType, main class DWPWorkflowClassBase): released versions (DWPWorkflowClassVersion,
-- reached by the ReleasedVersion relation), drafts (DWPWorkflowClassIntermediateVersion), translations; flow W1
-- (released document, no draft, active 3010; its main fragment has its object ID)
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES
 ('04000000-0000-4000-8c00-000000000011', 'DWPWorkflowClassBase'), ('04000000-0000-4000-8c00-000000000012', 'DWPWorkflowClassVersion'),
 ('04000000-0000-4000-8c00-000000000013', 'DWPWorkflowClassIntermediateVersion');
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES
 ('5b1a6d2e-0004-4000-8000-000000000001', 'DWPWorkflowType', 'Workflow', '04000000-0000-4000-8c00-000000000011');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('5b1a6d2e-0004-4000-8000-000000000001', '04000000-0000-4000-8c00-000000000011');
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('04000000-0000-4000-8a00-000000000011', '04000000-0000-4000-8c00-000000000011', 'ReleasedVersion', '04000000-0000-4000-8c00-000000000012', NULL, NULL, NULL);
-- the XAML workflow a flow is released as, and the workflow integration contexts (part 001's pickup)
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('04000000-0000-4000-8a00-000000000012', (SELECT ID FROM SchemaObjectClass WHERE Name = 'DWPWorkflowClassBase'), 'XamlWorkflow',
  (SELECT ID FROM SchemaObjectClass WHERE Name = 'PLSLXamlComponentClassBase'), NULL, NULL, NULL);
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES ('04000000-0000-4000-8c00-000000000008', 'PLWEWorkflowPickupContext');
-- the designers' change sessions (part 007): none open
CREATE TABLE IF NOT EXISTS PDRSolutionBuilderChangeSession (UserId UNIQUEIDENTIFIER PRIMARY KEY, Data NVARCHAR(100000));
CREATE TABLE IF NOT EXISTS PLWEWorkflowPickupContext (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(200), ExecuteOnClient INT);
INSERT OR IGNORE INTO PLWEWorkflowPickupContext (ID, Value, DisplayString, ExecuteOnClient) VALUES
 ('04000000-0000-4000-8a03-000000000001', 1, 'Server', 0), ('04000000-0000-4000-8a03-000000000002', 10003, 'Compliance rule', 0);
CREATE TABLE IF NOT EXISTS DWPWorkflowType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS DWPWorkflowClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(200), Description NVARCHAR(4000),
  Status INT, IntegrationContext INT, XamlWorkflow UNIQUEIDENTIFIER, ReleasedVersion UNIQUEIDENTIFIER, IsSystem BIT);
CREATE TABLE IF NOT EXISTS [DWPWorkflowClassBase-CI] (ID UNIQUEIDENTIFIER PRIMARY KEY, Owner UNIQUEIDENTIFIER, LCID INT, Name NVARCHAR(200), Description NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS DWPWorkflowClassVersion (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Flow UNIQUEIDENTIFIER, Document NTEXT, MajorVersion INT, MinorVersion INT);
CREATE TABLE IF NOT EXISTS DWPWorkflowClassIntermediateVersion (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Flow UNIQUEIDENTIFIER, [User] UNIQUEIDENTIFIER, Document NTEXT);
INSERT INTO DWPWorkflowType (ID) VALUES ('04000000-0000-4000-8f10-000000000001');
INSERT INTO DWPWorkflowClassBase (ID, [Expression-ObjectID], Name, Description, Status, IntegrationContext, ReleasedVersion, IsSystem) VALUES
 ('04000000-0000-4000-8f10-000000000001', '04000000-0000-4000-8f10-000000000001', 'Onboarding', 'New employee', 3010, 1, '04000000-0000-4000-8f12-000000000001', 0);
INSERT INTO DWPWorkflowClassVersion (ID, [Expression-ObjectID], Flow, Document, MajorVersion, MinorVersion) VALUES
 ('04000000-0000-4000-8f12-000000000001', '04000000-0000-4000-8f12-000000000001', '04000000-0000-4000-8f10-000000000001', '{"Trigger":{"Id":"t","Name":"OnRecordCreation"},"Actions":[]}', 1, 0);

-- compliance rule R1 that starts W1 when a record is created (its name holds W1's ID), rule type and classes
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES ('04000000-0000-4000-8c00-000000000031', 'SPSComplianceRuleClassBase');
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('04000000-0000-4000-8f00-000000000031', 'SPSComplianceRuleType', 'Compliance Rule', '04000000-0000-4000-8c00-000000000031');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('04000000-0000-4000-8f00-000000000031', '04000000-0000-4000-8c00-000000000031');
CREATE TABLE IF NOT EXISTS SPSComplianceRuleType (ID UNIQUEIDENTIFIER PRIMARY KEY);
CREATE TABLE IF NOT EXISTS SPSComplianceRuleClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(400), Condition NVARCHAR(4000),
  GroupByAttribute NVARCHAR(200), ExecutionMode INT, ProcessingMode INT, ConditionType INT, DataDefinitionId UNIQUEIDENTIFIER);
-- the rules' other classes
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES ('04000000-0000-4000-8c00-000000000032', 'SPSCommonClassBase'),
 ('04000000-0000-4000-8c00-000000000033', 'SPSComplianceRuleClassRestrictedTypes'), ('04000000-0000-4000-8c00-000000000034', 'SPSComplianceRuleActions');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('04000000-0000-4000-8f00-000000000031', '04000000-0000-4000-8c00-000000000032'),
 ('04000000-0000-4000-8f00-000000000031', '04000000-0000-4000-8c00-000000000033'), ('04000000-0000-4000-8f00-000000000031', '04000000-0000-4000-8c00-000000000034');
INSERT OR IGNORE INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'SPSComplianceRuleClassRestrictedTypes', 'Multiple', 'True'), ('Class', 'SPSComplianceRuleActions', 'Multiple', 'True');
CREATE TABLE IF NOT EXISTS SPSCommonClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, State INT, Status INT);
CREATE TABLE IF NOT EXISTS SPSComplianceRuleClassRestrictedTypes (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, ConfigurationItemId UNIQUEIDENTIFIER);
CREATE TABLE IF NOT EXISTS SPSComplianceRuleActions (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Action INT, ActionId UNIQUEIDENTIFIER, LCID INT, Configured BIT, Template NTEXT);
INSERT INTO SPSComplianceRuleType (ID) VALUES ('04000000-0000-4000-8f30-000000000001');
INSERT INTO SPSComplianceRuleClassBase (ID, [Expression-ObjectID], Name) VALUES
 ('04000000-0000-4000-8f31-000000000001', '04000000-0000-4000-8f30-000000000001', 'Trigger for Workflow Onboarding 04000000-0000-4000-8f10-000000000001 - Create');

-- the scheduler's activations: A1 of W1 (by name) from an earlier release
CREATE TABLE IF NOT EXISTS PLBEActivationClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Name NVARCHAR(400));
CREATE TABLE IF NOT EXISTS PLBEActivationClassTask (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Engine UNIQUEIDENTIFIER, WorkerType NVARCHAR(400), ActivationParms BLOB, ActivationParmsJson NTEXT);
CREATE TABLE IF NOT EXISTS PLBEActivationClassSchedule (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, UsedInTypePLBEActivationType UNIQUEIDENTIFIER, Name NVARCHAR(400),
  Type INT, StartFrom DATETIME, EndAfter DATETIME, MaxCycle INT);
INSERT INTO PLBEActivationClassBase (ID, [Expression-ObjectID], Name) VALUES
 ('04000000-0000-4000-8f40-0000000000a1', '04000000-0000-4000-8f40-0000000000a1', 'Schedule for Workflow Onboarding 04000000-0000-4000-8f10-000000000001');
-- activation A2 of the workflow engine (9f909491-...) that starts the XAML workflow W1 was released as (tests/001/seed.sql: Sample.Approval,
-- component row 8b02-11; the task's WorkflowFactoryData {WorkflowId 8b02-...11, WorkflowName Sample.Approval}, binary-serialized)
CREATE TABLE IF NOT EXISTS PLBEActivationType (ID UNIQUEIDENTIFIER PRIMARY KEY);
INSERT INTO PLBEActivationType (ID) VALUES ('04000000-0000-4000-8f40-0000000000a2');
INSERT INTO PLBEActivationClassBase (ID, [Expression-ObjectID], Name) VALUES ('04000000-0000-4000-8f40-0000000000a2', '04000000-0000-4000-8f40-0000000000a2', 'Schedule for Sample.Approval');
INSERT INTO PLBEActivationClassTask (ID, [Expression-ObjectID], Engine, WorkerType, ActivationParms) VALUES ('04000000-0000-4000-8f40-0000000000b2', '04000000-0000-4000-8f40-0000000000a2',
 '9f909491-1245-e211-dc8e-bc5ff41a70c0', 'Valnonex.ServiceRepository.Common.Engines.WorkflowWorker',
 X'0001000000FFFFFFFF01000000000000000C020000005A56616C6E6F6E65782E536572766963655265706F7369746F72792E42697A4C6F6769632C2056657273696F6E3D302E302E302E302C2043756C747572653D6E65757472616C2C205075626C69634B6579546F6B656E3D6E756C6C05010000004D56616C6E6F6E65782E536572766963655265706F7369746F72792E436F6D6D6F6E2E456E67696E65732E576F726B666C6F77466163746F72792E576F726B666C6F77466163746F727944617461020000001B3C576F726B666C6F7749643E6B5F5F4261636B696E674669656C641D3C576F726B666C6F774E616D653E6B5F5F4261636B696E674669656C6403010B53797374656D2E477569640200000004FDFFFFFF0B53797374656D2E477569640B000000025F61025F62025F63025F64025F65025F66025F67025F68025F69025F6A025F6B0000000000000000000000080707020202020202020200000001000000408B0200000000001106040000000F53616D706C652E417070726F76616C0B');
-- the time zones a schedule may name
CREATE TABLE IF NOT EXISTS SPSLocationPickupTimeZone (ID UNIQUEIDENTIFIER PRIMARY KEY, Value INT, DisplayString NVARCHAR(200), TimeZoneId NVARCHAR(200));
INSERT OR IGNORE INTO SPSLocationPickupTimeZone (ID, Value, DisplayString, TimeZoneId) VALUES ('04000000-0000-4000-8f41-0000000000b1', 1, 'Berlin', 'W. Europe Standard Time');

-- the rules' condition clauses and the incident type the major-incident trigger's rules watch
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES ('04000000-0000-4000-8c00-000000000035', 'SPSComplianceRuleConditionClause'), ('04000000-0000-4000-8c00-000000000041', 'SPSActivityClassBase');
INSERT OR IGNORE INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES ('04000000-0000-4000-8f00-000000000031', '04000000-0000-4000-8c00-000000000035');
INSERT OR IGNORE INTO SchemaMetaInfo (Target, Name, [Key], Value) VALUES ('Class', 'SPSComplianceRuleConditionClause', 'Multiple', 'True');
CREATE TABLE IF NOT EXISTS SPSComplianceRuleConditionClause (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Value NVARCHAR(400), ValueExpression NVARCHAR(4000),
  AttributePath NVARCHAR(400), AttributeId UNIQUEIDENTIFIER, [Order] INT, [Group] INT, ClauseCondition INT, Operator INT, ConditionStart INT, ValueType INT);
INSERT OR IGNORE INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES ('04000000-0000-4000-8f00-000000000041', 'SPSActivityTypeIncident', 'Incident', '04000000-0000-4000-8c00-000000000041');
-- the designer workflow a XAML workflow version (part 001) was released from, as an n:m table
INSERT OR IGNORE INTO SchemaObjectClass (ID, Name) VALUES ('376f5856-3e91-e111-489e-6cf049029115', 'PLSLXamlComponentClassVersion');
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('04000000-0000-4000-8a00-000000000013', '376f5856-3e91-e111-489e-6cf049029115', 'ModernWorkflowVersion', '04000000-0000-4000-8c00-000000000011', NULL,
  'SchemaRelation-PLSLXamlComponentClassVersion2DWPWorkflowClassBase', 'XamlVersions');
CREATE TABLE IF NOT EXISTS [SchemaRelation-PLSLXamlComponentClassVersion2DWPWorkflowClassBase] (ModernWorkflowVersion UNIQUEIDENTIFIER, XamlVersions UNIQUEIDENTIFIER);
-- W1 was released as 1.0 of "Sample.Approval" (tests/001/seed.sql: its process instances P1 to P3)
INSERT INTO [SchemaRelation-PLSLXamlComponentClassVersion2DWPWorkflowClassBase] (ModernWorkflowVersion, XamlVersions) VALUES
 ('01000000-0000-4000-8b05-000000000111', '04000000-0000-4000-8f10-000000000001');
-- the designer workflow a workflow component (part 001's PLSLComponentClassBase, tests/001/seed.sql) was made from, which the flow
-- delete follows (its column is added where the 001 seed is loaded)
INSERT OR IGNORE INTO SchemaObjectAttribute (ID, ClassID, Name, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn) VALUES
 ('04000000-0000-4000-8a00-000000000014', '120731cd-3391-e111-489e-6cf049029115', 'ModernWorkflow', '04000000-0000-4000-8c00-000000000011', NULL, NULL, NULL);
