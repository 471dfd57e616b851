// Stand-in for the application platform: reads and deletes engine activations (objects of PLBEActivationType,
// main class PLBEActivationClassBase) by name.
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace talnerex.SPS.Engines.Activation
{
    public static class ActivationAdapter
    {
        private static IDbProvider Db => Valnonex.Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<IDbProvider>();

        /// <summary>The activation (object id) of that name; Guid.Empty when none.</summary>
        public static Guid GetActivationIdByName(string name) =>
            Db.ExecuteQuery("SELECT [Expression-ObjectID] FROM PLBEActivationClassBase WHERE Name = @name", ("@name", name))
                .Rows.Cast<System.Data.DataRow>().Select(r => (Guid)r[0]).FirstOrDefault();

        public static void DeleteActivation(Guid activationId)
        {
            Db.ExecuteQuery("DELETE FROM PLBEActivationClassSchedule WHERE [Expression-ObjectID] = @id", ("@id", activationId));
            Db.ExecuteQuery("DELETE FROM PLBEActivationClassTask WHERE [Expression-ObjectID] = @id", ("@id", activationId));
            Db.ExecuteQuery("DELETE FROM PLBEActivationClassBase WHERE [Expression-ObjectID] = @id", ("@id", activationId));
        }
    }
}
