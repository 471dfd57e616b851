/*
 * Writes a JavaScript XMLHttpRequest example, and builds the body as a JavaScript object literal
 * rather than the concatenated C# string made by the base class. GenerateRequest sends that object
 * through JSON.stringify for non-GET methods, because the base Generate declares body only then.
 * The overridden GetDefaultValue returns single-quoted literals. These drive both the body values
 * and, after Generate trims the quotes, the path and query values. The recursion rules match the
 * base version: self-typed properties, more than 20 levels, enums and unknown types are handled
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.Help.CodeExamples
{
    public class JsExample : BaseExample
    {
        protected override string ExampleName => "// =======================Javascript ===============================";

        protected override void GenerateRequest(StringBuilder example, OperationDescription operation, string url)
        {
            example.AppendLine("var xhr = new XMLHttpRequest();");
            example.AppendLine("xhr.open('" + operation.HttpMethod + "', '" + url + "', true);");
            example.AppendLine("xhr.setRequestHeader('Authorization', 'Bearer ' + token);");
            example.AppendLine("xhr.setRequestHeader('Content-Type', 'application/json');");
            // Inside the handler, a completed request with status 200 assigns the response text to
            // result. Any other status assigns status, status text and response text.
            example.AppendLine("xhr.onload = function (e) {");
            example.AppendLine("\tif (xhr.readyState === 4) {");
            example.AppendLine("\t\tif (xhr.status === 200) {");
            example.AppendLine("\t\t\tresult = xhr.responseText;");
            example.AppendLine("\t\t} else {");
            example.AppendLine("\t\t\tresult = xhr.status + ': ' + xhr.statusText + '. ' + xhr.responseText;");
            example.AppendLine("\t\t}" + Environment.NewLine + "\t}" + Environment.NewLine + "};");
            example.AppendLine("xhr.onerror = function (e) {");
            example.AppendLine("\tresult = xhr.status + ': ' + xhr.statusText + '. ' + xhr.responseText;");
            example.AppendLine("};");
            example.AppendLine(string.Compare("GET", operation.HttpMethod, StringComparison.OrdinalIgnoreCase) == 0
                ? "xhr.send();"
                : "xhr.send(JSON.stringify(body));");
        }

        /// <summary>
        /// Same walk as the base version, but it writes bare object syntax: "{", "Name: value,"
        /// lines indented with tabs, and "}". The top-level value ends with ";" and nested values
        /// end with ",".
        /// </summary>
        protected override void AddParameterValue(string type, StringBuilder body,
            Dictionary<string, OperationTypeDescription> types, bool isStart, string tabulation, int recursionDepth)
        {
            bool isCollection = false;
            if (type.Contains("[ ]"))
            {
                isCollection = true;
                type = type.Substring(0, type.Length - 4);
                // No opening quote is needed here, unlike the base version, because the body is a
                // JavaScript object, not a string.
                body.Append("[ ");
            }

            string simple = GetDefaultValue(type);
            if (simple != string.Empty)
            {
                body.Append(simple);
            }
            else if (types.TryGetValue(type, out OperationTypeDescription type2))
            {
                if (type2.IsEnum)
                {
                    body.Append("0");
                }
                else if (recursionDepth > 20)
                {
                    if (!isCollection)
                        body.Append("null");
                }
                else
                {
                    recursionDepth++;
                    body.Append("{" + Environment.NewLine);
                    foreach (OperationParameterDescription property in type2.Properties)
                    {
                        if (!property.IsVisible)
                            continue;
                        string currentTabulation = tabulation + "\t";
                        body.AppendFormat("{0}{1}: ", currentTabulation, property.Name);

                        int bracketIndex = property.Type.IndexOf('(');
                        string pureType = bracketIndex > 0 ? property.Type.Remove(bracketIndex - 1) : property.Type;
                        bool thisIsCollection = pureType.Contains("[ ]");
                        string thisPureType = thisIsCollection ? pureType.Substring(0, pureType.Length - 4) : pureType;

                        // Stops self-recursion by writing an empty array or null for a property
                        // whose type matches its owner.
                        if (thisPureType == type)
                        {
                            body.Append((thisIsCollection ? "[ ]," : "null,") + Environment.NewLine);
                        }
                        else
                        {
                            AddParameterValue(pureType, body, types, false, currentTabulation, recursionDepth);
                        }
                    }
                    body.Append(tabulation + "}");
                }
            }
            else
            {
                body.Append("{ }");
            }
            if (isCollection)
            {
                body.Append(" ]");
            }
            body.Append(isStart ? ";" + Environment.NewLine : "," + Environment.NewLine);
        }

        protected override string GetDefaultValue(string type)
        {
            switch (type)
            {
                case "BoolType":
                    return "true";
                case "DateType":
                    // The date is the generation time in ISO 8601 form with milliseconds and
                    // offset, wrapped in single quotes.
                    return "'" + DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture) + "'";
                case "DecimalType":
                case "FloatType":
                    return "10.0";
                case "GuidType":
                    return $"'{Guid.Empty}'";
                case "IntType":
                case "LongType":
                    return "0";
                case "StringType":
                    return "'string1'";
                default:
                    return string.Empty;
            }
        }
    }
}
