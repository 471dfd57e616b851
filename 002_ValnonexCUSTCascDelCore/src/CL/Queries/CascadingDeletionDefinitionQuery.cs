/*
 * Reads cascading-deletion rules from the data layer. Load builds a report request over
 * CUSTM42DeletionClassBase fragments joined to their CUSTM42DeletionClassTarget fragments, filters
 * it by source class, source type and any added where clauses, and stores one flat row per
 * returned data row. Result then folds those flat rows into one entry per rule fragment, each
 * carrying its distinct target types. The grouped result is built lazily on first read and
 * discarded by every Load, so Load must run before ResultRows or Result is read; OnLoading and
 * OnLoaded are raised around each Load.
 */
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using System;
using System.Data;
using System.Collections.Generic;

namespace Valnonex.CUSTCascDel.Core.CL.Queries
{
    public class CascadingDeletionDefinitionQuery
    {
        /// <summary>
        /// Load inserts this as given inside the SQL IN (...) list, so it must already be text that
        /// list accepts, for example one or more quoted names separated by commas.
        /// </summary>
        private string _classes;
        /// <summary>
        /// Load compares this with the SourceType column alongside the '*' wildcard, after doubling
        /// any single quotes in it.
        /// </summary>
        private string _typeName;

        /// <summary>
        /// The class of the object that iw about to be deleted
        /// </summary>
        public string SourceClass
        {
            get
            {
                return _classes;
            }
            set
            {
                _classes = value;
            }
        }

        /// <summary>
        /// The type of the object that is about to be deleted
        /// </summary>
        public string SourceType
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;
            }
        }

        /// <summary>
        /// Load copies this to the request's AllowDistinct each time it runs; the default is true.
        /// </summary>
        private bool _distinct = true;

        /// <summary>
        /// Specifies, if the query will only return distinct results.
        /// </summary>
        public bool Distinct
        {
            get
            {
                return _distinct;
            }
            set
            {
                _distinct = value;
            }
        }

        /// <summary>
        /// Null until the first Load, so ResultRows needs Load to have run; each read returns a new
        /// array copied from the list.
        /// </summary>
        private List<CascadingDeletionDefinitionQueryRow> _rows = null;
        public CascadingDeletionDefinitionQueryRow[] ResultRows
        {
            get
            {
                return _rows.ToArray();
            }
        }

        [System.Serializable]
        public class CascadingDeletionDefinitionQueryRow
        {
            /// <summary>
            /// Filled from the gtc__001 column, the ID of the base rule fragment; BuildResult
            /// groups rows by it.
            /// </summary>
            internal readonly Guid RuleFragmentID;
            public Guid? ObjectID;
            public string SourceClass;
            public string SourceType;
            public string TargetClass;
            public bool OnlyFragment;
            /// <summary>
            /// Filled from the gtc__002 column, the ID of the joined target fragment; it is
            /// Guid.Empty when the rule row came back without a target.
            /// </summary>
            internal readonly Guid TargetFragmentID;
            public string TargetType;

            public CascadingDeletionDefinitionQueryRow()
            {
                //This constructor is needed for serialization.
            }

            internal CascadingDeletionDefinitionQueryRow(DataRow dataRow)
            {
                // Each nullable column falls back to a default: Guid.Empty for the fragment IDs,
                // null for ObjectID and the strings, false for OnlyFragment.
                if (dataRow.IsNull("gtc__001")) RuleFragmentID = Guid.Empty; else RuleFragmentID = (Guid)dataRow["gtc__001"];
                if (dataRow.IsNull("ObjectID")) ObjectID = null; else ObjectID = (Guid)dataRow["ObjectID"];
                if (dataRow.IsNull("SourceClass")) SourceClass = null; else SourceClass = dataRow["SourceClass"].ToString();
                if (dataRow.IsNull("SourceType")) SourceType = null; else SourceType = dataRow["SourceType"].ToString();
                if (dataRow.IsNull("TargetClass")) TargetClass = null; else TargetClass = dataRow["TargetClass"].ToString();
                if (dataRow.IsNull("OnlyFragment")) OnlyFragment = false; else OnlyFragment = Convert.ToBoolean(dataRow["OnlyFragment"]);
                if (dataRow.IsNull("gtc__002")) TargetFragmentID = Guid.Empty; else TargetFragmentID = (Guid)dataRow["gtc__002"];
                if (dataRow.IsNull("TargetType")) TargetType = null; else TargetType = dataRow["TargetType"].ToString();
            }
        }


        private List<CascadingDeletionDefinitionQueryResult> _result = null;
        public CascadingDeletionDefinitionQueryResult[] Result
        {
            get
            {
                // Built lazily; Load resets _result to null so the next read regroups the fresh
                // rows.
                if (_result == null) this.BuildResult();
                return _result.ToArray();
            }
        }

        [Serializable]
        public class CascadingDeletionDefinitionQueryResult
        {
            public Guid ObjectID;
            public string SourceClass;
            public string SourceType;
            public string TargetClass;
            public bool OnlyFragment;
            public readonly List<TargetsResult> TargetsResultList = new List<TargetsResult>();
            /// <summary>
            /// Keyed by target fragment ID so BuildResult adds each target only once, even if it
            /// appears in several rows; TargetsResultList keeps the same entries in first-seen
            /// order.
            /// </summary>
            internal readonly SortedList<Guid, TargetsResult> TargetsResultIndex = new SortedList<Guid, TargetsResult>();

            [Serializable]
            public class TargetsResult
            {
                public string TargetType;
            }
        }

        /// <summary>
        /// Event triggered when the loading starts
        /// </summary>
        public event EventHandler<EventArgs> OnLoading;

        /// <summary>
        /// Event triggered when the loading is done
        /// </summary>
        public event EventHandler<EventArgs> OnLoaded;

        /// <summary>
        /// Groups the flat rows. The first row for each rule fragment ID creates a result that
        /// takes its object and source fields, and each row with a target fragment ID adds that
        /// target once. Example: rows (R1,T1), (R1,T2), (R1,T1), (R2,none) give two results in that
        /// order, R1 with targets T1 and T2 and R2 with an empty target list.
        /// </summary>
        private void BuildResult()
        {
            SortedList<Guid, CascadingDeletionDefinitionQueryResult> results = new SortedList<Guid, CascadingDeletionDefinitionQueryResult>();

            _result = new List<CascadingDeletionDefinitionQueryResult>();

            foreach (CascadingDeletionDefinitionQueryRow row in _rows)
            {
                CascadingDeletionDefinitionQueryResult result;

                if (!results.TryGetValue(row.RuleFragmentID, out result))
                {
                    result = new CascadingDeletionDefinitionQueryResult();
                    result.ObjectID = row.ObjectID.Value;
                    result.SourceClass = row.SourceClass;
                    result.SourceType = row.SourceType;
                    result.TargetClass = row.TargetClass;
                    result.OnlyFragment = row.OnlyFragment;

                    results[row.RuleFragmentID] = result;
                    _result.Add(result);
                }

                // Guid.Empty marks a row without a target fragment; it still yields its rule
                // entry, but adds no target.
                if (row.TargetFragmentID != Guid.Empty)
                {
                    CascadingDeletionDefinitionQueryResult.TargetsResult targetsResult;
                    if (!result.TargetsResultIndex.TryGetValue(row.TargetFragmentID, out targetsResult))
                    {
                        targetsResult = new CascadingDeletionDefinitionQueryResult.TargetsResult();
                        targetsResult.TargetType = row.TargetType;
                        result.TargetsResultIndex[row.TargetFragmentID] = targetsResult;
                        result.TargetsResultList.Add(targetsResult);
                    }
                }
            }
        }

        private List<string> _additionalWhereClauses = new List<string>();

        /// <summary>
        /// At Load each clause is wrapped in parentheses and joined to the source filter with AND;
        /// the list persists across Loads until ClearAdditionalWhereClauses is called.
        /// </summary>
        public void AddAdditionalWhereClause(string w)
        {
            _additionalWhereClauses.Add(w);
        }

        public void ClearAdditionalWhereClauses()
        {
            _additionalWhereClauses.Clear();
        }


        /// <summary>
        /// Creates an empty instance of the query.
        /// </summary>
        public CascadingDeletionDefinitionQuery()
        { }

        /// <summary>
        /// Creates a query object and immediately assigns values to query parameters.
        /// </summary>
        /// <param name="classes">CIRCULAR REFERENCE: CUSTM42DeletionClassBase.SourceClass -> Classes.CustM42DeletionClassBase.SourceClass</param>
        /// <param name="typeName">CIRCULAR REFERENCE: CustM42DeletionClassBase.SourceType -> Classes.CustM42DeletionClassBase.SourceType</param>
        public CascadingDeletionDefinitionQuery(string classes, string typeName)
        {
            _classes = classes;
            _typeName = typeName;
        }

        /// <summary>
        /// Starts query execution.
        /// </summary>
        /// <returns>A reference to itself, for chaining</returns>
        public CascadingDeletionDefinitionQuery Load()
        {
            if (OnLoading != null) OnLoading(this, new EventArgs());

            // Selects base fragment columns together with target fragment columns, so a rule with
            // several targets comes back as several rows, which BuildResult later folds together.
            FragmentRequestReport req = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName("CUSTM42DeletionClassBase"),
                    @"[ID] AS [gtc__001],[Expression-ObjectID] AS [ObjectID],[SourceClass],[SourceType],[TargetClass],[OnlyFragment],T(CUSTM42DeletionClassTarget).[ID] AS [gtc__002],T(CUSTM42DeletionClassTarget).[TargetType] AS [TargetType]");

            List<string> wheres = new List<string>();
            // A rule matches when its SourceClass is in the given list and its SourceType equals
            // the requested type or the wildcard '*'.
            wheres.Add(String.Format(@"( [SourceClass] IN ({0}) ) AND ( [SourceType] IN ('{1}', '*') )", _classes, _typeName.Replace("'", "''")));
            wheres.AddRange(_additionalWhereClauses);

            // With no added clauses the base filter is used alone; otherwise each clause is
            // parenthesised and joined, so the base filter plus "X" gives "(base) AND (X)".
            if (wheres.Count == 1) req.Where = wheres[0];
            else if (wheres.Count > 1) req.Where = string.Join(" AND ", wheres.ConvertAll<string>((w) => "(" + w + ")").ToArray());

            req.AllowDistinct = _distinct;
            req.Load();

            // Clears the cached grouping so that Result reflects the rows about to be read.
            _result = null;

            _rows = new List<CascadingDeletionDefinitionQueryRow>();

            foreach (DataRow row in req.DataSet.Tables[0].Rows)
            {
                _rows.Add(new CascadingDeletionDefinitionQueryRow(row));
            }

            if (OnLoaded != null) OnLoaded(this, new EventArgs());

            return this;
        }
    }
}
