/*
 * Loads content widget templates, layers stored customizations onto them, renders their views to
 * HTML and turns a user's edits back into add, update and delete sets for saving. Load reads a
 * template and keeps a separate Original snapshot, and Get caches that context per id;
 * LoadFromCache hands out copies that share the cached view objects. Customize replays shared
 * customizations, Personalize then replays the current user's own on top of what Customize stored
 * on the context, and the view filters drop entries by ownership, audience and license. On save,
 * CreateUpdateTemplateInfo and InitViewsUpdateInfo start an UpdateTemplateInfo, GenerateDiffs or
 * GeneratePublishDiffs fill its change sets, and Update writes them in one transaction before
 * refreshing localization caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.BizLogic.ContentWidget.DataModelExtensionDiff;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.ObjectsDiff;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    /// <summary>
    /// Holds no per-request state in fields: working state travels on the TemplateContext passed to
    /// each method, and only the per-id context cache is shared between calls.
    /// </summary>
    public class TemplateFunctions
    {
        #region constants

        /// <summary>
        /// Placeholder markers that PutLocalizationMarkers writes around a localization id or a
        /// data model key. The escaped variants are used only for the ValueAttribute binding, and
        /// each marker appears twice, once on each side of the id or key.
        /// </summary>
        public const string LocalizationStringsMarker  = "#L#";
        public const string LocalizationEscapedStringsMarker = "#LE#";
        public const string DataModelStringsMarker = "#DM#";
        public const string DataModelEscapedStringsMarker = "#DME#";
        private readonly IAudienceManager _audienceManager;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IContentWidgetTemplateRepository _repository;
        /// <summary>
        /// Per-template-id cache of loaded contexts, filled by Get from Load and emptied by
        /// RemoveCacheEntry and ClearCache. Contexts handed out by LoadFromCache share view objects
        /// with the entries held here.
        /// </summary>
        private readonly ICollectionCache<Guid, TemplateContext> _cache;
        private readonly IControlDescriptorService _controlDescriptorService;
        private readonly IDependencyResolver _resolver;
        private readonly IContentWidgetTemplateViewRepository _viewRepository;
        private readonly IDataDescriptorBuilder _dataDescriptorBuilder;
        private readonly IWidgetLocalization _widgetLocalization;
        private readonly ILicenseCheck _licenseCheck;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IUserStorageService _userStorageService;
        #endregion

        public TemplateFunctions(IAudienceManager audienceManager, IPandoraUserProfile userProfile,
            IContentWidgetTemplateRepository repository, IControlDescriptorService controlDescriptorService,
            IDependencyResolver resolver, IContentWidgetTemplateViewRepository viewRepository, IDataDescriptorBuilder dataDescriptorBuilder, IWidgetLocalization widgetLocalization, ILicenseCheck licenseCheck, ILicenseProvider licenseProvider, ICacheProvider cacheProvider, IUserStorageService userStorageService)
        {
            _audienceManager = audienceManager;
            _userProfile = userProfile;
            _repository = repository;
            _controlDescriptorService = controlDescriptorService;
            _resolver = resolver;
            _viewRepository = viewRepository;
            _dataDescriptorBuilder = dataDescriptorBuilder;
            _widgetLocalization = widgetLocalization;
            _licenseCheck = licenseCheck;
            _licenseProvider = licenseProvider;
            _cache = cacheProvider.Create<Guid, TemplateContext>("TemplateFunctions_Cache");
            _userStorageService = userStorageService;
        }

        /// <summary>
        /// Renders each licensed view's layout to HTML and stores the result on the view. It also
        /// renders the non-visual controls once per context. Views that are not licensed are
        /// dropped from Template.Views.
        /// </summary>
        public void Transform(TemplateContext context)
        {
            var currentVersion = _licenseProvider.Version;
            var transformation = new XsltTransformation(_controlDescriptorService.GetFullDescriptors(), _licenseCheck, _userStorageService);
            context.Template.Views = _licenseCheck.FilterLicensedItems(context.Template.Views)
                .Select(view =>
                {
                    // A view is re-rendered only when it has no HTML yet or when its HTML was made
                    // under another license version. Contexts from LoadFromCache share view
                    // objects with the cache, so the Html and LicenseVersion written below also
                    // reach the cached views, and later calls take this shortcut.
                    if (view.Html != null && view.LicenseVersion == currentVersion)
                        return view;
                    // The layout is normalised first, so the renderer always sees choice options
                    // with at most one child and rows whose loose controls are already wrapped.
                    FixView(view.Template);
                    view.LicenseVersion = currentVersion;
                    view.Html = transformation.TransformLayout(view.Template, context.Template.WidgetType,
                        true);
                    return view;
                }).ToArray();
            // The non-visual HTML is built only while it is still unset, so a value carried over
            // from the cache is reused. Customized non-visual controls take precedence over the
            // template's own; when there are no controls or no items, an empty string is stored,
            // and that value also counts as already built.
            if (context.NonVisualHtml == null)
            {
                var layout = context.NonVisualControls ?? context.Template.NonVisualControls;
                context.NonVisualHtml = layout?.Items == null ? "" : transformation.TransformNonVisualLayout(layout);
            }
        }

        /// <summary>
        /// Renders the current user's personalized views and personalized non-visual controls.
        /// Unlike Transform, it has no license-version shortcut and renders every licensed
        /// personalized view on each call.
        /// </summary>
        public void TransformPersonalized(TemplateContext context)
        {
            var transformation = new XsltTransformation(_controlDescriptorService.GetFullDescriptors(), _licenseCheck, _userStorageService);
            foreach (var view in _licenseCheck.FilterLicensedItems(context.PersonalizedViews))
            {
                FixView(view.Template);
                // Position -1 is how a hidden view is stored (see RemoveViews), so hidden
                // personalized views get no HTML and are not rendered.
                view.Html = view.Position != -1
                    ? transformation.TransformLayout(view.Template, context.Template.WidgetType,
                        true)
                    : null;
            }

            // NonVisualHtmlPersonalized is set only when personalized non-visual controls with
            // items exist; otherwise it stays as it was, and PrepareTransformation falls back to
            // NonVisualHtml.
            var visualPersonalizedLayout = context.PersonalizedNonVisualControls;
            if (visualPersonalizedLayout?.Items != null)
            {
                context.NonVisualHtmlPersonalized = transformation.TransformNonVisualLayout(visualPersonalizedLayout);
            }
        }

        /// <summary>
        /// Replaces a bound value with a marker placeholder chosen by the "datatype" entry, which
        /// values must contain. For example, datatype "datamodel" with ResourceKey "Amount" gives
        /// #DM#Amount#DM# under default binding, and "#DME#Amount#DME#" including the quotes under
        /// ValueAttribute binding. Any other datatype leaves value unchanged, although
        /// ValueAttribute binding still wraps it in quotes.
        /// </summary>
        public static string PutLocalizationMarkers(IReadOnlyDictionary<string, string> values, string value, BindingType bindingType = BindingType.Default)
        {
            var valueType = values["datatype"];
            switch (valueType)
            {
                case "local":
                case "global":
                    {
                        var marker = bindingType != BindingType.ValueAttribute ? LocalizationStringsMarker : LocalizationEscapedStringsMarker;
                        // The local and global datatypes use the same markers. The "Id" entry must
                        // hold text that the Guid constructor accepts, and the marker wraps the
                        // parsed Guid in its default text form.
                        value = $"{marker}{new Guid(values["Id"])}{marker}";
                        break;
                    }

                case "datamodel":
                    {
                        var marker = bindingType != BindingType.ValueAttribute ? DataModelStringsMarker : DataModelEscapedStringsMarker;
                        // The capitalised "ResourceKey" entry wins when both spellings are
                        // present; the lower-case one is read only as a fallback, and the indexer
                        // throws when neither exists.
                        var key = (values.ContainsKey("ResourceKey") ? values["ResourceKey"] : values["resourceKey"]);
                        value = marker + key + marker;
                        break;
                    }
            }
            return bindingType == BindingType.ValueAttribute ? "\"" + value + "\"" : value;
        }

        /// <summary>
        /// Builds a license-filtered copy of a layout tree breadth first. Each queue entry pairs a
        /// new copy with the source item whose children it still needs, so every level is copied
        /// from the source rather than from an already filtered copy. A child removed by the
        /// license check is never enqueued, so its whole subtree is left out of the result.
        /// </summary>
        public static LayoutItem FilterContainers(LayoutItem widgetLayout, ILicenseCheck licenseCheck)
        {
            var queue = new Queue<Tuple<LayoutItem, LayoutItem>>();
            var newLayout = new LayoutItem(widgetLayout, false);
            queue.Enqueue(new Tuple<LayoutItem, LayoutItem>(newLayout, widgetLayout));
            while (queue.Count > 0)
            {
                var (currentItem, currentOriginItem) = queue.Dequeue();
                currentItem.Items = licenseCheck.FilterLicensedItems(currentOriginItem.Items?
                        .Select(layoutItem =>
                        {
                            // Only Column, Row, Text, Image and StackPanel items stay subject to
                            // the license check. Every other item type is flagged to skip it and
                            // so always survives the filter.
                            switch ((LayoutItemType)layoutItem.Type)
                            {
                                case LayoutItemType.Column:
                                case LayoutItemType.Row:
                                case LayoutItemType.Text:
                                case LayoutItemType.Image:
                                case LayoutItemType.StackPanel:
                                    break;
                                default:
                                    ((Valnonex.Pandora.Contracts.Licensing.ILicensedItem)layoutItem).SkipLicenseChecking = true;
                                    break;
                            }

                            return layoutItem;
                        }))
                    .Select(layoutItem =>
                    {
                        // The copy starts from its source item, but its Items are overwritten when
                        // this copy is dequeued, using the source's children after filtering.
                        var newItem = new LayoutItem(layoutItem, false);
                        queue.Enqueue(new Tuple<LayoutItem, LayoutItem>(newItem, layoutItem));
                        return newItem;
                    })
                    .ToArray();
            }

            return newLayout;
        }

        /// <summary>
        /// Finalises context.Template in place and returns that same object. Views come from
        /// CombineViews, and non-visual controls and data model extensions are picked personalized
        /// first, then customized, then the template's own.
        /// </summary>
        public ContentWidgetTemplateInfo PrepareTemplate(TemplateContext context)
        {
            var ret = context.Template;
            // The Select is deferred, so titles and headers are localised whenever Views is
            // enumerated and follow the thread culture at that moment. CombineViews itself runs
            // immediately and can throw here.
            ret.Views = CombineViews(context)
                .Select(item =>
                {
                    item.Title = GetLocalizedString(item.TitleStrings);
                    item.Header = GetLocalizedString(item.HeaderStrings);
                    return item;
                });
            ret.NonVisualControls = context.PersonalizedNonVisualControls ?? context.NonVisualControls ??
                                    ret.NonVisualControls;
            ret.DataModelExtensions = context.PersonalizedDataModelExtensions ?? context.DataModelExtensions ??
                                      ret.DataModelExtensions;
            ret.CustomizationLevel = GetCustomizationLevel(context);
            return ret;
        }

        /// <summary>
        /// Picks the strongest customization level the context shows. For example, if the user owns
        /// one unpublished non-system view, the result is Personalized, even when published
        /// customizations also exist.
        /// </summary>
        private CustomizationLevel GetCustomizationLevel(TemplateContext context)
        {
            // Any personalized part, or any non-system unpublished view owned by the current user,
            // counts as personalization.
            if (context.PersonalizedNonVisualControls != null || context.PersonalizedViews != null ||
                context.PersonalizedDataModelExtensions != null ||
                context.Template.Views.Any(w =>
                    !w.System && !w.Published && w.Owner == _userProfile.UserId))
                return CustomizationLevel.Personalized;
            // Customized applies when customize marked the non-visual controls or data model as
            // changed, when a view is flagged Customized, when a non-system view that is not a
            // partner customization is published, or when a published view customization hides a
            // view (Position -1).
            if (context.NonVisualCustomized || context.DataModelCustomized ||
                context.Template.Views.Any(a =>
                    a.CustomizationLevel == CustomizationLevel.Customized || !a.System && !a.PartnerCustomization && a.Published) ||
                context.Original.Customizations.Any(a => a.Published && a.Position == -1))
            {
                return CustomizationLevel.Customized;
            }

            return CustomizationLevel.Default;
        }

        /// <summary>
        /// Merges template views with the user's personalized views, which replace template views
        /// that have the same Id. Personalized views hidden with Position -1 are left out, and so
        /// is their template counterpart. For example, template views A and B with personalized A
        /// at Position -1 give only B. The result is ordered by Position.
        /// </summary>
        private static IEnumerable<ContentWidgetViewInfo> CombineViews(TemplateContext context)
        {
            IEnumerable<ContentWidgetViewInfo> views = context.Template.Views;
            if (context.PersonalizedViews != null)
                views = views.Where(w => context.PersonalizedViews.All(a => a.Id != w.Id))
                    .Union(context.PersonalizedViews.Where(w => w.Position != -1));
            var ret = views.OrderBy(o => o.Position).ToArray();
            // An empty result with a non-empty Original means filtering removed every view. If
            // Original had any system or published view, the audience filter is reported as the
            // cause; otherwise there was nothing published to show.
            if (ret.Length == 0 && context.Original.Views.Any())
            {
                if (context.Original.Views.Any(v => v.System || v.Published))
                {
                    throw new PandoraException(true, "NoViewAvailable", "Access to all Views are not available by Audience");
                }

                throw new PandoraException(true, "NoPublishedViews", "You don't have at least one published View");
            }

            return ret;
        }

        /// <summary>
        /// Builds the client-facing transformation from the combined, licensed views. It uses the
        /// Html that Transform or TransformPersonalized stored on each view, so one of them must
        /// have run on the same context first. Personalized non-visual HTML wins over the shared
        /// one.
        /// </summary>
        public ContentWidgetTemplateTransformation PrepareTransformation(TemplateContext context)
        {
            var template = context.Template;

            return new ContentWidgetTemplateTransformation
            {
                Id = context.Id,
                DataModelExtensions = context.PersonalizedDataModelExtensions ?? context.DataModelExtensions ?? template.DataModelExtensions,
                Views = _licenseCheck.FilterLicensedItems(CombineViews(context))
                    .Select(item => new ContentWidgetViewTransformation
                    {
                        Id = item.Id,
                        Template = item.Html,
                        Header = GetLocalizedString(item.HeaderStrings),
                        Title = GetLocalizedString(item.TitleStrings),
                        Type = item.Type,
                        Position = item.Position,
                        Key = item.Key,
                        Description = item.Description,
                        HasChanges = item.HasChanges,
                        IgnoreWorkspace = item.IgnoreWorkspace,
                    })
                    .ToArray(),
                CustomizationLevel = GetCustomizationLevel(context),
                NonVisualTemplate = context.NonVisualHtmlPersonalized ?? context.NonVisualHtml,
            };
        }

        /// <summary>
        /// Returns only the data model and the level. Personalized data model extensions are
        /// ignored here, so the result shows the customized state even for a user who has
        /// personalized it.
        /// </summary>
        public ContentWidgetTemplateTransformation PrepareTransformationCustomizedDataModelOnly(TemplateContext context)
        {
            var template = context.Template;

            return new ContentWidgetTemplateTransformation
            {
                Id = context.Id,
                DataModelExtensions = context.DataModelExtensions ?? template.DataModelExtensions,
                CustomizationLevel = GetCustomizationLevel(context),
            };
        }

        /// <summary>
        /// Same as PrepareTransformationCustomizedDataModelOnly, except that personalized data
        /// model extensions win when present.
        /// </summary>
        public ContentWidgetTemplateTransformation PrepareTransformationDataModelOnly(TemplateContext context)
        {
            var template = context.Template;

            return new ContentWidgetTemplateTransformation
            {
                Id = context.Id,
                DataModelExtensions = context.PersonalizedDataModelExtensions ?? context.DataModelExtensions ?? template.DataModelExtensions,
                CustomizationLevel = GetCustomizationLevel(context),
            };
        }

        /// <summary>
        /// Returns a working copy of the cached context, so callers can reassign its views and
        /// parts without replacing anything in the cache. The cached NonVisualHtml is set on the
        /// copy so Transform can reuse it.
        /// </summary>
        public TemplateContext LoadFromCache(Guid id)
        {
            var template = Get(id);
            var ret = CopyContextLeaveSameViews(template);
            ret.NonVisualHtml = template.NonVisualHtml;
            return ret;
        }

        /// <summary>
        /// Returns a copy of the context to work safely with prepare process
        /// </summary>
        public TemplateContext CopyContextLeaveSameViews(TemplateContext context)
        {
            // The new template gets only the properties listed below. Views is a new array holding
            // the same view objects, so reassigning Template.Views on the copy leaves the cache
            // alone, while changing a view's own properties is seen by the cached context too.
            // Original is shared by reference.
            var ret = new TemplateContext(context);
            var originalTemplate = context.Template;
            ret.Template = new ContentWidgetTemplateInfo
            {
                Id = originalTemplate.Id,
                AffectedWidgets = originalTemplate.AffectedWidgets,
                TemplateId = originalTemplate.TemplateId,
                DataModelExtensions = originalTemplate.DataModelExtensions,
                Localizations = originalTemplate.Localizations,
                NonVisualControls = originalTemplate.NonVisualControls,
                Translations = originalTemplate.Translations,
                ViewLocalizations = originalTemplate.ViewLocalizations,
                Views = originalTemplate.Views.ToArray()
            };
            ret.Original = context.Original;
            return ret;
        }

        /// <summary>
        /// Returns the unmodified snapshot that Load took, or null when no context was found for
        /// the id.
        /// </summary>
        public ContentWidgetTemplateInfo GetOriginal(Guid id)
        {
            return Get(id)?.Original;
        }

        /// <summary>
        /// Loads the context through the cache on first use; the factory gives null instead of a
        /// context for an id whose template the repository did not return.
        /// </summary>
        private TemplateContext Get(Guid id)
        {
            return _cache.AddOrGetExisting(id, () =>
            {
                var context = Load(id);
                return context.Template == null ? null : context;
            });
        }

        /// <summary>
        /// Reads the template and attaches localized title and header lists to its views. It then
        /// takes the Original snapshot that later diffs and delete flows are computed against. For
        /// an unknown id it returns a context whose Template is null and has no Original.
        /// </summary>
        public TemplateContext Load(Guid id)
        {
            var ret = new TemplateContext
            {
                Template = _repository.GetTemplate(id),
                Id = id
            };
            if (ret.Template == null)
            {
                return ret;
            }

            var widget = ret.Template;
            if (widget.Views == null)
                widget.Views = Array.Empty<ContentWidgetViewInfo>();
            var template = ret.Template;

            // This runs before the snapshot, so the view copies in Original are made from views
            // that already carry their title and header strings.
            ApplyTitleHeaderViewStrings(ret);

            // Original gets new view objects and a new non-visual LayoutItem, so later steps that
            // change the working template's views or non-visual controls do not change these.
            // Other properties, such as the customization lists and localizations, are still
            // shared with the template.
            ret.Original = new ContentWidgetTemplateInfo
            {
                Id = template.Id,
                AffectedWidgets = template.AffectedWidgets,
                TemplateId = template.TemplateId,
                TemplateCustomizations = template.TemplateCustomizations,
                DataModelExtensions = template.DataModelExtensions,
                Customizations = template.Customizations,
                Localizations = template.Localizations,
                NonVisualControls = template.NonVisualControls == null ? null : new LayoutItem(template.NonVisualControls, true),
                Translations = template.Translations,
                ViewLocalizations = template.ViewLocalizations,
                Views = template.Views.Select(s => new ContentWidgetViewInfo(s)).ToArray()
            };

            return ret;
        }

        /// <summary>
        /// Gives each view a list of its title and header translations, picked from
        /// ViewLocalizations by view Id and by the names "Title" and "Header". Each list ends with
        /// the view's own text under Lcid -1 as the fallback. For example, a Title entry with Lcid
        /// 1031 and the value "Titel", plus the view title "Title", gives
        /// [{1031,"Titel"},{-1,"Title"}].
        /// </summary>
        private static void ApplyTitleHeaderViewStrings(TemplateContext context)
        {
            var viewLocalizations = context.Template.ViewLocalizations ?? Array.Empty<LocalizationInfoItem>();
            foreach (var view in context.Template.Views)
            {
                view.TitleStrings = viewLocalizations
                    .Where(l => l.Id == view.Id && l.Name == "Title")
                    .Select(l => new LocalizationStringValue { Lcid = l.Lcid, Value = l.Value })
                    .Concat(new[] { new LocalizationStringValue { Lcid = -1, Value = view.Title } })
                    .ToArray();
                view.HeaderStrings = viewLocalizations
                    .Where(l => l.Id == view.Id && l.Name == "Header")
                    .Select(l => new LocalizationStringValue { Lcid = l.Lcid, Value = l.Value })
                    .Concat(new[] { new LocalizationStringValue { Lcid = -1, Value = view.Header } })
                    .ToArray();
            }
        }

        /// <summary>
        /// Resolves the template manager for the id, creating the template record when loading
        /// fails and a templateInfo is supplied. It returns null when no original is available.
        /// </summary>
        public TemplateManagerBase GetTemplateManager(Guid id, ContentWidgetTemplateInfo templateInfo = null)
        {
            ContentWidgetTemplateInfo original;
            TemplateContext ret;

            try
            {
                ret = Get(id);
                original = ret.Original;
            }
            catch (Exception)
            {
                // Only this recovery path creates a template record. It links the new record to
                // templateInfo.WidgetId and stamps the new TemplateId onto templateInfo, which
                // then serves as the original. Without templateInfo the exception is rethrown
                // unchanged.
                if (templateInfo != null)
                {
                    original = templateInfo;
                    var templateId = _repository.Create(original.Id).TemplateId;
                    _repository.LinkTemplateToWidget(templateInfo.WidgetId, templateId);
                    original.TemplateId = templateId;
                }
                else
                {
                    throw;
                }
            }

            if (original == null)
            {
                return null;
            }

            TemplateManagerBase templateManager;
            // A template with any view of Type 12 always gets an email manager, the
            // development-mode variant only when the profile is in development mode. Otherwise
            // development mode takes priority over customization mode, and personalization is the
            // default.
            if (original.Views?.Any(a => a.Type == 12) == true)
            {
                templateManager = (TemplateManagerBase)_resolver.Activate(_userProfile.IsDevelopmentMode ? typeof(TemplateManagerEmailDevMode) : typeof(TemplateManagerEmail));
            }
            else
            {
                if (_userProfile.IsDevelopmentMode)
                {
                    templateManager = (TemplateManagerBase)_resolver.Activate(typeof(TemplateManagerDevMode));
                }
                else if (_userProfile.IsCustomizationMode)
                {
                    templateManager = (TemplateManagerBase)_resolver.Activate(typeof(TemplateManagerCustomizationMode));
                }
                else
                {
                    templateManager = (TemplateManagerBase)_resolver.Activate(typeof(TemplateManagerPersonalizationMode));
                }
            }

            // The manager receives this instance, so its calls go through the same dependencies
            // and the same cache.
            templateManager?.Init(this);
            return templateManager;
        }

        /// <summary>
        /// Applies the current user's personal footprints on top of the state Customize left on the
        /// context. Each result is stored as a personalized part only when it differs from the
        /// customized one.
        /// </summary>
        public void Personalize(TemplateContext context)
        {
            var applyNonVisualControls =
                Helper.ApplyNonVisualFootprints(context.NonVisualControls, context.Original.TemplateCustomizations,
                    CustomizationLevel.Personalized, _userProfile.UserId, out var nonVisualChanged);
            // The check compares references, so the helper counts as having made changes only when
            // it returns a different object; the same instance means there is nothing personal.
            if (applyNonVisualControls != context.NonVisualControls)
            {
                context.PersonalizedNonVisualControls = applyNonVisualControls;
            }

            // Customize leaves Template.Views as a deferred query; it is turned into an array and
            // written back so that it and the footprint step below work on the same view objects.
            var views = context.Template.Views.ToArray();
            context.Template.Views = views;

            var applyTemplateFootprints = Helper.ApplyTemplateFootprints(views, context.Original.Customizations,
                    CustomizationLevel.Personalized, _userProfile.UserId)
                .Where(w => w.CustomizationLevel == CustomizationLevel.Personalized)
                .ToList();
            // An empty result is stored as null, so GetCustomizationLevel and CombineViews see a
            // user without personal view changes as not personalized.
            context.PersonalizedViews = applyTemplateFootprints.Count == 0 ? null : applyTemplateFootprints;

            // Data model diffs can come from template-level and from view-level customizations, so
            // both lists are merged into one input.
            var dataModelExtensions = Helper.ApplyDataModelDiff(context.Original.TemplateCustomizations.Union(context.Original.Customizations.Cast<ICustomizable>()),
                context.DataModelExtensions, CustomizationLevel.Personalized, _userProfile.UserId, out var dataModelChanges);
            if (dataModelExtensions != context.DataModelExtensions)
            {
                context.PersonalizedDataModelExtensions = dataModelExtensions;
            }
        }

        /// <summary>
        /// Applies shared customizations to the template, passing Guid.Empty where Personalize
        /// passes the user id. The non-visual and data model steps run only while their context
        /// values are unset, so repeated calls on one context do not apply them twice.
        /// </summary>
        public void Customize(TemplateContext context)
        {
            var template = context.Template;
            if (context.NonVisualControls == null)
            {
                var changed = false;
                context.NonVisualControls = template.NonVisualControls == null ? null : Helper.ApplyNonVisualFootprints(
                    template.NonVisualControls, context.Original.TemplateCustomizations,
                    CustomizationLevel.Customized, Guid.Empty, out changed);
                // Marked as customized only when the helper reported a change and also returned a
                // new object; when the template has no non-visual controls, the context value
                // stays null.
                context.NonVisualCustomized = changed && context.NonVisualControls != template.NonVisualControls;
            }

            // Views hidden by a customization (Position -1) are dropped here. The result is a
            // deferred query, which Personalize later turns into an array.
            template.Views = Helper.ApplyTemplateFootprints(template.Views, context.Original.Customizations,
                    CustomizationLevel.Customized, Guid.Empty)
                .Where(view => view.Position != -1);

            if (context.DataModelExtensions == null)
            {
                var dataModelExtensions = Helper.ApplyDataModelDiff(context.Original.TemplateCustomizations.Union(context.Original.Customizations.Cast<ICustomizable>()),
                    template.DataModelExtensions, CustomizationLevel.Customized, Guid.Empty, out var changed);
                // DataModelCustomized uses the same rule as the non-visual check above: a reported
                // change and a different resulting object.
                context.DataModelCustomized = changed && dataModelExtensions != template.DataModelExtensions;
                context.DataModelExtensions = dataModelExtensions;
            }
        }

        /// <summary>
        /// Runs the helper over both the working views and the Original views, only once per
        /// context; the flag stops repeated calls on the same context from running it again.
        /// </summary>
        public void ConfigureContainerIsSystemAttribute(TemplateContext context)
        {
            if (!context.SystemAttributeApplied)
            {
                context.Template.Views = context.Template.Views
                    .Select(Helper.ConfigureContainerIsSystemAttribute)
                    .ToArray();
                context.Original.Views = context.Original.Views
                    .Select(Helper.ConfigureContainerIsSystemAttribute)
                    .ToArray();
                context.SystemAttributeApplied = true;
            }
        }

        public void AudienceViewFilter(TemplateContext context)
        {
            context.Template.Views = AudienceViewFilter(context.Template.Views);
        }

        public void FilterViews(TemplateContext context)
        {
            context.Template.Views = FilterViews(context.Template.Views);
        }

        /// <summary>
        /// Keeps a view only when the audience manager returns a non-null audience for its Id and
        /// the current user passes the check; views without an audience entry are dropped. The
        /// query is deferred and asks for one view's audience each time an entry is evaluated.
        /// </summary>
        private IEnumerable<ContentWidgetViewInfo> AudienceViewFilter(IEnumerable<ContentWidgetViewInfo> views)
        {
            return views.Where(w =>
            {
                return _audienceManager.GetAudience(new Guid[] { w.Id }).TryGetValue(w.Id, out var audience) &&
                       audience != null && _audienceManager.CheckAudience(_userProfile, audience, false);
            });
        }

        /// <summary>
        /// Chooses views by role and ownership. Users with the business-layer role see every
        /// non-null view, and system views are always shown. In development mode every non-system
        /// view is hidden. Otherwise, published views and the user's own unpublished views are
        /// shown. For example, another user's unpublished view is dropped.
        /// </summary>
        private IEnumerable<ContentWidgetViewInfo> FilterViews(IEnumerable<ContentWidgetViewInfo> views)
        {
            var isBizLayerRole = _userProfile.Roles.Any(s => s.Equals(PandoraConsts.BizLayerRole.ToString(), StringComparison.InvariantCultureIgnoreCase));
            var owner = _userProfile.UserId;
            return views
                .Where(view => view != null)
                .Where(view => isBizLayerRole || view.System || !_userProfile.IsDevelopmentMode && (!view.System && view.Published || (!view.System && !view.Published && view.Owner == owner)));
        }

        public void RemoveCacheEntry(Guid templateId)
        {
            // The data descriptor builder's cache for the same id is cleared first; the
            // null-conditional call skips this when no builder was injected.
            _dataDescriptorBuilder?.RemoveFromCache(templateId);
            _cache.RemoveEntry(templateId);
        }

        public void ClearCache()
        {
            _cache.Clear();
        }

        public DataDescriptor BuildDataDescriptor(ContentWidgetTemplateInfo template, string rootPath, string alias)
        {
            return _dataDescriptorBuilder.Build(template, rootPath, alias, null);
        }

        /// <summary>
        /// Picks the entry for the thread's culture, its parent culture or the Lcid -1 fallback.
        /// Among those that match, the highest Lcid wins, so -1 is used only when neither culture
        /// matches. Lists built by ApplyTitleHeaderViewStrings always contain a -1 entry.
        /// </summary>
        private static string GetLocalizedString(IEnumerable<LocalizationStringValue> locStrings)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            var currentLcid = current.LCID;
            var parentLcid = Thread.CurrentThread.CurrentCulture.Parent.LCID;
            var ret = locStrings
                .Where(w => w.Lcid == currentLcid || w.Lcid == parentLcid || w.Lcid == -1)
                .OrderByDescending(o => o.Lcid)
                .FirstOrDefault();
            return ret.Value;
        }

        public void ValidateLayout(ContentWidgetTemplateInfo template)
        {
            foreach (var view in template.Views)
            {
                LayoutValidator.ValidateLayout(view.Template);
            }
        }

        public void SetSystem(ContentWidgetTemplateInfo template)
        {
            foreach (var view in template.Views)
            {
                view.System = true;
            }
        }

        public void SetOwner(ContentWidgetTemplateInfo template)
        {
            foreach (var view in template.Views)
            {
                // Only a view without an owner gets one: non-system views that are not partner
                // customizations get the current user, while other views stay without an owner.
                view.Owner ??= !view.System && !view.PartnerCustomization ? _userProfile.UserId : (Guid?)null;
            }
        }

        /// <summary>
        /// Starts an update that writes the original's data model and non-visual JSON back and has
        /// empty change sets. The delete flows fill these sets with what they remove.
        /// </summary>
        public UpdateTemplateInfo MakeUpdateTemplateInfo(ContentWidgetTemplateInfo original)
        {
            var ret = new UpdateTemplateInfo
            {
                ObjectId = original.Id,
                TemplateId = original.TemplateId,
                NonVisualControls = original.NonVisualControls?.ToJson(),
                DataModelExtensions = original.DataModelExtensions,
                TemplateCustomizations = new Changes<TemplateCustomization>(true),
                Localizations = new Changes<LocalizationString>(true),
                Translations = new Changes<LocalizationInfoItem>(true),
                Views = new Changes<ContentWidgetViewInfo>(true)
            };
            return ret;
        }

        public static void FixTemplate(ContentWidgetTemplateInfo template)
        {
            foreach (var view in template.Views)
            {
                FixView(view.Template);
            }
        }

        /// <summary>
        /// The choice fix runs before the row fix, so a choice control moved into a generated row
        /// wrapper has already been trimmed.
        /// </summary>
        private static void FixView(LayoutItem viewTemplate)
        {
            FixChoiceControl(viewTemplate);
            FixRowWrapping(viewTemplate);
        }

        /// <summary>
        /// Trims every option of each choice control in the tree to its first child. For example,
        /// an option with three children keeps only the first one.
        /// </summary>
        private static void FixChoiceControl(LayoutItem layout)
        {
            var choiceControls = FindTargetControls(layout, control => control.ControlName == "mx-choice-control");
            foreach (var choiceControl in choiceControls)
            {
                foreach (var radioOption in choiceControl.Items)
                {
                    if (radioOption.Items?.Length > 1)
                    {
                        radioOption.Items = new[] { radioOption.Items[0] };
                    }
                }
            }
        }

        /// <summary>
        /// Makes each row hold only container children. Any other child is wrapped in a new
        /// single-row container and appended below the rows already in the row's first container,
        /// which is created at the front when missing.
        /// </summary>
        private static void FixRowWrapping(LayoutItem layout)
        {
            var rowControls = FindTargetControls(layout, control => control.Type == (int)LayoutItemType.Row)
                .Where(c => c.Items != null);
            foreach (var rowControl in rowControls)
            {
                var id = Guid.NewGuid();
                // Only the first container child acts as the wrapper; any later containers stay in
                // place untouched.
                var rowWrapper = rowControl.Items.FirstOrDefault(row => row.Type == (int)LayoutItemType.Container);
                if (rowWrapper == null)
                {
                    rowControl.Items = new[]
                    {
                        new LayoutItem
                        {
                            Type = (int)LayoutItemType.Container,
                            Id = id,
                            ControlName = "mx-layout-row",
                            IsSystem = false,
                            Name = $"auto-generated-row-{id}",
                            Properties = new []
                            {
                                new LayoutItemProperty("name", $"auto-generated-row-{id}")
                            },
                            Items = Array.Empty<LayoutItem>()
                        }
                    }.Concat(rowControl.Items).ToArray();
                    rowWrapper = rowControl.Items[0];
                }

                // New rows start after the height of the first column: the sizeY values of wrapper
                // items at positionCol 0 are summed, where a missing column counts as 0 and a
                // missing height as 1. For example, items at column 0 with heights 2 and 1, plus
                // one at column 5, give a start of 3.
                var expectedRowNum = rowWrapper.Items.Where(i => i.GetIntProperty("positionCol", 0) == 0).Sum(i => i.GetIntProperty("sizeY", 1));
                // The post-increment inside Select gives successive row numbers only because
                // ToArray enumerates the query once and in order. Continuing the example, two
                // loose controls get positionRow 3 and 4.
                var unwrappedControls = rowControl.Items.Where(item => item.Type != (int)LayoutItemType.Container).Select((item) => GenerateRowWrapper(item, expectedRowNum++)).ToArray();
                if (unwrappedControls.Any())
                {
                    rowWrapper.Items = rowWrapper.Items.Concat(unwrappedControls).ToArray();
                }

                // After wrapping, the loose controls are reachable only through the wrapper, so
                // only container children are kept on the row.
                rowControl.Items = rowControl.Items.Where(item => item.Type == (int)LayoutItemType.Container).ToArray();
            }
        }

        /// <summary>
        /// Builds a column container at column 0 and the given row, with a height of 1 and a width
        /// of 10, holding the single item. Its Name and name property carry a fresh Guid, so every
        /// generated wrapper gets a unique name.
        /// </summary>
        private static LayoutItem GenerateRowWrapper(LayoutItem item, int rowNum)
        {
            var id = Guid.NewGuid();
            return new LayoutItem
            {
                Type = (int)LayoutItemType.Column,
                Id = id,
                ControlName = "mx-layout-container",
                IsSystem = false,
                Name = $"auto-generated-container-{id}",
                Properties = new[]
                {
                    new LayoutItemProperty("name", $"auto-generated-container-{id}"),
                    new LayoutItemProperty("positionCol", 0),
                    new LayoutItemProperty("positionRow", rowNum),
                    new LayoutItemProperty("sizeY", 1),
                    new LayoutItemProperty("sizeX", 10)
                },
                Items = new[] { item }
            };
        }

        /// <summary>
        /// Collects matching items below the given item, never the item itself. At each level the
        /// matching direct children are added first, and then each child's subtree is searched in
        /// turn. For example, a root with children A and B, where A has a child A1 and all match,
        /// gives A, B, A1. The list is built eagerly, so callers may change the tree while looping
        /// over it.
        /// </summary>
        public static IEnumerable<LayoutItem> FindTargetControls(LayoutItem viewTemplate, Func<LayoutItem, bool> findFn)
        {
            var targetControls = new List<LayoutItem>();
            if (viewTemplate.Items?.Length > 0)
            {
                targetControls.AddRange(viewTemplate.Items.Where(findFn));

                foreach (var item in viewTemplate.Items)
                {
                    targetControls.AddRange(FindTargetControls(item, findFn));
                }
            }

            return targetControls;
        }

        /// <summary>
        /// Builds an update that removes the current user's unpublished personal work: their own
        /// non-system, non-partner unpublished views, and their unpublished template and view
        /// customizations. The template fields are rewritten from Original.
        /// </summary>
        public UpdateTemplateInfo DeletePersonalization(Guid id)
        {
            var original = GetOriginal(id);
            var result = MakeUpdateTemplateInfo(original);
            result.Views.ForDelete.AddRange(original.Views.Where(w => !w.System && !w.PartnerCustomization && !w.Published && w.Owner == _userProfile.UserId));
            result.TemplateCustomizations.ForDelete.AddRange(original.TemplateCustomizations
                .Where(w => !w.Published && w.Owner == _userProfile.UserId));
            var templateViewChanges = new Changes<TemplateViewCustomization>(true);
            templateViewChanges.ForDelete.AddRange(original.Customizations
                .Where(w => !w.Published && w.Owner == _userProfile.UserId));
            GroupCustomizationsByView(result, original, original, templateViewChanges);
            // TemplateHasChanges follows only the template customization deletes; view changes are
            // handled separately through Views.HasChanges in Update.
            result.TemplateHasChanges = result.TemplateCustomizations.HasChanges;
            return result;
        }

        /// <summary>
        /// Removes published customizations that are not partner customizations: published
        /// non-system views, and published template-level and view-level customizations. Partner
        /// customizations and unpublished personal work stay in place.
        /// </summary>
        public UpdateTemplateInfo DeleteCustomization(Guid id)
        {
            var original = GetOriginal(id);
            var result = MakeUpdateTemplateInfo(original);
            result.Views.ForDelete.AddRange(original.Views.Where(w => !w.System && !w.PartnerCustomization && w.Published));
            result.TemplateCustomizations.ForDelete.AddRange(original.TemplateCustomizations
                .Where(w => w.Published && !w.PartnerCustomization));
            var templateViewChanges = new Changes<TemplateViewCustomization>(true);
            templateViewChanges.ForDelete.AddRange(original.Customizations.Where(w => w.Published && !w.PartnerCustomization));
            GroupCustomizationsByView(result, original, original, templateViewChanges);
            result.TemplateHasChanges = result.TemplateCustomizations.HasChanges;
            return result;
        }

        public void GenerateEmailUpdate(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {
            GenerateUpdate(updateInfo, template, original);
        }

        /// <summary>
        /// Writes the edited data model and the non-visual JSON straight onto the template without
        /// computing diffs, and empties TemplateCustomizations. updateInfo must already hold
        /// Localizations and Translations change sets, as CreateUpdateTemplateInfo builds them.
        /// </summary>
        public void GenerateUpdate(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {
            updateInfo.DataModelExtensions = template.DataModelExtensions;
            updateInfo.NonVisualControls = template.NonVisualControls?.ToJson();
            updateInfo.TemplateCustomizations = new Changes<TemplateCustomization>(true);
            // Changes are found by comparing text: the data model string, and both non-visual
            // trees serialised to JSON. Any localization or translation change also marks the
            // template as changed.
            updateInfo.TemplateHasChanges = updateInfo.DataModelExtensions != original.DataModelExtensions ||
                                            updateInfo.NonVisualControls !=
                                            (original.NonVisualControls?.ToJson()) ||
                                            updateInfo.Localizations.HasChanges ||
                                            updateInfo.Translations.HasChanges;
        }

        /// <summary>
        /// Publishes the current user's pending changes. Template-level work becomes the published
        /// customization, either directly or rebased on the published base. Per-view pending diffs
        /// are then merged into views or published diffs depending on who owns each view. The
        /// template record keeps the original's data model and non-visual controls.
        /// </summary>
        public void GeneratePublishDiffs(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original, ContentWidgetTemplateInfo customized)
        {
            updateInfo.DataModelExtensions = original.DataModelExtensions;
            updateInfo.NonVisualControls = original.NonVisualControls?.ToJson();
            var otherUsersPublished = original.TemplateCustomizations.Where(f => f.Published && f.PartnerCustomization).ToArray();
            var publishedTemplateCustomization = original.TemplateCustomizations.FirstOrDefault(f => f.Published && !f.PartnerCustomization);
            var originalCustomization =
                original.TemplateCustomizations.FirstOrDefault(f => f.Owner == _userProfile.UserId && !f.Published);
            // Edited views plus views that exist only in the customized state, which are the ones
            // the user removed. Each is paired with its original, its customized form, partner
            // diffs, the published non-partner diff and the user's pending diff.
            var changes = template.Views.Union(customized.Views.Where(w => template.Views.All(a => a.Id != w.Id)))
                .Select(view => new
                {
                    original = original.Views.FirstOrDefault(f => f.Id == view.Id),
                    customized = customized.Views.FirstOrDefault(f => f.Id == view.Id),
                    updatedView = view,
                    partnersDiffs = original.Customizations.Where(f => f.ViewId == view.Id && f.Published && f.PartnerCustomization).ToArray(),
                    customizedDiff = original.Customizations.FirstOrDefault(f => f.ViewId == view.Id && f.Published && !f.PartnerCustomization),
                    personalizedDiff = original.Customizations.FirstOrDefault(f => f.ViewId == view.Id && f.Owner == _userProfile.UserId && !f.Published)
                })
                .ToArray();
            // Without a pending template customization there is nothing to publish at template
            // level. If nothing is published yet, the pending one is simply marked published.
            if (originalCustomization != null)
            {
                if (publishedTemplateCustomization == null)
                {
                    originalCustomization.Published = true;
                    updateInfo.TemplateCustomizations.ForUpdate.Add(originalCustomization);
                }
                else
                {
                    var dataModelExtensionMerge = new DataModelExtensionMerge();
                    // The rebase base starts from the original data model and non-visual controls.
                    // When the original has none, a childless copy of the edited non-visual layout
                    // is used instead.
                    var origDataModelExtension = original.DataModelExtensions?.FromJson<DataModelExtension>() ?? new DataModelExtension();
                    LayoutItem nonVisualControls = null;
                    if (original.NonVisualControls == null)
                    {
                        if (template.NonVisualControls != null)
                        {
                            nonVisualControls = new LayoutItem(template.NonVisualControls, true) { Items = Array.Empty<LayoutItem>() };
                        }
                    }
                    else
                    {
                        nonVisualControls = new LayoutItem(original.NonVisualControls, true);
                    }
                    // Partner diffs are replayed first and each view's published data model diff
                    // after them, so the base matches what other users currently see.
                    foreach (var otherUsersCustomization in otherUsersPublished)
                    {
                        nonVisualControls = LayoutDiffMerge.ApplyDiff(nonVisualControls, otherUsersCustomization.NonVisualControlsDiff);
                        origDataModelExtension = dataModelExtensionMerge.ApplyDiff(origDataModelExtension, otherUsersCustomization.DataModelExtentionDiff?.FromJson<DiffDataModelExtentionInfo>());
                    }

                    foreach (var change in changes)
                    {
                        origDataModelExtension = dataModelExtensionMerge.ApplyDiff(origDataModelExtension, change.customizedDiff?.DataModelExtentionDiff == null ? null : JsonExtensions.FromJson<DiffDataModelExtentionInfo>(change.customizedDiff.DataModelExtentionDiff));
                    }
                    var dataModelExtensionDiffCalculator = new DataModelExtensionDiffCalculator();
                    // The user's changes are diffed against that base. A non-empty diff replaces
                    // the pending customization's diffs and publishes it. An empty one deletes the
                    // pending customization, and in both cases the previously published
                    // customization is deleted.
                    var dataModelExtensionDiffInfo = dataModelExtensionDiffCalculator.CalculateDiff(origDataModelExtension, template.DataModelExtensions?.FromJson<DataModelExtension>());
                    var layoutDiffInfo = new LayoutDiffCalculator().CalculateNonVisualDiff(nonVisualControls, template.NonVisualControls);

                    if (layoutDiffInfo.HasChanges || dataModelExtensionDiffInfo.HasChanges)
                    {
                        originalCustomization.DataModelExtentionDiff = JsonExtensions.ToJson(dataModelExtensionDiffInfo);
                        originalCustomization.NonVisualControlsDiff = JsonExtensions.ToJson(layoutDiffInfo);
                        originalCustomization.Published = true;
                        updateInfo.TemplateCustomizations.ForUpdate.Add(originalCustomization);
                    }
                    else
                    {
                        updateInfo.TemplateCustomizations.ForDelete.Add(originalCustomization);
                    }
                    updateInfo.TemplateCustomizations.ForDelete.Add(publishedTemplateCustomization);
                }
            }

            var templateViewChanges = new Changes<TemplateViewCustomization>(true);
            foreach (var xChange in changes)
            {
                xChange.updatedView.PartnerCustomization = xChange.original.PartnerCustomization;
                // With no pending diff, only a view the user owns and has not published is
                // handled. If it has no published or partner diffs, it is published directly.
                if (xChange.personalizedDiff == null)
                {
                    if (xChange.customizedDiff == null && !xChange.original.System && !xChange.original.Published && xChange.original.Owner == _userProfile.UserId && xChange.partnersDiffs.Length == 0)
                    {
                        xChange.updatedView.Published = true;
                        updateInfo.Views.ForUpdate.Add(xChange.updatedView);
                    }
                }
                else if (xChange.original.System || xChange.original.Published || !(xChange.partnersDiffs.Length == 0 && !xChange.original.PartnerCustomization))
                {
                    if (xChange.customizedDiff == null)
                    {
                        // With no published diff, a published own view that is hidden is deleted,
                        // and if it is not hidden the view is updated and the pending diff
                        // dropped. System and partner-related views instead get the pending diff
                        // promoted to published.
                        if (xChange.partnersDiffs.Length == 0 && !xChange.original.System && !xChange.original.PartnerCustomization && xChange.personalizedDiff.Position == -1)
                        {
                            updateInfo.Views.ForDelete.Add(xChange.updatedView);
                        }
                        else if (xChange.partnersDiffs.Length == 0 && !xChange.original.System && !xChange.original.PartnerCustomization)
                        {
                            updateInfo.Views.ForUpdate.Add(xChange.updatedView);
                            templateViewChanges.ForDelete.Add(xChange.personalizedDiff);
                        }
                        else
                        {
                            xChange.personalizedDiff.Published = true;
                            templateViewChanges.ForUpdate.Add(xChange.personalizedDiff);
                        }
                    }
                    else
                    {
                        // Serialising to JSON and reading back gives a separate copy of the
                        // original layout. Partner diffs are applied to that copy, so the new diff
                        // is relative to what partners already changed.
                        var combinedTemplate = xChange.original.Template.ToJson().FromJson<LayoutItem>();
                        if (xChange.partnersDiffs.Length != 0)
                        {
                            foreach (var partnersDiff in xChange.partnersDiffs)
                            {
                                combinedTemplate = Helper.ApplyDiff(combinedTemplate, partnersDiff.TemplateDiff, partnersDiff.ViewId);
                            }
                        }
                        // The published diff is rewritten when the layout changed or the view is
                        // hidden, taking Position -1 in the hidden case. When the layout did not
                        // change, it is also queued for deletion. The pending diff is deleted in
                        // all cases.
                        var layoutDiffInfo = new LayoutDiffCalculator().CalculateDiff(combinedTemplate, xChange.updatedView.Template);
                        var positionChanged = xChange.personalizedDiff.Position == -1;
                        if (layoutDiffInfo.HasChanges || positionChanged)
                        {
                            xChange.customizedDiff.TemplateDiff = JsonExtensions.ToJson(layoutDiffInfo);
                            xChange.customizedDiff.Position = positionChanged ? -1 : xChange.customizedDiff.Position;
                            xChange.customizedDiff.Published = true;
                            templateViewChanges.ForUpdate.Add(xChange.customizedDiff);
                        }
                        if (!layoutDiffInfo.HasChanges)
                        {
                            templateViewChanges.ForDelete.Add(xChange.customizedDiff);
                        }
                        templateViewChanges.ForDelete.Add(xChange.personalizedDiff);
                    }
                }
                else
                {
                    // The remaining case is the user's own unpublished view. A pending hide
                    // deletes the view; otherwise the view is published and the pending diff
                    // dropped.
                    if (xChange.personalizedDiff.Position == -1)
                    {
                        updateInfo.Views.ForDelete.Add(xChange.updatedView);
                    }
                    else
                    {
                        xChange.updatedView.Published = true;
                        updateInfo.Views.ForUpdate.Add(xChange.updatedView);
                        templateViewChanges.ForDelete.Add(xChange.personalizedDiff);
                    }
                }
            }
            GroupCustomizationsByView(updateInfo, template, original, templateViewChanges);
            updateInfo.TemplateHasChanges = updateInfo.TemplateCustomizations.HasChanges || updateInfo.Localizations.HasChanges || updateInfo.Translations.HasChanges;
        }

        /// <summary>
        /// Saves the user's edits as unpublished personal diffs against the customized state. For a
        /// template whose original has no data model, no non-visual controls and no views, the
        /// edited values are written directly instead.
        /// </summary>
        public void GenerateDiffs(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original, ContentWidgetTemplateInfo customized, ContentWidgetTemplateInfo personalized)
        {
            var templateViewChanges = new Changes<TemplateViewCustomization>(true);
            var noCustomizeChange = original.DataModelExtensions == null && original.NonVisualControls == null &&
                                    original.Views.FirstOrDefault() == null;
            var nonVisualWasCreated = false;
            var otherCustomizations = original.TemplateCustomizations.Cast<ICustomizable>().Union(original.Customizations);
            // New customizations are ordered after all existing ones. For example, existing orders
            // 0, 3 and 5 give 6, and no customizations give 0.
            var currentCustomizationOrder = otherCustomizations.Any() ? otherCustomizations.Max(m => m.Order) + 1 : 0;
            if (noCustomizeChange)
            {
                updateInfo.DataModelExtensions = template.DataModelExtensions;
                updateInfo.NonVisualControls = template.NonVisualControls?.ToJson();
            }
            else
            {
                updateInfo.DataModelExtensions = original.DataModelExtensions;
                // When non-visual controls are created for the first time, the whole layout is
                // written to the template record and an empty diff is used. This also counts as a
                // template change below.
                if (customized.NonVisualControls == null && template.NonVisualControls != null)
                {
                    updateInfo.NonVisualControls = template.NonVisualControls.ToJson();
                    nonVisualWasCreated = true;
                }
                else
                {
                    updateInfo.NonVisualControls = original.NonVisualControls?.ToJson();
                }
                var layoutDiffInfo = nonVisualWasCreated ? new DiffLayoutInfo() :
                    new LayoutDiffCalculator().CalculateNonVisualDiff(customized.NonVisualControls, template.NonVisualControls);
                var dataModelExtensionDiffInfo = new DataModelExtensionDiffCalculator().CalculateDiff(customized.DataModelExtensions, template.DataModelExtensions);

                // The user has at most one pending template customization in use here, found by
                // owner and unpublished state; it is updated, created or deleted according to the
                // diffs.
                var templateCustomization = original.TemplateCustomizations.FirstOrDefault(f => f.Owner == _userProfile.UserId && !f.Published);
                if (layoutDiffInfo.HasChanges || dataModelExtensionDiffInfo.HasChanges)
                {
                    if (templateCustomization != null)
                    {
                        var oldDataModelExtentionDiff = templateCustomization.DataModelExtentionDiff;
                        var oldNonVisualControlsDiff = templateCustomization.NonVisualControlsDiff;
                        templateCustomization.DataModelExtentionDiff = JsonExtensions.ToJson(dataModelExtensionDiffInfo);
                        templateCustomization.NonVisualControlsDiff = JsonExtensions.ToJson(layoutDiffInfo);
                        // The diffs are compared as serialised text. An unchanged diff queues no
                        // update, and ForUpdate is replaced rather than appended.
                        if (oldDataModelExtentionDiff != templateCustomization.DataModelExtentionDiff ||
                            oldNonVisualControlsDiff != templateCustomization.NonVisualControlsDiff)
                        {
                            updateInfo.TemplateCustomizations.ForUpdate =
                                new List<TemplateCustomization> { templateCustomization };
                        }
                    }
                    else
                    {
                        templateCustomization = new TemplateCustomization
                        {
                            Id = Guid.NewGuid(),
                            DataModelExtentionDiff = JsonExtensions.ToJson(dataModelExtensionDiffInfo),
                            NonVisualControlsDiff = JsonExtensions.ToJson(layoutDiffInfo),
                            Published = false,
                            PartnerCustomization = false,
                            Owner = _userProfile.UserId,
                            Order = currentCustomizationOrder
                        };
                        updateInfo.TemplateCustomizations.ForAdd = new List<TemplateCustomization> { templateCustomization };
                        // A new template-level data model diff makes older data model diffs on the
                        // user's pending view customizations unnecessary, so those are cleared
                        // here.
                        RemoveOrUpdateViewsWithOldDataModelDiffFormat(original, dataModelExtensionDiffInfo, templateViewChanges);
                    }
                }
                else
                {
                    if (templateCustomization != null)
                    {
                        updateInfo.TemplateCustomizations.ForDelete = new List<TemplateCustomization> { templateCustomization };
                    }
                }
            }
            // This runs after the template-level step because
            // RemoveOrUpdateViewsWithOldDataModelDiffFormat replaces the lists in
            // templateViewChanges. Running the view steps afterwards keeps their entries.
            var updatedViews = UpdateViews(updateInfo, template, original, customized, personalized, templateViewChanges, currentCustomizationOrder);
            RemoveViews(updateInfo, template, customized, original, templateViewChanges);
            GroupCustomizationsByView(updateInfo, template, original, templateViewChanges, updatedViews);
            // Views with changed text fields that are not already queued are updated using the
            // original layout. Only title, description, header and key change through this path,
            // while layout edits travel as diffs.
            updateInfo.Views.ForUpdate.AddRange(
                updatedViews.Where(w => updateInfo.Views.ForUpdate.All(a => a.Id != w.Id))
                    .Select(s => new ContentWidgetViewInfo(s) { Template = original.Views.First(f => f.Id == s.Id).Template }));

            updateInfo.TemplateHasChanges = updateInfo.TemplateCustomizations.HasChanges ||
                                            updateInfo.Localizations.HasChanges ||
                                            updateInfo.Translations.HasChanges ||
                                            noCustomizeChange ||
                                            nonVisualWasCreated;
        }

        /// <summary>
        /// Handles views present in the customized state but missing from the edits. Unpublished
        /// non-system views are deleted outright. Shared views get a pending hide diff with
        /// Position -1, either new or by updating the user's existing pending diff if it is not
        /// already hidden.
        /// </summary>
        private void RemoveViews(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo customized, ContentWidgetTemplateInfo original, Changes<TemplateViewCustomization> templateViewChanges)
        {
            foreach (var view in customized.Views.Where(w => template.Views.All(a => a.Id != w.Id)))
            {
                if (!view.System && !view.Published)
                {
                    updateInfo.Views.ForDelete.Add(view);
                    continue;
                }
                var templateCustomization = original.Customizations.FirstOrDefault(f => f.ViewId == view.Id && f.Owner == _userProfile.UserId && !f.Published);
                if (templateCustomization == null)
                {
                    templateViewChanges.ForAdd.Add(new TemplateViewCustomization
                    {
                        ViewId = view.Id,
                        Owner = _userProfile.UserId,
                        Position = -1
                    });
                }
                else
                {
                    if (templateCustomization.Position != -1)
                    {
                        templateCustomization.Position = -1;
                        templateViewChanges.ForUpdate.Add(templateCustomization);
                    }
                }
            }
        }

        /// <summary>
        /// Compares each edited view with its customized form and keeps the user's pending diff in
        /// step. It returns the views whose title, description, header or key changed so the caller
        /// can update those fields.
        /// </summary>
        private List<ContentWidgetViewInfo> UpdateViews(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original, ContentWidgetTemplateInfo customized, ContentWidgetTemplateInfo personalized, Changes<TemplateViewCustomization> templateViewChanges, int currentCustomizationOrder)
        {
            var diffViews = template.Views.Select(view => new
            {
                original = original.Views.FirstOrDefault(f => f.Id == view.Id),
                customized = customized.Views.FirstOrDefault(f => f.Id == view.Id),
                personalized = personalized.Views.FirstOrDefault(f => f.Id == view.Id),
                updatedView = view,
                viewDiff = original.Customizations.FirstOrDefault(f => f.ViewId == view.Id && f.Owner == _userProfile.UserId && !f.Published)
            });
            var updatedViews = new List<ContentWidgetViewInfo>();
            foreach (var diffView in diffViews)
            {
                // A view with no original is new. It is added with the current user as owner and
                // skips the diff logic.
                if (diffView.original == null)
                {
                    diffView.updatedView.Owner = _userProfile.UserId;
                    updateInfo.Views.ForAdd.Add(diffView.updatedView);
                    continue;
                }
                if (diffView.customized == null)
                {
                    continue;
                }

                diffView.updatedView.PartnerCustomization = diffView.original.PartnerCustomization;

                if (diffView.updatedView.Title != diffView.customized.Title ||
                    diffView.updatedView.Description != diffView.customized.Description ||
                    diffView.updatedView.Header != diffView.customized.Header ||
                    diffView.updatedView.Key != diffView.customized.Key)
                {
                    updatedViews.Add(diffView.updatedView);
                }

                var layoutDiffInfo = new LayoutDiffCalculator().CalculateDiff(diffView.customized.Template, diffView.updatedView.Template);
                var layoutDiff = JsonExtensions.ToJson(layoutDiffInfo);

                // Position counts as changed when it differs from either the customized or the
                // personalized position. For example, customized 2, personalized 3 and edited 3
                // still counts as changed.
                var hasPositionDiff = diffView.customized.Position != diffView.updatedView.Position || diffView.personalized.Position != diffView.updatedView.Position;

                if (diffView.viewDiff != null)
                {
                    // A non-empty layout diff whose serialised text matches the stored one, with
                    // no position change, needs no write.
                    if (layoutDiffInfo.HasChanges && layoutDiff == diffView.viewDiff.TemplateDiff && !hasPositionDiff)
                    {
                        continue;
                    }

                    // When the edits match the customized state again, the pending diff is no
                    // longer needed and is deleted.
                    if (!layoutDiffInfo.HasChanges && !hasPositionDiff)
                    {
                        templateViewChanges.ForDelete.Add(diffView.viewDiff);
                        continue;
                    }

                    // An earlier step in the same save may have queued this diff for deletion; it
                    // is taken back out because it is being rewritten.
                    if (templateViewChanges.ForDelete.Contains(diffView.viewDiff))
                    {
                        templateViewChanges.ForDelete.Remove(diffView.viewDiff);
                    }

                    // View customizations written here carry only layout and position; data model
                    // changes go through the template-level customization.
                    diffView.viewDiff.DataModelExtentionDiff = null;
                    diffView.viewDiff.TemplateDiff = layoutDiff;
                    diffView.viewDiff.Position = diffView.updatedView.Position;
                    templateViewChanges.ForUpdate.Add(diffView.viewDiff);
                }
                else
                {
                    if (!layoutDiffInfo.HasChanges && !hasPositionDiff)
                    {
                        continue;
                    }

                    // Shared views (system or published) are never edited directly; the user's
                    // change is stored as a new pending diff with the next customization order.
                    if (diffView.original.System || diffView.original.Published)
                    {
                        templateViewChanges.ForAdd.Add(new TemplateViewCustomization
                        {
                            Id = Guid.NewGuid(),
                            Owner = _userProfile.UserId,
                            Position = diffView.updatedView.Position,
                            ViewId = diffView.original.Id,
                            Order = currentCustomizationOrder,
                            TemplateDiff = layoutDiff
                        });
                        continue;
                    }

                    if (!diffView.original.System && !diffView.original.Published)
                    {
                        // The user's own unpublished view is saved as a whole, with no diff.
                        updateInfo.Views.ForUpdate.Add(diffView.updatedView);
                    }
                }
            }
            return updatedViews;
        }

        /// <summary>
        /// Nests the view customization changes under one update entry per affected view. That
        /// entry is built from the view already queued for update, or else from the original view.
        /// Queued view updates for other views are then appended. For example, changes for views A
        /// and B with C already queued give [A, B, C].
        /// </summary>
        private static void GroupCustomizationsByView(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo updatedTemplate, ContentWidgetTemplateInfo original, Changes<TemplateViewCustomization> templateViewChanges, IReadOnlyCollection<ContentWidgetViewInfo> listViewUpdateTitleHeaders = null)
        {
            if (!templateViewChanges.HasChanges) return;

            // Duplicates are removed first, so a diff queued twice by different steps is written
            // once.
            templateViewChanges.ForUpdate = templateViewChanges.ForUpdate
                .Distinct()
                .ToList();

            templateViewChanges.ForDelete = templateViewChanges.ForDelete
                .Distinct()
                .ToList();

            var allViewUpdateInfo = templateViewChanges.ForUpdate
                .Union(templateViewChanges.ForAdd)
                .Union(templateViewChanges.ForDelete)
                .DistinctBy(d => d.ViewId)
                .Select(s => new UpdateTemplateViewInfo(updateInfo.Views.ForUpdate.FirstOrDefault(f => f.Id == s.ViewId)
                                                        ?? original.Views.First(f => f.Id == s.ViewId)))
                .ToArray();

            // The queued view updates are set aside and the list rebuilt, so each affected view
            // ends up once, as its grouped entry.
            var updateForViews = updateInfo.Views.ForUpdate;
            updateInfo.Views.ForUpdate = new List<ContentWidgetViewInfo>();
            foreach (var view in allViewUpdateInfo)
            {
                view.TemplateViewCustomizations = new Changes<TemplateViewCustomization>(true);
                view.TemplateViewCustomizations.ForAdd.AddRange(templateViewChanges.ForAdd.Where(w => w.ViewId == view.Id));
                view.TemplateViewCustomizations.ForUpdate.AddRange(templateViewChanges.ForUpdate.Where(w => w.ViewId == view.Id));
                view.TemplateViewCustomizations.ForDelete.AddRange(templateViewChanges.ForDelete.Where(w => w.ViewId == view.Id));

                // Text fields come from listViewUpdateTitleHeaders when supplied, otherwise from
                // the edited view. When the edited template is the original itself, as in the
                // delete flows, title and header are localised for the current culture.
                var viewUpdate = listViewUpdateTitleHeaders?.FirstOrDefault(a => a.Id == view.Id);
                if (viewUpdate != null)
                {
                    view.Title = viewUpdate.Title;
                    view.Description = viewUpdate.Description;
                    view.Header = viewUpdate.Header;
                }
                else
                {
                    var updatedView = updatedTemplate.Views.FirstOrDefault(f => f.Id == view.Id);
                    if (updatedView != null)
                    {
                        view.Title = updatedTemplate == original
                            ? GetLocalizedString(updatedView.TitleStrings)
                            : updatedView.Title;
                        view.Description = updatedView.Description;
                        view.Header = updatedTemplate == original
                            ? GetLocalizedString(updatedView.HeaderStrings)
                            : updatedView.Header;
                    }
                }


                updateInfo.Views.ForUpdate.Add(view);
            }

            updateInfo.Views.ForUpdate.AddRange(updateForViews.Where(w => updateInfo.Views.ForUpdate.All(a => a.Id != w.Id)).ToArray());
        }

        /// <summary>
        /// Runs only when the template-level data model diff has changes. It replaces
        /// templateViewChanges' delete and update lists with the user's pending view customizations
        /// that still carry a data model diff with changes.
        /// </summary>
        private void RemoveOrUpdateViewsWithOldDataModelDiffFormat(
            ContentWidgetTemplateInfo original, IObjectDiff dataModelDiff,
            Changes<TemplateViewCustomization> templateViewChanges)
        {
            var customizations = dataModelDiff.HasChanges ? original.Customizations.Where(f => f.Owner == _userProfile.UserId && !f.Published) : null;

            if (customizations == null) return;

            var oldDiffFormat = customizations.Select(s =>
                    new
                    {
                        dataModelDiff = s.DataModelExtentionDiff == null
                            ? null
                            : JsonExtensions.FromJson<DiffDataModelExtentionInfo>(s.DataModelExtentionDiff),
                        templateDiff = JsonExtensions.FromJson<DiffLayoutInfo>(s.TemplateDiff),
                        customization = s
                    })
                .ToArray();

            // Customizations with only a data model diff and no layout diff are deleted. Those
            // that also have layout changes keep them and get an empty data model diff.
            templateViewChanges.ForDelete = oldDiffFormat.Where(w => w.dataModelDiff?.HasChanges == true)
                .Where(w => !w.templateDiff.HasChanges).Select(s => s.customization).ToList();

            templateViewChanges.ForUpdate = oldDiffFormat.Where(w => w.dataModelDiff?.HasChanges == true)
                .Where(w => w.templateDiff.HasChanges)
                .Select(s =>
                {
                    s.customization.DataModelExtentionDiff =
                        new DiffDataModelExtentionInfo().ToJson();
                    return s.customization;
                })
                .ToList();
        }

        /// <summary>
        /// Writes template changes and view changes inside one transaction scope, skipping either
        /// write when its side has nothing. Complete is reached only if both writes return, and an
        /// exception from either write also skips the localization cache refresh below.
        /// </summary>
        public void Update(UpdateTemplateInfo updateInfo)
        {
            using (var transaction = new SPSTransactionScope())
            {
                if (updateInfo.TemplateHasChanges)
                {
                    _repository.Update(updateInfo);
                }
                if (updateInfo.Views.HasChanges)
                {
                    _viewRepository.UpdateViews(updateInfo);
                }

                transaction.Complete();
            }


            NotifyLocalizationsChanges(updateInfo);
        }

        /// <summary>
        /// Refreshes the widget localization cache: localization changes are passed through as they
        /// are, and translations are converted with adds and updates both sent as cache updates.
        /// </summary>
        private void NotifyLocalizationsChanges(UpdateTemplateInfo updateInfo)
        {
            _widgetLocalization.UpdateCache(updateInfo.Localizations);
            var changes = new Changes<LocalizationString>(true);
            changes.ForUpdate.AddRange(LocalizationStringFromInfoItem(updateInfo.Translations.ForAdd));
            changes.ForUpdate.AddRange(LocalizationStringFromInfoItem(updateInfo.Translations.ForUpdate));
            changes.ForDelete.AddRange(LocalizationStringFromInfoItem(updateInfo.Translations.ForDelete));
            _widgetLocalization.UpdateCache(changes);
        }

        private static IEnumerable<LocalizationString> LocalizationStringFromInfoItem(IEnumerable<LocalizationInfoItem> items)
        {
            // Each translation becomes a string keyed by its Id with its Value; its Lcid is not
            // carried over. A null list gives an empty sequence.
            return items?.Select(t => new LocalizationString() { Value = t.Value, Key = t.Id }) ??
                   Array.Empty<LocalizationString>();
        }

        public UpdateTemplateInfo CreateUpdateTemplateInfo(ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {
            // Localizations are matched by Key and count as changed when their Value differs.
            var localizationChanges = Merge(template.Localizations, original.Localizations, ls => ls.Key,
                (item, originalItem) => item.Value == originalItem.Value);
            // Translations with Lcid 9 are left out of the comparison. The others are matched on
            // their Id followed by the Lcid text, so "X" with Lcid 1031 keys as "X1031". Changed
            // items take over the stored RowId so the update targets the existing row.
            var translationChanges = Merge(
                template.Translations?.Where(w => w.Lcid != 9).ToArray(), original.Translations, t => t.Id + t.Lcid.ToString(), (item, originalItem) => item.Value == originalItem.Value,
                (item, orig) =>
                {
                    item.RowId = orig.RowId;
                    return item;
                });

            var ret = new UpdateTemplateInfo
            {
                ObjectId = template.Id,
                TemplateId = original.TemplateId,
                WidgetType = template.WidgetType,
                WidgetId = template.WidgetId,
                Localizations = localizationChanges,
                Translations = translationChanges,
                TemplateCustomizations = new Changes<TemplateCustomization>(true),
                Views = new Changes<ContentWidgetViewInfo>(true),
            };

            return ret;
        }

        /// <summary>
        /// A publish carries no localization or translation edits, so every change set starts empty
        /// and is filled later by GeneratePublishDiffs.
        /// </summary>
        public UpdateTemplateInfo CreatePublishTemplateInfo(ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {
            var ret = new UpdateTemplateInfo
            {
                ObjectId = template.Id,
                TemplateId = original.TemplateId,
                WidgetType = template.WidgetType,
                WidgetId = template.WidgetId,
                Localizations = new Changes<LocalizationString>(true),
                Translations = new Changes<LocalizationInfoItem>(true),
                TemplateCustomizations = new Changes<TemplateCustomization>(true),
                Views = new Changes<ContentWidgetViewInfo>(true),
            };

            return ret;
        }

        public void InitViewsUpdateInfo(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {

            // Edits are compared with the original views after the same ownership and audience
            // filters used when loading. Views the user could not see are therefore not queued for
            // deletion. Equality includes the serialised layout.
            updateInfo.Views = Merge(
                template.Views.ToArray(),
                AudienceViewFilter(FilterViews(original.Views)),
                view => view.Id,
                (item, originalItem) => item.Key == originalItem.Key &&
                                       item.Position == originalItem.Position &&
                                       item.Title == originalItem.Title &&
                                       item.Header == originalItem.Header &&
                                       item.Description == originalItem.Description &&
                                       item.Owner == originalItem.Owner &&
                                       item.System == originalItem.System &&
                                       item.Published == originalItem.Published &&
                                       item.Template.ToJson() == originalItem.Template.ToJson()
            );
        }

        public void InitEmailViewsUpdateInfo(UpdateTemplateInfo updateInfo, ContentWidgetTemplateInfo template, ContentWidgetTemplateInfo original)
        {
            // Unlike InitViewsUpdateInfo, email views are compared with all original views, so an
            // original view missing from the edits is queued for deletion even if this user's
            // filters would hide it.
            updateInfo.Views = Merge(
                template.Views.ToArray(),
                original.Views,
                view => view.Id,
                (item, originalItem) => item.Key == originalItem.Key &&
                                       item.Position == originalItem.Position &&
                                       item.Title == originalItem.Title &&
                                       item.Header == originalItem.Header &&
                                       item.Description == originalItem.Description &&
                                       item.Owner == originalItem.Owner &&
                                       item.System == originalItem.System &&
                                       item.Published == originalItem.Published &&
                                       item.Template.ToJson() == originalItem.Template.ToJson()
            );
        }

        /// <summary>
        /// Splits itemsForSave against original by key. New keys are added, matching keys that are
        /// not equal are updated, optionally through merge, and original keys missing from
        /// itemsForSave are deleted. For example, original {a:1, b:2} and edits {b:3, c:4} give add
        /// c, update b and delete a.
        /// </summary>
        private static Changes<TVal> Merge<TVal, TKey>(TVal[] itemsForSave, IEnumerable<TVal> original,
                Func<TVal, TKey> toKey, Func<TVal, TVal, bool> isEqual, Func<TVal, TVal, TVal> merge = null)
            where TVal : class
        {
            var comparedItems = new List<TVal>();
            var changedItems = new List<TVal>();
            // A null list of edits means nothing was sent, so all three change sets are empty and
            // nothing is deleted.
            if (itemsForSave == null)
            {
                return new Changes<TVal>(false)
                {
                    ForAdd = comparedItems.ToList(),
                    ForUpdate = changedItems.ToList(),
                    ForDelete = new List<TVal>(),
                };
            }

            // Only the first original item for each key is kept, so duplicate keys in original
            // cannot make ToDictionary throw.
            var originalDictionary = original.DistinctBy(toKey).ToDictionary(toKey, val => val);
            var newStringDictionary = new HashSet<TKey>();

            foreach (var newItem in itemsForSave)
            {
                if (originalDictionary.TryGetValue(toKey(newItem), out var oldItem))
                {
                    if (!isEqual(newItem, oldItem))
                    {
                        changedItems.Add(merge?.Invoke(newItem, oldItem) ?? newItem);
                    }
                }
                else
                {
                    comparedItems.Add(newItem);
                }
                newStringDictionary.Add(toKey(newItem));
            }

            var withForDeleteValues = originalDictionary.Where(w => !newStringDictionary.Contains(w.Key)).Select(s => s.Value);
            return new Changes<TVal>(false)
            {
                ForAdd = comparedItems.ToList(),
                ForUpdate = changedItems.ToList(),
                ForDelete = withForDeleteValues.ToList(),
            };
        }
    }
}
