/*
 * Applies a stored data model extension diff back onto an object, one change entry per property.
 * The same four array names used by the diff calculator are merged item by item, keyed by Path.
 * Any other key is converted to the property's type and assigned.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.BizLogic.ObjectsDiff;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget.DataModelExtensionDiff
{
  public class DataModelExtensionMerge :
    ObjectsMerge<DataModelExtension, DiffDataModelExtentionInfo>
  {
    protected override T ApplyObjectDiff<T>(T obj, Dictionary<string, object> changes)
    {
      // A null object or null change set returns the object as given.
      if (obj == null || changes == null)
        return obj;
      foreach (var keyValuePair in changes)
      {
        var key = keyValuePair.Key;
        var change = keyValuePair.Value;
        var property = GetProperty(obj, key);
        // Keys naming no property are skipped rather than treated as errors.
        if (property == null)
        {
          continue;
        }

        switch (key.ToLower())
        {
          case "sources":
          {
            obj = ProcessArray<T, DataModelSource>(obj, key, change);
            break;
          }
          case "properties":
          case "extraproperties":
          {
            obj = ProcessArray<T, DataModelProperty>(obj, key, change);
            break;
          }
          case "parameters":
          {
            obj = ProcessArray<T, DataModelParameter>(obj, key, change);
            break;
          }
          default:
          {
            // Read-only properties keep their current value without complaint.
            if (property.CanWrite)
              property.SetValue(obj, ConvertToType(keyValuePair.Value, property.PropertyType));
            break;
          }
        }
      }

      return obj;
    }
        
    private T ProcessArray<T, TDataModelItem>(T source,
      string name, object value)
      where TDataModelItem : class, IDataModelItem
    {
      var arraysChanges = GetDiff<DiffDataModelExtentionChange<TDataModelItem>, TDataModelItem>(value);
      // When GetDiff yields null, the source is returned unchanged.
      if (arraysChanges == null)
        return source;

      return (T)ProcessArray<TDataModelItem>(source, name, arraysChanges, s => s.Path);
    }

  }
}
