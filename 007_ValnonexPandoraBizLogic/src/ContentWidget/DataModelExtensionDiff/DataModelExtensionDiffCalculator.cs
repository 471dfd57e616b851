/*
 * Computes the array part of a data model extension diff: for the sources, properties, extra
 * properties and parameters arrays, it matches old and new items by their Path. The result is
 * stored under the property's own name in the shared changes dictionary. Other properties, or
 * these names with an unexpected declared type, add nothing here.
 */
using System.Collections.Generic;
using System.Reflection;
using Valnonex.Pandora.BizLogic.ObjectsDiff;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget.DataModelExtensionDiff
{
  public class DataModelExtensionDiffCalculator :
    ObjectsDiffCalculator<DataModelExtension, DiffDataModelExtentionInfo>
  {
    public override void CheckArrayPropertiesChanges(PropertyInfo property,
      object baseValue,
      object newValue,
      ref Dictionary<string, object> changes)
    {
      var propertyName = property.Name;
      var propertyType = property.PropertyType;
      // The lowered name is used only to pick the case, so "Sources" and "sources" both match,
      // while the key written to the result keeps the original casing.
      switch (propertyName.ToLower())
      {
        case "sources":
        {
          if (propertyType != typeof(DataModelSource[]))
            return;
          Process((DataModelSource[]) baseValue, (DataModelSource[]) newValue, changes);
          break;
        }
        case "properties":
        case "extraproperties":
        {
          if (propertyType != typeof(DataModelProperty[]))
            return;
          Process((DataModelProperty[]) baseValue, (DataModelProperty[]) newValue, changes);
          break;
        }
        case "parameters":
        {
          if (propertyType != typeof(DataModelParameter[]))
            return;
          Process((DataModelParameter[]) baseValue, (DataModelParameter[]) newValue, changes);
          break;
        }
        default:
        {
          return;
        }
      }

      return;

      // A null result from CheckObjectsArray means no item differs, so no key is added;
      // Dictionary.Add would throw if the same property name were already present.
      void Process<T>(T[] oldArray, T[] newArray, Dictionary<string, object> result)
        where T : IDataModelItem
      {
        var arrayChanges = CheckObjectsArray<T, DiffDataModelExtentionChange<T>>(oldArray,
          newArray, s => s.Path);

        if (arrayChanges != null)
        {
          result.Add(propertyName, arrayChanges);
        }
      }
    }
  }
}
