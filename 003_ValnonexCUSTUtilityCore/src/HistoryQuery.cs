/*
 * Builds the text of a T-SQL query that lists change history. It takes transactions from the
 * archive database and joins them to their objects and to the attributes' old and new values, with
 * type, class and attribute names taken from the production database's schema tables. Each public
 * builder fixes which filter Make applies: by user object id, by object id or by account name. All
 * of them default to the last 7 days and at most 1000 rows. The query is only returned as a
 * string.
 */
using Valnonex.CUSTUtility.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public static class HistoryQuery
    {
        /// <summary>
        /// Adds one condition per supplied criterion and joins them with AND. An empty Guid, a
        /// blank account, or days of 0 or less add nothing. Values are spliced into the SQL text
        /// directly: single quotes in the account are doubled, and closing brackets in database
        /// names are doubled to fit the [name] quoting.
        /// </summary>
        private static string Make(
            string archiveDbName, string productionDbName,
            Guid userObjectId, string userAccount, 
            Guid contextObjectId, int days, int topClause)
        {
            var filter = new List<string>();

            if (userObjectId != Guid.Empty) filter.Add("t.[UserID] = '" + userObjectId + "'");
            if (!string.IsNullOrWhiteSpace(userAccount)) filter.Add("t.[UserName] = '" + userAccount.Replace("'", "''") + "'");

            if (contextObjectId != Guid.Empty) filter.Add("o.[ID] = '" + contextObjectId + "'");

            // The cutoff is midnight at the start of the day that lies days before now, written as
            // yyyy-MM-dd 00:00:00, the form CONVERT style 21 reads. For example, days = 7 on a
            // Wednesday gives the previous Wednesday at 00:00.
            if (days > 0) filter.Add("t.[LogDate] >= CONVERT(DATETIME, '" + DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " 00:00:00', 21)");

            // {0} is the archive database, {1} the production database, {2} the joined filter and
            // {3} the row limit. The table variable turns ChangeType 0, 1 and 2 into Updated,
            // Created and Deleted.
            var query = string.Format(@"DECLARE @ObjectChangeType TABLE ( [Value] INT NOT NULL, [Caption] NVARCHAR(100) NULL );
INSERT INTO @ObjectChangeType ( [Value], [Caption] ) VALUES (0, N'Updated' ), (1, N'Created' ), (2, N'Deleted' );

SELECT DISTINCT TOP {3}
  -- t.[ID] AS TransactionID,
  t.[UserName] AS [User],
  t.[LogDate] AS [Time],
  tt.[Description] AS [Transaction-Type],
  oc.[Caption] AS [Change-Type],
  o.[ObjectName] AS [Object],
  bst.[Name] AS [CI],
  cls.Name AS [DD],
  attr.[Name] AS [Attribute],
  a.OldValueString AS [Old Value],
  a.NewValueString AS [New Value]

FROM [{0}].dbo.[Transaction] AS t
LEFT JOIN [{0}].dbo.[TransactionType] AS tt ON tt.[ID]=t.[TransactionTypeID]
LEFT JOIN [{0}].dbo.[TransactionDataObject] AS o ON o.[TransactionID] = t.[InternalID]
LEFT JOIN [{1}].dbo.[SchemaObjectType] AS bst ON bst.[ID] = o.[TypeID]
LEFT JOIN [{0}].dbo.[TransactionDataAttribute] AS a ON a.[TransactionID] = t.[InternalID] AND a.TransactionDataObjectID = o.ID
LEFT JOIN [{1}].dbo.[SchemaObjectAttribute] AS attr ON attr.[ID] = a.[AttributeID]
LEFT JOIN [{1}].dbo.[SchemaObjectClass] AS cls ON cls.ID = attr.[BelongsToSchemaObjectClass]
LEFT JOIN @ObjectChangeType AS oc ON oc.[Value] = o.[ChangeType]

WHERE {2}
ORDER BY t.[LogDate] DESC, [CI] ASC, [DD] ASC, [Attribute] ASC;", 
                archiveDbName?.Replace("]", "]]"), productionDbName?.Replace("]", "]]"), filter.Join(" AND ", StringSplitOptions.None), topClause);

            return query;
        }

        public static string MakeByUserObjectId(
            string archiveDbName, string productionDbName,
            Guid userObjectId, int days = 7, int topClause = 1000)
        {
            return Make(archiveDbName, productionDbName,
                userObjectId, null, Guid.Empty, days, topClause);
        }
        public static string MakeByContextObjectId(
            string archiveDbName, string productionDbName, 
            Guid contextObjectId, int days = 7, int topClause = 1000)
        {
            return Make(archiveDbName, productionDbName, 
                Guid.Empty, null, contextObjectId, days, topClause);
        }
        /// <summary>
        /// Passes domainName and then accountName to Strings.Join with a backslash separator and
        /// RemoveEmptyEntries. The filter compares UserName with the resulting text exactly.
        /// </summary>
        public static string MakeByUser(
            string archiveDbName, string productionDbName, 
            string accountName, string domainName, int days = 7, int topClause = 1000)
        {
            return Make(archiveDbName, productionDbName,
                Guid.Empty, Strings.Join("\\", StringSplitOptions.RemoveEmptyEntries, domainName, accountName), Guid.Empty, days, topClause);
        }
    }
}
