/*
 * After the base editor processes a chosen object reference, fills the activity's "Parameters" and
 * "TypeArgument" properties. For a static reference, each of the two setters fetches the operation
 * description from the connector service by the reference's Id. Any other reference gets an empty
 * parameter list and JsonObject. Each setter does nothing if the activity lacks its property.
 * CreateType maps the description's type-name strings to CLR types.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Connector;
using Valnonex.Services.Description.Contracts.Operation;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design
{
    public class ExecuteWebServiceServiceOperationEditor : ObjectReferenceEditor
    {
        protected override void ProcessObjectReference(ModelItem activityModelItem, string propertyName, ModelProperty internalArguments, int index, ObjectReference objectReference)
        {
            base.ProcessObjectReference(activityModelItem, propertyName, internalArguments, index, objectReference);
            // The base handling runs first, and then the two derived properties are filled from
            // the same reference.
            SetParametersProperty(activityModelItem, objectReference);
            SetTypeArgumentProperty(activityModelItem, objectReference);
        }

        private static void SetParametersProperty(ModelItem activityModelItem, ObjectReference objectReference)
        {
            ModelProperty parametersProperty = activityModelItem.Properties["Parameters"];
            if (parametersProperty == null)
            {
                return;
            }

            var staticObjectReference = objectReference as StaticObjectReference;
            List<ObjectExpressionParameter> parameters;
            if (staticObjectReference != null)
            {
                var operationDescription = ServiceFactoryManager.Instance
                    .Execute<IGenericConnectorService, OperationDescriptionProxy>(x => x.GetOperationDescription(staticObjectReference.Id));

                // A web-server operation has exactly one described type and a path that starts
                // with "api/WebServers/operations/" and ends with "/run", compared
                // case-insensitively. The path must also be longer than the prefix and suffix
                // together, so a segment must sit between them. "api/WebServers/operations/7/run"
                // qualifies. Because of the null-conditionals, a null Types or RelativePath makes
                // the test false.
                var isWebServerOperation = operationDescription.Types?.Length == 1
                    && operationDescription.RelativePath?.Length > "api/WebServers/operations/".Length + "/run".Length
                    && operationDescription.RelativePath.StartsWith("api/WebServers/operations/", StringComparison.InvariantCultureIgnoreCase)
                    && operationDescription.RelativePath.EndsWith("/run", StringComparison.InvariantCultureIgnoreCase);

                // For web-server operations, the parameters are the properties of the type named
                // "RequestType", or none if that type is missing. Otherwise the operation's own
                // Parameters are used, with null treated as empty.
                IEnumerable<OperationParameterDescriptionProxy> parameterDescriptions = isWebServerOperation
                    ? operationDescription.Types.FirstOrDefault(x => x.Name == "RequestType")?.Properties ?? Array.Empty<OperationParameterDescriptionProxy>()
                    : operationDescription.Parameters ?? Array.Empty<OperationParameterDescriptionProxy>();

                // Every description becomes an expression parameter whose CLR type comes from
                // CreateType.
                parameters = parameterDescriptions
                    .Select(x => new ObjectExpressionParameter { Name = x.Name, VariableType = CreateType(x.Type), IsExpression = true })
                    .ToList();
            }
            else
            {
                parameters = new List<ObjectExpressionParameter>();
            }

            // The whole list is replaced, so parameters set earlier are discarded.
            parametersProperty.SetValue(parameters);
        }

        private static void SetTypeArgumentProperty(ModelItem activityModelItem, ObjectReference objectReference)
        {
            ModelProperty typeArgumentProperty = activityModelItem.Properties["TypeArgument"];
            if (typeArgumentProperty == null)
            {
                return;
            }

            var staticObjectReference = objectReference as StaticObjectReference;
            Type type;
            if (staticObjectReference != null)
            {
                var operationDescription = ServiceFactoryManager.Instance
                    .Execute<IGenericConnectorService, OperationDescriptionProxy>(x => x.GetOperationDescription(staticObjectReference.Id));
                // The operation's return type becomes the activity's type argument.
                type = CreateType(operationDescription.ReturnType);
            }
            else
            {
                type = typeof(System.Json.JsonObject);
            }

            typeArgumentProperty.SetValue(type);
        }

        private static Type CreateType(string typeName)
        {
            // A parenthesised suffix is cut off together with the one character before "(", which
            // is expected to be a space. For example, "IntType (x)" becomes "IntType" and
            // "StringType [ ] (y)" becomes "StringType [ ]".
            if (typeName.Contains("("))
            {
                var index = typeName.IndexOf("(", StringComparison.Ordinal);
                typeName = typeName.Substring(0, index - 1);
            }

            // Names not listed map to JsonArray if they end in " [ ]" and to JsonObject otherwise.
            // "Nothing" maps to object.
            return typeName switch
            {
                "Nothing" => typeof(object),
                "BoolType" => typeof(bool),
                "DateType" => typeof(DateTime),
                "DecimalType" => typeof(decimal),
                "FloatType" => typeof(float),
                "GuidType" => typeof(Guid),
                "IntType" => typeof(int),
                "LongType" => typeof(long),
                "StringType" => typeof(string),
                "BoolType [ ]" => typeof(bool[]),
                "DateType [ ]" => typeof(DateTime[]),
                "DecimalType [ ]" => typeof(decimal[]),
                "FloatType [ ]" => typeof(float[]),
                "GuidType [ ]" => typeof(Guid[]),
                "IntType [ ]" => typeof(int[]),
                "LongType [ ]" => typeof(long[]),
                "StringType [ ]" => typeof(string[]),
                _ => typeName.EndsWith(" [ ]") ? typeof(System.Json.JsonArray) : typeof(System.Json.JsonObject),
            };
        }
    }
}
