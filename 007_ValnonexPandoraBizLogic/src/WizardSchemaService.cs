/*
 * Creates a configuration item type from wizard answers by writing schema rows directly. It first
 * checks that the type name is unused. It then creates or looks up the main class, whose id the
 * type row needs. Next it inserts the type and its class links, then resets the schema reader and
 * reads the type back through the schema service.
 */
using System;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Creates a configuration item type from the type wizard's answers: its main class (new or existing) and the included classes.</summary>
    public class WizardSchemaService : IWizardSchemaService
    {
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;

        public WizardSchemaService(ISchemaService schemaService, IDbProvider dbProvider)
        {
            _schemaService = schemaService;
            _dbProvider = dbProvider;
        }

        public SchemaObjectInfo CreateConfigurationItemByWizard(WizardSchemaObjectInfo wizardData)
        {
            // Both checks throw before any row is written.
            if (wizardData == null) throw new ArgumentNullException(nameof(wizardData));
            if (_schemaService.TypeExists(wizardData.InternalName))
                throw new InvalidOperationException($"The type {wizardData.InternalName} exists already.");

            Guid mainClassId;
            // A new class is created only when the flag is set and NewDataDefinition is non-null;
            // a set flag with a null definition falls through to the MainClass lookup.
            if (wizardData.CreateNewDataDefinition && wizardData.NewDataDefinition != null)
            {
                string className = wizardData.NewDataDefinition.InternalName;
                if (_schemaService.ClassExists(className))
                    throw new InvalidOperationException($"The data definition {className} exists already.");
                mainClassId = Guid.NewGuid();
                // New main classes are always stored with ClassType 0.
                _dbProvider.ExecuteQuery("INSERT INTO SchemaObjectClass (ID, Name, DisplayName, ClassType, DisplayExpression) VALUES (@id, @name, @display, 0, @expression)",
                    ("@id", mainClassId), ("@name", className), ("@display", wizardData.NewDataDefinition.DisplayName), ("@expression", wizardData.NewDataDefinition.DisplayExpressin));
                // The table is named after the class with any "]" characters stripped, and it
                // holds only an ID key column.
                _dbProvider.ExecuteQuery($"CREATE TABLE IF NOT EXISTS [{className.Replace("]", "")}] (ID UNIQUEIDENTIFIER PRIMARY KEY)");
            }
            else
            {
                mainClassId = _schemaService.GetClassIdFromName(wizardData.MainClass);
                // Guid.Empty from the lookup means no class of that name.
                if (mainClassId == Guid.Empty)
                    throw new InvalidOperationException($"The data definition {wizardData.MainClass} does not exist.");
            }

            Guid typeId = Guid.NewGuid();
            _dbProvider.ExecuteQuery("INSERT INTO SchemaObjectType (ID, Name, DisplayName, BaseClass) VALUES (@id, @name, @display, @class)",
                ("@id", typeId), ("@name", wizardData.InternalName), ("@display", wizardData.DisplayName), ("@class", mainClassId));
            // The main class is linked in SchemaObjectTypeClass as well as being stored as
            // BaseClass.
            _dbProvider.ExecuteQuery("INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES (@type, @class)", ("@type", typeId), ("@class", mainClassId));

            // Example: "Address; Contact,address ,," yields "Address" and "Contact"; empty pieces
            // are dropped, and "address" is dropped as a duplicate, ignoring case.
            foreach (string included in (wizardData.IncludedDataDefinitions ?? string.Empty)
                         .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                Guid classId = _schemaService.GetClassIdFromName(included);
                // Unknown class names are skipped without error, and the main class is not linked
                // a second time.
                if (classId != Guid.Empty && classId != mainClassId)
                    _dbProvider.ExecuteQuery("INSERT INTO SchemaObjectTypeClass (TypeID, ClassID) VALUES (@type, @class)", ("@type", typeId), ("@class", classId));
            }

            // Runs after all inserts and before GetType reads the new type back.
            talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.Reset();
            return _schemaService.GetType(wizardData.InternalName);
        }
    }
}
