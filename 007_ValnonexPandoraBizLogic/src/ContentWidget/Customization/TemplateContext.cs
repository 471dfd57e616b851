using Valnonex.Pandora.Contracts;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
  /// <summary>
  /// Hold context for template loading process.
  /// Can store more than one original or data model than applied.
  /// </summary>
  public class TemplateContext
  {
    #region Private members
    /// <summary>
    /// Parent context. If it is null, then current instance control original data.
    /// </summary>
    private readonly TemplateContext _parent;

    private string _nonVisualHtml;
    private string _dataModelExtension;
    private LayoutItem _nonVisualControls;
    private bool _nonVisualCustomized;
    private bool _dataModelCustomized;
    private bool _systemAttributeApplied;
    #endregion

    /// <summary>
    /// Create new instance on root level
    /// </summary>
    public TemplateContext()
    {
    }

    /// <summary>
    /// Create new instance on level lower root
    /// </summary>
    /// <param name="parent">Parent context</param>
    public TemplateContext(TemplateContext parent)
    {
      _parent = parent;
    }

    #region Users editable data
    /// <summary>
    /// Html template for update diff calculation.
    /// </summary>
    public ContentWidgetTemplateInfo UpdateTemplate { get; set; }

    /// <summary>
    /// Widget's template.
    /// </summary>
    public ContentWidgetTemplateInfo Template { get; set; }

    /// <summary>
    /// Widget in original state.
    /// </summary>
    public ContentWidgetTemplateInfo Original { get; set; }

    /// <summary>
    /// Html template for Non-visual controls. Any modification writes to top level (root) of <see cref="TemplateContext"/>.
    /// </summary>
    public string NonVisualHtml
    {
      // Reads the parent's property, so the value comes from the root, where this setter writes.
      get => _parent?.NonVisualHtml ?? _nonVisualHtml;
      set
      {
        if (_parent != null)
        {
          _parent.NonVisualHtml = value;
        }
        else
        {
          _nonVisualHtml = value;
        }
      }
    }

    /// <summary>
    /// Data  model extensions. Any modification writes to first ancestor <see cref="TemplateContext"/>.
    /// </summary>
    public string DataModelExtensions
    {
      get => _parent?._dataModelExtension ?? _dataModelExtension; 
      set
      {
        if (_parent != null)
        {
          // Unlike NonVisualHtml, this writes one level up only. With depth greater than two,
          // reads and writes stay consistent only at that parent.
          _parent._dataModelExtension = value;
        }
        else
        {
          _dataModelExtension = value;
        }
      }
    }

    /// <summary>
    /// Non-visual controls. Any modification writes to first ancestor <see cref="TemplateContext"/>.
    /// </summary>
    public LayoutItem NonVisualControls
    {
      // Falls back to the local field only when the parent's field is null. A local field is never
      // written while a parent exists.
      get => _parent?._nonVisualControls ?? _nonVisualControls;
      set
      {
        if (_parent != null)
        {
          _parent._nonVisualControls = value;
        }
        else
        {
          _nonVisualControls = value;
        }
      }
    }

    /// <summary>
    /// Logic that Non-visual controls was custom-personalized. Any modification writes to top level (root) of <see cref="TemplateContext"/>.
    /// </summary>
    public bool NonVisualCustomized
    {
      // Because a bool is never null, a child always reads the parent's flag; the local field is
      // ignored whenever a parent exists.
      get => _parent?._nonVisualCustomized ?? _nonVisualCustomized; 
      set
      {
        if (_parent != null)
        {
          _parent._nonVisualCustomized = value;
        }
        else
        {
          _nonVisualCustomized = value;
        }
      }
    }

    /// <summary>
    /// Logic that DataModelExtensions was custom-personalized. Any modification writes to top level (root) of <see cref="TemplateContext"/>.
    /// </summary>
    public bool DataModelCustomized
    {
      get => _parent?._dataModelCustomized ?? _dataModelCustomized; 
      set
      {
        if (_parent != null)
        {
          _parent._dataModelCustomized = value;
        }
        else
        {
          _dataModelCustomized = value;
        }
      }
    }

    /// <summary>
    /// Logic that system attribute successfully applied to widget's template.
    /// </summary>
    public bool SystemAttributeApplied
    {
      get => _parent?._systemAttributeApplied ?? _systemAttributeApplied; 
      set
      {
        if (_parent != null)
        {
          _parent._systemAttributeApplied = value;
        }
        else
        {
          _systemAttributeApplied = value;
        }
      }
    }
    #endregion

    #region Users editable data

    /// <summary>
    /// HTML template personalized by customization.
    /// </summary>
    public string NonVisualHtmlPersonalized { get; set; }

    /// <summary>
    /// Personalized data model extension
    /// </summary>
    public string PersonalizedDataModelExtensions { get; set; }

    /// <summary>
    /// Personalized non-visual controls.
    /// </summary>
    public LayoutItem PersonalizedNonVisualControls { get; set; }

    #endregion

    public Guid Id { get; set; }

    /// <summary>
    /// Holds personalized widgets
    /// </summary>
    public List<ContentWidgetViewInfo> PersonalizedViews { get; set; }
  }
}
