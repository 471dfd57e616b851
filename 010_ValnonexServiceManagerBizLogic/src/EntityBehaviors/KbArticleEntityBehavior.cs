/*
 * Adds create, add, save and read logic to knowledge base article records. Creating can prefill an
 * article from tickets named in the dialog parameters, and adding stamps creation data. Saving can
 * fork the pre-edit state into a stored older version, derives plain-text solutions, stamps
 * revision data, tags iframes, and evicts three cached data queries. Reading through a portal
 * widget checks the user's visibility of the article and counts a view. The database provider and
 * user profile are resolved from the resolver on first use and kept per instance.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
				
				{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Valnonex.Persistence;
    using Resources;
    using Valnonex.Common;
    using Valnonex.Common.Extensions;
    using Valnonex.Common.Html;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Contracts.DataQuery;
    using Valnonex.Pandora.Contracts.Dialog;
    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Valnonex.ServiceManager.BizLogic.Utility;
using Newtonsoft.Json.Linq;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.Common.Config;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Security;

    public class KbArticleEntityBehavior : GenericEntityBehavior<KbArticleRecord>
        {
        public KbArticleEntityBehavior(IDependencyResolver resolver)
            {
            this.Resolver = resolver;
            }

        /// <summary>
        /// Set once by the constructor; the lazy lookups below and the per-call service lookups all
        /// go through it.
        /// </summary>
        public IDependencyResolver Resolver
            {
            get;
            }

        protected IPandoraUserProfile UserProfile
            {
            get
            {
                // Resolved on first access and kept in _userProfile, so later calls on this
                // instance reuse the same profile.
                return _userProfile ?? (_userProfile = this.Resolver.Get<IPandoraUserProfile>());
                }
            }

        public override void OnCreating(KbArticleRecord item, BehaviorActionContext context)
            {
            base.OnCreating(item, context);

            // Status 141 is set before the ticket fill, which sets the same value again when
            // exactly one ticket is selected.
            item.CommonBase.Status = 141;

            FillFromTicket(item, context);
            }

        public override void OnAdding(KbArticleRecord dbRecord, BehaviorActionContext context)
            {
            base.OnAdding(dbRecord, context);

            // Creation time is stored in UTC, like the revision stamp ExtraProcessing writes on
            // every save.
            dbRecord.KbArticleBase.CreatedOn = DateTime.UtcNow;
            dbRecord.KbArticleBase.CreatedBy = this.UserProfile.UserId;
            }

        public override void OnSaving(KbArticleRecord dbRecord, BehaviorActionContext context)
            {
            base.OnSaving(dbRecord, context);

            // The edited record's SPS object; it receives the version link and also supplies the
            // language table used by FillSolutionText.
            var newSpsObject = (SPSObject)dbRecord.Adapter.Source;
            // Versioning runs only for updates made through a dialog while the general setting is
            // on; adds and non-dialog saves skip it.
            if (context.Action == BehaviorAction.Update && GeneralSettings.EnableKbArticleVersion && context is DialogActionContext dialogActionContext)
                {
                var jObject = JObject.Parse(dialogActionContext.RawData);
                // The raw JSON must carry CreateNewVersionKBArticle equal to "save" in any letter
                // case; a missing property gives null and skips the fork.
                if (jObject.Value<string>("CreateNewVersionKBArticle")?.ToLower() == "save")
                    {
                    var oldSpsObject = (SPSObject)context.OldValue.Adapter.Source;
                    // The copy is taken from the pre-edit record, so the stored earlier version
                    // keeps the old content while the current record carries the edits.
                    var spsObject = oldSpsObject.CreateCopy();
                    var newId = ConvertHelper.ParseGuid(spsObject["SVMKBArticleClassBase"]["ID"]);
                    var version = ConvertHelper.ParseInt(spsObject["SVMKBArticleClassBase"]["Version"]);
                    // Persists the copy; the edited record then points Parent at the copy's ID and
                    // takes the next number, e.g. an article at version 3 leaves a saved copy at 3
                    // and becomes version 4.
                    spsObject.Update();
                    newSpsObject.Related["SVMKBArticleClassBase", "Parent"].AddRef(newId);
                    newSpsObject["SVMKBArticleClassBase"]["Version"] = version + 1;
                    }
                }

            // Plain text is derived from Solution as it stands before ExtraProcessing rewrites
            // iframes in that HTML.
            FillSolutionText(newSpsObject, dbRecord.KbArticleBase);
            ExtraProcessing(dbRecord.KbArticleBase);
            // Runs on every save, versioned or not.
            this.ClearKbArticleDataQueryCache();
            }

        public override void OnGetting(Guid id, DataDescriptor descriptor)
            {
            base.OnGetting(id, descriptor);

            // Only reads that pass a Widget parameter are checked and counted; other gets end
            // after the base call.
            if (descriptor == null || !descriptor.Parameters.TryGetValue("Widget", out var widget))
                {
                return;
                }

            var widgetId = ConvertHelper.ParseGuid(widget);
            var portalId = this.Resolver.Get<Valnonex.ServiceRepository.Contracts.Settings.IGlobalConfiguration>().General.PortalApplication;
            using (new SpsBizLogicSecurityContext())
                {
                // Counts content widgets with this ID that target the KB article entity and belong
                // to the portal application; a zero count skips both the permission check and the
                // view counter.
                var widgetCount = this.DbProvider.GetRecordCount(
                    "PDRContentWidgetClassBase",
                    $"[Expression-ObjectID] = '{widgetId}' AND T(PDRContentWidgetClassDialog).Entity = 'SVMKBArticleType' AND Applications.ID = '{portalId}'",
                    null,
                    true);
                if (widgetCount > 0)
                    {
                    // Combines the user's article visibility filter with this article's ID; a zero
                    // count means the user cannot see it, and the read fails with the localized
                    // NoPermissions message.
                    var kbArticleBasicWhereExpression = KBArticleHelper.GetKBArticleBasicWhereExpression(SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID) + $" AND [Expression-ObjectID] = '{id}'";
                    if (this.DbProvider.GetRecordCount(
                            "SVMKBArticleClassBase",
                            kbArticleBasicWhereExpression,
                            null,
                            true) == 0)
                        {
                        throw new PandoraException(GRM.GetString(typeof(KbArticleEntityBehavior), "NoPermissions"));
                        }

                    // The counter is raised under a scope opened with the Suppress option and
                    // history disabled, then completed explicitly; the new value is given as an
                    // expression on the stored column rather than read and written back.
                    using (var transactionScope = new SPSTransactionScope(SPSTransactionScopeOption.Suppress))
                        {
                        transactionScope.DisableHistory = true;
                        this.DbProvider.Update(
                            "SVMKBArticleClassStatistics",
                            "ViewCount",
                            "ViewCount + 1 AS ViewCount",
                            $"[Expression-ObjectID] = '{id}'");
                        transactionScope.Complete();
                        }
                    }
                }
            }

        /// <summary>
        /// Returns the dialog's selectedObjects IDs, or an empty list when the context is not a
        /// dialog, has no parameters, or fromTicket is not exactly "true" (case-sensitive).
        /// </summary>
        protected List<Guid> GetTicketList(BehaviorActionContext context)
            {
            var result = new List<Guid>();
            var dialogContext = context as DialogActionContext;
            if (string.IsNullOrEmpty(dialogContext?.Parameters))
                {
                return result;
                }

            var parameters = dialogContext.ParseParameters();
            if (!parameters.TryGetValue("fromTicket", out var fromTicket) || fromTicket != "true")
                {
                return result;
                }

            result = dialogContext.GetParameterArrayValue("selectedObjects").ToList();
            return result;
            }

        /// <summary>
        /// Every selected ticket row adds its activity and its category as relations; with exactly
        /// one ticket the subject, status, type and a solution built from the description and
        /// journal are copied too.
        /// </summary>
        protected void FillFromTicket(KbArticleRecord dbRecord, BehaviorActionContext context)
            {
            // Non-dialog contexts leave the record unchanged, as does a fromTicket value other
            // than exactly "true".
            if (!(context is DialogActionContext dialogContext))
                {
                return; // NOSONAR
                }

            var parameters = dialogContext.ParseParameters();
            if (!parameters.TryGetValue("fromTicket", out var fromTicket) || fromTicket != "true")
                {
                return; // NOSONAR
                }

            var selectedObjects = this.GetTicketList(context);
            if (selectedObjects.Count == 0)
                {
                return; // NOSONAR
                }

            // Builds an IN list of quoted GUIDs, e.g. IDs g1 and g2 give IN ('g1', 'g2').
            var inCondition = $"IN ({string.Join(", ", selectedObjects.Select(item => $"'{item}'"))})";

            var isOneTicketSelected = selectedObjects.Count == 1;
            var selectList = @"
ID AS ID,
Category AS Category";
            // Subject, description and reason columns are fetched only when one ticket is
            // selected.
            if (isOneTicketSelected)
                {
                selectList += ", Subject AS Subject, DescriptionHTML AS Description, T(SPSCommonClassBase).Reason AS Reason";
                }
            var activitybase = this.DbProvider.GetData(
                "SPSActivityClassBase",
                selectList,
                "[Expression-ObjectID] " + inCondition);
            // Rows come back only for IDs that exist as activities, so unknown selections add no
            // relations.
            for (var i = 0; i < activitybase.Rows.Count; i++)
                {
                var dataRow = activitybase.Rows[i];
                var activityId = (Guid)dataRow["ID"];
                var activityCategoryId = (Guid)dataRow["Category"];
                dbRecord.KbArticleBase.AddRelation("RelatedActivities", activityId);
                dbRecord.KbArticleBase.AddRelation("Categories", activityCategoryId);

                if (isOneTicketSelected)
                    {
                    dbRecord.KbArticleBase.Subject = dataRow["Subject"].ToString();

                    dbRecord.CommonBase.Status = 141;

                    // Add extra data to solution from ticket
                    var selectedObjectTypeId = DataHelper.GetTypeId(selectedObjects[0]);
                    // A problem ticket can also set the article type from the problem's reason; a
                    // lookup result of 0 keeps the current type.
                    if (SVMConst.ProblemTypeId == selectedObjectTypeId)
                        {
                        var kbArticleType = this.GetKbArticleTypeByProblemId(selectedObjects[0]);
                        if (kbArticleType != 0)
                            {
                            dbRecord.KbArticleBase.Type = kbArticleType;
                            }
                        }

                    // Hidden entries and entries lacking a creation date or creator are excluded.
                    var journalEntries = Valnonex.BizLogic.Common.Journal.JournalManager.GetObjectEntries(selectedObjects[0], showHidden: false, where: "NOT(CreatedDate IS NULL OR Creator IS NULL)");
                    var solutionBuilder = new StringBuilder();
                    // A DBNull description fails the string test and is left out.
                    if (dataRow["Description"] is string)
                        {
                        solutionBuilder.AppendLine(dataRow["Description"].ToString());
                        solutionBuilder.AppendLine("<br/>");
                        }

                    // Entries are appended from the last in the list to the first, skipping empty
                    // bodies; e.g. description D and entries [A with header H, B without header]
                    // give D, <br/>, <br/>, B, <br/>, <br/>, H, <br/>, A, <br/>, each on its own
                    // line.
                    for (var n = journalEntries.Count - 1; n >= 0; n--)
                        {
                        var header = journalEntries[n].FullHeader;
                        var body = journalEntries[n].Body;
                        if (body.Length > 0)
                            {
                            if (solutionBuilder.Length > 0)
                                {
                                solutionBuilder.AppendLine("<br/>");
                                }

                            if (!string.IsNullOrEmpty(header))
                                {
                                solutionBuilder.AppendLine(header);
                                solutionBuilder.AppendLine("<br/>");
                                }

                            solutionBuilder.AppendLine(body);
                            solutionBuilder.AppendLine("<br/>");
                            }
                        }

                    dbRecord.KbArticleBase.Solution = solutionBuilder.ToString();
                    }
                }

            // Reached whenever tickets were selected, for both relation names, even if no activity
            // rows matched.
            dbRecord.AddInitialMultiRelation(dbRecord.KbArticleBase, "RelatedActivities");
            dbRecord.AddInitialMultiRelation(dbRecord.KbArticleBase, "Categories");
            }

        /// <summary>
        /// The reason's display string is read only when the problem has State 204 and Reason 413
        /// or 403, then matched against SVMKBArticlePickupType display strings; a blank reason, no
        /// qualifying row or no matching type all yield 0.
        /// </summary>
        private int GetKbArticleTypeByProblemId(Guid objectId)
        {
            var reason = this.DbProvider.GetData("SPSCommonClassBase", "subquery(SPSCommonPickupObjectStateReason as r, r.DisplayString, r.Value = base.Reason) as Reason", $"[Expression-ObjectID] = '{objectId}' AND State = 204 AND Reason IN (413,403)", row => ConvertHelper.ParseString(row["Reason"], string.Empty)).FirstOrDefault(); // NOSONAR
            if (!string.IsNullOrWhiteSpace(reason))
            {
                // The reason is trimmed and its single quotes doubled so it forms one quoted
                // literal in the filter.
                return this.DbProvider.GetData("SVMKBArticlePickupType", "Value", "DisplayString = '" + reason.Trim().Replace("'", "''") + "'", row => ConvertHelper.ParseInt(row["Value"], 0)).FirstOrDefault();
            }

            return 0;
        }

        private void ExtraProcessing(KbArticleBaseFragment kbArticleBaseFragment)
            {
            if (kbArticleBaseFragment == null)
                {
                return; // NOSONAR
                }

            // Stamps revision time in UTC, the reviser and the ModifiedInUUX flag before the
            // iframe rewrite.
            kbArticleBaseFragment.LastRevisedOn = DateTime.UtcNow;
            kbArticleBaseFragment.LastRevisedBy = this.UserProfile.UserId;
            kbArticleBaseFragment.ModifiedInUUX = true;
            if (!string.IsNullOrWhiteSpace(kbArticleBaseFragment.Solution))
                {
                // The greedy pattern cannot cross line breaks, so a match runs from the first
                // <iframe to the last iframe> on a line; a match without "media" anywhere
                // (case-sensitive) gets it, e.g. <iframe src="x"></iframe> becomes <iframe media
                // src="x"></iframe>, and <IFRAME comes out lower-case.
                kbArticleBaseFragment.Solution = _rgxIFrameMedia.Replace(
                    kbArticleBaseFragment.Solution,
                    match =>
                        {
                            if (match.Success && match.Value.IndexOf(_dataMediaAttribute, StringComparison.Ordinal) == -1)
                            {
                                return $"<iframe media {match.Value.Substring(_frameLength)}";
                            }

                            return match.Value;
                        });
                }
            }

        /// <summary>
        /// Evicts each fixed KB article data query from the data query service cache, building the
        /// key from the query's PDRDataQueryClassBase row; IDs whose query object is not found are
        /// skipped.
        /// </summary>
        private void ClearKbArticleDataQueryCache()
            {
            var queryService = this.Resolver.Get<IDataQueryService>();
            using (new SpsBizLogicSecurityContext())
                {
                foreach (var id in _kbArticleDataQueries)
                    {
                    var spsObject = talnerex.SPS.DataLayer.ObjectRequest.GetSPSObject(_dataQueryTypeId, id);
                    if (spsObject == null)
                        {
                        continue;
                        }

                    var tableRow = spsObject["PDRDataQueryClassBase"];
                    queryService.RemoveDataQueryFromCache(new DataQueryInfo
                        {
                        Id = id,
                        SchemaClassName =
                            ConvertHelper.ParseString(tableRow["SchemaClassName"], string.Empty),
                        Name = ConvertHelper.ParseString(tableRow["Name"], string.Empty),
                        IsDefault = ConvertHelper.ParseBool(tableRow["IsDefault"]),
                        Tag = ConvertHelper.ParseGuid(tableRow["Tag"])
                        });
                    }
                }
            }

        /// <summary>
        /// A null fragment does nothing; a null SPS object or an empty language table skips the
        /// per-language pass, which converts each row whose LCID is not 9 and whose Solution is not
        /// null.
        /// </summary>
        private static void FillSolutionText(SPSObject spsObject, KbArticleBaseFragment kbArticleBaseFragment)
            {
            if (kbArticleBaseFragment == null)
                {
                return; // NOSONAR
                }

            kbArticleBaseFragment.SolutionText = HtmlConverter.ConvertHtmlToPlainText(
                kbArticleBaseFragment.Solution);

            var languageTable = spsObject?.LanguageTable["SVMKBArticleClassBase"];
            if (languageTable?.Rows?.Count > 0)
                {
                foreach (DataRow row in languageTable.Rows)
                    {
                    if (row.GetField("LCID", 0) != 9 && !row.IsNull("Solution"))
                        {
                        row["SolutionText"] = HtmlConverter.ConvertHtmlToPlainText(row.GetField<string>("Solution"));
                        }
                    }
                }
            }

        private IDbProvider DbProvider
        {
           get
            {
                // Resolved on first use and cached in _dbProvider for the rest of this instance's
                // life.
                if (this._dbProvider == null) this._dbProvider = this.Resolver.Get<IDbProvider>(); // NOSONAR
                return this._dbProvider;
           }
        }

        private static readonly Regex _rgxIFrameMedia = new Regex("<iframe.*src.*iframe>", RegexOptions.Multiline | RegexOptions.IgnoreCase); // NOSONAR
        /// <summary>
        /// 7, the length of "&lt;iframe", so Substring keeps everything after the tag name.
        /// </summary>
        private static readonly int _frameLength = "<iframe".Length; // NOSONAR
        private IPandoraUserProfile _userProfile; // NOSONAR
        /// <summary>
        /// This text anywhere in a match, not only as an attribute, stops another one being added.
        /// </summary>
        private const string _dataMediaAttribute = "media"; // NOSONAR
        /// <summary>
        /// Type ID used with each entry of _kbArticleDataQueries to load the query objects.
        /// </summary>
        private static readonly Guid _dataQueryTypeId = new Guid("E35932D0-DE1F-E511-9282-60D819B5CE8F");
        private IDbProvider _dbProvider;

        /// <summary>
        /// Data queries evicted from the cache after every article save.
        /// </summary>
        private static readonly Guid[] _kbArticleDataQueries =
            {
            new Guid("EFC465EA-D3EB-C80F-0E2B-08D4727B7DF7"),
            new Guid("E27B8FC2-3EF0-C0EC-73B8-08D474D587DA"),
            new Guid("950B4B4D-8897-C9CA-041C-08D47CC8A7AA")
            };
        }
    }
