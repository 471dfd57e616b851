/*
 * Builds a help text showing how to call one service operation: a header line, a token variable,
 * an optional request body, then a request to the finished URL. Generate drives the whole process
 * and is the only public entry point. It fills path placeholders and the query string from the
 * non-body parameters, and writes the body from the body parameter's type description. It then
 * hands the URL to the subclass's GenerateRequest. Subclasses choose the language by overriding
 * ExampleName, GenerateRequest and, if needed, AddParameterValue and GetDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.Help.CodeExamples
{
    public abstract class BaseExample
    {
        protected abstract string ExampleName { get; }

        public void Generate(StringBuilder example, OperationDescription operation, string host)
        {
            example.AppendFormat("{0}{1}", ExampleName, Environment.NewLine);
            // Only non-GET requests get a "var body = " line, and the body parameter's value is
            // appended right after it to complete that statement.
            bool isGet = string.Compare("GET", operation.HttpMethod, StringComparison.OrdinalIgnoreCase) == 0;
            example.Append(isGet
                ? "var token = \"<your token>\";" + Environment.NewLine
                : "var token = \"<your token>\";" + Environment.NewLine + "var body = ");
            StringBuilder path = new StringBuilder(operation.RelativePath);
            StringBuilder queryString = new StringBuilder();
            if (operation?.Parameters != null)
            {
                foreach (OperationParameterDescription parameter in operation.Parameters)
                {
                    if (!parameter.IsVisible)
                        continue;
                    if (parameter.FromBody)
                    {
                        // Types are keyed by the last space-separated word of their name, so "Some
                        // Order" is found as "Order". Two types with the same last word make
                        // ToDictionary throw ArgumentException.
                        Dictionary<string, OperationTypeDescription> types =
                            operation.Types.ToDictionary(t => t.Name.Split(' ').Last(), t => t);

                        int bracketIndex = parameter.Type.IndexOf('(');
                        // Cuts off a suffix that starts one character before the first "(", so
                        // "IntType (x)" becomes "IntType".
                        string type = bracketIndex > 0 ? parameter.Type.Remove(bracketIndex - 1) : parameter.Type;
                        AddParameterValue(type, example, types, true, string.Empty, 0);
                    }
                    else
                    {
                        // Strips the quotes and backslashes from the literal so the path and query
                        // get bare values, e.g. StringType gives string1. Unknown types give an
                        // empty value.
                        string value = GetDefaultValue(parameter.Type).Trim('\'', '"', '\\');
                        string pathParameter = "{" + parameter.Name + "}";
                        // Only the first case-insensitive match of "{name}" in the path is
                        // replaced. Parameters with no placeholder go to the query string.
                        int pos = path.ToString().IndexOf(pathParameter, StringComparison.OrdinalIgnoreCase);
                        if (pos >= 0)
                        {
                            path = path.Remove(pos, pathParameter.Length).Insert(pos, value);
                        }
                        else
                        {
                            queryString.AppendFormat("&{0}={1}", parameter.Name, value);
                        }
                    }
                }
            }
            if (queryString.Length > 0)
                path.AppendFormat("?{0}", queryString.Remove(0, 1));
            GenerateRequest(example, operation, $"{host}/m42Services/{path}");
        }

        protected abstract void GenerateRequest(StringBuilder example, OperationDescription operation, string url);

        /// <summary>
        /// Writes a value for type as C# string-literal pieces joined by `" +`, calling itself once
        /// for each visible property. When isStart is true, the first piece opens the literal and
        /// the value ends with `";`. Nested values end with `,\" +` and a new line. Unknown types
        /// become "{ }", and enums become 0.
        /// </summary>
        protected virtual void AddParameterValue(string type, StringBuilder body,
            Dictionary<string, OperationTypeDescription> types, bool isStart, string tabulation, int recursionDepth)
        {
            bool isCollection = false;
            if (type.Contains("[ ]"))
            {
                isCollection = true;
                // Removes four characters, " [ ]", so "IntType [ ]" leaves "IntType".
                type = type.Substring(0, type.Length - 4);
                if (isStart) body.Append("\"");
                body.Append("[ ");
            }

            string simple = GetDefaultValue(type);
            if (simple != string.Empty)
            {
                body.Append(isStart && !isCollection ? "\"" + simple : simple);
            }
            else if (types.TryGetValue(type, out OperationTypeDescription type2))
            {
                if (type2.IsEnum)
                {
                    body.Append(isStart && !isCollection ? "\"0" : "0");
                }
                else if (recursionDepth > 20)
                {
                    if (!isCollection)
                        body.Append("null");
                }
                else
                {
                    recursionDepth++;
                    if (isStart && !isCollection) body.Append("\"");
                    body.Append("{\" +" + Environment.NewLine);
                    foreach (OperationParameterDescription property in type2.Properties)
                    {
                        if (!property.IsVisible)
                            continue;
                        string currentTabulation = tabulation + "\t";
                        body.AppendFormat("{0}\"{1}: ", currentTabulation, property.Name);

                        int bracketIndex = property.Type.IndexOf('(');
                        string pureType = bracketIndex > 0 ? property.Type.Remove(bracketIndex - 1) : property.Type;
                        bool thisIsCollection = pureType.Contains("[ ]");
                        string thisPureType = thisIsCollection ? pureType.Substring(0, pureType.Length - 4) : pureType;

                        // A property of the same type as its owner gets null or an empty array
                        // instead of recursion.
                        if (thisPureType == type)
                        {
                            body.Append((thisIsCollection ? "[ ],\" +" : "null,\" +") + Environment.NewLine);
                        }
                        else
                        {
                            AddParameterValue(pureType, body, types, false, currentTabulation, recursionDepth);
                        }
                    }
                    body.Append(tabulation + "\"}");
                }
            }
            else
            {
                body.Append(isStart && !isCollection ? "\"{ }" : "{ }");
            }
            if (isCollection)
            {
                body.Append(" ]");
            }
            body.Append(isStart ? "\";" + Environment.NewLine : ",\" +" + Environment.NewLine);
        }

        /// <summary>
        /// Values are escaped to sit inside a C# string literal, so strings, dates and GUIDs carry
        /// \" quotes. An empty result means "not a simple type" to callers. DateType uses the
        /// current time, so the output changes from call to call.
        /// </summary>
        protected virtual string GetDefaultValue(string type)
        {
            switch (type)
            {
                case "BoolType":
                    return "true";
                case "DateType":
                    return @"\""" + DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK",
                               CultureInfo.InvariantCulture) + @"\""";
                case "DecimalType":
                case "FloatType":
                    return "10.0";
                case "GuidType":
                    return $"\\\"{Guid.Empty}\\\"";
                case "IntType":
                case "LongType":
                    return "0";
                case "StringType":
                    return @"\""string1\""";
                default:
                    return string.Empty;
            }
        }
    }
}
