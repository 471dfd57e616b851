/*
 * Implements the knowledge-base article service. It searches articles for agents and for the
 * self-service portal, creates draft articles from closed activities, lists localized variants and
 * templates, and renders solution HTML. Category data is loaded into one shared cache entry: all
 * visible categories plus localized names grouped by LCID. GetKbArticleCategories and the portal
 * category filter reuse that entry until it expires or ClearCache removes it. Rendering rewrites
 * kb-link elements into preview anchors, collects condition tags and in-page hash links, and
 * prepends a client script that hides tagged content. Most reads go through IDbProvider, and many
 * of them run inside RunInUiTransaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AutoMapper;
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Common.Html;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.BizLogic.Utility;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle;
using talnerex.ServiceManager.BizLogic.Services;
using talnerex.ServiceManager.BizLogic.Utility;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.Base.CommonTypes;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;
using KbArticleSearchResultItem = Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets.KbArticleSearchResultItem;

namespace Valnonex.ServiceManager.BizLogic.Services
{
	public class KbArticleService : IKbArticleManagementService
	{
		/// <summary>
		/// Both the cache and its single entry use this string as their key.
		/// </summary>
		private const string _kbArticleCategoriesCacheKey = "__kbArticlesCategoriesCacheKey";

		private readonly IDependencyResolver _resolver;
		private readonly IGenericRecordRepositoryProvider _repositoryProvider;
		private readonly IDbProvider _dbProvider;
		private readonly IPandoraUserProfile _userProfile;
		private readonly ICultureConfuguration _cultureConfiguration;
		/// <summary>
		/// Each cached value pairs two things: visible categories keyed by node ID, and localized
		/// names keyed first by LCID and then by the owning category ID.
		/// </summary>
		private readonly ICollectionCache<string, Tuple<IDictionary<Guid, KbArticleCategoryNavigationItem>, IDictionary<int, IDictionary<Guid, BaseLocalizationInfo>>>> _kbArticleCategoryCache;
		/// <summary>
		/// Resolved once in the constructor. Search hands its query to this service's
		/// ExecuteSearch.
		/// </summary>
		private readonly talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IKBArticleService _kbArticleService;
		
		/// <summary>
		/// Record type name passed to the repository provider when a new article record is created.
		/// </summary>
		private const string _kbaType = "SVMKBArticleType";
		/// <summary>
		/// Prepended to every rendered solution HTML. It defines window.mxEnableCondition only if
		/// no such function exists yet. The function injects the .mx-hide-condition style once per
		/// page. Given a comma-separated tag string, it shows each element whose
		/// data-condition-tag-id contains any trimmed tag and hides the others. An empty or
		/// non-string argument shows all such elements. The search is limited to container when one
		/// is passed, otherwise it covers the whole document.
		/// </summary>
		private const string _enableConditionFunctionScript = @"
					<script type=""text/javascript"">
						window.mx.loadPrismJs();
						if(typeof window.mxEnableCondition !== 'function'){
							window.mxEnableCondition = function (tagsString, container) {
								if (!window.cssClassAdded) {
									var style = document.createElement('style');
									style.type = 'text/css';
									style.innerHTML = '.mx-hide-condition { display: none; }';
									document.getElementsByTagName('head')[0].appendChild(style);
									window.cssClassAdded = true;
								}

								if (typeof tagsString === 'string' && tagsString.length > 0) {
									var tags = tagsString.split(',');
									(container || document).querySelectorAll('*[data-condition-tag-id]').forEach(function(node) {
										var attribute = node.getAttribute('data-condition-tag-id');
										var tagFound = tags.some(function(tag) {
											if (!tag) {
												return false;
											}
											return attribute.indexOf(tag.trim()) >= 0;
										});

										if (tagFound) {
											node.classList.remove ('mx-hide-condition');
										} else {
											node.classList.add ('mx-hide-condition');
										}
									});
								} 	
								else {
									(container || document).querySelectorAll('*[data-condition-tag-id]').forEach(function (node) {
										node.classList.remove('mx-hide-condition');
									});
								}
							};
						}
					</script>";
		/// <summary>
		/// Compared with the user's language ID in GetKbLocalizedArticles to decide whether an
		/// English entry is appended.
		/// </summary>
		private static readonly Guid _usaLangId = new Guid("e39c8a76-0940-e311-b2be-005056b40022");
		private static readonly Guid _ukLangId = new Guid("f04c9de1-6f40-e311-b2be-005056b40022");
		/// <summary>
		/// Lazily matches one whole mx-kb-link element. Without Singleline the dot does not cross
		/// newlines, so an element that spans lines is not matched.
		/// </summary>
		private static readonly Regex _regExKbLink = new Regex("<mx-kb-link.*?</mx-kb-link>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		/// <summary>
		/// These three capture the raw data-id, data-label and data-condition-tag-id values up to
		/// the next double quote. They run on one matched link element or on a whole solution text.
		/// </summary>
		private static readonly Regex _regExKbId = new Regex("data-id=\"(?<KBID>[^\"]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		private static readonly Regex _regExKbTitle = new Regex("data-label=\"(?<KBTitle>[^\"]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		private static readonly Regex _regExKbTag = new Regex("data-condition-tag-id=\"(?<KBTag>[^\"]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		/// <summary>
		/// Matches anchors whose href starts with #, capturing the fragment as id and the link text
		/// as title. The first title character must not be '&lt;', so an anchor whose text starts
		/// with markup is skipped.
		/// </summary>
		private static readonly Regex _regExKbHashTag = new Regex("<a\\s+(?:[^>]*?\\s+)?href=\"\\#(?<id>[^\"]*)\"\\s?[^>]*>(?<title>[^<].*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

		/// <summary>
		/// The legacy service and the category cache are created here, so every call on this
		/// instance shares them.
		/// </summary>
		public KbArticleService(IDbProvider dbProvider, IGenericRecordRepositoryProvider repositoryProvider,
			IPandoraUserProfile userProfile, ICacheProvider cacheProvider, ICultureConfuguration cultureConfiguration, IDependencyResolver resolver)
		{
			_dbProvider = dbProvider;
			_repositoryProvider = repositoryProvider;
			_userProfile = userProfile;
			_cultureConfiguration = cultureConfiguration;
			_resolver = resolver;
			_kbArticleService = resolver.Get<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IKBArticleService>();
			_kbArticleCategoryCache = cacheProvider.Create<string, Tuple<IDictionary<Guid, KbArticleCategoryNavigationItem>, IDictionary<int, IDictionary<Guid, BaseLocalizationInfo>>>>(_kbArticleCategoriesCacheKey, 2 * 60);
		}


		/// <summary>
		/// Lists the stored translations of an article plus placeholder entries for the user's
		/// language and English. Returns null when there are fewer than two entries to choose
		/// between.
		/// </summary>
		public KBLocalizedArticlesResult GetKbLocalizedArticles(Guid id)
		{
			var languages = _cultureConfiguration.GetLanguages();
			var userInfo = _userProfile.GetInteractiveUserInfo(_userProfile.UserId);
			var isUserLanguageExist = false;

			var articles = new List<KBLocalizedArticle>();
			// Reads each translation row owned by the article. A row whose LCID matches no
			// configured language becomes null and is filtered out. The lambda also records
			// whether the user's own language is among the rows.
			articles.AddRange(_dbProvider.GetData("SVMKBArticleClassBase-CI", "LCID, Subject, Solution", $"Owner = '{id}'", x =>
			{
				var lcid = ConvertHelper.ParseInt(x["LCID"]);
				// Matching on ParentLCID lets a neutral-culture row map to a configured language;
				// e.g. a row with LCID 7 matches a language whose ParentLCID is 7.
				var lang = languages.FirstOrDefault(it => it.LCID == lcid || it.ParentLCID == lcid);
				if (lang == null)
				{
					return null;
				}
				if (!isUserLanguageExist && lang.Id == userInfo.LanguageId)
				{
					isUserLanguageExist = true;
				}

				return new KBLocalizedArticle
				{
					Lcid = lcid,
					LanguageTitle = lang.Title,
					LanguageId = lang.Id,
					Subject = ConvertHelper.ParseString(x["Subject"]),
					Solution = ConvertHelper.ParseString(x["Solution"])
				};
			}).Where(kba => kba != null));

			// Without any usable translation there is nothing to offer.
			if (articles.Count == 0)
			{
				return null;
			}
			if (!isUserLanguageExist)
			{

				// The appended entry has no Subject or Solution; only its language fields are set.
				var userLang = languages.FirstOrDefault(lang => lang.Id == userInfo.LanguageId);
				if (userLang != null)
				{
					articles.Add(new KBLocalizedArticle { Lcid = userLang.LCID, LanguageTitle = userLang.Title, LanguageId = userLang.Id });
				}
			}
			// The English entry is skipped in only one case: the user's language has no
			// translation and the user's language ID equals _usaLangId or _ukLangId. Each call
			// gives it a new random LanguageId, so it never equals a configured language ID.
			if (isUserLanguageExist || (userInfo.LanguageId != _usaLangId && userInfo.LanguageId != _ukLangId))
			{
				articles.Add(new KBLocalizedArticle { Lcid = 9, LanguageTitle = "English", LanguageId = Guid.NewGuid() });
			}

			// A single entry leaves nothing to switch between, so the result is null, the same as
			// with no rows.
			if (articles.Count == 1)
			{
				return null;
			}
			KBLocalizedArticle baseArticle;
			// The base Subject and Solution are read inside an invariant-culture context, which is
			// disposed right after the query.
			using (_resolver.Get<IInvariantCultureContext>())
			{
				baseArticle = _dbProvider.GetData("SVMKBArticleClassBase", "Subject, Solution", $"ID = '{id}'",
					row => new KBLocalizedArticle { Subject = row.Field<string>("Subject"), Solution = row.Field<string>("Solution") }).SingleOrDefault();
			}
			// Entries are sorted by language title. BaseArticle is null when no article row has
			// this ID.
			var result = new KBLocalizedArticlesResult
			{
				BaseArticle = baseArticle,
				LocalizedArticles = articles.OrderBy(lang => lang.LanguageTitle).ToArray()
			};

			return result;
		}

		/// <summary>
		/// Creates one draft article linked to all the given activities. Subject and solution are
		/// prefilled only when exactly one ID is passed and exactly one row comes back.
		/// </summary>
		public void CreateKbArticleForClosedActivities(Guid[] activityObjectIds)
		{
			var columns = "ID, Category";
			// Subject and description are needed only for the single-activity prefill below.
			if (activityObjectIds.Length == 1)
			{
				columns += ", Subject, DescriptionHtml";
			}
			// Activities are matched on object ID, but the relations below use each row's ID
			// column.
			var activitiesRows = _dbProvider.GetData("SPSActivityClassBase", columns, AsqlHelper.BuildInCondition("[Expression-ObjectID]", activityObjectIds)).Rows;

			var repo = _repositoryProvider.GetRepository<KbArticleRecord>(_kbaType);
			var kbArticleRecord = repo.GetNewRecord();
			// All field values are set in this OnAdapterConnected callback rather than directly on
			// the new record. The callback captures activitiesRows from the query above.
			kbArticleRecord.OnAdapterConnected = new Action<KbArticleRecord>(r =>
				{
					r.CommonBase.Status = 141; //draft
					r.KbArticleBase.CreatedOn = DateTime.UtcNow;
					r.KbArticleBase.CreatedBy = _userProfile.UserId;
					r.KbArticleBase.LastRevisedBy = _userProfile.UserId;
					r.KbArticleBase.LastRevisedOn = DateTime.UtcNow;
					// Tracks categories already related, so activities sharing a category add it
					// once; e.g. activities in categories A, A and B produce relations A and B.
					var createdCategoryIds = new List<Guid>();
					foreach (DataRow dr in activitiesRows)
					{
						var linkedActivityId = (Guid)dr["ID"];
						r.KbArticleBase.AddRelation("RelatedActivities", linkedActivityId);
						// The pattern match skips DBNull and any non-Guid category value.
						if (dr["Category"] is Guid gid)
						{
							if (!createdCategoryIds.Contains(gid))
							{
								createdCategoryIds.Add(gid);
								r.KbArticleBase.AddRelation("Categories", gid);
							}
						}
					}
					if (activityObjectIds.Length == 1 && activitiesRows.Count == 1)
					{
						r.KbArticleBase.Subject = activitiesRows[0]["Subject"] as string;

						// Only journal entries that have both a creation date and a creator feed
						// the solution text.
						var entries = JournalManager.GetObjectEntries(activityObjectIds[0], false,
							"NOT(CreatedDate IS NULL OR Creator IS NULL)");
						var solution = new StringBuilder();

						var description = activitiesRows[0]["DescriptionHtml"] as string;
						if (!string.IsNullOrEmpty(description))
						{
							solution.AppendLine(activitiesRows[0]["DescriptionHtml"].ToString());
						    solution.AppendLine("<br/>");
						}

						// Entries are walked from last to first, so the solution lists them in
						// reverse of the returned order. Entries with an empty body are skipped.
						for (var i = entries.Count - 1; i >= 0; i--)
						{
							var headerText = entries[i].FullHeader;
							var bodyText = entries[i].Body;
						    var linebreakText = "<br/>";

						    if (bodyText.Length > 0)
						    {
						        // A separating break goes before an entry only when text already
						        // exists, such as the description or an earlier entry.
						        if (solution.Length > 0)
						        {
						            solution.AppendLine(linebreakText);
						        }
						        if (!string.IsNullOrEmpty(headerText))
						        {
						            solution.AppendLine(headerText);
						            solution.AppendLine(linebreakText);
						        }
						        solution.AppendLine(bodyText);
						         solution.AppendLine(linebreakText);
						    }
						}
						// The HTML and a plain-text copy are both stored. With no description and
						// no journal bodies, the solution stays unset.
						if (solution.Length > 0)
						{
							r.KbArticleBase.Solution = solution.ToString();
							r.KbArticleBase.SolutionText = HtmlConverter.ConvertHtmlToPlainText(solution.ToString());
						}
					}
				});
			// Passed by ref, so the repository may replace the record instance held in this
			// variable.
			repo.Add(ref kbArticleRecord);
		}

		/// <summary>
		/// Maps an agent or portal request onto KBSearchAdvanced, runs it and projects the rows
		/// into result items. A null request or invalid criteria return an empty array, never null.
		/// </summary>
		public KbArticleSearchResult Search(KbArticleSearchRequest data)
		{
			var result = new KbArticleSearchResult
			{
				KbArticles = Array.Empty<KbArticleSearchResultItem>()
			};

			if (data == null)
			{
				return result;
			}
			var workspaceService = _resolver.Get<IWorkspaceService>();
			// Workspace filtering applies only outside the self-service portal application and
			// only when workspaces are enabled; otherwise userWorkspace stays null.
			var userWorkspace = data.ApplicationName != SelfServicePortalInfo.ApplicationName && GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.EnableWorkspaces
				? workspaceService?.GetUserCurrentWorkspace()
				: null;

			// Request operator values are shifted down by one to index
			// KBSearchAdvanced.LogicalOperator; e.g. value 1 becomes index 0. A value with no
			// defined member falls back to OR.
			var logicalOperatorIndex = (int)data.Operator - 1;

			// Portal requests always restrict results to SSP-published articles. Free text is cut
			// to at most 100 characters. A non-positive State and an unset Type both become -1.
			// Workspace is the user's workspace ID, or Guid.Empty for portal requests when
			// workspaces are enabled, or null otherwise.
			var searchCriteria = new KBSearchAdvanced
			{
				OnlyPublishedToSSP = data.OnlyPublishedToSSP || (!string.IsNullOrEmpty(data.ApplicationName) && data.ApplicationName == SelfServicePortalInfo.ApplicationName),
				ArticleID = data.TicketNumber,
				FulltextTerm = data.Text?.Substring(0, Math.Min(data.Text.Length, 100)),
				Keywords = data.Keywords,
				Subject = data.Subject,
				Category = data.CategoryName,
				ExcludeOldVersions = data.ExcludeOldVersions,
				State = data.State > 0 ? data.State : -1,
				Type = data.TypeNotSet || !data.Type.HasValue ? -1 : data.Type.Value,
				Operator = Enum.IsDefined(typeof(KBSearchAdvanced.LogicalOperator), logicalOperatorIndex) ? (KBSearchAdvanced.LogicalOperator)logicalOperatorIndex: KBSearchAdvanced.LogicalOperator.OR,
				MaxItemsCount = data.MaxItemsCount,
				Workspace = userWorkspace == null ? data.ApplicationName == SelfServicePortalInfo.ApplicationName && GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.EnableWorkspaces ? Guid.Empty : (Guid?)null : userWorkspace.ID,
			};

			if (!searchCriteria.IsValid)
			{
				return result;
			}

			// The search runs inside a UI transaction. A null result set or null rows leave the
			// empty array in place.
			var searchResultsets = _dbProvider.RunInUiTransaction(() => _kbArticleService.ExecuteSearch(searchCriteria));

			if (searchResultsets?.Rows != null)
			{
				result.KbArticles = searchResultsets.Rows.ConvertAll(x => new KbArticleSearchResultItem
				{
					Id = x.ID,
					State = x.ArticleState,
					StateString = x.ArticleStateDisplayString,
					Type = x.ArticleType,
					TypeString = x.ArticleTypeDisplayString,
					LastRevisedBy = x.LastRevisedBy,
					LastRevisedOn = x.LastRevisedOn,
					TicketNumber = x.ArticleID,
					Subject = x.Subject,
					Solution = x.SolutionExcerpt,
					RatingAverage = x.RatingAverage,
					RatingsCount = x.RatingCount,
				}).ToArray();
			}

			return result;
		}

		/// <summary>
		/// Builds an ASQL where clause and loads one page of articles. The clause combines the
		/// current user's basic visibility filter, the search-specific expression and an optional
		/// category subtree. Total is counted exactly only when a further page exists; otherwise it
		/// is inferred from the page position.
		/// </summary>
		public KbArticleSearchPortalResult SearchInPortal(KbArticleSearchPortalRequest request)
		{
			var result = new KbArticleSearchPortalResult
			{
				KbArticles = Array.Empty<KbArticleSearchResultItem>()
			};

			if (request == null)
			{
				return result;
			}
			// The interactive principal's user fragment ID scopes both the search expression and
			// the basic filter.
			var userId = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;

			var searchExpression = GenerateSearchWhereExpressionForKbArticlePortal(userId,
				request.SearchExpression,
				request.SearchCondition,
				request.ArticleId,
				request.ArticleType,
				request.IsExcludeOldArticles
				);
			var where = KBArticleHelper.GetKBArticleBasicWhereExpression(userId);
			if (!string.IsNullOrEmpty(searchExpression))
			{
				where += " AND (" + searchExpression + ")";
			}

			// Guid.Empty means no category filter. Any other ID accepts that category and all of
			// its descendants.
			if (request.CategoryId != Guid.Empty)
			{
				var categoriesNodeIds = GetCategoriesNode(request.CategoryId);
				var categoriesIdCondition = AsqlHelper.BuildInCondition("Categories.ID", categoriesNodeIds);
				where += " AND (" + categoriesIdCondition + ")";
			}


			FragmentRequestBase articlesFragmentContent;
			// OrderBy is a comma-separated list that defaults to subject ascending, with each
			// piece trimmed; e.g. "Subject, ASC" becomes ["Subject", "ASC"]. A string made only of
			// commas ends up as null.
			var orderBy = string.IsNullOrEmpty(request.OrderBy) ? "Subject, ASC" : request.OrderBy;
			var match = orderBy.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < match.Length; i++)
			{
				match[i] = match[i].Trim();
			}
			if (match.Length == 0)
			{
				match = null;
			}

			// Paging fetches PageSize + 1 rows starting at offset PageSize * PageIndex. The extra
			// row only signals that more items exist; e.g. PageSize 10 and PageIndex 2 request 11
			// rows starting at row 20.
			if (request.PageSize > 0 && request.PageIndex >= 0)
			{
				articlesFragmentContent = new FragmentRequestBase(SVMConst.KbArticleClassId, ColumnSelectOption.SelectClass, @"ID, [Expression-ObjectID] AS ObjID
				, SolutionText, Subject, ArticleID,LastRevisedOn
				, Type.DisplayString AS TypeDisplayValue
				, T(SPSCommonClassBase)[State.DisplayString] AS StateDisplayValue
				, T(SPSRatingSummaryClassBase).[Average] AS RatingAverage", request.PageSize + 1, request.PageSize * request.PageIndex, match);
			}
			else
			{
				// Without valid paging, all matching rows are loaded. Ordering is then attached
				// through FragmentRequestExtensionOrdered instead of the constructor.
				articlesFragmentContent = new FragmentRequestBase(SVMConst.KbArticleClassId, ColumnSelectOption.SelectClass, @"ID, [Expression-ObjectID] AS ObjID
				, SolutionText, Subject, ArticleID,LastRevisedOn
				, Type.DisplayString AS TypeDisplayValue
				, T(SPSCommonClassBase)[State.DisplayString] AS StateDisplayValue
				, T(SPSRatingSummaryClassBase).[Average] AS RatingAverage");
				articlesFragmentContent.AddExtension(new FragmentRequestExtensionOrdered(0, 0, match));
			}

			articlesFragmentContent.Where = where;

			var searchResultItems = GetKbArticlesPortal(articlesFragmentContent);

			// Example with PageSize 10 and PageIndex 2. If 11 rows come back, Total comes from a
			// count query and the eleventh row is removed. If 7 rows come back, Total is 7 + 20 =
			// 27 and no count query runs. With PageSize 0, Total is just the row count.
			var hasMoreItems = request.PageSize > 0 && request.PageIndex>=0 && searchResultItems.Count > request.PageSize;
			result.Total = hasMoreItems ?
				DataHelper.GetTotalCount(SVMConst.KbArticleClassId, where) :
				searchResultItems.Count + (request.PageSize * request.PageIndex);

			if (hasMoreItems)
			{
				searchResultItems.RemoveAt(request.PageSize);
			}

			result.KbArticles = searchResultItems.ToArray();

			return result;
		}

		/// <summary>
		/// Returns the given category followed by all its descendants in breadth-first order, using
		/// the cached category set. The start ID is included even if it is not a known category.
		/// The cache holds only non-hidden categories, so the walk stops at a hidden child.
		/// </summary>
		private List<Guid> GetCategoriesNode(Guid categoryId)
		{
			return _dbProvider.RunInUiTransaction(() =>
			{
				var buckedData = _kbArticleCategoryCache.AddOrGetExisting(_kbArticleCategoriesCacheKey, GetKbArticleCategoriesBucked);
				var categoriesUnordered = new HashSet<KbArticleCategoryNavigationItem>(buckedData.Item1.Values);
				// Children are grouped by ParentId. Looking up a node with no children yields an
				// empty sequence, which ends that branch.
				var kbArticlesNavigationItemsLookup = categoriesUnordered.ToLookup(m => m.ParentId);


				var categoryIds = new List<Guid>() { categoryId };

				var queue = new Queue<Guid>(categoryIds);
				while (queue.Count > 0)
				{
					var currentItem = queue.Dequeue();
					foreach (var item in kbArticlesNavigationItemsLookup[currentItem])
					{
						categoryIds.Add(item.NodeId);
						queue.Enqueue(item.NodeId);
					}
				}

				return categoryIds;
			});
		}

		/// <summary>
		/// Loads the fragment request and converts each row of its first table into a result item.
		/// A missing rating becomes 0 and a missing revision date becomes DateTime.MinValue.
		/// </summary>
		private static IList<KbArticleSearchResultItem> GetKbArticlesPortal(FragmentRequestBase request)
		{
			var items = new List<KbArticleSearchResultItem>();
			request.Load();
			foreach (DataRow row in request.DataSet.Tables[0].Rows)
			{
				var item = new KbArticleSearchResultItem
				{
					Id = ConvertHelper.ParseGuid(row["ID"]),
					ObjectId = ConvertHelper.ParseGuid(row["ObjID"]),
					TicketNumber = ConvertHelper.ParseString(row["ArticleId"]),
					Subject = ConvertHelper.ParseString(row["Subject"]),
					Solution = ConvertHelper.ParseString(row["SolutionText"]),
					RatingAverage = (float)ConvertHelper.ParseDouble(row["RatingAverage"], 0),
					TypeString = ConvertHelper.ParseString(row["TypeDisplayValue"]),
					StateString = ConvertHelper.ParseString(row["StateDisplayValue"]),
					LastRevisedOn = ConvertHelper.ParseDateTime(row["LastRevisedOn"], DateTime.MinValue)
				};
				items.Add(item);
			}

			return items;
		}

		/// <summary>
		/// Picks one filter by priority: article ID first, then full-text expression, then article
		/// type, and otherwise a condition that is always true. Every branch except full-text gets
		/// the exclude-old-versions prefix; in the full-text branch the flag goes to the legacy
		/// search instead.
		/// </summary>
		private string GenerateSearchWhereExpressionForKbArticlePortal(Guid userId,
			string searchExpression,
			SearchCriteriaCondition searchCondition,
			string articleId,
			int articleType,
			bool excludeOldArticles)
		{
		    var excludeOldArticlesExpression = "";
			if (excludeOldArticles)
			{
			    // Drops any article that another article references as its Parent.
			    excludeOldArticlesExpression = "NOT EXISTS(SubQuery(SVMKBArticleClassBase as oldVersion, oldVersion.ID, base.ID = oldVersion.Parent)) AND ";
			}
			if(!string.IsNullOrEmpty(articleId))
			{
				// The article ID goes through AsqlHelper.PrepareString before it is quoted into
				// the clause.
				return excludeOldArticlesExpression + $"ArticleID = '{AsqlHelper.PrepareString(articleId)}'";
			}
			if (!string.IsNullOrEmpty(searchExpression))
			{
				var legacyKbArticleService = new KBArticleService();

				var foundIds = _dbProvider.RunInUiTransaction(() => legacyKbArticleService.ExecuteSearchInPortal(userId, searchExpression, searchCondition, articleType, excludeOldArticles));

				// With no hits, a condition that matches nothing keeps the outer query empty
				// rather than unfiltered.
				if (foundIds.Length == 0)
				{
					return "1 = 2";
				}

				return AsqlHelper.BuildInCondition("ID", foundIds);

			}

			// An article type of -1 or lower means any type.
			if (articleType > -1)
			{
				return excludeOldArticlesExpression + $"(Type = {articleType})";
			}

			return excludeOldArticlesExpression + "1=1";
		}

		/// <summary>
		/// Looks up a public article by ticket number through Search. ObjectID (set from the item's
		/// Id) and Subject are filled only when exactly one article matches; otherwise the result
		/// stays empty.
		/// </summary>
		public KbArticleCheckResult Check(string data)
		{
			var result = new KbArticleCheckResult();

			var request = new KbArticleSearchRequest
			{
				TicketNumber = data,
				State = 144, //public
				Operator = SearchLogicalOperator.AND,
				Type = null
			};

			var responseItem = Search(request);


			if (responseItem?.KbArticles.Length == 1)
			{
				var item = responseItem.KbArticles[0];
				result.ObjectID = item.Id;
				result.Subject = item.Subject;
			}
			return result;
		}

		/// <summary>
		/// Builds the portal category tree. It keeps only categories that hold at least one article
		/// the current user may see, plus all their ancestors, with names localized to the current
		/// culture. Fresh copies of the cached items are localized and linked, so this method
		/// leaves the shared cache entry unchanged.
		/// </summary>
		public IEnumerable<KbArticleCategoryNavigationItem> GetKbArticleCategories()
		{
			return _dbProvider.RunInUiTransaction(() =>
			{
				var buckedData = _kbArticleCategoryCache.AddOrGetExisting(_kbArticleCategoriesCacheKey, GetKbArticleCategoriesBucked);
				var allKbArticleCategories = buckedData.Item1;


				var requiredKbArticleCategories = GetRequiredKbArticleCategories();
				var availableKbArticleCategories = GetAvailableServiceCategories(
					allKbArticleCategories,
					requiredKbArticleCategories)
					.Select(x => new KbArticleCategoryNavigationItem { Name = x.Name, NodeId = x.NodeId, ParentId = x.ParentId, Image = x.Image })
					.ToList();

				LocalizeKbArticleCategories(availableKbArticleCategories, buckedData.Item2);

				var kbArticlesNavigationItemsLookup = availableKbArticleCategories.ToLookup(x => x.ParentId);

				// Roots are categories whose ParentId is null. A kept category whose parent is
				// missing from the set cannot be reached from any root.
				var rootItems = kbArticlesNavigationItemsLookup[null].ToArray();

				BuildTree(rootItems, kbArticlesNavigationItemsLookup);

				return rootItems;
			});
		}

		/// <summary>
		/// The next category read after this reloads categories and localizations from the
		/// database.
		/// </summary>
		public void ClearCache()
		{
			_kbArticleCategoryCache.RemoveEntry(_kbArticleCategoriesCacheKey);
		}

		/// <summary>
		/// Loader passed to AddOrGetExisting. Both category queries run only when the cache has no
		/// entry.
		/// </summary>
		private Tuple<IDictionary<Guid, KbArticleCategoryNavigationItem>, IDictionary<int, IDictionary<Guid, BaseLocalizationInfo>>> GetKbArticleCategoriesBucked()
		{
			return new Tuple<IDictionary<Guid, KbArticleCategoryNavigationItem>, IDictionary<int, IDictionary<Guid, BaseLocalizationInfo>>>(
				GetAllKbArticleCategories(),
				GetAllKbArticlesLocalizations());
		}

		/// <summary>
		/// Loads only non-hidden categories, keyed by node ID. ToDictionary throws if two rows
		/// share an ID.
		/// </summary>
		private Dictionary<Guid, KbArticleCategoryNavigationItem> GetAllKbArticleCategories()
		{
			return _dbProvider.GetData("SPSScCategoryClassBase", "ID, Name, Parent, Image", "Hidden = 0",
				r => new KbArticleCategoryNavigationItem
				{
					Name = r.GetField<string>("Name"),
					NodeId = r.GetField<Guid>("ID"),
					ParentId = r.GetField<Guid?>("Parent"),
					Image = r.GetField<string>("Image")
				}).ToDictionary(x => x.NodeId);
		}

		/// <summary>
		/// Groups all localized category names by LCID, then by owning category within each
		/// language. A second row for the same owner and LCID makes ToDictionary throw.
		/// </summary>
		private Dictionary<int, IDictionary<Guid, BaseLocalizationInfo>> GetAllKbArticlesLocalizations()
		{
			var localizationItems = _dbProvider.GetData("SPSScCategoryClassBase-CI", "Owner, Name, LCID",
					string.Empty,
					x => new BaseLocalizationInfo { Owner = x.GetField<Guid>("Owner"), Name = x.GetField<string>("Name"), Lcid = x.GetField<int>("LCID") })
				.ToLookup(x => x.Lcid);
			var kbArticlesLocalizations = new Dictionary<int, IDictionary<Guid, BaseLocalizationInfo>>();
			foreach (var languageGroup in localizationItems)
			{
				kbArticlesLocalizations.Add(languageGroup.Key, languageGroup.ToDictionary(k => k.Owner));
			}

			return kbArticlesLocalizations;
		}

		/// <summary>
		/// Returns categories of public (state 144), SSP-visible articles the current user may see.
		/// These are unrestricted articles, articles naming the user, and articles whose org units
		/// or roles match the user's. Null category IDs are dropped and duplicates removed.
		/// </summary>
		private IEnumerable<Guid> GetRequiredKbArticleCategories()
		{
			var requiredKbArticleCategories = _dbProvider.GetData("SVMKBArticleClassBase", "Categories.ID as CategoryID", "T(SPSCommonClassBase).State = 144" +
			                                                                      " AND VisibleInSSP = 1" +
			                                                                      " AND (Restricted IS NULL OR Restricted = 0 OR Users.ID = CURRENTUSERID() OR EXISTS(SUBQUERY(SPSUserClassBase As U, U.ID, U.ID = CURRENTUSERID() AND (U.T(SPSCommonClassBase).OU.ID = base.OrgUnits.ID OR U.MemberOf.ID = base.Roles.ID))))",
					r => r.GetField<Guid?>("CategoryID"))
				.Where(x => x.HasValue)
				.Select(x => x.Value)
				.Distinct();
			return requiredKbArticleCategories;
		}

		/// <summary>
		/// Collects each required category together with its ancestors. The shared set keeps any
		/// category from being added twice.
		/// </summary>
		private HashSet<KbArticleCategoryNavigationItem> GetAvailableServiceCategories(IDictionary<Guid, KbArticleCategoryNavigationItem> allKbArticleCategories,
			IEnumerable<Guid> requiredKbArticleCategories)
		{
			var availableKbArticleCategories = new HashSet<KbArticleCategoryNavigationItem>();
			foreach (var kbArticleCategory in requiredKbArticleCategories)
			{
				TraverseAndAddCategories(allKbArticleCategories, kbArticleCategory, availableKbArticleCategories);
			}

			return availableKbArticleCategories;
		}

		private static void TraverseAndAddCategories(IDictionary<Guid, KbArticleCategoryNavigationItem> allKbArticleCategories, Guid currentKbArticleCategory,
			ISet<KbArticleCategoryNavigationItem> availableKbArticleCategories)
		{
			// An ID missing from the dictionary, such as a hidden category, stops the climb. When
			// Add returns false, the category was already added along with its ancestor chain, so
			// recursion stops there.
			if (allKbArticleCategories.TryGetValue(currentKbArticleCategory, out var category))
			{
				if (availableKbArticleCategories.Add(category))
				{
					if (category.ParentId != null)
					{
						TraverseAndAddCategories(allKbArticleCategories, category.ParentId.Value, availableKbArticleCategories);
					}
				}
			}
		}

		/// <summary>
		/// Replaces names with the translation for the parent of the current thread culture; e.g. a
		/// parent LCID of 7 uses the dictionary under key 7. Categories without a translation keep
		/// their base name. An LCID absent from the data changes nothing.
		/// </summary>
		private static void LocalizeKbArticleCategories(IEnumerable<KbArticleCategoryNavigationItem> kbArticleCategories, IDictionary<int, IDictionary<Guid, BaseLocalizationInfo>> kbArticleCategoriesLocalization)
		{
			var currentLanguageLcid = Thread.CurrentThread.CurrentCulture.Parent.LCID;
			if (!kbArticleCategoriesLocalization.ContainsKey(currentLanguageLcid))
				return;

			var localizationInfoByContactId = kbArticleCategoriesLocalization[currentLanguageLcid];
			foreach (var category in kbArticleCategories)
			{
				if (localizationInfoByContactId.ContainsKey(category.NodeId))
				{
					var localizationInfo = localizationInfoByContactId[category.NodeId];
					category.Name = localizationInfo.Name;
				}
			}
		}

		/// <summary>
		/// Assigns each item's Children from the lookup and recurses depth-first. Leaves get an
		/// empty list.
		/// </summary>
		private static void BuildTree(IEnumerable<KbArticleCategoryNavigationItem> currentItems, ILookup<Guid?, KbArticleCategoryNavigationItem> kbArticleNavigationItems)
		{
			foreach (var item in currentItems)
			{
				item.Children = kbArticleNavigationItems[item.NodeId].ToList();
				if (item.Children.Any())
				{
					BuildTree(item.Children, kbArticleNavigationItems);
				}
			}
		}

		/// <summary>
		/// Reads the solution of the article with this object ID. When the solution is non-blank,
		/// the result gets rendered HTML with the condition script, condition tags, in-page hash
		/// links and related public articles. Any row count other than one leaves the result
		/// unfilled.
		/// </summary>
		public KbArticleSolutionDetailsResult GetSolutionDetails(Guid articleId)
		{
			var result = new KbArticleSolutionDetailsResult();
			var solution = string.Empty;

			var data = _dbProvider.RunInUiTransaction(() => GetUnsecuredData("SVMKBArticleClassBase", "Solution", $"[Expression-ObjectID]='{articleId}'"));

			if (data.Count == 1)
			{
				solution = ConvertHelper.ParseString(data[0]["Solution"], "");
			}

			if (!string.IsNullOrWhiteSpace(solution))
			{
				var html = TransformSolution(solution, GetKbArticleSubject, ConvertIdToObjId);
				result.HTML = _enableConditionFunctionScript + html;
				// Tags and hashtags are read from the untransformed solution text, not from the
				// rendered HTML.
				result.Tags = GetTags(solution);
				result.Hashtags = GetHashtags(solution);
				result.RelatedArticles = _dbProvider.RunInUiTransaction(() => GetRelatedArticles(articleId));
			}

			return result;
		}

		/// <summary>
		/// Renders caller-supplied solution text the same way but without hashtags or related
		/// articles. Null or blank input returns an empty result.
		/// </summary>
		public KbArticleSolutionDetailsResult GetSolutionDetails(SolutionDetailsRequest req)
		{
			var result = new KbArticleSolutionDetailsResult();

			if (req != null && !string.IsNullOrWhiteSpace(req.Solution))
			{
				var html = TransformSolution(req.Solution, GetKbArticleSubject, ConvertIdToObjId);
				result.HTML = _enableConditionFunctionScript + html;
				result.Tags = GetTags(req.Solution);
			}

			return result;
		}

		/// <summary>
		/// For each ID, collects the tags of that category type and of every ancestor, walking
		/// upward through the parent relation. Tags are appended without deduplication, so IDs with
		/// shared ancestors repeat those ancestors' tags.
		/// </summary>
		public CategoriesTagsResult GetCategoriesTags(Guid[] ids)
		{
			var result = new CategoriesTagsResult
			{
			};

			if (ids != null && ids.Length > 0)
			{
				var tags = new List<CategoryTag>();
				foreach (var categoryId in ids)
				{
					var nextId = categoryId;

					while (nextId != Guid.Empty)
					{
						// GetCategoryTags returns null rather than an empty array when no tag rows
						// exist, hence the null check.
						var categoryTags = GetCategoryTags(nextId);
						if (categoryTags != null) tags.AddRange(categoryTags);
						// innerNextId gives the lambda its own variable instead of nextId, which
						// the next statement reassigns.
						var innerNextId = nextId;
						// The parent comes back as a class-base ID and is converted to its object
						// ID for the next round. A missing parent, an unparseable value or a
						// failed conversion yields Guid.Empty, which ends the loop.
						nextId = ConvertHelper.ParseGuid(_dbProvider.RunInUiTransaction(() => (object)_dbProvider.GetValue("SPSScCategoryType", innerNextId, "RelatedSPSScCategoryClassBase.Parent", null)), Guid.Empty);
						if (nextId != Guid.Empty) nextId = ConvertIdToObjId("SPSScCategoryClassBase", nextId);
					}
				}
				result.Tags = tags.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Reads the template's scalar fields, converting integer flags to booleans by comparing
		/// with 1. Then runs one query each for org units, categories, users and roles. A null
		/// relation ID becomes Guid.Empty in those arrays.
		/// </summary>
		public KBArticleTemplate GetKbArticleTemplate(Guid id)
		{
			var template = _dbProvider.GetData("ESMKBArticleTemplateClass",
					"Featured, Keywords, Restricted, Solution, Subject, Type, VisibleInSSP",
					$"ID='{id}'",
					row => new KBArticleTemplate
					{
						Featured = row.Field<int>("Featured") == 1,
						Keywords = row.Field<string>("Keywords"),
						Restricted = row.Field<int>("Restricted") == 1,
						Solution = row.Field<string>("Solution"),
						Subject = row.Field<string>("Subject"),
						Type = row.Field<int>("Type"),
						VisibleInSSP = row.Field<int>("VisibleInSSP") == 1
					})
				.SingleOrDefault();
			template.OrgUnits = _dbProvider.GetData("ESMKBArticleTemplateClass", "OrgUnits.ID as OrgUnitId", $"ID='{id}'", row => row.Field<Guid?>("OrgUnitId").GetValueOrDefault()).ToArray();
			template.Categories = _dbProvider.GetData("ESMKBArticleTemplateClass", "Categories.ID as CategoryId", $"ID='{id}'", row => row.Field<Guid?>("CategoryId").GetValueOrDefault()).ToArray();
			template.Users = _dbProvider.GetData("ESMKBArticleTemplateClass", "Users.ID as UserId", $"ID='{id}'", row => row.Field<Guid?>("UserId").GetValueOrDefault()).ToArray();
			template.Roles = _dbProvider.GetData("ESMKBArticleTemplateClass", "Roles.ID as RoleId", $"ID='{id}'", row => row.Field<Guid?>("RoleId").GetValueOrDefault()).ToArray();
			return template;

		}

		/// <summary>
		/// Replaces each mx-kb-link element with an anchor to the article preview URL. The subject
		/// is the HTML-decoded data-label, or, when that is blank, whatever the subject callback
		/// returns. An element without a parseable data-id, or with no resulting subject, is left
		/// as it was.
		/// </summary>
		public static string TransformSolution(string text, Func<Guid, string, string> funcGetKbArticleSubject, Func<string, Guid, Guid> funcConvertIdToObjId)
		{
			return _regExKbLink.Replace(text, match =>
			{
				if (match.Success)
				{
					var kbId = Guid.Empty;
					var groupId = _regExKbId.Match(match.Value).Groups["KBID"];
					if (groupId.Success && groupId.Length > 0)
					{
						kbId = ConvertHelper.ParseGuid(groupId.Value);
					}

					var subject = "";
					var groupTitle = _regExKbTitle.Match(match.Value).Groups["KBTitle"];
					if (groupTitle.Success && groupTitle.Length > 0)
					{
						subject = HtmlEncoder.HtmlDecode(groupTitle.Value);
					}

					// Example: a valid GUID in data-id with an empty data-label makes the callback
					// look up the stored subject. If no subject is found, the element is kept
					// unchanged.
					var kbSubject = funcGetKbArticleSubject.Invoke(kbId, subject);
					if (!string.IsNullOrWhiteSpace(kbSubject) && kbId != Guid.Empty)
					{
						var objectId = funcConvertIdToObjId.Invoke("SVMKBArticleClassBase", kbId);
						return "<a class=\"mx-literal\" href=\"" + URLHelper.GetKbaPreviewUrl(objectId) + "\" target=\"_blank\">" + kbSubject + "</a>";
					}
				}

				return match.Value;
			});
		}

		/// <summary>
		/// A non-blank subject is returned as given. Only a blank subject with a known ID triggers
		/// a lookup, which returns null when no article has that ID.
		/// </summary>
		private string GetKbArticleSubject(Guid kbId, string subject)
		{
			if (string.IsNullOrWhiteSpace(subject) && kbId != Guid.Empty)
			{
				return GetUnsecuredData("SVMKBArticleClassBase", "Subject", $"ID = '{kbId}'",
							res => (string)res["Subject"])?
						.FirstOrDefault();
			}

			return subject;
		}

		/// <summary>
		/// Collects distinct tag IDs from every data-condition-tag-id attribute and loads their
		/// names in one query. IDs within an attribute are separated by spaces, written literally,
		/// as &amp;#32; or as its double-encoded form. Unparseable IDs are skipped, and with no
		/// valid ID the result is an empty array.
		/// </summary>
		private CategoryTag[] GetTags(string text)
		{
			var matches = _regExKbTag.Matches(text);

			if (matches.Count > 0)
			{
				var tagIdList = new List<Guid>();
				foreach (Match match in matches)
				{
					var group = match.Groups["KBTag"];
					if (group.Success && group.Length > 0)
					{
						var idArray = group.Value.Replace("&#32;", " ").Replace("&amp;#32;", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						foreach (var id in idArray)
						{
							var tagId = ConvertHelper.ParseGuid(id.Trim(), Guid.Empty);
							if (tagId != Guid.Empty && !tagIdList.Contains(tagId))
							{
								tagIdList.Add(tagId);
							}
						}
					}
				}

				if (tagIdList.Count > 0)
				{
					return GetUnsecuredData("SPSScCategoryClassTag", "ID, Name", AsqlHelper.BuildInCondition("ID", tagIdList),
							row => new CategoryTag
							{
								Id = ConvertHelper.ParseGuid(row["ID"], Guid.Empty),
								Name = ConvertHelper.ParseString(row["Name"], string.Empty)
							});
				}
			}

			return Array.Empty<CategoryTag>();
		}

		/// <summary>
		/// Returns one entry per anchor matched by the hash-link pattern, in document order.
		/// Duplicates are kept.
		/// </summary>
		private static KbArticleSolutionHashtag[] GetHashtags(string text)
		{
			var hashtags = new Queue<KbArticleSolutionHashtag>();
			var matches = _regExKbHashTag.Matches(text);

			if (matches.Count > 0)
			{
				foreach (Match match in matches)
				{
					var id = match.Groups["id"];
					var title = match.Groups["title"];
					if (id.Success && id.Length > 0 && title.Success && title.Length > 0)
					{
						hashtags.Enqueue(new KbArticleSolutionHashtag()
						{
							ID = id.Value,
							Title = title.Value,
						});
					}
				}
			}

			return hashtags.ToArray();
		}

		/// <summary>
		/// Lists public articles whose RelatedArticles relation contains this object ID, sorted by
		/// subject. Rows with no object ID or a blank subject become null and are dropped by
		/// GetUnsecuredData.
		/// </summary>
		private RelatedObjectLink[] GetRelatedArticles(Guid articleId)
		{
			return GetUnsecuredData("SVMKBArticleClassBase", "[Expression-ObjectID] AS ObjId, ID, Subject", $"RelatedArticles.[Expression-ObjectID]='{articleId}' AND T(SPSCommonClassBase).State={144}",
				row =>
				{
					var id = row.Field<Guid>("ID");
					var objId = row.Field<Guid?>("ObjID") ?? Guid.Empty;
					var subject = row.Field<string>("Subject") ?? string.Empty;

					RelatedObjectLink it;
					if (objId != Guid.Empty && !string.IsNullOrWhiteSpace(subject))
					{
						it = new RelatedObjectLink
						{
							Id = id,
							Url = URLHelper.GetKbaPreviewUrl(objId),
							Title = subject
						};
					}
					else it = null;
					return it;
				},
				"Subject ASC");
		}

		/// <summary>
		/// Returns tags whose UsedInTypeSPSScCategoryType equals the given ID, or null when there
		/// are none.
		/// </summary>
		private CategoryTag[] GetCategoryTags(Guid id)
		{
			var table = _dbProvider.GetData("SPSScCategoryClassTag", "ID, Name", $"UsedInTypeSPSScCategoryType = '{id}'");
			return table?.Rows.Count > 0 ? table.AsEnumerable().Select(row => new CategoryTag
			{
				Id = ConvertHelper.ParseGuid(row["ID"], Guid.Empty),
				Name = ConvertHelper.ParseString(row["Name"], "")
			}).ToArray() : null;
		}

		/// <summary>
		/// Looks up the object ID for a record ID in the given table. Returns Guid.Empty when no
		/// row matches.
		/// </summary>
		private Guid ConvertIdToObjId(string tblName, Guid id)
		{
			return GetUnsecuredData(tblName, "[Expression-ObjectId]", $"ID = '{id}'", row => (Guid)row["Expression-ObjectId"])
				.FirstOrDefault();
		}

		/// <summary>
		/// Projects rows through func and drops null results, so a callback can return null to skip
		/// a row.
		/// </summary>
		private T[] GetUnsecuredData<T>(string tableName, string columns, string where, Func<DataRow, T> func, string orderBy = "")
		{
			return GetUnsecuredData(tableName, columns, where, orderBy)
					.Select(func)
					.Where(it => it != null)
					.ToArray();
		}

		/// <summary>
		/// Fetches rows with GetUnsecureData and sorts them with DataTable.Select, whose filter "1
		/// = 1" keeps every row. An empty orderBy keeps the table's order.
		/// </summary>
		private IReadOnlyList<DataRow> GetUnsecuredData(string tableName, string columns, string where, string orderBy = "")
		{
			return _dbProvider.GetUnsecureData(tableName, columns, where).Select("1 = 1", orderBy);
		}
	}
}
