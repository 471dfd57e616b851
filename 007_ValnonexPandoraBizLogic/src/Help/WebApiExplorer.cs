/*
 * Services are found by reflection over the non-dynamic assemblies loaded in the current
 * AppDomain, matched by exact full type name when one is given and otherwise by the controller
 * name, with or without a Controller suffix. Each public instance non-special method that a
 * concrete class declares itself is an operation. Describe turns one into an OperationDescriptor
 * whose request contract is a synthetic RequestContract type with one entry per parameter, and
 * whose response contract names the return type. DescribeType fills the contract's UsedTypes
 * recursively with class types' public properties, and ProcessExternalAttributes, when set, sees
 * each property attribute first.
 */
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
    /// instance methods (GET for Get* methods, else POST), routed as "service/action" (route template: "action", relative to the
    /// service prefix).
    /// </summary>
    public class WebApiExplorer : IWebApiExplorer
    {
        /// <summary>
        /// Optional hook; it is called with each custom attribute of each described property and
        /// that property's descriptor, before the descriptor is turned into JSON.
        /// </summary>
        public Action<Attribute, MemberDescriptor> ProcessExternalAttributes { get; set; }

        /// <summary>
        /// True when at least one class matches; when both names are empty it is false.
        /// </summary>
        public bool TypeExist(string controllerName, string relativePath, string implementationType, string routeName) =>
            FindTypes(controllerName, implementationType).Any();

        /// <summary>
        /// Yields one ServiceInfo per matching class, each with a fresh Id on every call; Name and
        /// Prefix are both the service name, so OrdersController gives Orders.
        /// </summary>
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

        /// <summary>
        /// Returns null when no class or action matches. The first matching class is used, and the
        /// action name is compared without case, so among overloads the first that reflection
        /// returns wins. A given routeTemplate or httpMethod overrides the method name and the
        /// Get-prefix rule.
        /// </summary>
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
                RouteTemplate = routeTemplate ?? method.Name,
                RelativePath = Route(type, method),
                HttpMethod = httpMethod ?? HttpMethod(method)
            };
        }

        /// <summary>
        /// Rebuilds the full descriptor from the wrapper's names and returns null when the wrapper
        /// is null or nothing matches. The wrapper's route template and HTTP method are kept where
        /// they are set.
        /// </summary>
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

        /// <summary>
        /// All parameters are described into one ContractInfo, so parameters that use the same
        /// class share one UsedTypes entry; the response gets a ContractInfo of its own.
        /// </summary>
        private OperationDescriptor Describe(Type type, MethodInfo method)
        {
            var request = new ContractInfo();
            var requestDescriptor = new JObject();
            foreach (System.Reflection.ParameterInfo parameter in method.GetParameters())
            {
                requestDescriptor[parameter.Name] = new JObject { ["Type"] = DescribeType(parameter.ParameterType, request) };
                // Source is set for class parameters and arrays of classes, but not for strings,
                // structs or simple values.
                if (IsClass(parameter.ParameterType)) requestDescriptor[parameter.Name]["Source"] = true;
            }
            request.UsedTypes["RequestContract"] = new JObject { ["Descriptor"] = requestDescriptor };
            request.ContractDescriptor = new JObject { ["Type"] = "RequestContract" };

            var response = new ContractInfo();
            // A void return is written as System_Void and is not described.
            response.ContractDescriptor = new JObject { ["Type"] = method.ReturnType == typeof(void) ? "System_Void" : DescribeType(method.ReturnType, response) };

            return new OperationDescriptor
            {
                Id = Guid.NewGuid(),
                ServiceName = ServiceName(type),
                ActionName = method.Name,
                RelativePath = Route(type, method),
                RouteTemplate = method.Name,
                HttpMethod = HttpMethod(method),
                ReturnType = method.ReturnType.FullName,
                IsPublic = true,
                RequestContract = request,
                ResponseContract = response
            };
        }

        /// <summary>
        /// Several CLR types share one name: short, byte and int are all IntType. Enums and other
        /// non-class types fall back to their CLR name.
        /// </summary>
        private static readonly Dictionary<Type, string> SimpleTypes = new Dictionary<Type, string>
        {
            [typeof(string)] = "StringType", [typeof(int)] = "IntType", [typeof(short)] = "IntType", [typeof(byte)] = "IntType", [typeof(long)] = "LongType",
            [typeof(bool)] = "BoolType", [typeof(DateTime)] = "DateType", [typeof(Guid)] = "GuidType", [typeof(decimal)] = "DecimalType",
            [typeof(double)] = "FloatType", [typeof(float)] = "FloatType"
        };

        /// <summary>
        /// Arrays are looked through one level, so Order[] counts as a class type and int[] does
        /// not; string is treated as simple.
        /// </summary>
        private static bool IsClass(Type type) => (type.IsArray ? type.GetElementType() : type) is Type t && t.IsClass && t != typeof(string);

        /// <summary>
        /// The type's name in the contract ("[Name]" for an array): StringType, IntType, ... for simple types; a class type is
        /// described once in UsedTypes ({"Descriptor": its properties}).
        /// </summary>
        private string DescribeType(Type type, ContractInfo contract)
        {
            // Nullable<T> is unwrapped, so int? gives IntType and int?[] gives [IntType].
            Type element = type.IsArray ? type.GetElementType() : type;
            element = Nullable.GetUnderlyingType(element) ?? element;
            if (!IsClass(element))
            {
                string name = SimpleTypes.TryGetValue(element, out string simple) ? simple : element.Name;
                return type.IsArray ? "[" + name + "]" : name;
            }

            // Entries are keyed by the short type name and written only once. The entry is stored
            // before its properties are walked, so a type that refers to itself, such as Node with
            // a Node property, ends the recursion at the existing entry.
            if (!contract.UsedTypes.ContainsKey(element.Name))
            {
                var descriptor = new JObject();
                contract.UsedTypes[element.Name] = new JObject { ["Descriptor"] = descriptor };
                var options = new DescribeOptions();
                foreach (PropertyInfo property in element.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    var member = new PropertyInfoDescriptor(property);
                    // The hook runs before DescribeMember, so the attributes it handles can shape
                    // the descriptor.
                    if (ProcessExternalAttributes != null)
                        foreach (Attribute attribute in property.GetCustomAttributes())
                            ProcessExternalAttributes(attribute, member);
                    JToken described = member.DescribeMember(options);
                    // The Type from DescribeMember is replaced with the contract name, which may
                    // add further UsedTypes entries.
                    described["Type"] = DescribeType(property.PropertyType, contract);
                    descriptor[property.Name] = described;
                }
            }

            // A class array is named [Name]; the entry itself is keyed by Name.
            return type.IsArray ? "[" + element.Name + "]" : element.Name;
        }

        private static IEnumerable<Type> FindTypes(string controllerName, string implementationType)
        {
            // With neither name given, nothing matches at all.
            if (string.IsNullOrEmpty(controllerName) && string.IsNullOrEmpty(implementationType)) return Enumerable.Empty<Type>();

            // Assemblies whose exported types cannot be read are skipped. A given implementation
            // type must equal the full name exactly; otherwise the controller name matches Name or
            // NameController without case.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetExportedTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => t.IsClass && !t.IsAbstract && (
                    !string.IsNullOrEmpty(implementationType) ? t.FullName == implementationType
                    : t.Name.Equals(controllerName + "Controller", StringComparison.OrdinalIgnoreCase) || t.Name.Equals(controllerName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Only methods the class declares itself count; IsSpecialName drops property and event
        /// accessors and operators.
        /// </summary>
        private static IEnumerable<MethodInfo> Actions(Type type) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName);

        /// <summary>
        /// A trailing Controller is stripped case-sensitively: OrdersController gives Orders, and
        /// Orders stays Orders.
        /// </summary>
        private static string ServiceName(Type type) =>
            type.Name.EndsWith("Controller", StringComparison.Ordinal) ? type.Name.Substring(0, type.Name.Length - "Controller".Length) : type.Name;

        private static string Route(Type type, MethodInfo method) => ServiceName(type) + "/" + method.Name;

        /// <summary>
        /// The prefix test is case-sensitive: GetOrders is GET, while getOrders and SaveOrder are
        /// POST.
        /// </summary>
        private static string HttpMethod(MethodInfo method) => method.Name.StartsWith("Get", StringComparison.Ordinal) ? "GET" : "POST";
    }
}
