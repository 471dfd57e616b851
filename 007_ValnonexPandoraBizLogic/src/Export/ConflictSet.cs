/*
 * Keeps a list of ExternalReference conflicts in which no entry IsFullyEqual an entry already
 * present. Add checks for an equal entry before it appends. AddRange and Union pass every item
 * through Add. RemoveConflicts drops entries by ID, and MergeOperations copies Operation values
 * from another set onto the matching entries here.
 */
using Valnonex.Pandora.Contracts.Export;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Export
{
    public class ConflictSet
    {
		/// <summary>
		/// Static, so every ConflictSet instance shares this one lock object rather than having one
		/// per set.
		/// </summary>
		private static object _lock = new object();
		private List<ExternalReference> _conflicts;

		public ConflictSet()
		{
			_conflicts = new List<ExternalReference>();
		}

		public ConflictSet(ExternalReference[] conflicts)
			: this()
        {
			if (conflicts == null)
			{
				throw new ArgumentNullException("conflicts", "Source Conflicts cannot be null.");
			}
			AddRange(conflicts);
		}

		/// <summary>
		/// Wraps the live list, so later adds show through it; RemoveConflicts swaps in a new list,
		/// so a wrapper taken before that still shows the old entries.
		/// </summary>
		public IReadOnlyList<ExternalReference> Objects => _conflicts.AsReadOnly();

		public void Add(ExternalReference obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj", "Object info cannot be null.");
			}
			if (!_conflicts.Any(c => c.IsFullyEqual(obj)))
			{
				_conflicts.Add(obj);
			}
		}

		public void AddRange(IEnumerable<ExternalReference> objects)
		{
			if (objects == null)
			{
				throw new ArgumentNullException("objects", "Objects cannot be null.");
			}
			lock (_lock)
			{
				foreach (ExternalReference obj in objects)
				{
					Add(obj);
				}
			}
		}

		public void Union(ConflictSet right)
		{
			if (right == null)
			{
				throw new ArgumentNullException("right", "Right hand list cannot be null.");
			}
			AddRange(right.Objects);
		}

		/// <summary>
		/// Does nothing when values is null, the set is empty or values has no items; every item in
		/// values must be a Guid or the cast throws.
		/// </summary>
		public void RemoveConflicts(System.Collections.IEnumerable values)
		{
			if (values != null && _conflicts != null && _conflicts.Any())
			{
                var valuesArray = values.Cast<System.Guid>().ToArray();

                if (valuesArray.Length == 0)
                {
                    return;
                }
                lock (_lock)
				{
					// Builds a new list of the entries whose ExternalReferenceId is not in
					// valuesArray and replaces the old list with it.
					_conflicts = _conflicts.Where(c => !valuesArray.Contains(c.ExternalReferenceId)).ToList();
				}
			}		
		}

		public void MergeOperations(ConflictSet right)
		{
			if (right == null)
			{
				throw new ArgumentNullException("right", "Right hand list cannot be null.");
			}
			lock (_lock)
			{
				foreach (ExternalReference conflict in right.Objects)
				{
					// Only the first fully equal entry is updated; Add never appends an entry
					// equal to one already held.
					ExternalReference externalReference = _conflicts.FirstOrDefault(c => c.IsFullyEqual(conflict));
					if (externalReference != null)
					{
						externalReference.Operation = conflict.Operation;
					}
				}
			}
		}
    }
}
