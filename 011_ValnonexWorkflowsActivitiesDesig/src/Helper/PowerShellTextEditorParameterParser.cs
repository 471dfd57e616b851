/*
 * Builds workflow input arguments from the param block of a PowerShell script. Extract copies the
 * given argument dictionary and parses the script with the PowerShell language parser. For each
 * declared parameter whose name, without the leading $, is not yet a key, it adds an argument
 * whose type comes from ExtractType and whose default expression comes from CreateArgument.
 * Existing entries keep their expressions, so calling it again on a changed script only adds
 * parameters not seen before.
 */
using System;
using System.Activities;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Management.Automation.Language;
using System.Xml;
using Microsoft.VisualBasic.Activities;

namespace Valnonex.Workflows.Activities.Design.Helper
{
  public class PowerShellTextEditorParameterParser
  {
    private const RegexOptions _options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
    /// <summary>
    /// Matches an empty bracket pair with optional inner spaces, as in "String[]" or "String[ ]".
    /// </summary>
    private static readonly Regex _arrayRegex = new Regex(@"\[\s*\]", _options);

    /// <summary>
    /// Keys match ignoring case; a type name not listed here maps to object.
    /// </summary>
    private static readonly Dictionary<string, Type> _typeRepresentationMapping = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase)
    {
      { "Object", typeof(object) },
      { "System.Object", typeof(object) },
      { "String", typeof(string) },
      { "System.String", typeof(string) },
      { "Array", typeof(object[]) },
      { "System.Array", typeof(object[]) },
      { "Hashtable", typeof(System.Collections.Hashtable) },
      { "Collections.Hashtable", typeof(System.Collections.Hashtable) },
      { "System.Collections.Hashtable", typeof(System.Collections.Hashtable) },
      { "xml", typeof(XmlDocument) },
      { "Xml.XmlDocument", typeof(XmlDocument) },
      { "System.Xml.XmlDocument", typeof(XmlDocument) },
      { "DateTime", typeof(DateTime) },
      { "System.DateTime", typeof(DateTime) },
      { "Guid", typeof(Guid) },
      { "System.Guid", typeof(Guid) },
      { "Single", typeof(float) },
      { "System.Single", typeof(float) },
      { "Double", typeof(double) },
      { "System.Double", typeof(double) },
      { "Decimal", typeof(decimal) },
      { "System.Decimal", typeof(decimal) },
      { "Char", typeof(char) },
      { "System.Char", typeof(char) },
      { "Byte", typeof(byte) },
      { "System.Byte", typeof(byte) },
      { "int", typeof(int) },
      { "Int32", typeof(int) },
      { "System.Int32", typeof(int) },
      { "long", typeof(long) },
      { "Int64", typeof(long) },
      { "System.Int64", typeof(long) },
      { "bool", typeof(bool) },
      { "Boolean", typeof(bool) },
      { "System.Boolean", typeof(bool) },
      { "switch", typeof(bool) }
    };

    /// <summary>
    /// Value types listed here get this expression text instead of their default value's ToString.
    /// </summary>
    private static readonly Dictionary<Type, string> _defaultExpressionMapping = new Dictionary<Type, string>
    {
      { typeof(char), string.Empty },
      { typeof(DateTime), "Now" },
      { typeof(Guid), "Guid.NewGuid()" },
    };

    public static IDictionary<string, InArgument> Extract(string source, IDictionary<string, InArgument> parameters)
    {
      Dictionary<string, InArgument> result = parameters == null
          ? new Dictionary<string, InArgument>()
          : new Dictionary<string, InArgument>(parameters);

      if (source != null)
      {
        ScriptBlockAst sbAst = Parser.ParseInput(source, out Token[] tokens, out ParseError[] errors);

        // Any parse error aborts the whole call with all messages joined by "; ", so none of the
        // copied arguments are returned either.
        if (errors.Length != 0)
          throw new ApplicationException(string.Join("; ", errors.Select(err => err.Message)) ?? "");

        if (sbAst?.ParamBlock != null)
        {
          foreach (ParameterAst param in sbAst.ParamBlock.Parameters)
          {
            string paramName = param.Name.ToString();
            string paramType = param.StaticType.FullName;

            string normalizedName = paramName.StartsWith("$") ? paramName.Substring(1) : paramName;

            // The copy uses the default comparer, so name matching is case-sensitive even if the
            // caller's dictionary was not.
            if (!result.ContainsKey(normalizedName))
            {
              result.Add(normalizedName, CreateArgument(ExtractType(paramType)));
            }
          }
        }
      }

      return result;
    }

    private static InArgument CreateArgument(Type type)
    {
      // Value types default to their zero value as text, e.g. int gives "0" and bool "False";
      // reference types, arrays included, get "Nothing".
      string value = type.IsValueType
          ? _defaultExpressionMapping.ContainsKey(type) ? _defaultExpressionMapping[type] : Activator.CreateInstance(type).ToString()
          : "Nothing";

      InArgument init = Argument.Create(type, ArgumentDirection.In) as InArgument;
      // Wraps the text in a VisualBasicValue of the argument's own type, so the expression type
      // matches the argument.
      init.Expression = Activator.CreateInstance(typeof(VisualBasicValue<>).MakeGenericType(new Type[] { type }), new object[] { value }) as ActivityWithResult;

      return init;
    }

    private static Type ExtractType(string extracted)
    {
      Type type = typeof(object);

      if (extracted != null)
      {
        // Example: "System.String[]" matches, is stripped to "System.String", maps to string and
        // becomes string[]; an unlisted "System.Int16[]" ends up as object[].
        bool isArray = _arrayRegex.IsMatch(extracted);
        if (isArray)
        {
          extracted = _arrayRegex.Replace(extracted, string.Empty).Trim();
        }

        if (_typeRepresentationMapping.ContainsKey(extracted))
        {
          type = _typeRepresentationMapping[extracted];
        }

        if (isArray) type = type.MakeArrayType();
      }

      return type;
    }
  }
}
