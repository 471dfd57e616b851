/*
 * Wraps a DynamicActivityManager in a MarshalByRefObject, so it can be called by reference across
 * application domain boundaries, to load workflow XAML, validate it, add variables and arguments,
 * read them back and save it. Requests and results travel as small serializable classes. Load must
 * run first: every other method except GetAllActivitiesType goes through CheckLoaded, which throws
 * until then. The static direction map is used both ways: from direction to the open generic
 * argument type when adding arguments, and from generic type definition back to direction when
 * listing them.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.Linq;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using ArgumentDirection = Valnonex.ServiceRepository.Contracts.DataContracts.ArgumentDirection;
using Type = System.Type;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    #region << Contracts >>

    [Serializable]
    public class LoadRequest
    {
        public string Xaml { get; set; }
        public string[] AssemblyStorage { get; set; }
    }

    [Serializable]
    public class ValidationResult
    {
        public string[] Warnings { get; set; }
        public string[] Errors { get; set; }
    }

    [Serializable]
    public class AddVariableRequest
    {
        public string Name { get; set; }
        public object Default { get; set; }
        public ArgumentDirection Direction { get; set; }
    }

    #endregion

    public class DynamicActivityManagerFacade : MarshalByRefObject
    {
        /// <summary>
        /// GetArguments reverses this map with Single, so each open generic type must map to
        /// exactly one direction.
        /// </summary>
        private static readonly IDictionary<ArgumentDirection, Type> _argumentDirectionTypeMapping =
            new Dictionary<ArgumentDirection, Type>
            {
                { ArgumentDirection.In, typeof(InArgument<>) },
                { ArgumentDirection.Out, typeof(OutArgument<>) },
                { ArgumentDirection.InOut, typeof(InOutArgument<>) }
            };

        private DynamicActivityManager _manager;
        /// <summary>
        /// Set only by Load; CheckLoaded reads it.
        /// </summary>
        private bool _loaded;

        public void Load(LoadRequest request)
        {
            Load(request, null);
        }

        /// <summary>
        /// Calling Load again replaces the current manager. The single-argument overload passes a
        /// null tempFolder.
        /// </summary>
        public void Load(LoadRequest request, string tempFolder)
        {
            _manager = new DynamicActivityManager(request.Xaml, request.AssemblyStorage, tempFolder);
            _loaded = true;
        }

        public ValidationResult Validate()
        {
            CheckLoaded();

            var results = _manager.Validate();
            // Only the message text of each error and warning is kept in the returned arrays.
            var errors = results.Errors.Select(item => item.Message).ToList();
            var warnings = results.Warnings.Select(item => item.Message).ToList();

            return new ValidationResult
                   {
                       Errors = errors.ToArray(),
                       Warnings = warnings.ToArray(),
                   };
        }

        public void AddGlobalVariable<T>(AddVariableRequest request)
        {
            CheckLoaded();
            // With no root activity, the variable is silently not added.
            if (_manager.Root == null)
            {
                return;
            }
            // Default must be a T, or null when T is a reference type, or the cast throws.
            _manager.AddVariable(_manager.Root, new Variable<T>(request.Name, (T)request.Default));
        }

        public bool AddInputArgument<T>(AddVariableRequest request, bool ignoreExisting)
        {
            CheckLoaded();
            // For example, Direction In with T = string gives InArgument<string>. A direction
            // missing from the map throws KeyNotFoundException.
            var argumentType = _argumentDirectionTypeMapping[request.Direction].MakeGenericType(typeof(T));
            return _manager.AddProperty(new DynamicActivityProperty
                                        {
                                            Name = request.Name,
                                            Type = argumentType,
                                            Value = request.Default
                                        }, ignoreExisting);
        }

        public T GetGlobalVariableDefault<T>(string name)
        {
            CheckLoaded();
            var variable = _manager.GetVariable(_manager.Root, name);
            if (variable != null)
            {
                // Only a Literal<T> default is read back. Other expression kinds, a mismatched T
                // or a missing variable all return default(T).
                if (variable.Default is Literal<T> literal)
                    return literal.Value;
            }
            return default(T);
        }

        public string[] GetAllActivitiesType() => this._manager.GetAllActivitiesType();

        public string Save()
        {
            CheckLoaded();
            return _manager.Save();
        }

        public WorkflowArgumentDescriptor[] GetArguments()
        {
            CheckLoaded();
            // For example, an argument typed OutArgument<int> gives Int32's assembly-qualified
            // name and Direction Out. Single throws for any argument type that is not one of the
            // three mapped generic types.
            return _manager.GetArguments().Select(x => new WorkflowArgumentDescriptor
            {
                Name = x.Name,
                TypeName = x.Type.GetGenericArguments().Single().AssemblyQualifiedName,
                Direction = _argumentDirectionTypeMapping.Where(y => y.Value == x.Type.GetGenericTypeDefinition())
                                                         .Select(y => y.Key).Single()
            }).ToArray();
        }

        private void CheckLoaded()
        {
            if (!_loaded)
                throw new InvalidOperationException("Xaml is not loaded. Call Load method first.");
        }
    }
}
