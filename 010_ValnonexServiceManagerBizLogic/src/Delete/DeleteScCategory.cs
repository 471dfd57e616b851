/*
 * Guards and prepares the deletion of service catalog categories. Activities filed directly under
 * a deleted top-level category block the delete with an error. Otherwise, inside one transaction
 * scope, activities and child categories of each deleted category are moved up to that category's
 * parent.
 */
namespace Valnonex.ServiceManager.BizLogic.Delete
{
    #region

    using System;
    using System.Linq;

    using Valnonex.BizLogic.Client.CascadeDelete;
    using Valnonex.Common;
    using Valnonex.Persistence.Contracts;
    using Valnonex.Resources;

    using talnerex.SPS.DataLayer.Transaction;

    #endregion

    public class DeleteScCategory : SchemaTypeDeleteBehavior
    {
        private static readonly Guid _scCategoryTypeId = new Guid("3355F9EF-08C5-4CCF-A2EF-671AB73FF62D");

        private readonly IDbProvider _dbProvider;

        public DeleteScCategory(IDbProvider dbProvider)
        {
            this._dbProvider = dbProvider;
        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[0];
        }

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            // Only entries of the category type are considered; other deleted types pass through
            // untouched.
            var deletedCategories = executionContext.DeleteObjects.Where(info => info.TypeId == _scCategoryTypeId)
                .Select(info => info.Id).ToArray();
            // With no categories being deleted, no query or update is issued.
            if (deletedCategories.Length == 0)
            {
                return;
            }

            // Counts activities in a deleted category that has no parent, since those would have
            // no category to move to.
            var availableCategories = this._dbProvider.GetRecordCount(
                "SPSActivityClassBase",
                "Category.Parent IS NULL AND " + AsqlHelper.BuildInCondition("Category.[Expression-ObjectID]", deletedCategories));
            if (availableCategories > 0)
            {
                throw new Exception(GRM.GetString(typeof(DeleteScCategory), "Error.AvailableActivities"));
            }

            // Both updates share one transaction scope, which is completed only after both have
            // run.
            using (var trans = new SPSTransactionScope())
            {
                // Re-points each activity from a deleted non-root category to that category's
                // parent.
                this._dbProvider.Update(
                    "SPSActivityClassBase",
                    "Category",
                    "Category.Parent AS Category",
                    "Category.Parent IS NOT NULL AND " + AsqlHelper.BuildInCondition("Category.[Expression-ObjectID]", deletedCategories));

                // Lifts child categories one level. A child C of a deleted category B gets B's
                // parent as its new Parent.
                this._dbProvider.Update(
                    "SPSScCategoryClassBase",
                    "Parent",
                    "Parent.Parent AS Parent",
                    "Parent.Parent IS NOT NULL AND " + AsqlHelper.BuildInCondition("Parent.[Expression-ObjectID]", deletedCategories));

                trans.Complete();
            }
        }
    }
}
