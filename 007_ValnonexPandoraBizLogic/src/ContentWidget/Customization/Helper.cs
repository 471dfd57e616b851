using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ContentWidget.DataModelExtensionDiff;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
  /// <summary>
  /// Popular methods to reduce code complexity of <see cref="ContentWidgetManager.GetContentWidgetTemplateWithCustomization"/>.
  /// </summary>
  public static class Helper
  {
    /// <summary>
    /// Configure IsSystem attribute for template
    /// </summary>
    /// <param name="view">the view from database</param>
    /// <returns>The same view with configured Template</returns>
    public static ContentWidgetViewInfo ConfigureContainerIsSystemAttribute(this ContentWidgetViewInfo view)
    {
      // Throws NullReferenceException if view or view.Template is null, since neither is checked.
      var isSystemView = view.System;
      view.Template.IsSystem = isSystemView;
      ConfigureContainerIsSystemAttribute(view.Template.Items, isSystemView);
      return view;
    }

    /// <summary>
    /// Configure IsSystem attribute for template items
    /// </summary>
    /// <param name="layoutItems">the template items from database</param>
    /// <param name="isSystemView">system attribute of view</param>
    public static void ConfigureContainerIsSystemAttribute(this LayoutItem[] layoutItems, bool isSystemView)
    {
      if (layoutItems == null)
        return;

      foreach (var layoutItem in layoutItems)
      {
        // In a system view only types 1 and 2 are marked, and other items keep their stored flag.
        // In a non-system view every item is cleared, at every depth.
        if (isSystemView)
        {
          if (layoutItem.Type == 1 || layoutItem.Type == 2)
          {
            layoutItem.IsSystem = true;
          }
        }
        else
        {
          layoutItem.IsSystem = false;
        }

        if (layoutItem.Items?.Length > 0)
        {
          ConfigureContainerIsSystemAttribute(layoutItem.Items, isSystemView);
        }
      }
    }

    /// <summary>
    /// Apply customization to <see cref="DataModelExtension"/> data model.
    /// </summary>
    /// <param name="customizations">customizations</param>
    /// <param name="baseExtensions">current data model</param>
    /// <param name="customizationLevel">customization's level to filter customizations</param>
    /// <param name="owner">customization's level to filter customizations</param>
    /// <param name="customized">return logic if they is customization was applied</param>
    /// <returns>Return verison of data mondel after customizations</returns>
    public static string ApplyDataModelDiff(this IEnumerable<ICustomizable> customizations,
      string baseExtensions,
      CustomizationLevel customizationLevel,
      Guid owner,
      out bool customized)
    {
      // Customizations are filtered by level and owner, ordered by CustomizationComparer, and
      // parsed. Entries whose diff fails to parse or has no changes are dropped before merging.
      var enumerable = customizations.Where(w => w.DataModelExtentionDiff != null && CustomizationsFilter(w, customizationLevel, owner))
        .OrderBy(o => o, new CustomizationComparer())
        .Select(s => new
        {
          dm = s.DataModelExtentionDiff.FromJson<DiffDataModelExtentionInfo>(),
          s.PartnerCustomization
        })
        .Where(w => w.dm?.HasChanges ?? false)
        .ToArray();
      customized = false;
      // With nothing to apply, the input string is returned untouched, even if it is null.
      if (enumerable.Length == 0)
        return baseExtensions;

      var merge = new DataModelExtensionMerge();

      var baseObj = baseExtensions?.FromJson<DataModelExtension>() ??
        new DataModelExtension();
      
      DataModelExtension currentExtension = baseObj;

      foreach (var diffDataModelExtentionInfo in enumerable)
      {
        // Only the last applied diff decides the flag, so customized is true when the final one is
        // not a partner customization.
        customized = !diffDataModelExtentionInfo.PartnerCustomization;
        // Each diff builds on the previous result, so the order set above decides which value wins
        // on conflicts.
        currentExtension = merge.ApplyDiff(currentExtension, diffDataModelExtentionInfo.dm);
      }

      return currentExtension.ToJson();
    }

    /// <summary>
    /// Apply customizations to template of widgets
    /// </summary>
    /// <param name="views">widgets</param>
    /// <param name="customizations">cutomizations</param>
    /// <param name="customizationLevel">customization's level to filter customizations</param>
    /// <param name="owner">customization's level to filter customizations</param>
    /// <returns>Return widgets with customized templates</returns>
    public static IEnumerable<ContentWidgetViewInfo> ApplyTemplateFootprints(this IEnumerable<ContentWidgetViewInfo> views,
      TemplateViewCustomization[] customizations,
      CustomizationLevel customizationLevel,
      Guid owner)
    {
      // The None level, or no customizations, returns the input sequence itself without evaluating
      // it.
      if (customizations == null || customizations.Length == 0 || views == null ||
        customizationLevel == CustomizationLevel.None)
      {
        return views;
      }

      Func<TemplateViewCustomization, bool> GetWidgetCustomization(Guid id) => item => item.ViewId == id;
      // The result is lazy, so every enumeration applies the customizations again. Under
      // Overlayway this is guarded by the Customized flag on the view.
      return views.Select(view => view.ApplyTemplateFootprints(customizations.Where(GetWidgetCustomization(view.Id)), customizationLevel, owner));
    }

    /// <summary>
    /// Apply customizations to template of widget
    /// </summary>
    /// <param name="view">widget</param>
    /// <param name="customizations">cutomizations</param>
    /// <param name="customizationLevel">customization's level to filter customizations</param>
    /// <param name="owner">customization level to filter customizations</param>
    /// <returns>Return widget with customized templates</returns>
    public static ContentWidgetViewInfo ApplyTemplateFootprints(this ContentWidgetViewInfo view,
      IEnumerable<TemplateViewCustomization> customizations,
      CustomizationLevel customizationLevel,
      Guid owner)
    {
      var monitored = false;
      bool GetCustomization(TemplateViewCustomization item)
      {
      
        return item.ViewId == view.Id && CustomizationsFilter(item, customizationLevel, owner);
      }

      try
      {
        // Double-checked lock: the first Customized check skips locking for views already done.
        // The second check, under the lock on the view, stops two threads from applying the same
        // diffs twice to a shared instance.
        if (customizationLevel == CustomizationLevel.Overlayway)
        {
          if (view.Customized)
            return view;

          Monitor.Enter(view, ref monitored);

          if (view.Customized)
            return view;
        }

        // Partner customizations come first, then the others by ascending Order. For example,
        // partner Order 5 comes before non-partner Order 1.
        var orderedCustomizations = customizations
          .Where(GetCustomization)
          .OrderByDescending(o => o.PartnerCustomization) // order by Partner 
          .ThenBy(o => o.Order) // order by Sequence number
          .ToArray();

        if (orderedCustomizations.Length == 0) return view;

        LayoutItem template;
        // Partner level works on a copy of the view, so the shared instance stays unchanged. Other
        // levels mutate the view but build on a copied template.
        if (customizationLevel == CustomizationLevel.Partner)
        {
          //create copy to withstand changes
          view = new ContentWidgetViewInfo(view);
          template = view.Template;
          view.CustomizationLevel = customizationLevel;
        }
        else
        {
          template = new LayoutItem(view.Template, true);
        }

        foreach (var diffCustomization in orderedCustomizations)
        {
          // A null Position keeps the current one. Position -1 is stored and then stops all later
          // diffs, including this one's template diff.
          view.Position = diffCustomization.Position ?? view.Position;
          if (diffCustomization.Position == -1) break;

          // Errors are logged and swallowed, so a failing diff leaves the template as it was
          // before that step.
          template = template.ApplyDiff(diffCustomization.TemplateDiff, view.Id);

          // update customization level for Overlapway. Partner customizations applied after P2 and cannot be reverted by P2.
          if (customizationLevel == CustomizationLevel.Overlayway)
          {
            view.CustomizationLevel = diffCustomization.PartnerCustomization
              ? CustomizationLevel.None
              : CustomizationLevel.Overlayway;
          }
        }

        view.Template = template;
        // Set even when the loop stops early, so a later call at Overlayway level returns at once.
        view.Customized = true;
      }
      finally
      {
        if (monitored)
        {
          Monitor.Exit(view);
        }
      }

      return view;
    }

    /// <summary>
    /// Apply customization for non-visual cotrols
    /// </summary>
    /// <param name="nonVisualControls">Non-visual cotrols for mofidfy</param>
    /// <param name="customizations">Customizations collection</param>
    /// <param name="customizationLevel">Customization level for filtering customizations</param>
    /// <param name="owner">customization level to filter customizations</param>
    /// <param name="customized">Return logic if customizations was applied</param>
    /// <returns>Return LayoutItem with customizations applied</returns>
    public static LayoutItem ApplyNonVisualFootprints(this LayoutItem nonVisualControls,
      IEnumerable<TemplateCustomization> customizations,
      CustomizationLevel customizationLevel,
      Guid owner,
      out bool customized)
    {
      customized = false;
      // ReSharper disable once UseDeconstruction
      var orderedCustomization = customizations
        .Where(item => CustomizationsFilter(item, customizationLevel, owner))
        .OrderByDescending(o => o.PartnerCustomization) // order by Partner 
        .ThenByDescending(o => o.Legacy) // order by Legacy 
        .ThenBy(o => o.Order) // order by Sequence number
        .ToArray();

      if (orderedCustomization.Length == 0)
        return nonVisualControls;

      LayoutItem lo;
      // With no stored controls, an empty container is built. Its Id is taken from the first
      // diff's ParentContainer value; if that value is absent, the Id is empty.
      if (nonVisualControls == null)
      {
        // get container id from diff 
        var carchedId = Regex.Match(orderedCustomization[0].NonVisualControlsDiff,
          "(?<=ParentContainer\":\")[^\"]+", RegexOptions.Singleline);

        lo = ("{\"Name\":\"layout-container1\",\"ControlName\":\"mx-layout-container\",\"Type\":1,\"Items\":[],\"Id\":\"" +
          carchedId + "\",\"Properties\":[{\"Name\":\"control-style\"},{\"Name\":\"direction\"},{\"Name\":\"style\"},{\"Name\":\"positionCol\",\"Value\":\"0\"},{\"Name\":\"sizeY\",\"Value\":\"1\"},{\"Name\":\"positionRow\",\"Value\":\"0\"},{\"Name\":\"sizeX\",\"Value\":\"1\"},{\"Name\":\"ng-if\",\"Value\":\"true\"},{\"Name\":\"flex\",\"Value\":\"12\"},{\"Name\":\"name\",\"Value\":\"layout-container1\"}]}")
        .FromJson<LayoutItem>();
      }
      else
      {
        lo = new LayoutItem(nonVisualControls, true);
      }

      foreach (var diffCustomization in orderedCustomization)
      {
        // As with data models, only the last diff decides customized. A failing diff here throws,
        // because it is not wrapped.
        customized = !diffCustomization.PartnerCustomization;
        lo = LayoutDiffMerge.ApplyDiff(lo, diffCustomization.NonVisualControlsDiff);
      }

      return lo;
    }

    /// <summary>
    /// Verify if customization is applicable on customization level
    /// </summary>
    /// <param name="customization">Verified customization</param>
    /// <param name="customizationLevel">customization level</param>
    /// <param name="owner">owner</param>
    /// <returns>Customization has beed applied for customization level</returns>
    private static bool CustomizationsFilter(
      ICustomizable customization, CustomizationLevel customizationLevel, Guid owner)
    {
      // Overlayway sees only published customizations. Partner sees only the owner's unpublished
      // ones. Any other level matches nothing.
      return (customizationLevel == CustomizationLevel.Overlayway && customization.Published) ||
      (customizationLevel == CustomizationLevel.Partner && customization.Owner == owner && !customization.Published);
    }

    /// <summary>
    /// Apply diff on layouitems
    /// </summary>
    /// <param name="li">Base layout items</param>
    /// <param name="diff">Diff JSON</param>
    /// <param name="viewId">For loggin only and processing exceptions</param>
    /// <returns>New instance of LayouItem with diff</returns>
    public static LayoutItem ApplyDiff(this LayoutItem li, string diff, Guid viewId)
    {
      // Diff failures must not break widget loading. The caller receives the unchanged item and
      // only a warning is logged.
      try
      {
        li = LayoutDiffMerge.ApplyDiff(li, diff);
      }
      catch (Exception ex)
      {
        LogFactory.GetLogger().Warning($"Cannot apply customization for widget with id '{viewId}'.", ex);
        // not generate error, will can do bizlogic error on admin
      }

      return li;
    }
  }
}
