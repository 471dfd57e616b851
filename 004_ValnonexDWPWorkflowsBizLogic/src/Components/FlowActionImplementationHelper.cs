/*
 * Parses a PowerShell script and describes the parameters in its param block as action properties.
 * On parse errors only the error texts are returned, and Properties stays unset. For each
 * parameter the leading "$" is stripped from the name, which also becomes the title.
 * SetFlowActionPropertyDataType maps its static type through the lookup table to a data type. The
 * parameter's attributes then set Required, and type constraints may refine a type that is still
 * Object. Arrays and list types mark the property as taking multiple values.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;

namespace Valnonex.DWP.Workflows.BizLogic.Components
{
    public static class FlowActionImplementationHelper
    {
        /// <summary>
        /// Several .NET types share one representation: float maps to Double, char to String and
        /// long to Int; types absent from this table stay Object.
        /// </summary>
        private static readonly Dictionary<Type, ParameterDataType> TypeRepresentationMapping = new Dictionary<Type, ParameterDataType>
        {
            [typeof(object)] = ParameterDataType.Object,
            [typeof(string)] = ParameterDataType.String,
            [typeof(Hashtable)] = ParameterDataType.Hashtable,
            [typeof(DateTime)] = ParameterDataType.Date,
            [typeof(Guid)] = ParameterDataType.Guid,
            [typeof(double)] = ParameterDataType.Double,
            [typeof(float)] = ParameterDataType.Double,
            [typeof(decimal)] = ParameterDataType.Decimal,
            [typeof(char)] = ParameterDataType.String,
            [typeof(int)] = ParameterDataType.Int,
            [typeof(long)] = ParameterDataType.Int,
            [typeof(bool)] = ParameterDataType.Boolean
        };
        public static FlowActionImplementationInfo AnalysePowershellScript(string source)
        {
            FlowActionImplementationInfo flowActionImplementationInfo = new FlowActionImplementationInfo();
            List<FlowActionImplementationPropertyInfo> list = new List<FlowActionImplementationPropertyInfo>();
            // Tokens are discarded; only the syntax tree and errors are used.
            ScriptBlockAst scriptBlockAst = Parser.ParseInput(source, out Token[] _, out ParseError[] errors);
            if (errors.Length != 0)
            {
                flowActionImplementationInfo.Errors = (from e in errors
                                                       select e.ToString()).ToArray();
                return flowActionImplementationInfo;
            }
            // A script without a param block yields an empty Properties array.
            if (scriptBlockAst.ParamBlock != null)
            {
                foreach (ParameterAst item in scriptBlockAst.ParamBlock.Parameters)
                {
                    FlowActionImplementationPropertyInfo flowActionImplementationPropertyInfo = new FlowActionImplementationPropertyInfo
                    {
                        Name = item.Name.ToString()
                    };
                    // The parameter name's text includes the sigil, for example "$UserName"
                    // becomes "UserName".
                    if (flowActionImplementationPropertyInfo.Name.StartsWith("$"))
                    {
                        flowActionImplementationPropertyInfo.Name = flowActionImplementationPropertyInfo.Name.Substring(1);
                    }
                    flowActionImplementationPropertyInfo.Title = flowActionImplementationPropertyInfo.Name;
                    SetFlowActionPropertyDataType(item.StaticType, item.StaticType.FullName, flowActionImplementationPropertyInfo);
                    list.Add(flowActionImplementationPropertyInfo);
                    // Attributes are read in order, so a later attribute with a Mandatory argument
                    // overwrites Required from an earlier one.
                    foreach (AttributeBaseAst attribute in item.Attributes)
                    {
                        if (attribute is AttributeAst attributeAst)
                        {
                            // The argument name is lowered before comparison, so "Mandatory" and
                            // "mandatory" both match.
                            NamedAttributeArgumentAst namedAttributeArgumentAst = attributeAst.NamedArguments.FirstOrDefault((NamedAttributeArgumentAst na) => na.ArgumentName.ToLower() == "mandatory");
                            if (namedAttributeArgumentAst != null)
                            {
                                // Required only for a literal true constant or the text "$true"
                                // in any letter case; "$false", an omitted value or any other
                                // expression all give false.
                                flowActionImplementationPropertyInfo.Required = (namedAttributeArgumentAst.Argument is ConstantExpressionAst constantExpressionAst && constantExpressionAst.Value is bool flag && flag) || (namedAttributeArgumentAst.Argument is VariableExpressionAst variableExpressionAst && string.Equals(variableExpressionAst.Extent?.Text, "$true", StringComparison.OrdinalIgnoreCase));
                            }
                            continue;
                        }
                        // Type constraints only refine a parameter whose type is still Object, and
                        // the first recognised name stops further changes. Example: [switch]$Force
                        // has a static type absent from the table, so it stays Object until
                        // "switch" turns it into Boolean.
                        if (!(attribute is TypeConstraintAst typeConstraintAst) || flowActionImplementationPropertyInfo.DataType != ParameterDataType.Object)
                        {
                            continue;
                        }
                        // The constraint name is compared in lower case; any name other than these
                        // three leaves the type as Object.
                        switch (typeConstraintAst.TypeName.FullName.ToLower())
                        {
                            case "hashtable":
                                flowActionImplementationPropertyInfo.DataType = ParameterDataType.Hashtable;
                                flowActionImplementationPropertyInfo.OriginalDataType = typeof(Hashtable).FullName;
                                break;
                            case "switch":
                                flowActionImplementationPropertyInfo.DataType = ParameterDataType.Boolean;
                                flowActionImplementationPropertyInfo.OriginalDataType = typeof(bool).FullName;
                                break;
                            case "datetime":
                                flowActionImplementationPropertyInfo.DataType = ParameterDataType.Date;
                                flowActionImplementationPropertyInfo.OriginalDataType = typeof(DateTime).FullName;
                                break;
                        }
                    }
                }
            }
            flowActionImplementationInfo.Properties = list.ToArray();
            return flowActionImplementationInfo;
        }

        /// <summary>
        /// Starts from Object and only overwrites the data type when the resolved type is in the
        /// lookup table; IsMultiple is only ever set to true, never cleared.
        /// </summary>
        public static void SetFlowActionPropertyDataType(Type type, string originTypeName, FlowActionImplementationPropertyInfo propertyInfo)
        {
            propertyInfo.DataType = ParameterDataType.Object;
            if (type == null)
            {
                // With no type, the supplied name is kept as the original type text.
                propertyInfo.OriginalDataType = originTypeName;
                return;
            }
            propertyInfo.OriginalDataType = type.FullName;
            if (type.IsArray)
            {
                propertyInfo.IsMultiple = true;
                // Example: string[] keeps "System.String[]" as its original type, is marked
                // multiple, and maps its element type to String.
                type = type.GetElementType();
            }
            else if (type.GetInterfaces().Contains(typeof(IList)))
            {
                propertyInfo.IsMultiple = true;
                // A generic list maps its first type argument, so List<int> becomes Int; a
                // non-generic list gives a null type and stays Object.
                type = (type.IsGenericType ? type.GetGenericArguments().FirstOrDefault() : null);
            }
            ParameterDataType value;
            if (type != null && TypeRepresentationMapping.TryGetValue(type, out value))
            {
                propertyInfo.DataType = value;
            }
        }
    }
}
