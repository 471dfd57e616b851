/*
 * Serves content widget templates. Most operations pass straight to the template manager. This
 * class itself localizes templates, layouts and data-model JSON, and it maintains the data-model
 * extension sources stored for each template. Localization replaces marker-wrapped resource keys
 * with text from GetTranslation, which sends data-model keys to the schema or data-query services
 * and GUID keys to widget localization. UpdateDataDefinition and UpdateSubmitData load the stored
 * extension JSON, add, update or remove one named source, and write the JSON back. The
 * parametrized-expression helpers read one control property out of a view template, falling back
 * to control descriptors when the property is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ContentWidget.Customization;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Contracts.ContentWidget.Template;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ContentWidget;

public class ContentWidgetTemplateService : IContentWidgetTemplateService, IContentWidgetTemplateLocalization
{
    /// <summary>
    /// Holds the data-model extension JSON for each template; it is read by GetDataModelExtensions
    /// and written by both update methods.
    /// </summary>
    private readonly IContentWidgetTemplateRepository _templateRepository;
    private readonly IWidgetLocalization _widgetLocalization;
    private readonly ISchemaService _schemaService;
    private readonly IDataQueryService _dataQueryService;
    /// <summary>
    /// Every public template operation except localization and extension updates is passed on to
    /// this manager.
    /// </summary>
    private readonly ITemplateManager _templateManager;
    /// <summary>
    /// Consulted only by the fallback in GetViewControlPropertyValue, when a control lacks the
    /// requested property.
    /// </summary>
    private readonly IControlDescriptorService _controlDescriptorService;

    /// <summary>
    /// Compared with the "__type" value of a parsed control property in GetParametrizedExpression
    /// to decide whether it holds an expression wrapper.
    /// </summary>
    private const string ParametrizedExpressionValueType = "16";

    public ContentWidgetTemplateService(IContentWidgetTemplateRepository templateRepository,
        IWidgetLocalization widgetLocalization,
        ISchemaService schemaService,
        IDataQueryService dataQueryService,
        ITemplateManager templateManager,
        IControlDescriptorService controlDescriptorService)
    {
        _widgetLocalization = widgetLocalization;
        _templateRepository = templateRepository;
        _schemaService = schemaService;
        _dataQueryService = dataQueryService;
        _templateManager = templateManager;
        _controlDescriptorService = controlDescriptorService;
    }

    /// <summary>
    /// The manager transforms the widget first, so marker replacement runs on the transformed
    /// views, non-visual template and extensions that it produced.
    /// </summary>
    public void Transform(ContentWidgetBase widget)
    {
        _templateManager.Transform(widget);
        LocalizeTemplate(widget.Template as ContentWidgetTemplateTransformation);
    }
    
    public void CustomizeDataModelOnly(ContentWidgetBase widget) => _templateManager.CustomizeDataModelOnly(widget);

    public void PersonalizeDataModelOnly(ContentWidgetBase widget) => _templateManager.PersonalizeDataModelOnly(widget);

    public DataDescriptor GetDataInfo(Guid widgetTemplateId, string rootPath, string alias)
    {
        return _templateManager.BuildDataDescriptor(widgetTemplateId, rootPath, alias);
    }

    public ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template) => _templateManager.Update(template);

    public ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template) => _templateManager.Publish(template);

    public ContentWidgetTemplateInfo DeletePersonalization(Guid widgetId) => _templateManager.DeletePersonalization(widgetId);

    public ContentWidgetTemplateInfo DeleteCustomization(Guid widgetId) => _templateManager.DeleteCustomization(widgetId);


    private DataModelExtension GetDataModelExtensions(Guid templateId)
    {
        var dataModelExtensions = _templateRepository.GetDataModelExtensions(templateId);
        // The JSON kept in the repository is deserialized as stored.
        // UpdateDataDefinition and UpdateSubmitData write the result straight back.
        return string.IsNullOrEmpty(dataModelExtensions) ? null : dataModelExtensions
            .FromJson<DataModelExtension>();
    }

    /// <summary>
    /// A null or empty definition removes the "DataDefinition" source; otherwise that source is
    /// created or its text replaced. Nothing is written when no extension is stored and the
    /// definition is empty.
    /// </summary>
    public void UpdateDataDefinition(Guid templateId, string dataDefinition)
    {
        var dataModelExtension = GetDataModelExtensions(templateId);
        if (dataModelExtension == null)
        {
            if (!string.IsNullOrEmpty(dataDefinition))
            {
                dataModelExtension = new DataModelExtension
                {
                    Sources = new[] { CreateDataDefinition(dataDefinition) }
                };
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(dataDefinition))
            {
                // Sources are matched by Path, so at most the first "DataDefinition" entry is
                // updated; its Id and Name are kept.
                var exsitingSource =
                    dataModelExtension.Sources?.FirstOrDefault(x => x.Path == "DataDefinition");
                if (exsitingSource == null)
                {
                    var sources = new[] { CreateDataDefinition(dataDefinition) };
                    // Union appends the new source to the existing array, dropping duplicates
                    // under default equality; a null Sources array is replaced by the new
                    // one-element array.
                    dataModelExtension.Sources = dataModelExtension.Sources?.Union(sources).ToArray() ?? sources;
                }
                else
                {
                    exsitingSource.DataDefinition = dataDefinition;
                }
            }
            else
            {
                // Removal writes the extension back even when no source matched; a null Sources
                // array stays null.
                dataModelExtension.Sources = dataModelExtension.Sources
                    ?.Where(x => x.Path != "DataDefinition")
                    .ToArray();
            }
        }

        if (dataModelExtension != null)
        {
            _templateRepository.UpdateDataModelExtensions(templateId, dataModelExtension.ToJson());
        }
    }

    /// <summary>
    /// Convenience overload that always builds an operation-based (non-workflow) submit source.
    /// </summary>
    public void UpdateSubmitData(Guid templateId, Guid serviceOperationId)
    {
        UpdateSubmitData(templateId, serviceOperationId, Guid.Empty);
    }
    /// <summary>
    /// Same add/update/remove pattern as UpdateDataDefinition, keyed on the "SubmitData" path.
    /// Guid.Empty as serviceOperationId removes the source. isWorkflow chooses between a
    /// workflow-start source and an operation source.
    /// </summary>
    public void UpdateSubmitData(Guid templateId, Guid serviceOperationId, Guid oldServiceOperationId, bool isWorkflow = false)
    {
        var dataModelExtension = GetDataModelExtensions(templateId);
        if (dataModelExtension == null)
        {
            if (serviceOperationId != Guid.Empty)
            {
                dataModelExtension = new DataModelExtension
                {
                    Sources = new[] { isWorkflow ? CreateSubmitDataWorkflow(serviceOperationId) : CreateSubmitData(serviceOperationId) }
                };
            }
        }
        else
        {
            if (serviceOperationId != Guid.Empty)
            {
                var exsitingSource =
                    dataModelExtension.Sources?.FirstOrDefault(x => x.Path == "SubmitData");
                if (exsitingSource == null)
                {
                    var sources = new[] { isWorkflow ? CreateSubmitDataWorkflow(serviceOperationId) : CreateSubmitData(serviceOperationId) };
                    dataModelExtension.Sources = dataModelExtension.Sources?.Union(sources).ToArray() ?? sources;
                }
                else
                {   
                    // An existing source is switched in place. Workflow mode clears OperationId
                    // and sets the start path and method; operation mode clears WorkflowId and
                    // RelativePath but leaves HttpMethod as it was.
                    if (isWorkflow)
                    {
                        exsitingSource.WorkflowId = serviceOperationId;
                        exsitingSource.OperationId = Guid.Empty;
                        exsitingSource.RelativePath = $"api/workflow/start/{serviceOperationId}";
                        exsitingSource.HttpMethod = "2";
                    }
                    else
                    {
                        exsitingSource.OperationId = serviceOperationId;
                        exsitingSource.WorkflowId = Guid.Empty;
                        exsitingSource.RelativePath = string.Empty;
                    }
                }
            }
            else
            {
                dataModelExtension.Sources = dataModelExtension.Sources
                    ?.Where(x => x.Path != "SubmitData")
                    .ToArray();
            }
        }

        if (dataModelExtension != null)
        {
            _templateRepository.UpdateDataModelExtensions(templateId, dataModelExtension.ToJson());
        }
    }

    /// <summary>
    /// For workflow id W the relative path becomes "api/workflow/start/W"; Id is a fresh GUID on
    /// each call.
    /// </summary>
    private static DataModelSource CreateSubmitDataWorkflow(Guid workflowId)
    {
        return new DataModelSource
        {
            Name = "Submit Data",
            Path = "SubmitData",
            Id = Guid.NewGuid(), WorkflowId = workflowId, RelativePath = $"api/workflow/start/{workflowId}",
            HttpMethod = "2"

        };
    }


    /// <summary>
    /// Only OperationId links the source to its service operation; RelativePath and HttpMethod are
    /// left at their defaults.
    /// </summary>
    private static DataModelSource CreateSubmitData(Guid serviceOperation)
    {
        return new DataModelSource
        {
            Name = "Submit Data",
            Path = "SubmitData",
            Id = Guid.NewGuid(),
            OperationId = serviceOperation
        };
    }

    private static DataModelSource CreateDataDefinition(string dataDefinition)
    {
        return new DataModelSource
        {
            Name = "Data definition",
            Path = "DataDefinition",
            Id = Guid.NewGuid(),
            DataDefinition = dataDefinition
        };
    }

    public ContentWidgetTemplateInfo GetContentWidgetTemplate(Guid widgetTemplateId)
    {
        return _templateManager.Get(widgetTemplateId);
    }

    /// <summary>
    /// Matches "#MARKER#key#MARKER#" where the key has no '#'. The closing marker is not required
    /// to equal the opening one. Group 1 is the marker and group 2 the key, as
    /// GetLocalizationStringByResourceKey expects.
    /// </summary>
    private static Regex GetMarkersRegex() =>
        new Regex(
            "#(DM|DME|L|LE|DMNL|DMENL|LNL|LENL)#([^#]+)#(?:DM|DME|L|LE|DMNL|DMENL|LNL|LENL)#",
            RegexOptions.Singleline);

    /// <summary>
    /// Walks the layout tree depth-first, recursing into each item's Items. A null array ends that
    /// branch.
    /// </summary>
    public void LocalizeLayout(LayoutItem[] layout)
    {
        if (layout is not null)
        {
            foreach (var layoutItem in layout)
            {
                foreach (var property in layoutItem.Properties)
                {
                    if (property.Value is JObject jObject)
                    {
                        // For "tabs" and "panels" only each entry's Title object in Items is
                        // localized; any other object-valued property is replaced as a whole by
                        // its localized value.
                        if (property.Name is "tabs" or "panels"
                            && jObject["Items"] is JArray jArray)
                        {
                            foreach (var jToken in jArray)
                            {
                                if (jToken is JObject p &&
                                    (p["Title"]) is JObject title)
                                {
                                    p["Title"] = LocalizeProperty(title);
                                }
                            }
                        }
                        else
                        {
                            property.Value = LocalizeProperty(jObject);
                        }
                    }
                }

                LocalizeLayout(layoutItem.Items);
            }
        }
    }


    /// <summary>
    /// ResourceKey takes precedence over Id. A "datatype" of local, global or datamodel turns the
    /// object into a plain string value; any other datatype, or a missing key, returns the token
    /// unchanged.
    /// </summary>
    private JToken LocalizeProperty(JToken value)
    {
        var dataType = value["datatype"]?.ToString();
        var id = (value["ResourceKey"] ?? value["Id"])
            ?.ToString();
        if (string.IsNullOrEmpty(id))
        {
            return value;
        }
        return dataType switch
        {
            "local" => new JValue(GetTranslation(id, LocalizationResourceType.Local)),
            "global" => new JValue(GetTranslation(id, LocalizationResourceType.Global)),
            "datamodel" => new JValue(GetTranslation(id, LocalizationResourceType.DataModel)),
            _ => value,
        };
    }

    /// <summary>
    /// Input that is not a JSON object with a "Properties" array comes back unchanged. Otherwise
    /// each parameter whose "path" is a string carrying a $DM$, $LS$ or $GS$ style prefix gets a
    /// "value" with the translation. The object is re-serialized without indentation.
    /// </summary>
    public string LocalizeDataModel(string source)
    {
        JObject dataQueriesObject;
        try
        {
            dataQueriesObject = JObject.Parse(source);
        }
        catch
        {
            return source;
        }

        if (dataQueriesObject["Properties"] is not JArray)
        {
            return source;
        }

        foreach (var jToken in dataQueriesObject["Properties"])
        {
            var parameters = jToken?["Parameters"] as JArray;
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    if (param["path"] == null || param["path"].Type != JTokenType.String) continue;
                    
                    // The pattern is not anchored and ".+" runs to the end, so for path
                    // "$LS$[abc]" the marker is "LS" and the key is "[abc]".
                    var match = new Regex("\\$(DM|GS|LS|DME|GSE|LSE)\\$(.+)", RegexOptions.Singleline)
                        .Match(param["path"].ToString()!);
                    if (match.Groups.Count != 3)
                    {
                        continue;
                    }

                    var key = match.Groups[2].Value;
                    switch (match.Groups[1].Value)
                    {
                        case "DM":
                        case "DME":
                            param["value"] = GetTranslation(key, LocalizationResourceType.DataModel);
                            break;
                        case "LS":
                        case "LSE":
                            // Square brackets are stripped before lookup: "[abc]" becomes "abc",
                            // which is not a GUID and is therefore returned as "abc" by
                            // GetTranslation.
                            param["value"] = GetTranslation(key.Replace("[", "").Replace("]", ""),
                                LocalizationResourceType.Local);
                            break;
                        case "GS":
                        case "GSE":
                            param["value"] = GetTranslation(key.Replace("[", "").Replace("]", ""),
                                LocalizationResourceType.Global);
                            break;
                    }
                }
            }
        }

        return dataQueriesObject.ToString(Formatting.None);
    }

    /// <summary>
    /// Views and the non-visual template use the '#' markers; the data-model extensions JSON uses
    /// '$' markers and is handled by a separate pattern.
    /// </summary>
    private void LocalizeTemplate(ContentWidgetTemplateTransformation template)
    {
        var regex = GetMarkersRegex();

        foreach (var view in template.Views)
        {
            if (!string.IsNullOrEmpty(view.Template))
            {
                view.Template = regex.Replace(view.Template,
                    GetLocalizationStringByResourceKey);
            }
        }

        if (!string.IsNullOrEmpty(template.NonVisualTemplate))
        {
            template.NonVisualTemplate = regex.Replace(template.NonVisualTemplate,
                GetLocalizationStringByResourceKey);
        }

        if (!string.IsNullOrEmpty(template.DataModelExtensions))
        {
            // This match runs through the closing quote of the JSON string, so the replacement can
            // re-close that string and append a new property. For example, "path":"$DM$k" becomes
            // "path":"","localizedValue":"text".
            template.DataModelExtensions = new Regex("\\$(DM|GS|LS)\\$([^\\\"]+)\\\"", RegexOptions.Singleline).Replace(
                template.DataModelExtensions, GetLocalizationStringByResourceKey);
        }
    }

    public void RemoveTemplateFromCache(Guid widgetTemplateId)
    {
        _templateManager.RemoveCacheEntry(widgetTemplateId);
    }

    public void ClearTemplateCache()
    {
        _templateManager.ClearCache();
    }

    /// <summary>
    /// Serves as the replacement callback for both marker patterns. A null translation leaves the
    /// matched text as it was.
    /// </summary>
    private string GetLocalizationStringByResourceKey(Match m)
    {
        var key = m.Groups[2].Value;
        var marker = m.Groups[1].Value;
        var type = LocalizationResourceType.Local;
        
        // Only DM-family markers resolve against the data model. L markers and also the '$' GS and
        // LS markers fall to the default branch and resolve as Local.
        switch (marker)
        {
            case "DM":
            case "DME":
            case "DMNL":
            case "DMENL":
                type = LocalizationResourceType.DataModel;
                break;
            default:
                type = LocalizationResourceType.Local;
                // A 38-character key loses its first and last character, leaving 36 characters for
                // the GUID parse in GetTranslation.
                if (key.Length == 38 )
                {
                    key = key.Substring(1, key.Length - 2);
                } 
                break;
        }
        // Markers ending in "NL" request the culture built from identifier 9; all other markers
        // pass null and leave the culture choice to the lookup services.
        var culture = marker.EndsWith("NL") ? new CultureInfo(9) : null;
        var localeString = GetTranslation(key, type, culture);
        
        if (localeString != null && m.Value.StartsWith("$"))
        {
            // Only the '$' pattern produces matches that start with "$"; the returned text closes
            // the original string and adds a "localizedValue" property holding the JSON-encoded
            // translation.
            return "\"," + $"\"localizedValue\":{localeString.ToJson()}";
        }

        // DME, LE, DMENL and LENL markers sit inside JavaScript or JSON string literals, so backslashes are
        // escaped before quotes. Reversing the order would double the backslashes added for the
        // quotes.
        if (localeString != null && ( marker == "DME" || marker== "LE" || marker == "DMENL" || marker == "LENL")) 
        {
            
            localeString = localeString.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
        
        // Single quotes become "&#39;" in every '#' marker result, after any backslash and quote
        // escaping.
        return localeString?.Replace("\'", "&#39;") ?? m.Value;
    }

    /// <summary>
    /// A null array gives an empty dictionary. DistinctBy keeps the first descriptor for each key,
    /// so ToDictionary cannot meet a duplicate key, and that first descriptor's Type decides the
    /// translation.
    /// </summary>
    public Dictionary<string, string> GetLocalizableResourceTranslations(LocalizationResourceDescriptor[] resDescriptors)
    {
        return (resDescriptors ?? Array.Empty<LocalizationResourceDescriptor>())
            .DistinctBy(r => r.Key)
            .ToDictionary(r => r.Key, r => GetTranslation(r.Key, r.Type));
    }

    /// <inheritdoc/>
    public bool CheckParametrizedExpressionPermission(Guid templateId, ContentWidgetViewControlPath controlPath, string permissionPropertyPath = "allow-reset-filter")
    {
        // Overwrites PropertyName on the caller's path object. Only the exact text "true" grants
        // permission; a missing view, control or property throws or yields false.
        controlPath.PropertyName = permissionPropertyPath;
        return (GetViewControlPropertyValue(templateId, controlPath)?.ToString() ?? string.Empty) == "true";
    }

    /// <inheritdoc/>
    public (string expression, bool allowProcessed) GetParametrizedExpression(Guid templateId,
        ContentWidgetViewControlPath controlPath)
    {
        // Safe mode returns null instead of throwing when the view or control is missing.
        var value = GetViewControlPropertyValue(templateId, controlPath, true);

        JObject jObject = null;
        try
        {
            jObject = JObject.Parse(value?.ToString() ?? string.Empty);
        }
        catch
        {
        }

        // If the value does not parse as JSON, or its "__type" equals the constant, the result is
        // the "Expression" field, or the raw value when that field is absent, paired with true.
        // Any other parsed object is returned as JSON text paired with false.
        return jObject is null || jObject["__type"] is not null &&
            jObject["__type"]!.ToString() == ParametrizedExpressionValueType
            ? (jObject?["Expression"] is not null ? jObject["Expression"]!.ToString() : value?.ToString(), true)
            : (jObject.ToString(), false);
    }

    /// <summary>
    /// Looks up the template, the view by key, the first control with the requested name in the
    /// view template, and then the named property. Without safe mode, a missing view or control
    /// throws a PandoraException.
    /// </summary>
    private object GetViewControlPropertyValue(Guid templateId, ContentWidgetViewControlPath controlPath, bool safe = false)
    {
        var template = GetContentWidgetTemplate(templateId);

        var view = template.Views.FirstOrDefault(v => v.Key == controlPath.ViewName);
        if (view is null)
            if (safe) view = null;
            else throw new PandoraException("ViewDoesNotExist", $"View '{controlPath.ViewName}' does not exist");

        if (view is null)
        {
            return null;
        }

        var targetControl = TemplateFunctions.FindTargetControls(view.Template, control => control.Name == controlPath.ControlName)
            .FirstOrDefault();
        if (targetControl is null)
            if (safe) targetControl = null;
            else throw new PandoraException("ViewControlDoesNotExist",
                $"'{controlPath.ControlName}' View Control '{controlPath.ControlName}' does not exist");

        if (targetControl is null)
        {
            return null;
        }

        var controlProperty = targetControl.GetProperty(controlPath.PropertyName);
        if (controlProperty is not null)
        {
            return controlProperty.Value;
        }
        
        // Fallback: the property might be present in the control descriptor but not in the target control at the moment.
        // For example, "LabelControl.AllowResetFilter" did not exist before the parameterized expressions release and still does not exist
        // in the controls that were created prior to the release.

        var controlDescriptor = Array.Find(_controlDescriptorService.GetDescriptors(),
            x => x.Name == targetControl.ControlName);

        // The descriptor property is matched on AttributeName, but the control is then read under
        // the descriptor's Name. A missing descriptor or property descriptor yields null.
        var controlPropertyDescriptor = Array.Find(controlDescriptor?.Properties ?? Array.Empty<ControlPropertyDescriptor>(),
            x => x.AttributeName == controlPath.PropertyName);

        return controlPropertyDescriptor is not null ? targetControl.GetProperty(controlPropertyDescriptor.Name)?.Value : null;
    }
    
    /// <summary>
    /// Local and Global types share one lookup: a GUID key goes to widget localization, and any
    /// other key is returned as its own text. DataModel keys take the schema and data-query path.
    /// </summary>
    private string GetTranslation(string key, LocalizationResourceType type, CultureInfo culture = null)
    {
        if (type == LocalizationResourceType.DataModel)
            return GetDataModelLocalizationStringByKey(key, culture);
        
        return Guid.TryParse(key, out var localizationId)
            ? _widgetLocalization.GetLocalString(localizationId, culture)
            : key;
    }

    private string GetDataModelLocalizationStringByKey(string resourceKey, CultureInfo culture = null)
    {
        //
        //  Keys must have a pattern like '?.[...].?' where '?' is a well-known type name and '[...]' is an attribute spec.
        //
        var bits = resourceKey.Split('.');
        // For example, "PdrDataQueryClassColumn.[<guid>].Title" splits into three parts. The
        // middle part must be bracketed with at least two characters inside, and a key containing
        // extra dots fails this test.
        if (bits.Length == 3 &&
            bits[1].Length > 3 &&
            bits[1][0] == '[' && 
            bits[1][bits[1].Length - 1] == ']')
        {
            var dict = ParseLocalizationKeyAttributes(bits[1].Substring(1, bits[1].Length - 2));

            // The type name is compared case-insensitively by lowercasing it first.
            switch (bits[0].ToLower())
            {
                case "schemaobjectattribute":
                    {
                        // The schema result is returned even when empty, unlike the column branch,
                        // which falls back to the key.
                        return _schemaService.GetAttributeDisplayName(GetAttributeId(dict), culture);
                    }

                case "pdrdataqueryclasscolumn":
                    {
                        // Reads the "ID" entry that ParseLocalizationKeyAttributes creates when
                        // the bracket text has no '=' sign.
                        var val = _dataQueryService.GetColumnLocalizedTitle(new Guid(dict["ID"]), culture);
                        if (!string.IsNullOrEmpty(val))
                            return val;
                        break;
                    }
            }
        }
        //
        //  Whatever we didn't implement, or didn't come up with a meaningful localized value will be returned unchanged.
        //
        return resourceKey;
    }

    //
    //   Does the trick for SchemaObjectAttribute keys.
    //
    private static Guid GetAttributeId(NameValueCollection attributeParams)
    {
        // Both "BelongsToSchemaObjectClass" and "Name" must be present, and the class id must
        // parse to a non-empty GUID, before the schema reader is consulted.
        var classId = ConvertHelper.ParseGuid(attributeParams.AllKeys.Contains("BelongsToSchemaObjectClass") ? attributeParams["BelongsToSchemaObjectClass"] : "", Guid.Empty);
        var name = ConvertHelper.ParseString(attributeParams.AllKeys.Contains("Name") ? attributeParams["Name"] : "", "");
        if (classId == Guid.Empty || string.IsNullOrEmpty(name)  )
        {
            return Guid.Empty;
        }
    
        //
        //  Convert that to a class name, and then hope that there's such an attribute as specified.
        //  At that point we can have the ID.
        //
        var className = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetNameFromID(ConvertHelper.ParseGuid(attributeParams["BelongsToSchemaObjectClass"], Guid.Empty)) ;
        var attributeName =  ConvertHelper.ParseString(attributeParams["Name"], "") ;
        var attributeProps = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetReaderAttribute(className, attributeName) ; 
        // Guid.Empty signals that no attribute was found; it is passed on to the schema service
        // unchanged.
        return attributeProps?.ID ?? Guid.Empty;
    }

    /// <summary>
    /// Plain text with no '=' is lowercased and stored under "ID". Otherwise
    /// "Name=Title;BelongsToSchemaObjectClass=g" yields two entries. A pair such as "a=b=c", or a
    /// part with no '=', is skipped.
    /// </summary>
    private static NameValueCollection ParseLocalizationKeyAttributes(string attributes)
    {
        if (string.IsNullOrEmpty(attributes))
            return new NameValueCollection();
        NameValueCollection nameValueCollection = new NameValueCollection();
        if (!attributes.Contains("="))
        {
            nameValueCollection.Add("ID", attributes.ToLower());
            return nameValueCollection;
        }

        string[] source = attributes.Split(";".ToCharArray());
        foreach (string[] array in source.Select(p => p.Split("=".ToCharArray()))
                     .Where(nameValue => nameValue.Length == 2))
        {
            // NameValueCollection.Add does not replace an existing entry; a repeated name gets its
            // values joined with commas.
            nameValueCollection.Add(array[0], array[1]);
        }

        return nameValueCollection;
    }
}
