/*
 * Builds the display title of a workflow action in a flow document. A non-empty custom title on
 * the action is used as is. Otherwise the action's metadata, found by technical name, supplies a
 * caption template whose {placeholders} are filled in. A plain placeholder takes the display value
 * of one property, and a required-group placeholder joins the values of all properties in that
 * group. IFlowService computes each value from the property, the action and the document, and a
 * placeholder with no value stays as written.
 */
using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Services;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public class DocumentActionService : IDocumentActionService
    {
        public DocumentActionService(IFlowService flowService, IFlowActionService flowActionService)
        {
            _flowService = flowService;
            _flowActionService = flowActionService;
        }

        public string GetActionTitle(FlowActionItemBase action, FlowDocumentModel document)
        {
            string result;
            if (!action.CustomTitle.IsNullOrEmpty())
            {
                result = action.CustomTitle;
            }
            else
            {
                // Metadata is matched on the action's Name; when nothing matches, metadataAction
                // is null and the null-conditional check below treats it like an empty template.
                FlowActionInfo metadataAction = _flowActionService.GetActions(true, true).FirstOrDefault((FlowActionInfo a) => a.TechnicalName == action.Name);
                if (string.IsNullOrEmpty(metadataAction?.CaptionTemplate))
                {
                    // Reached only when the custom title was empty, so the result is that empty
                    // value rather than a generated caption.
                    result = action.CustomTitle;
                }
                else
                {
                    string res = metadataAction.CaptionTemplate;
                    // Materialized once because two passes read it: plain placeholders first, then
                    // required-group placeholders.
                    var templateProperties = GetPropertiesFromTemplateString(metadataAction.CaptionTemplate).ToArray();
                    foreach ((string matchedText, string matchedName) in from p in templateProperties
                                                                         where !IsRequiredGroupProperty(p.propertyName)
                                                                         select p)
                    {
                        string key = matchedText;
                        string templatePropertyName = matchedName;
                        // Gives null when the property is missing from the metadata or no display
                        // strings come back; several strings are joined with commas, so "A" and
                        // "B" become "A,B". displayValue is read after the getter returns, so it
                        // holds the callback's result only if the callback runs during that call.
                        Func<string, string> getPropertyValueFromAction = delegate (string propertyName)
                        {
                            string displayValue = null;
                            FlowActionPropertyInfo propertyInfo = metadataAction.Properties.FirstOrDefault((p) => p.TechnicalName == propertyName);
                            if (propertyInfo != null)
                            {
                                _flowService.DisplayExpressionGetter(propertyInfo, action, document, delegate (bool _, IList<object> displayStrings)
                                {
                                    displayValue = (displayStrings.Any<object>() ? string.Join(",", from ds in displayStrings
                                                                                                    select ds.ToString()) : null);
                                });
                            }
                            return displayValue;
                        };
                        string replaceValue = getPropertyValueFromAction(templatePropertyName);
                        if (replaceValue != null)
                        {
                            // The key keeps the placeholder's own spacing, so "{ Due Date }" is
                            // replaced even though the property looked up is DueDate; every
                            // occurrence is swapped.
                            res = res.Replace("{" + key + "}", replaceValue);
                        }
                    }
                    var propertyGroups = (from p in metadataAction.Properties
                                          select new
                                          {
                                              PropertyName = p.TechnicalName,
                                              RequiredGroup = p.RequiredGroup
                                          }).ToArray();
                    foreach ((string matchedText, string matchedName) in from p in templateProperties
                                                                         where IsRequiredGroupProperty(p.propertyName)
                                                                         select p)
                    {
                        string groupKey = matchedText;
                        string groupValue = matchedName;
                        // With whitespace already stripped, "{required-group: approvers}" gives
                        // the name "required-group:approvers" and the group "approvers".
                        string groupName = groupValue.Replace("required-group:", "");
                        Func<string, string> groupPropertyValueMap = delegate (string propertyName)
                        {
                            string displayValue = null;
                            FlowActionPropertyInfo propertyInfo = metadataAction.Properties.FirstOrDefault((p) => p.TechnicalName == propertyName);
                            if (propertyInfo != null)
                            {
                                _flowService.DisplayExpressionGetter(propertyInfo, action, document, delegate (bool _, IList<object> displayStrings)
                                {
                                    displayValue = (displayStrings.Any() ? string.Join(",", from ds in displayStrings
                                                                                            select ds.ToString()) : null);
                                });
                            }
                            return displayValue;
                        };
                        // Values follow the order of the properties in the metadata, and members
                        // with no display value are dropped below.
                        var source = from g in from g in propertyGroups
                                               where g.RequiredGroup == groupName
                                               select g.PropertyName
                                     select groupPropertyValueMap(g);
                        List<string> list = source.Where((string replaceValue) => replaceValue != null).ToList<string>();

                        if (list.Any<string>())
                        {
                            // Two members with values "A" and "B" give "A or B"; if no member has
                            // a value, the placeholder stays.
                            res = res.Replace("{" + groupKey + "}", string.Join(" or ", list));
                        }
                    }
                    result = res;
                }
            }
            return result;
        }

        private readonly IFlowService _flowService;

        private readonly IFlowActionService _flowActionService;

        /// <summary>
        /// Matches text directly inside braces made only of word characters, whitespace, colons and
        /// hyphens, so a brace pair holding a dot is skipped. Each result pairs the matched text
        /// with that text minus all whitespace, which serves as the property name.
        /// </summary>
        internal static IEnumerable<(string result, string propertyName)> GetPropertiesFromTemplateString(string input) => Regex.Matches(input, "(?<={)[\\w\\s\\:\\-]+(?=})", RegexOptions.Multiline).Cast<Match>().Where(delegate (Match match)
        {
            return match.Success;
        }).Select(delegate (Match match)
        {
            return new ValueTuple<string, string>(match.Value, Regex.Replace(match.Value, "\\s+", ""));
        }).ToList();

        /// <summary>
        /// Checked on the whitespace-free name, so spacing inside the marker does not matter.
        /// </summary>
        internal static bool IsRequiredGroupProperty(string value) => value.Contains("required-group:");
    }
}
