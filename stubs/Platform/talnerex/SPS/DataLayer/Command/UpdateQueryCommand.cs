// Stand-in for the application platform: an ASQL UPDATE of the rows of one class.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Command
{
    /// <summary>
    /// <c>new UpdateQueryCommand(classId, "A, B", "expr AS A, expr AS B", where).Execute()</c>: sets the
    /// attributes of every row of the class where the condition holds (expressions and condition in ASQL).
    /// </summary>
    public class UpdateQueryCommand
    {
        public UpdateQueryCommand(Guid classId, string attributes, string values, string whereExpression)
            : this(SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class ID " + classId, nameof(classId)), attributes, values, whereExpression)
        {
        }

        public UpdateQueryCommand(string className, string attributes, string values, string whereExpression)
        {
            ClassName = className;
            Attributes = attributes;
            Values = values;
            WhereExpression = whereExpression;
            AsqlParameters = new AsqlParameterCollection();
        }

        public string ClassName { get; }
        public string Attributes { get; set; }
        public string Values { get; set; }
        public string WhereExpression { get; set; }
        public AsqlParameterCollection AsqlParameters { get; }

        private readonly List<UpdateQueryCommand> _chained = new List<UpdateQueryCommand>();

        /// <summary>Chains another update that runs after this one.</summary>
        public void Add(UpdateQueryCommand command) => _chained.Add(command);

        /// <summary>Runs the update and the chained ones; returns the number of rows changed.</summary>
        public int Execute() => SqlDb.Execute(Asql.Update(ClassName, Attributes, Values, WhereExpression), AsqlParameters) + _chained.Sum(c => c.Execute());
    }
}
