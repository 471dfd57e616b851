using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.Services.Description.Explorers;

namespace Valnonex.Pandora.BizLogic.Help
{
    /// <summary>
    /// Finds the web API services hosted in this process by reflection: a service is a loaded public class named by its
    /// implementation type (or "NameController" / "Name" for a controller name); its operations are its public declared
    /// instance methods (GET for Get* methods, else POST), routed as "service/action".
    /// </summary>
    public class WebApiExplorer : IWebApiExplorer
    {
        public Action<Attribute, MemberDescriptor> ProcessExternalAttributes { get; set; }

        public bool TypeExist(string controllerName, string relativePath, string implementationType, string routeName) =>
            FindTypes(controllerName, implementationType).Any();

        public IEnumerable<ServiceInfo> GetServicesInfo(string controllerName, string relativePath, string implementationType, string routeName) =>
            FindTypes(controllerName, implementationType).Select(type => new ServiceInfo
            {
                Id = Guid.NewGuid(),
                Name = ServiceName(type),
                ImplementationType = type.FullName,
                ImplementationAssembly = type.Assembly.GetName().Name,
                Prefix = ServiceName(type),
                Operations = Actions(type).Select(m => Describe(type, m)).ToArray()
            });

        public ApiDescriptionWrapper GetServiceOperation(string implementationType, string serviceName, string actionName, string routeTemplate, string httpMethod)
        {
            Type type = FindTypes(serviceName, implementationType).FirstOrDefault();
            MethodInfo method = type == null ? null : Actions(type).FirstOrDefault(m => string.Equals(m.Name, actionName, StringComparison.OrdinalIgnoreCase));
            if (method == null) return null;

            return new ApiDescriptionWrapper
            {
                ImplementationType = type.FullName,
                ServiceName = ServiceName(type),
                ActionName = method.Name,
                RouteTemplate = routeTemplate ?? Route(type, method),
                RelativePath = Route(type, method),
                HttpMethod = httpMethod ?? HttpMethod(method)
            };
        }

        public OperationDescriptor GetServiceOperation(ApiDescriptionWrapper apiDescription)
        {
            Type type = apiDescription == null ? null : FindTypes(apiDescription.ServiceName, apiDescription.ImplementationType).FirstOrDefault();
            MethodInfo method = type == null ? null : Actions(type).FirstOrDefault(m => string.Equals(m.Name, apiDescription.ActionName, StringComparison.OrdinalIgnoreCase));
            if (method == null) return null;

            OperationDescriptor operation = Describe(type, method);
            operation.RouteTemplate = apiDescription.RouteTemplate ?? operation.RouteTemplate;
            operation.HttpMethod = apiDescription.HttpMethod ?? operation.HttpMethod;
            return operation;
        }

        private OperationDescriptor Describe(Type type, MethodInfo method)
        {
            var request = new ContractInfo();
            var requestDescriptor = new JObject();
            foreach (System.Reflection.ParameterInfo parameter in method.GetParameters())
                requestDescriptor[parameter.Name] = DescribeType(parameter.ParameterType, request);
            request.ContractDescriptor = requestDescriptor;

            var response = new ContractInfo();
            response.ContractDescriptor = method.ReturnType == typeof(void) ? null : DescribeType(method.ReturnType, response);

            return new OperationDescriptor
            {
                Id = Guid.NewGuid(),
                ServiceName = ServiceName(type),
                ActionName = method.Name,
                RelativePath = Route(type, method),
                RouteTemplate = Route(type, method),
                HttpMethod = HttpMethod(method),
                ReturnType = method.ReturnType.FullName,
                IsPublic = true,
                RequestContract = request,
                ResponseContract = response
            };
        }

        /// <summary>The type's name in the contract; a class type is described once in UsedTypes, property by property.</summary>
        private JToken DescribeType(Type type, ContractInfo contract)
        {
            Type element = type.IsArray ? type.GetElementType() : type;
            if (element == null || element.IsPrimitive || element == typeof(string) || element == typeof(Guid) || element == typeof(decimal) ||
                element == typeof(DateTime) || element.IsEnum || !element.IsClass)
                return type.IsArray ? (JToken)new JArray(element?.Name) : element?.Name;

            if (!contract.UsedTypes.ContainsKey(element.Name))
            {
                var descriptor = new JObject();
                contract.UsedTypes[element.Name] = new JObject { ["Descriptor"] = descriptor };
                var options = new DescribeOptions();
                foreach (PropertyInfo property in element.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    var member = new PropertyInfoDescriptor(property);
                    if (ProcessExternalAttributes != null)
                        foreach (Attribute attribute in property.GetCustomAttributes())
                            ProcessExternalAttributes(attribute, member);
                    descriptor[property.Name] = member.DescribeMember(options);
                }
            }

            return type.IsArray ? (JToken)new JArray(element.Name) : element.Name;
        }

        private static IEnumerable<Type> FindTypes(string controllerName, string implementationType)
        {
            if (string.IsNullOrEmpty(controllerName) && string.IsNullOrEmpty(implementationType)) return Enumerable.Empty<Type>();

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetExportedTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => t.IsClass && !t.IsAbstract && (
                    !string.IsNullOrEmpty(implementationType) ? t.FullName == implementationType
                    : t.Name.Equals(controllerName + "Controller", StringComparison.OrdinalIgnoreCase) || t.Name.Equals(controllerName, StringComparison.OrdinalIgnoreCase)));
        }

        private static IEnumerable<MethodInfo> Actions(Type type) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName);

        private static string ServiceName(Type type) =>
            type.Name.EndsWith("Controller", StringComparison.Ordinal) ? type.Name.Substring(0, type.Name.Length - "Controller".Length) : type.Name;

        private static string Route(Type type, MethodInfo method) => ServiceName(type) + "/" + method.Name;

        private static string HttpMethod(MethodInfo method) => method.Name.StartsWith("Get", StringComparison.Ordinal) ? "GET" : "POST";
    }
}
