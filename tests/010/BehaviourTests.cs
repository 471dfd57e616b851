/*
 * Drives two entity behaviours obtained from the container and checks the stored rows with SQL.
 * The announcement behaviour fills a new record in OnCreating from the announcement named in the
 * dialog parameters, so it must run before Add. The quick call behaviour takes effect when the
 * record is saved with Modify.
 */
using System;
using System.Linq;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.BizLogic.EntityBehaviors;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The announcement behaviour (a new announcement made from another one, stamped when added) and the quick
    /// call behaviour (the template's priority from the quick call's impact and urgency).</summary>
    public class BehaviourTests : Part010Fixture
    {
        [Fact]
        public void AnnouncementFromAnnouncementCopiesTheSourceAndIsStampedWhenAdded()
        {
            // the behaviour and the record type as the module's registrator registers them
            var behavior = Container.Get<IEntityBehaviorProvider>().GetRegistered("SVMAnnouncementType").OfType<AnnouncementEntityBehavior>().Single();
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<AnnouncementRecord>("SVMAnnouncementType");

            var record = repository.GetNewRecord();
            // Parameters is a query string: fromAnnouncement=true asks for a copy, and
            // selectedObjects names the source announcement.
            behavior.OnCreating(record, new DialogActionContext(Guid.Empty) { Parameters = "fromAnnouncement=true&selectedObjects=" + Announcement });
            repository.Add(record);

            // Rows are found by Expression-ObjectID, which holds the record's Id.
            Assert.Equal("Mail is down on Sunday", Scalar($"SELECT MessageHTML FROM SVMAnnouncementClassBase WHERE [Expression-ObjectID] = '{record.Id}'"));
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT Restricted FROM SVMAnnouncementClassBase WHERE [Expression-ObjectID] = '{record.Id}'")));
            Assert.NotEqual(DBNull.Value, Scalar($"SELECT CreatedDate FROM SVMAnnouncementClassBase WHERE [Expression-ObjectID] = '{record.Id}'"));
            // The roles link table refers to the base row's ID, not the record Id, hence the
            // subquery.
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SVMAnnouncementClassBase_Roles WHERE Roles = (SELECT ID FROM SVMAnnouncementClassBase WHERE [Expression-ObjectID] = '{record.Id}')")));
        }

        [Fact]
        public void SavingAQuickCallSetsThePriorityFromImpactAndUrgency()
        {
            var quickCall = new Guid("10000000-0000-4000-8e40-000000000031");
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<QuickCallRecord>("SPSQuickCallType");

            // Only impact and urgency change. Saving with Modify makes the behaviour write the
            // template's priority, here 4 for impact 2 and urgency 3.
            var record = repository.Get(quickCall);
            record.QuickCallBase.Impact = 2;
            record.QuickCallBase.Urgency = 3;
            repository.Modify(record);

            Assert.Equal(4L, Convert.ToInt64(Scalar($"SELECT Priority FROM SPSActivityTemplateClassBase WHERE [Expression-ObjectID] = '{quickCall}'")));
        }
    }
}
