// Stand-in for the application platform: an ASQL DELETE of rows of one class.
using System;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Command
{
    /// <summary>Deletes the rows of a class where the (ASQL) condition holds.</summary>
    public class DeleteQueryCommand
    {
        public DeleteQueryCommand(Guid classId, string whereExpression)
            : this(SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class ID " + classId, nameof(classId)), whereExpression)
        {
        }

        public DeleteQueryCommand(string className, string whereExpression)
        {
            ClassName = className;
            WhereExpression = whereExpression;
            AsqlParameters = new AsqlParameterCollection();
        }

        public string ClassName { get; }
        public string WhereExpression { get; set; }
        public AsqlParameterCollection AsqlParameters { get; }

        public int Execute() => SqlDb.Execute(Asql.Delete(ClassName, WhereExpression), AsqlParameters);
    }
}
