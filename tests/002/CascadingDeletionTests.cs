/*
 * Drives CascadingDeletion over customer, contract, invoice and log entry tables and checks the
 * tables directly after each call to see what was left. Handlers on the deletion's events record
 * keys, messages and exceptions, and some throw on purpose to make a batch fail. Static helpers
 * for rule lookup and grouping are tested on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.BizLayer.Services.Events;
using talnerex.SPS.DataLayer;
using Valnonex.CUSTCascDel.Core;
using Xunit;

namespace Valnonex.Tests.Part002
{
    /// <summary>Cascading deletion and the rules it rests on: recursion, veto, batches of 50, protected data, files.</summary>
    public class CascadingDeletionTests : Part002Fixture
    {
        [Fact]
        public void DeleteObjects_removes_the_object_and_its_dependents_by_the_rules_and_raises_the_events()
        {
            var deletion = new CascadingDeletion();
            var before = new List<Guid>();
            var after = new List<string>();
            bool finished = false;
            var sent = new List<Guid>();
            // The handler is attached to the process-wide EventService and removed in finally, so
            // it cannot leak into other tests if the delete throws.
            EventHandler<SPSObject> onDelete = (s, o) => sent.Add(o.ObjectID);
            deletion.ObjectBeforeDeletion += (s, e) => before.Add(e.Key);
            deletion.ObjectAfterDeletion += (s, e) => after.Add(e.Message);
            deletion.DeletionFinished += (s, e) => finished = true;
            EventService.Instance.OnDelete += onDelete;
            try { deletion.DeleteObjects(CustomerType, true, true, false, C1); }
            finally { EventService.Instance.OnDelete -= onDelete; }

            // C1, its contracts K1/K2, their invoices I1-I3 and the log entry L1; dependents first, C1 last
            Assert.Equal(7, before.Count);
            // C1 is reported last, so dependents are removed before the object they belong to.
            Assert.Equal(C1, before.Last());
            // A null message on every after-deletion event means no item failed.
            Assert.True(after.All(m => m == null));
            Assert.True(finished);
            // Seven items are deleted but six OnDelete events arrive, so one item is removed
            // without the platform event.
            Assert.Equal(6, sent.Count);
            Assert.Equal(0, Count("CUSTDemoCustomerClassBase", "Name = 'Contoso'"));
            Assert.Equal(0, Count("CUSTDemoInvoiceClassBase"));
            Assert.False(Exists("CUSTDemoLogEntry", L1));
            // the protected contract K3 is neither collected nor deleted; C2 and its contract stay
            Assert.True(Exists("CUSTDemoContractClassBase", K3));
            Assert.True(Exists("CUSTDemoContractClassBase", K4));
            Assert.True(Exists("CUSTDemoCustomerType", C2));
        }

        [Fact]
        public void GetDeletionItems_and_GetFixedList_give_the_dry_run_grouped_by_type()
        {
            var deletion = new CascadingDeletion(true);
            // Only collects: the Contoso row is still stored when the test ends.
            var items = deletion.GetDeletionItems(CustomerType, true, C1);

            Assert.Equal(7, items.Count);
            Assert.Equal("Contoso", items[0].DisplayName);
            var groups = deletion.GetFixedList();
            // Each group prints as its type name and count; the log entry's group has an empty
            // type name, so it prints as " (1)".
            Assert.Equal(new[] { "CUSTDemoCustomerType (1)", "CUSTDemoContractType (2)", " (1)", "CUSTDemoInvoiceType (3)" }, groups.Select(g => g.ToString()));
            // Within the contract group K1 comes before K2.
            Assert.Equal(new[] { "K1 Support", "K2 Licences" }, groups[1].Objects.Select(o => o.DisplayName));
            // The group with no type name still carries its object's class name.
            Assert.Equal("CUSTDemoLogEntry", groups[2].Objects.Single().ClassName);
            Assert.Equal(1, Count("CUSTDemoCustomerClassBase", "Name = 'Contoso'"));
        }

        [Fact]
        public void Without_recursion_only_the_given_objects_are_collected()
        {
            // Without recursion the result is exactly the given ids, in the given order.
            var items = new CascadingDeletion().GetDeletionItems(CustomerType, false, C1, C2);
            Assert.Equal(new[] { C1, C2 }, items.Select(i => i.ObjectID));
        }

        [Fact]
        public void A_grouped_list_collects_every_root_before_recursing()
        {
            // K4 is given as a root and is also C2's contract: it is collected once
            var grouped = CascadingDeletion.GetGroupedList(new[] { CustomerType, ContractType }, new[] { C2, K4 });
            // Every root is collected before any recursion, so K4 is taken once as a root and not
            // again as C2's dependent.
            var items = new CascadingDeletion().GetDeletionItems(grouped, true);
            // Leaving out fragment items leaves just the two roots; the single fragment is checked
            // on the next line.
            Assert.Equal(new[] { C2, K4 }, items.Where(i => !i.IsFragment).Select(i => i.ObjectID));
            Assert.Single(items, i => i.IsFragment);
        }

        [Fact]
        public void A_rule_with_no_reverse_path_where_clause_or_type_filter_is_skipped()
        {
            // R4: customer -> log entries, with neither a reverse path nor a where clause
            var r4 = new Dictionary<string, object> { { "@id", new Guid("02000000-0000-4000-8d00-000000000004") }, { "@f", new Guid("02000000-0000-4000-8d01-000000000004") } };
            Stubs.Data.SqlDb.Execute("INSERT INTO CUSTM42DeletionType (ID) VALUES (@id)", r4);
            // The rule names only its source type and classes and its target class; with no
            // reverse path, where clause or type filter it cannot tell which log entries belong to
            // which customer.
            Stubs.Data.SqlDb.Execute("INSERT INTO CUSTM42DeletionClassBase (ID, [Expression-ObjectID], SourceClass, SourceType, TargetClass, OnlyFragment, [ReadOnly]) VALUES (@f, @id, 'CUSTDemoCustomerClassBase', 'CUSTDemoCustomerType', 'CUSTDemoLogEntry', 0, 0)", r4);

            // L1 still goes through the existing rules, while the new rule adds nothing.
            new CascadingDeletion().DeleteObjects(CustomerType, true, true, false, C1);

            // C2's log entry L2 is not C1's: it stays
            Assert.False(Exists("CUSTDemoLogEntry", L1));
            Assert.True(Exists("CUSTDemoLogEntry", new Guid("02000000-0000-4000-8e03-000000000002")));
        }

        [Fact]
        public void Exists_tells_whether_rules_start_at_the_type()
        {
            Assert.True(CascadingDeletion.Exists(CustomerType));
            Assert.True(CascadingDeletion.Exists(ContractType));
            // No rule starts at the invoice type, so Exists is false for it.
            Assert.False(CascadingDeletion.Exists(InvoiceType));
        }

        [Fact]
        public void GetGroupedList_pairs_the_type_and_object_arrays()
        {
            // Ids are grouped by the type at the same index and keep their order: the two customer
            // ids share one entry.
            var grouped = CascadingDeletion.GetGroupedList(new[] { CustomerType, ContractType, CustomerType }, new[] { C1, K4, C2 });
            Assert.Equal(new[] { C1, C2 }, grouped[CustomerType]);
            Assert.Equal(new[] { K4 }, grouped[ContractType]);
            // A type array longer than the id array throws IndexOutOfRangeException instead of
            // being cut short.
            Assert.Throws<IndexOutOfRangeException>(() => CascadingDeletion.GetGroupedList(new[] { CustomerType, ContractType }, new[] { C1 }));
        }

        [Fact]
        public void A_collection_handler_that_does_not_confirm_vetoes_the_deletion()
        {
            var deletion = new CascadingDeletion();
            int offered = 0;
            // This handler only counts and never sets Proceed, which leaves the deletion vetoed.
            deletion.ObjectCollectionComplete += (s, e) => offered = e.ObjectCollection.Count;
            deletion.DeleteObjects(CustomerType, true, C1);

            Assert.Equal(7, offered);
            // All seven items were offered, yet nothing was deleted: the customer and all three
            // invoices remain.
            Assert.Equal(1, Count("CUSTDemoCustomerClassBase", "Name = 'Contoso'"));
            Assert.Equal(3, Count("CUSTDemoInvoiceClassBase"));

            // Both handlers now run on the same call; this one sets Proceed, so the deletion goes
            // ahead.
            deletion.ObjectCollectionComplete += (s, e) => e.Proceed = true;
            deletion.DeleteObjects(CustomerType, true, C1);
            Assert.Equal(0, Count("CUSTDemoCustomerClassBase", "Name = 'Contoso'"));
        }

        [Fact]
        public void Batches_hold_50_items_and_a_failure_rolls_back_only_its_batch()
        {
            // 55 more invoices on contract K4 of C2: C2, K4, 55 invoices, log entry L2 = 58 items, in batches of 50 and 8
            for (int i = 0; i < 55; i++)
            {
                var id = Guid.NewGuid();
                var p = new Dictionary<string, object> { { "@id", id }, { "@k", K4 } };
                Stubs.Data.SqlDb.Execute("INSERT INTO CUSTDemoInvoiceType (ID) VALUES (@id)", p);
                // Each bulk invoice gets a type row and a class row with one shared id, tied to K4
                // through the Contract column.
                Stubs.Data.SqlDb.Execute("INSERT INTO CUSTDemoInvoiceClassBase (ID, [Expression-ObjectID], Name, Contract) VALUES (@id, @id, 'bulk', @k)", p);
            }
            var deletion = new CascadingDeletion();
            var failed = new List<Guid>();
            // Throwing for K4 makes the whole batch holding K4 fail.
            deletion.ObjectBeforeDeletion += (s, e) => { if (e.Key == K4) throw new InvalidOperationException("K4 is in use"); };
            // With this handler attached, a failed batch is reported per item through e.Exception
            // instead of being thrown to the caller.
            deletion.ObjectAfterDeletion += (s, e) => { if (e.Exception != null) failed.Add(e.Key); };
            deletion.DeleteObjects(CustomerType, true, C2);

            // 58 items split into batches of 50 and 8; the eight failures are the second batch,
            // which held C2, K4, L2 and five invoices.
            Assert.Equal(8, failed.Count);
            Assert.Contains(C2, failed);
            // The fifty invoices of the first batch stay deleted; the five in the failed batch are
            // rolled back.
            Assert.Equal(5, Count("CUSTDemoInvoiceClassBase", "Contract = '" + K4 + "'"));
            Assert.True(Exists("CUSTDemoLogEntry", new Guid("02000000-0000-4000-8e03-000000000002")));
            Assert.True(Exists("CUSTDemoCustomerType", C2));
            Assert.True(Exists("CUSTDemoContractClassBase", K4));
        }

        [Fact]
        public void Without_an_after_deletion_handler_a_failed_batch_reaches_the_caller()
        {
            var deletion = new CascadingDeletion();
            deletion.ObjectBeforeDeletion += (s, e) => { if (e.Key == K4) throw new InvalidOperationException("K4 is in use"); };

            // Without an ObjectAfterDeletion handler the exception thrown for K4 reaches the
            // caller with its type kept, and K4 remains.
            Assert.Throws<InvalidOperationException>(() => deletion.DeleteObjects(CustomerType, true, C2));
            Assert.True(Exists("CUSTDemoContractClassBase", K4));
        }
    }
}
