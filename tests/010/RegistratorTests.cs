/*
 * Checks what the module's registration leaves in the container: concrete service classes behind
 * their contracts, and entity behaviours per type name, including the delete behaviours. Two tests
 * run the cascade delete on categories. Deleting a subcategory moves its activities to the parent,
 * while deleting a top category that has activities throws and leaves the row in place.
 */
using System;
using System.Linq;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Delete;
using Valnonex.ServiceManager.BizLogic.EntityBehaviors;
using Valnonex.ServiceManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The module's registrator and module configuration (as the platform start runs them), and the delete behaviours.</summary>
    public class RegistratorTests : Part010Fixture
    {
        /// <summary>
        /// CategoryType is the type key the cascade delete takes for categories, together with the
        /// object key to delete.
        /// </summary>
        private static readonly Guid CategoryType = new Guid("3355f9ef-08c5-4ccf-a2ef-671ab73ff62d");
        private static readonly Guid PrintersObject = new Guid("10000000-0000-4000-8e30-000000000011");

        [Fact]
        public void RegistratorBindsTheServicesAndTheModuleConfigTheDeleteBehaviours()
        {
            Assert.IsType<ChangeService>(Service<IChangeService>());
            // Two IChangeService contracts from different namespaces each resolve to their own
            // ChangeService class.
            Assert.IsType<talnerex.ServiceManager.BizLogic.Services.ChangeService>(Service<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IChangeService>());
            Assert.IsType<ProblemManagementService>(Service<IProblemManagementService>());

            // GetRegistered returns every behaviour for a type name, so one type can carry
            // several. The category type carries both ScCategoryBehavior and DeleteScCategory.
            var behaviours = Container.Get<IEntityBehaviorProvider>();
            Assert.Contains(behaviours.GetRegistered("SPSScCategoryType"), b => b is ScCategoryBehavior);
            Assert.Contains(behaviours.GetRegistered("SPSScCategoryType"), b => b is DeleteScCategory);
            Assert.Contains(behaviours.GetRegistered("SPSActivityTypeBase"), b => b is DeleteTask);
            Assert.Contains(behaviours.GetRegistered("SVMChangeRequestType"), b => b is DeleteChangeRequest);
        }

        [Fact]
        public void DeletingACategoryMovesItsActivitiesToTheParent()
        {
            // Deleting Printers reassigns Incident to the parent Category and removes the category
            // row.
            CascadeDeleteOperation.Execute(CategoryType, PrintersObject);

            Assert.Equal(Category.ToString(), Convert.ToString(Scalar($"SELECT Category FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'")), true);
            Assert.Equal(0L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSScCategoryClassBase WHERE [Expression-ObjectID] = '{PrintersObject}'")));
        }

        [Fact]
        public void ATopCategoryWithActivitiesIsNotDeleted()
        {
            // Putting Incident directly on the top category gives that category an activity of its
            // own, which is what blocks the delete.
            Stubs.Data.SqlDb.Execute($"UPDATE SPSActivityClassBase SET Category = '{Category}' WHERE [Expression-ObjectID] = '{Incident}'", null);
            var hardware = new Guid("10000000-0000-4000-8e22-000000000001");

            // xUnit's Assert.Throws matches the exact type, so the delete must throw a plain
            // Exception, not a subclass. The count below shows the row survives.
            Assert.Throws<Exception>(() => CascadeDeleteOperation.Execute(CategoryType, hardware));
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSScCategoryClassBase WHERE [Expression-ObjectID] = '{hardware}'")));
        }
    }
}
