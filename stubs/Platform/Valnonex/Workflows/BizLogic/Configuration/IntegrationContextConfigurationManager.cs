// Stand-in for the application platform: reads the integration contexts from the database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace Valnonex.Workflows.BizLogic.Configuration
{
    /// <summary>
    /// Contexts are the rows of the pickup table PLWEWorkflowPickupContext (Value, DisplayString);
    /// their required arguments the rows of PLWEWorkflowContextArgument (Context, Name, Direction,
    /// Type) when that table exists.
    /// </summary>
    public static class IntegrationContextConfigurationManager
    {
        public static IntegrationContextConfiguration[] GetConfigurations()
        {
            if (!SqlDb.TableExists("PLWEWorkflowPickupContext")) return new IntegrationContextConfiguration[0];
            var arguments = SqlDb.TableExists("PLWEWorkflowContextArgument")
                ? SqlDb.Query("SELECT * FROM PLWEWorkflowContextArgument", null).Rows.Cast<DataRow>().ToList()
                : new List<DataRow>();
            return SqlDb.Query("SELECT Value, DisplayString FROM PLWEWorkflowPickupContext ORDER BY Value", null).Rows.Cast<DataRow>()
                .Select(row => new IntegrationContextConfiguration
                {
                    Value = Convert.ToInt32(row["Value"]),
                    DisplayString = row["DisplayString"] as string,
                    Arguments = arguments.Where(a => Convert.ToInt32(a["Context"]) == Convert.ToInt32(row["Value"]))
                        .Select(a => new IntegrationContextArgument
                        {
                            Name = (string)a["Name"],
                            Direction = (IntegrationContextArgumentDirection)Convert.ToInt32(a["Direction"]),
                            Type = (string)a["Type"]
                        }).ToArray()
                }).ToArray();
        }
    }
}
