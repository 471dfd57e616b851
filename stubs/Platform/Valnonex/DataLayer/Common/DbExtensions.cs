// Stand-in for the application platform: helpers for ADO.NET commands.
using System;
using System.Data;
using System.Data.Common;

namespace Valnonex.DataLayer.Common
{
    public static class DbExtensions
    {
        /// <summary>Adds a named parameter (null: DBNull) and returns it.</summary>
        public static DbParameter AddParameter(this DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParameter(this DbCommand command, string name, object value, DbType type)
        {
            DbParameter parameter = AddParameter(command, name, value);
            parameter.DbType = type;
            return parameter;
        }
    }
}
