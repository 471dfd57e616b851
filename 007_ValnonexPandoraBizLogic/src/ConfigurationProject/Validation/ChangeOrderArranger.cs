/*
 * Reorders a configuration project's changes so that each change comes after the changes that
 * create the objects it depends on. It also gives each change a new SchemaScriptBuild order
 * number. The public OrderChanges loads the project and keeps the changes of the current package
 * version. It links them into a parent/child graph from their Creates and DependsOn descriptors,
 * builds a sorted list and numbers it, and can write the numbers back and save. With
 * preserveExportedOrder, changes that already have a script name keep their numbers and the rest
 * are fitted around them. SetChangesOrder instead stores numbers supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    public class ChangeOrderArranger : IChangeOrderArranger
    {
        readonly IScriptGeneratorFabric _generatorFabric;
        readonly IConfigurationProjectRepository _repository;
        readonly IPandoraUserProfile _userProfile;

        public ChangeOrderArranger(IScriptGeneratorFabric generatorFabric, IConfigurationProjectRepository repository, IPandoraUserProfile userProfile)
        {
            _generatorFabric = generatorFabric;
            _repository = repository;
            _userProfile = userProfile;
        }

        /// <summary>
        /// Copies caller-chosen order numbers onto the matching changes. An empty id, null or empty
        /// input, or a missing project does nothing, and the project is saved only when at least
        /// one number was applied.
        /// </summary>
        public void SetChangesOrder(Guid configurationProjectId, ChangeOrderData[] orderData)
        {
            if (configurationProjectId == Guid.Empty || orderData == null || orderData.Length == 0)
                return;

            Contracts.ConfigurationProject.ConfigurationProject project = _repository.GetProject(configurationProjectId);
            if (project == null)
                return;

            bool saveChanges = false;
            foreach (IConfigurationProjectChange change in project.Changes)
            {
                // If orderData holds several entries for the same change, only the first is used;
                // an entry with no NewOrder leaves the change untouched.
                ChangeOrderData data = orderData.FirstOrDefault(d => d.ChangeId == change.Id);
                if (data != null && data.NewOrder != null)
                {
                    change.SchemaScriptBuild = data.NewOrder;
                    saveChanges = true;
                }
            }

            if (saveChanges)
                _repository.SaveChanges(project, _userProfile.UserId);
        }

        /// <summary>
        /// Returns null when the project is not found. The details are built before any write-back,
        /// so their SchemaScriptBuild still shows the old order next to NewOrder, and they are
        /// listed by ascending new order.
        /// </summary>
        public ChangeOrderDetails[] OrderChanges(Guid configurationProjectId, bool preserveExportedOrder, bool saveChanges)
        {
            Contracts.ConfigurationProject.ConfigurationProject project = _repository.GetProject(configurationProjectId);
            if (project == null)
                return null;

            List<ChangeSortItem> changesList = OrderChanges(project, preserveExportedOrder);

            ChangeOrderDetails[] details = changesList.OrderBy(c => c.NewOrder).Select(c => new ChangeOrderDetails
            {
                ChangeId = c.Change.Id,
                SchemaName = c.Change.SchemaName,
                SchemaScriptBuild = c.Change.SchemaScriptBuild,
                NewOrder = c.NewOrder,
                IsExported = c.IsExported,
                OrderingErrors = c.OrderingErrors.ToArray(),
                ArtifactType = c.Change.ArtifactType,
                Operation = c.Change.Operation
            }).ToArray();

            // Only changes whose number actually differs are overwritten, and the repository save
            // runs only if at least one did.
            if (saveChanges)
            {
                bool isSaving = false;
                foreach (ChangeSortItem change in changesList)
                {
                    if (change.Change.SchemaScriptBuild != change.NewOrder)
                    {
                        change.Change.SchemaScriptBuild = change.NewOrder;
                        isSaving = true;
                    }
                }
                if (isSaving)
                    _repository.SaveChanges(project, _userProfile.UserId);
            }

            return details;
        }

        List<ChangeSortItem> OrderChanges(Contracts.ConfigurationProject.ConfigurationProject project, bool preserveExportedOrder)
        {
            // && binds tighter than ||, so a change is kept when both its major and minor package
            // versions match the project's current ones (a null version counts as current), or
            // when both are 0. The ascending sort by old order puts null builds first and fixes
            // the order in which later steps visit the changes.
            var changesArray = project.Changes
                .Where(c => (c.MajorPackageVersion ?? project.MajorCurrentVersion) == project.MajorCurrentVersion &&
                            (c.MinorPackageVersion ?? project.MinorCurrentVersion) == project.MinorCurrentVersion ||
                            c.MajorPackageVersion == 0 && c.MinorPackageVersion == 0)
                .Select(c => new ChangeSortItem(c))
                .OrderBy(c => c.Change.SchemaScriptBuild)
                .ToArray();

            // This runs for every selected change before ChangesSetDependencies, which reads each
            // change's Creates and DependsOn.
            foreach (ChangeSortItem change in changesArray)
                _generatorFabric.GetScriptGenerator(change.Change).CalcDependencies();

            ChangesSetDependencies(changesArray);
            List<ChangeSortItem> changesList = ChangesSortByDependencies(changesArray, preserveExportedOrder);
            // Numbering starts at the smallest old order: builds 30, 40, 50 give 30. An empty set,
            // or a null build sorted to the front, gives 10.
            int minValue = changesArray.Length == 0 ? 10 : changesArray[0].Change.SchemaScriptBuild ?? 10;
            ChangesCalcNewOrder(changesList, minValue, preserveExportedOrder);
            return changesList;
        }

        /// <summary>
        /// Without preserveExportedOrder, repeatedly takes the lowest-numbered unplaced change
        /// whose parents are all placed (or, if there is none, any unplaced one) and inserts it
        /// after its parents. With it, exported changes are placed first in old order. Then
        /// unexported ones are taken from the highest old order down, preferring those whose
        /// children are all placed, and each is inserted before its children.
        /// </summary>
        List<ChangeSortItem> ChangesSortByDependencies(ChangeSortItem[] changesArray, bool preserveExportedOrder)
        {
            var changesList = new List<ChangeSortItem>();
            if (preserveExportedOrder)
            {
                foreach (ChangeSortItem change in changesArray.Where(c => c.IsExported))
                {
                    ChangeInsertIntoListByParents(change, changesList, true);
                    change.IsAdded = true;
                }
            }
            if (preserveExportedOrder)
            {
                var unExportedArray = changesArray.Where(c => !c.IsExported)
                                          .OrderByDescending(c => c.Change.SchemaScriptBuild)
                                          .ToArray();
                // Each change is marked through IsAdded once placed, so the loop stops when the
                // list holds as many items as the input.
                while (changesList.Count < changesArray.Length)
                {
                    ChangeSortItem change = unExportedArray.FirstOrDefault(c => !c.IsAdded && ChangesAreAllPChildrenInList(c, changesList));
                    if (change == null)
                    {
                        change = unExportedArray.FirstOrDefault(c => !c.IsAdded);
                        // avoid cyclic dependencies
                        if (change == null)
                            break;
                    }
                    ChangeInsertIntoListByChildren(change, changesList);
                    change.IsAdded = true;
                }
            }
            else
            {
                while (changesList.Count < changesArray.Length)
                {
                    ChangeSortItem change = changesArray.FirstOrDefault(c => !c.IsAdded && ChangesAreAllParentsInList(c, changesList));
                    if (change == null)
                    {
                        change = changesArray.FirstOrDefault(c => !c.IsAdded);
                        // avoid cyclic dependencies
                        if (change == null)
                            break;
                    }
                    ChangeInsertIntoListByParents(change, changesList, false);
                    change.IsAdded = true;
                }
            }
            return changesList;
        }

        /// <summary>
        /// When change A creates a descriptor that change B depends on, A becomes B's parent and B
        /// becomes A's child. A link that would close a loop (B already reaches A through children)
        /// is refused and recorded on A as an error showing the loop. This keeps the graph acyclic,
        /// so the recursive HasChild checks terminate.
        /// </summary>
        void ChangesSetDependencies(ChangeSortItem[] changesArray)
        {
            foreach (ChangeSortItem change in changesArray)
            {
                foreach (ChangeObjectDescriptor creates in change.Change.Creates)
                {
                    // Pairs already linked in either direction are skipped, so a change that
                    // creates several descriptors its dependent needs is linked to it only once.
                    ChangeSortItem[] dependent = changesArray.Where(c => c != change && c.Change.DependsOn.Contains(creates) && !c.Parents.Contains(change) && !change.Children.Contains(c)).Distinct().ToArray();
                    var cyclicSequence = new List<ChangeSortItem>();
                    foreach (ChangeSortItem item in dependent)
                    {
                        cyclicSequence.Clear();
                        if (item.HasChild(change, cyclicSequence))
                        {
                            cyclicSequence.Add(change);
                            string sequence = string.Join(" -> ", cyclicSequence.Select(i => string.Format("{0} ({1})", i.Change.SchemaName, i.Change.SchemaScriptBuild)));
                            change.OrderingErrors.Add("Cyclic dependency ignored: " + sequence + ".");
                        }
                        else
                        {
                            change.Children.Add(item);
                            item.Parents.Add(change);
                        }
                    }
                }
            }
        }

        bool ChangesAreAllParentsInList(ChangeSortItem item, List<ChangeSortItem> list)
        {
            return item.Parents.Count == 0 || item.Parents.All(list.Contains);
        }

        bool ChangesAreAllPChildrenInList(ChangeSortItem item, List<ChangeSortItem> list)
        {
            return item.Children.Count == 0 || item.Children.All(list.Contains);
        }

        /// <summary>
        /// Finds the position just after the last element that either is a parent supplying one of
        /// item's still-unmet dependencies or continues the unbroken leading run of smaller old
        /// orders. Example without parents: builds [10, 20, 40] and item 30 move insertAt to 1,
        /// then 2, and 40 stops the run, giving [10, 20, 30, 40].
        /// </summary>
        void ChangeInsertIntoListByParents(ChangeSortItem item, List<ChangeSortItem> list, bool preserveExportedOrder)
        {
            var notDependent = new HashSet<ChangeObjectDescriptor>(item.Change.DependsOn);
            int insertAt = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Each satisfied descriptor is then removed from notDependent, so when two parents
                // create the same object only the first one met constrains the position.
                bool isParent = list[i].Children.Contains(item) && notDependent.Any(d => list[i].Change.Creates.Contains(d));
                // When preserving exported order, a smaller-numbered element that is item's child
                // does not extend the leading run.
                if (isParent ||
                    insertAt == i && list[i].Change.SchemaScriptBuild < item.Change.SchemaScriptBuild && (!preserveExportedOrder || !list[i].Parents.Contains(item)))
                {
                    ChangeObjectDescriptor[] depedanceToDelete = notDependent.Where(d => list[i].Change.Creates.Contains(d)).ToArray();
                    foreach (ChangeObjectDescriptor desc in depedanceToDelete)
                        notDependent.Remove(desc);
                    insertAt = i + 1;
                }
            }
            if (insertAt >= list.Count)
                list.Add(item);
            else
                list.Insert(insertAt, item);
        }

        /// <summary>
        /// Walks the list from the end, moving the insertion point in front of each element that is
        /// item's child or has a larger old order, until it meets one of item's parents. Children
        /// found before that parent in the list get an error, because item now comes after them.
        /// previousExportedOrderPos holds the index of the nearest exported element after position
        /// i.
        /// </summary>
        void ChangeInsertIntoListByChildren(ChangeSortItem item, List<ChangeSortItem> list)
        {
            int insertAt = list.Count;
            bool foundParent = false;
            int previousExportedOrderPos = -1;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // The second clause also moves the point in front of exported element i when the
                // point is at or before the next exported element and their fixed numbers leave no
                // free integer. Example: builds 20 at index 2 and 22 at index 4 differ by 2, which
                // is not more than the 2 positions, so nothing new can fit between them.
                if (item.Parents.Contains(list[i]))
                    foundParent = true;
                else if (!foundParent && (list[i].Parents.Contains(item) || list[i].Change.SchemaScriptBuild > item.Change.SchemaScriptBuild) ||
                         insertAt <= previousExportedOrderPos && list[i].IsExported &&
                         list[previousExportedOrderPos].Change.SchemaScriptBuild - list[i].Change.SchemaScriptBuild <= previousExportedOrderPos - i)
                    insertAt = i;
                else if (foundParent && list[i].Parents.Contains(item))
                    list[i].OrderingErrors.Add(string.Format("This change depends on change {0} (old order {1}) which has bigger order because of its dependencies.", item.Change.SchemaName, item.Change.SchemaScriptBuild));
                if (list[i].IsExported)
                    previousExportedOrderPos = i;
            }
            if (insertAt >= list.Count)
                list.Add(item);
            else
                list.Insert(insertAt, item);
        }

        /// <summary>
        /// With preserveExportedOrder, each change whose old order lies strictly between its
        /// neighbours' new orders keeps the old order: new orders 10, 15, 20 with a middle old
        /// order of 17 become 10, 17, 20. The pass runs front to back, so a restored value is what
        /// the next change compares against. A list of one change always keeps its old order.
        /// </summary>
        void ChangesCalcNewOrder(List<ChangeSortItem> changesList, int minOrder, bool preserveExportedOrder)
        {
            if (preserveExportedOrder)
            {
                ChangesCalcNewOrderFixed(changesList, minOrder);
            }
            else
            {
                ChangesCalcNewOrderFlex(changesList, minOrder);
            }
            if (preserveExportedOrder)
            {
                for (int i = 0; i < changesList.Count; i++)
                {
                    if ((i == 0 || changesList[i].Change.SchemaScriptBuild > changesList[i - 1].NewOrder) &&
                        (i == changesList.Count - 1 || changesList[i].Change.SchemaScriptBuild < changesList[i + 1].NewOrder))
                        changesList[i].NewOrder = changesList[i].Change.SchemaScriptBuild;
                }
            }
        }

        /// <summary>
        /// Evenly spaced numbering in tens from minOrder: with minOrder 30, three changes get 30,
        /// 40, 50.
        /// </summary>
        void ChangesCalcNewOrderFlex(List<ChangeSortItem> changesList, int minOrder)
        {
            for (int i = 0; i < changesList.Count; i++)
                changesList[i].NewOrder = minOrder + i * 10;
        }

        /// <summary>
        /// Exported changes keep their old order and split the list into groups of unexported
        /// changes. Each group is numbered between the preceding exported order (minOrder - 1 for
        /// the first group) and the following one (int.MaxValue after the last).
        /// </summary>
        void ChangesCalcNewOrderFixed(List<ChangeSortItem> changesList, int minOrder)
        {
            var group = new List<ChangeSortItem>();
            int prevGroupEndsAt = minOrder - 1;
            bool isFirstGroup = true;
            foreach (ChangeSortItem change in changesList)
            {
                if (change.IsExported)
                {
                    ChangesCalcNewOrderInGroup(group, prevGroupEndsAt, change.Change.SchemaScriptBuild ?? int.MaxValue,
                                               isFirstGroup);
                    isFirstGroup = false;
                    group.Clear();
                    prevGroupEndsAt = change.Change.SchemaScriptBuild ?? 0;
                    change.NewOrder = change.Change.SchemaScriptBuild;
                }
                else
                {
                    group.Add(change);
                }
            }
            ChangesCalcNewOrderInGroup(group, prevGroupEndsAt, int.MaxValue, isFirstGroup);

            // ReSharper disable once ForCanBeConvertedToForeach
            for (int i = 1; i < changesList.Count; i++)
            {
                // Every pair with equal new orders is compared. When one is the other's parent,
                // the child gets an error, since equal numbers do not put the parent first.
                for (int j = 0; j < i; j++)
                    if (changesList[i].NewOrder == changesList[j].NewOrder)
                    {
                        if (changesList[i].Parents.Contains(changesList[j]))
                            changesList[i].OrderingErrors.Add(string.Format("This change depends on change {0} (old order {1}) but has the same new order ({2})", changesList[j].Change.SchemaName, changesList[j].Change.SchemaScriptBuild, changesList[i].NewOrder));
                        else if (changesList[j].Parents.Contains(changesList[i]))
                            changesList[j].OrderingErrors.Add(string.Format("This change depends on change {0} (old order {1}) but has the same new order ({2})", changesList[i].Change.SchemaName, changesList[i].Change.SchemaScriptBuild, changesList[j].NewOrder));
                    }
            }
        }

        /// <summary>
        /// If the tens between the bounds outnumber the group, numbers go on the next multiple of
        /// ten. Bounds 19 and 60 with three changes give 6 - 1 = 5 &gt; 3, so 20, 30, 40; two
        /// changes after 45, with int.MaxValue above, give 50, 60. Otherwise the gap is split into
        /// equal fractional steps: bounds 20 and 30 with two changes give a step of 10 / 3 and a
        /// start of round(23.33) = 23, then 26.
        /// </summary>
        void ChangesCalcNewOrderInGroup(List<ChangeSortItem> group, int prevGroupEndsAt, int nextGroupStartsAt, bool isFirstGroup)
        {
            if (group.Count == 0)
                return;
            int pos;
            float step;
            if (nextGroupStartsAt / 10 - prevGroupEndsAt / 10 > group.Count)
            {
                pos = prevGroupEndsAt / 10 * 10 + 10;
                step = 10;
            }
            else
            {
                // The first group starts at prevGroupEndsAt + 1 and divides by the group size
                // instead of size plus one.
                step = (float) (nextGroupStartsAt - prevGroupEndsAt) / (group.Count + (isFirstGroup ? 0 : 1));
                pos = isFirstGroup ? prevGroupEndsAt + 1 : (int)Math.Round(prevGroupEndsAt + step);
                // A negative step, as when the next bound is below the previous one, is set to
                // zero so every member gets the same start number.
                if (step < 0)
                    step = 0;
            }

            // ReSharper disable once ForCanBeConvertedToForeach
            for (int j = 0; j < group.Count; j++)
                group[j].NewOrder = pos + (int)Math.Round(j*step);
        }
    }
}
