/*
 * Finds the deletion rules that apply to a set of source classes and one source type, and groups
 * them for callers. Load queries CUSTM42DeletionClassBase joined with its
 * CUSTM42DeletionClassTarget records, so each result row pairs one rule with one target, or with
 * none. It keeps these rows as DeletionQueryRow objects. Result folds the rows into one
 * DeletionQueryResult per rule, each listing its distinct targets in first-seen order. Load must
 * run before ResultRows or Result is read, and each Load clears the cached Result so it is rebuilt
 * from the new rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer;
using System.Data;

namespace Valnonex.CUSTCascDel.Core.CL.Queries
{
    public class DeletionQuery
    {
        private string _sourceclasses;
        private string _sourcetype;
        /// <summary>
        /// Stays true for the parameterless and two-argument constructors, which do not set it.
        /// </summary>
        private bool _distinct = true;
        private List<DeletionQueryRow> _rows = null;
        private List<DeletionQueryResult> _result = null;
        private List<string> _additionalWhereClauses = new List<string>();

        public DeletionQuery(string sourceclasses, string sourcetype, bool distinct)
        {
            _sourceclasses = sourceclasses;
            _sourcetype = sourcetype;
            _distinct = distinct;
        }

        public void SetSourceClasses(params string[] classNames)
        {
            // Each name is trimmed of spaces and single quotes, then quoted and comma-joined. For
            // example, ("A", " 'B' ") gives 'A','B', the form the IN (...) clause in Load expects.
            _sourceclasses = string.Join(",", Array.ConvertAll(classNames, cls => "'" + cls.Trim(' ', '\'') + "'"));
        }

        public string SourceClass
        {
            // The raw string is placed into IN (...) as it is, so a value set here must already be
            // quoted and comma-separated.
            get { return _sourceclasses; }
            set { _sourceclasses = value; }
        }

        public string SourceType
        {
            get { return _sourcetype; }
            set { _sourcetype = value; }
        }

        public bool Distinct
        {
            get { return _distinct; }
            set { _distinct = value; }
        }

        public DeletionQueryRow[] ResultRows
        {
            // Returns a copy of the rows from the last Load. Before any Load, _rows is null.
            get { return _rows.ToArray(); }
        }

        public DeletionQueryResult[] Result
        {
            // Built on first access after each Load and then cached. Every call returns a new
            // array, but the DeletionQueryResult objects in it are shared.
            get {
                if (_result == null) BuildResult();
                return _result.ToArray();
            }
        }

        /// <summary>
        /// Raised at the start of Load, before the query runs.
        /// </summary>
        public event EventHandler<EventArgs> OnLoading;

        /// <summary>
        /// Raised at the end of Load, after the rows have been replaced.
        /// </summary>
        public event EventHandler<EventArgs> OnLoaded;

        public void AddAdditionalWhereClause(string w)
        {
            // At Load, each added clause is wrapped in parentheses and ANDed with the source
            // clause. Added clauses are kept across Loads until ClearAdditionalWhereClauses is
            // called.
            _additionalWhereClauses.Add(w);
        }

        public void ClearAdditionalWhereClauses()
        {
            _additionalWhereClauses.Clear();
        }

        public DeletionQuery()
        {
        }

        public DeletionQuery(string sourceclasses, string sourcetype)
        {
            _sourceclasses = sourceclasses;
            _sourcetype = sourcetype;
        }

        public DeletionQuery Load()
        {
            if (OnLoading != null) OnLoading(this, new EventArgs());
            // When the schema lacks the OnlyFragment attribute, a constant 0 column takes its
            // name, so DeletionQueryRow can read OnlyFragment either way.
            string onlyfragment = SPSDataEngineSchemaReader.ClassHasAttribute("CUSTM42DeletionClassBase", "OnlyFragment") ? "[OnlyFragment]" : "0 AS [OnlyFragment]";
            // The rule ID and the target ID are aliased gtc__001 and gtc__002, and
            // DeletionQueryRow reads them by these names, so the aliases and that constructor must
            // change together. Columns prefixed T(CUSTM42DeletionClassTarget) come from each
            // rule's target records.
            FragmentRequestReport frr = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName("CUSTM42DeletionClassBase"), "[ID] AS [gtc__001],[Expression-ObjectID] AS [ObjectID],[SourceClass],[SourceType],[TargetClass],[WhereClause],[AsqlPath],[ReversePath]," + onlyfragment + ",T(CUSTM42DeletionClassTarget).[ID] AS [gtc__002],T(CUSTM42DeletionClassTarget).[TargetType] AS [TargetType]");
            List<string> whereClauses = new List<string>();
            // A rule matches when its SourceClass is one of the given classes and its SourceType
            // equals the given type or the wildcard '*'. Single quotes in the type are doubled for
            // the literal, so O'X becomes 'O''X'.
            whereClauses.Add(String.Format("[SourceClass] IN ({0}) AND ([SourceType] = '{1}' OR [SourceType] = '*')", _sourceclasses, _sourcetype.Replace("'", "''")));
            whereClauses.AddRange(_additionalWhereClauses);
            // The list always has at least the source clause. One clause is used bare; with more,
            // each is parenthesised and the results are joined, as in (A) AND (B).
            if (whereClauses.Count == 1) frr.Where = whereClauses[0]; else if (whereClauses.Count > 1) frr.Where = String.Join(" AND ", whereClauses.ConvertAll(w => "(" + w + ")").ToArray());
            frr.AllowDistinct = _distinct;
            frr.Load();
            // Cleared so that the next read of Result rebuilds it from the new rows.
            _result = null;
            _rows = new List<DeletionQueryRow>();
            foreach (DataRow dr in frr.DataSet.Tables[0].Rows)
            {
                _rows.Add(new DeletionQueryRow(dr));
            }
            if (OnLoaded != null) OnLoaded(this, new EventArgs());
            return this;
        }

        /// <summary>
        /// Groups rows by RuleFragmentID. The first row of a rule creates its result and fixes its
        /// fields, and later rows of that rule only add targets. Rows with an empty
        /// TargetFragmentID add no target, and a repeated target is kept once. For example, rows
        /// (R1,T1), (R1,T2), (R1,T1) give one result with targets T1 and T2. Results keep the order
        /// of the rows.
        /// </summary>
        private void BuildResult()
        {
            var fragResults = new SortedList<Guid, DeletionQueryResult>();
            _result = new List<DeletionQueryResult>();
            foreach (var row in _rows)
            {
                DeletionQueryResult fragResult;
                if (!fragResults.TryGetValue(row.RuleFragmentID, out fragResult))
                {
                    fragResult = new DeletionQueryResult();
                    // Takes .Value, so every row that starts a rule must carry an ObjectID.
                    fragResult.ObjectID = row.ObjectID.Value;
                    fragResult.SourceClass = row.SourceClass;
                    fragResult.SourceType = row.SourceType;
                    fragResult.TargetClass = row.TargetClass;
                    fragResult.WhereClause = row.WhereClause;
                    fragResult.AsqlPath = row.AsqlPath;
                    fragResult.ReversePath = row.ReversePath;
                    fragResult.OnlyFragment = row.OnlyFragment;
                    fragResults[row.RuleFragmentID] = fragResult;
                    _result.Add(fragResult);
                }
                if (row.TargetFragmentID != Guid.Empty)
                {
                    DeletionQueryResult.TargetsResult targetsResult;
                    if (!fragResult.TargetsResultIndex.TryGetValue(row.TargetFragmentID, out targetsResult))
                    {
                        targetsResult = new DeletionQueryResult.TargetsResult();
                        targetsResult.TargetType = row.TargetType;
                        fragResult.TargetsResultIndex[row.TargetFragmentID] = targetsResult;
                        fragResult.TargetsResultList.Add(targetsResult);
                    }
                }
            }
        }

        [Serializable()]
        public class DeletionQueryResult
        {
            public Guid ObjectID;
            public string SourceClass;
            public string SourceType;
            public string TargetClass;
            public string WhereClause;
            public string AsqlPath;
            public string ReversePath;
            public bool OnlyFragment;
            /// <summary>
            /// Resolves each target's type name on every call and drops names that are not existing
            /// types, so the list can be shorter than TargetsResultList.
            /// </summary>
            public List<Guid> TargetTypeIDs
            {
                get
                {
                    return this.TargetsResultList.Select(t => t.TargetTypeId).Where(id => id != Guid.Empty).ToList();
                }
            }
            public readonly List<TargetsResult> TargetsResultList = new List<TargetsResult>();
            /// <summary>
            /// Used only while building, to find a target by its fragment ID. TargetsResultList
            /// keeps the first-seen order.
            /// </summary>
            internal readonly SortedList<Guid, TargetsResult> TargetsResultIndex = new SortedList<Guid, TargetsResult>();

            [Serializable()]
            public class TargetsResult
            {
                public string TargetType;
                public Guid TargetTypeId
                {
                    // Guid.Empty when the schema has no type by that name.
                    get { return SPSDataEngineSchemaReader.TypeExists(TargetType) ? SPSDataEngineSchemaReader.TypeGetIDFromName(TargetType) : Guid.Empty; }
                }
            }
        }

        [Serializable()]
        public class DeletionQueryRow
        {
            internal readonly Guid RuleFragmentID;
            public Guid? ObjectID;
            public string SourceClass;
            public string SourceType;
            public string TargetClass;
            public string WhereClause;
            public string AsqlPath;
            public string ReversePath;
            public bool OnlyFragment;
            internal readonly Guid TargetFragmentID;
            public string TargetType;

            public DeletionQueryRow()
            {
            }

            /// <summary>
            /// Reads columns by the aliases chosen in Load. A null gtc__001 or gtc__002 becomes
            /// Guid.Empty, and a null OnlyFragment becomes false.
            /// </summary>
            internal DeletionQueryRow(DataRow dataRow)
            {
                if (dataRow.IsNull("gtc__001")) this.RuleFragmentID = Guid.Empty; else this.RuleFragmentID = (Guid)dataRow["gtc__001"];
                if (dataRow.IsNull("ObjectID")) this.ObjectID = null; else this.ObjectID = (Guid?)dataRow["ObjectID"];
                if (dataRow.IsNull("SourceClass")) this.SourceClass = null; else this.SourceClass = (Convert.ToString(dataRow["SourceClass"]));
                if (dataRow.IsNull("SourceType")) this.SourceType = null; else this.SourceType = (Convert.ToString(dataRow["SourceType"]));
                if (dataRow.IsNull("TargetClass")) this.TargetClass = null; else this.TargetClass = (Convert.ToString(dataRow["TargetClass"]));
                if (dataRow.IsNull("WhereClause")) this.WhereClause = null; else this.WhereClause = (string)dataRow["WhereClause"];
                if (dataRow.IsNull("AsqlPath")) this.AsqlPath = null; else this.AsqlPath = (Convert.ToString(dataRow["AsqlPath"]));
                if (dataRow.IsNull("ReversePath")) this.ReversePath = null; else this.ReversePath = (Convert.ToString(dataRow["ReversePath"]));
                if (dataRow.IsNull("OnlyFragment")) this.OnlyFragment = false; else this.OnlyFragment = Convert.ToBoolean(dataRow["OnlyFragment"]);
                if (dataRow.IsNull("gtc__002")) this.TargetFragmentID = Guid.Empty; else this.TargetFragmentID = (Guid)dataRow["gtc__002"];
                if (dataRow.IsNull("TargetType")) this.TargetType = null; else this.TargetType = (Convert.ToString(dataRow["TargetType"]));
            }
        }
    }
}
