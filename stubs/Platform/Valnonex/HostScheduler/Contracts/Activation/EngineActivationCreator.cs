// Stand-in for the application platform (scheduler): stores an activation as PLBEActivationClassBase (name), one
// PLBEActivationClassTask row a task (engine, binary-serialized parameters) and one PLBEActivationClassSchedule row
// a schedule (kind, start, end).
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Valnonex.HostScheduler.Contracts.Data;
using Valnonex.Persistence.Contracts;

namespace Valnonex.HostScheduler.Contracts.Activation
{
    public class EngineActivationCreator : IEngineActivationCreator
    {
        private readonly IDbProvider _dbProvider;

        public EngineActivationCreator(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public void StoreActivation(ActivationDefinition activation, string parametersColumn)
        {
            _dbProvider.RunInUiTransaction(() =>
            {
                _dbProvider.ExecuteQuery("INSERT INTO PLBEActivationClassBase (ID, [Expression-ObjectID], Name) VALUES (@id, @id, @name)",
                    ("@id", activation.ActivationID), ("@name", activation.ActivationName));
                foreach (var task in activation.Tasks)
                {
                    byte[] parameters = null;
                    if (task.ActivationParms != null)
                    {
                        using (var stream = new MemoryStream())
                        {
                            new BinaryFormatter().Serialize(stream, task.ActivationParms);
                            parameters = stream.ToArray();
                        }
                    }
                    _dbProvider.ExecuteQuery($"INSERT INTO PLBEActivationClassTask (ID, [Expression-ObjectID], Engine, WorkerType, [{parametersColumn}]) VALUES (@task, @id, @engine, @worker, @parms)",
                        ("@task", System.Guid.NewGuid()), ("@id", activation.ActivationID), ("@engine", task.EngineID), ("@worker", task.WorkerType), ("@parms", parameters));
                }
                foreach (var schedule in activation.Schedules)
                {
                    _dbProvider.ExecuteQuery("INSERT INTO PLBEActivationClassSchedule (ID, [Expression-ObjectID], [UsedInTypePLBEActivationType], Name, Type, StartFrom, EndAfter, MaxCycle) VALUES (@schedule, @id, @id, @name, @type, @start, @end, @max)",
                        ("@schedule", System.Guid.NewGuid()), ("@id", activation.ActivationID), ("@name", schedule.Name), ("@type", (int)schedule.Type),
                        ("@start", schedule.StartFrom), ("@end", schedule.EndAfter), ("@max", schedule.MaxCycle));
                }
            });
        }
    }
}
