/*
 * Finds the items related to an object. It maps a relation name to a service type, creates that
 * service by reflection with the dependency resolver, and calls its public GetByParent with the
 * object's id and model type.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.BizLogic.Add;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Models;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Valnonex.UEMConsole.BizLogic.Services
{
    public class UEMRelationItemsResolver
    {
        /// <summary>
        /// Shared by all instances and filled once in the static constructor; it holds a single
        /// relation name.
        /// </summary>
        private static Dictionary<string, string> dictServiceNames;
        IDependencyResolver _resolver;

        public UEMRelationItemsResolver(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }


        static UEMRelationItemsResolver()
        {
            dictServiceNames = new Dictionary<string, string>();
            dictServiceNames.Add("EmpirumSoftware", "Valnonex.UEMConsole.BizLogic.Services.Empirum.EmpirumSoftwareService, Valnonex.UEMConsole.BizLogic");
        }

        #region Public Methods

        public IEnumerable<object> Resolve(RelationQuery relationQuery)
        {
            // An unknown relation name throws KeyNotFoundException.
            string serviceFullName = dictServiceNames[relationQuery.RelationName];
            // Type.GetType returns null when the assembly-qualified name cannot be loaded, and
            // CreateInstance then throws.
            Type type = Type.GetType(serviceFullName);
            ModelType enumModelType = relationQuery.EntityClassName.ToEnum<ModelType>().Value;
            // The service needs a public constructor taking the resolver; a new instance is built
            // on each call.
            object service = Activator.CreateInstance(type, _resolver);
            // GetMethod throws AmbiguousMatchException if the type has more than one public
            // GetByParent overload.
            MethodInfo method = type.GetMethod("GetByParent", BindingFlags.Instance | BindingFlags.Public);
            var result = method.Invoke(service, new object[] { relationQuery.ObjectId, enumModelType });
            // GetByParent answers with an operation result; its items are in Value.
            var value = result?.GetType().GetProperty("Value")?.GetValue(result) ?? result;
            // Null when the items are not an IEnumerable<object>, such as a sequence of value types.
            return value as IEnumerable<object>;
        }
        #endregion
    }
}
