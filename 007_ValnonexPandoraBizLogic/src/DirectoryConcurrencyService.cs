/*
 * Answers whether a directory object (account, security group or computer) is currently being
 * handled by a directory process, by querying the data engine. CheckByProcess tests whether the
 * object exists in the given domain, optionally with a matching last sync date. CheckInProcess
 * looks up the object's domain and then searches for active process instances of this service's
 * process type that have a "Collecting Data" step for that domain. Both return false for unknown
 * type ids and run their queries inside a BizLogicSecurityContext.
 */
using Valnonex.DataLayer.Persistence;
using Valnonex.Pandora.Contracts;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>
    /// Search to find out if a process is running in the directory
    /// </summary>
    public sealed class DirectoryConcurrencyService : IDirectoryConcurrencyService
    {
        /// <summary>
        /// Maps supported type ids to the data engine class name queried for that type; any other
        /// type id makes both checks return false.
        /// </summary>
        private static readonly IDictionary<Guid, string> AdObjectClass = new Dictionary<Guid, string>
        {
            { Guid.Parse("f44c91cf-6ebd-4c44-8e55-98fdf89a87bc"), "SPSAccountClassAD" },
            { Guid.Parse("b3fcfe0a-5fd8-4882-afb4-e92e97c14312"), "SPSSecurityGroupClassAD" },
            { Guid.Parse("ccac642a-5cb9-4728-87db-1a604889ca64"), "SPSComputerClassAD" },
        };

        /// <inheritdoc/>
        public Guid ProcessId => Guid.Parse("257c063a-106b-c85d-8bc5-08d112693f40");

        /// <inheritdoc/>
        public string ProcessName => "Directory Domain Services";

        /// <inheritdoc/>
        public bool CheckByProcess(Guid typeId, Guid objectId, JObject parameters)
        {
            if (parameters == null || !AdObjectClass.TryGetValue(typeId, out var sql))
            {
                return false;
            }

            // A missing "Domain" gives null, which fails the parse below and yields false.
            var domainValue = parameters.GetValue("Domain")?.Value<string>();

            if (!Guid.TryParse(domainValue, out var domain) || Guid.Empty == domain)
            {
                return false;
            }

            // A missing "LastSyncDate" leaves this null, and the date condition is then left out
            // of the filter.
            var syncDateValue = parameters.GetValue("LastSyncDate")?.Value<DateTime>();

            using (new BizLogicSecurityContext())
            {
                // The '#' characters in the format string are literal, so the date goes into the
                // filter wrapped in '#' delimiters. Only exactly one matching row counts as true;
                // zero or several rows give false.
                return FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName(sql),
                    "ID",
                    $"[Expression-ObjectID] = '{objectId}' And Domain = '{domain}' {(syncDateValue.HasValue ? $"And T(SPSCommonClassLdap).LastSyncDate = {syncDateValue.Value:#yyyy-MM-dd HH:mm:ss#}" : "")}")
                         .Rows.Count == 1;
            }
        }

        /// <inheritdoc/>
        public bool CheckInProcess(Guid typeId, Guid objectId)
        {
            if (!AdObjectClass.TryGetValue(typeId, out var sql))
            {
                return false;
            }

            using (new BizLogicSecurityContext())
            {
                // First we find the domain the object is hosted in.
                var configs = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName(sql),
                    "Domain",
                    $"[Expression-ObjectID] = '{objectId}'");
                // No row, or an empty Domain value, means no domain to search by, so the check
                // ends with false.
                Guid domain = configs.Rows.Count == 0 ? Guid.Empty : (Guid)configs.Rows[0]["Domain"];
                if (domain == Guid.Empty)
                {
                    return false;
                }

                // The workflow component type GUID here is the same literal as ProcessId. The
                // subqueries require a related LDAP connector configuration in the object's domain
                // and a step named 'Collecting Data'.
                var steps = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLProcessInstanceClassBase"),
                    "ID",
                    $"State IN (1,32,128,1024,2048)\r\nAnd T(PLSLWorkflowProcessInstanceClassBase).Workflow.UsedInTypePLSLXamlComponentType = '257c063a-106b-c85d-8bc5-08d112693f40'\r\nAnd Subquery(SPSGenericConnectorConfigurationClassLDAP AS c, Count(All, c.*), c.[Expression-ObjectID] = base.T(PLSLProcessInstanceClassRelatedObject).ObjectID And c.Domain = '{domain}') > 0\r\nAnd Subquery(PLSLProcessInstanceClassStep AS s, Count(All, s.*), s.[Expression-ObjectID] = base.[Expression-ObjectID] And s.WorkflowStep.Name = 'Collecting Data') > 0");
                return steps.Rows.Count != 0;
            }
        }
    }
}
