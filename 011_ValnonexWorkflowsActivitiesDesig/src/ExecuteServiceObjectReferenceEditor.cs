/*
 * Builds an activity's Parameters from the description of the service operation the user picked,
 * once the base editor has handled the chosen object reference. The operation description comes
 * from the connector service, and each parameter becomes an input Argument. Simple type names map
 * straight to CLR types. Complex type names are turned into dynamic types with Reflection.Emit;
 * the properties of those types become the arguments, except for array parameters, which become a
 * single JsonArray argument. The new set replaces the old one only if there were no parameters
 * before or the user confirms, and it is written both to the activity's private `_parameters`
 * field and to the designer model.
 */
using Valnonex.Contracts.Platform.Connector;
using Valnonex.Services.Description.Contracts.Operation;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design
{
    [Obsolete("ExecuteWebServiceServiceOperationEditor is a new implementation")]
    public class ExecuteServiceObjectReferenceEditor : ObjectReferenceEditor
    {
        #region Overrides

        protected override void ProcessObjectReference(ModelItem activityModelItem, string propertyName, ModelProperty internalArguments, int index, ObjectReference objectReference)
        {
            // Base processing runs first, so the rebuild below starts from the state the base
            // editor leaves.
            base.ProcessObjectReference(activityModelItem, propertyName, internalArguments, index, objectReference);

            ProcessStaticObjectReference(activityModelItem, objectReference);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the activity's Parameters from the selected operation's description.
        /// BaseClassName is reset first, so it stays empty unless a complex parameter sets it
        /// again; a refused change puts the previous name back.
        /// </summary>
        private static void ProcessStaticObjectReference(ModelItem activityModelItem, ObjectReference objectReference)
        {
            object previousBaseClassName = activityModelItem.Properties["BaseClassName"]?.ComputedValue;
            activityModelItem.Properties["BaseClassName"]?.SetValue(string.Empty);

            ModelProperty parametersModelProperty = activityModelItem.Properties["Parameters"];
            // The backing field is read and written by reflection, so the check below sees what
            // the activity object actually holds.
            FieldInfo parametersFieldInfo = activityModelItem.GetCurrentValue().GetType().GetField("_parameters", BindingFlags.NonPublic | BindingFlags.Instance);

            if (parametersModelProperty == null || parametersFieldInfo == null)
            {
                return;
            }

            var tempParameters = new Dictionary<string, Argument>();

            if (objectReference is StaticObjectReference staticObjectReference)
            {
                // Only a static reference leads to a description lookup; any other reference
                // leaves tempParameters empty, so accepting the change clears all parameters.
                OperationDescriptionProxy operationDescription = ServiceFactoryManager.Instance.Execute<IGenericConnectorService, OperationDescriptionProxy>(x => x.GetOperationDescription(staticObjectReference.Id));

                if (operationDescription.Parameters != null)
                {
                    FillArguments(operationDescription, tempParameters, activityModelItem.Properties);
                }
            }

            bool allowChange = true;
            var currentParameterValues = parametersFieldInfo.GetValue(activityModelItem.GetCurrentValue()) as IDictionary<string, Argument>;

            // The user is asked only when the activity already has at least one parameter; an
            // empty or missing dictionary is replaced without a prompt.
            if (currentParameterValues is { Count: > 0 })
            {
                allowChange = MessageBox.Show(Resources.WorkflowChangedConfirmationMessage, string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            }

            if (allowChange)
            {
                // The keys are sorted with the default string comparer, so parameters appear in
                // name order whatever order the service returned them in.
                var sortedParameters = new SortedDictionary<string, Argument>(tempParameters);

                // Setting the field and the model property together keeps the activity object and
                // the designer model holding the same dictionary.
                parametersFieldInfo.SetValue(activityModelItem.GetCurrentValue(), sortedParameters);
                parametersModelProperty.SetValue(sortedParameters);
            }
            else
            {
                activityModelItem.Properties["BaseClassName"]?.SetValue(previousBaseClassName);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if two parameters, or properties of expanded complex types,
        /// produce the same name. When several parameters are complex non-array types, each one
        /// sets BaseClassName in turn, so the last one wins.
        /// </summary>
        private static void FillArguments(OperationDescriptionProxy operationDescription, Dictionary<string, Argument> arguments, ModelPropertyCollection modelProperties)
        {
            foreach (OperationParameterDescriptionProxy operationParameter in operationDescription.Parameters)
            {
                Type type = TryParseStringToType(operationParameter.Type, out bool isParsed);

                if (!isParsed)
                {
                    TypeBuilder parameterTypeBuilder = GetTypeBuilder(operationParameter.Type);
                    // The type map is rebuilt for each parameter, so IsProcessed flags from an
                    // earlier parameter do not stop a shared type from being built again.
                    Dictionary<string, OperationTypeContainer> operationTypes = operationDescription.Types.ToDictionary(key => key.Name, value => new OperationTypeContainer(value, false));

                    if (IsArrayType(operationParameter.Type))
                    {
                        // For example, "Order [ ]" trims to "Order", which is built as its own
                        // type and then wrapped by MakeArrayType as the property type.
                        string parameterType = operationParameter.Type.TrimEnd(' ', '[', ']');
                        TypeBuilder typeBuilder = GetTypeBuilder(parameterType);
                        CreateType(typeBuilder, parameterType, operationTypes);
                        Type complexProperty = typeBuilder.CreateType();
                        CreateProperty(parameterTypeBuilder, operationParameter.Name, complexProperty.MakeArrayType());

                        // The whole array parameter is exposed as one JsonArray argument, not
                        // expanded into properties.
                        var jsonArray = Argument.Create(typeof(JsonArray), ArgumentDirection.In);
                        arguments.Add(operationParameter.Name, jsonArray);
                    }
                    else
                    {
                        CreateType(parameterTypeBuilder, operationParameter.Type, operationTypes);
                        type = parameterTypeBuilder.CreateType();
                        modelProperties["BaseClassName"].SetValue(type.Name);
                        // A complex non-array parameter does not add its own argument; each public
                        // property of the emitted type becomes an argument instead.
                        FillArgumentsByComplexTypeProperties(arguments, type.GetProperties());
                    }
                }
                else
                {
                    var argument = Argument.Create(type, ArgumentDirection.In);
                    arguments.Add(operationParameter.Name, argument);
                }
            }
        }

        private static void FillArgumentsByComplexTypeProperties(Dictionary<string, Argument> arguments, PropertyInfo[] properties)
        {
            foreach (PropertyInfo propertyInfo in properties)
            {
                Argument argument;

                if (propertyInfo.PropertyType.IsArray)
                {
                    // Guid arrays keep their type, and every other array, including int[] or
                    // string[], becomes a JsonArray argument.
                    argument = Argument.Create(propertyInfo.PropertyType == typeof(Guid[]) ? typeof(Guid[]) : typeof(JsonArray), ArgumentDirection.In);
                }
                else
                {
                    // Reference types other than string become JsonObject; value types and string
                    // keep their own type.
                    argument = propertyInfo.PropertyType.IsClass && propertyInfo.PropertyType != typeof(string)
                        ? Argument.Create(typeof(JsonObject), ArgumentDirection.In)
                        : Argument.Create(propertyInfo.PropertyType, ArgumentDirection.In);
                }

                arguments.Add(propertyInfo.Name, argument);
            }
        }

        private static void CreateType(TypeBuilder typeBuilder, string typeName, Dictionary<string, OperationTypeContainer> operationTypes)
        {
            // Unknown names and types already being built return early. This stops endless
            // recursion when a type refers back to itself, and that repeated builder stays without
            // properties.
            if (!operationTypes.TryGetValue(typeName, out OperationTypeContainer operationType) || operationType.IsProcessed)
            {
                return;
            }

            // The container is a reference type, so the flag is changed on the dictionary entry
            // itself and later lookups see it.
            operationType.IsProcessed = true;

            foreach (OperationParameterDescriptionProxy operationParameter in operationType.Descriptor.Properties)
            {
                Type type = TryParseStringToType(operationParameter.Type, out bool isParsed);

                if (isParsed)
                {
                    CreateProperty(typeBuilder, operationParameter.Name, type);
                }
                else
                {
                    if (IsArrayType(operationParameter.Type))
                    {
                        string parameterType = operationParameter.Type.TrimEnd(' ', '[', ']');
                        TypeBuilder subTypeBuilder = GetTypeBuilder(parameterType);
                        // Nested types are finished with CreateType before the property is added,
                        // because the property needs a finished Type.
                        CreateType(subTypeBuilder, parameterType, operationTypes);
                        Type complexProperty = subTypeBuilder.CreateType();
                        CreateProperty(typeBuilder, operationParameter.Name, complexProperty.MakeArrayType());
                    }
                    else
                    {
                        TypeBuilder subTypeBuilder = GetTypeBuilder(operationParameter.Type);
                        CreateType(subTypeBuilder, operationParameter.Type, operationTypes);
                        Type complexObject = subTypeBuilder.CreateType();
                        CreateProperty(typeBuilder, operationParameter.Name, complexObject);
                    }
                }
            }
        }

        private static Type TryParseStringToType(string typeName, out bool isParsed)
        {
            isParsed = true;

            // A size suffix in brackets is cut off together with the character before it. For
            // example, "StringType (50)" has "(" at index 11, and Substring(0, 10) gives
            // "StringType".
            if (typeName.Contains("("))
            {
                int index = typeName.IndexOf("(", StringComparison.Ordinal);
                typeName = typeName.Substring(0, index - 1);
            }

            switch (typeName)
            {
                case "BoolType":
                    return typeof(bool);
                case "DateType":
                    return typeof(DateTime);
                case "DecimalType":
                    return typeof(decimal);
                case "FloatType":
                    return typeof(float);
                case "GuidType":
                    return typeof(Guid);
                case "IntType":
                    return typeof(int);
                case "LongType":
                    return typeof(long);
                case "StringType":
                    return typeof(string);
                case "BoolType [ ]":
                    return typeof(bool[]);
                case "DateType [ ]":
                    return typeof(DateTime[]);
                case "DecimalType [ ]":
                    return typeof(decimal[]);
                case "FloatType [ ]":
                    return typeof(float[]);
                case "GuidType [ ]":
                    return typeof(Guid[]);
                case "IntType [ ]":
                    return typeof(int[]);
                case "LongType [ ]":
                    return typeof(long[]);
                case "StringType [ ]":
                    return typeof(string[]);
                default:
                    // Unknown names report failure and return string as a placeholder that callers
                    // ignore when isParsed is false.
                    isParsed = false;
                    return typeof(string);
            }
        }

        private static TypeBuilder GetTypeBuilder(string rootTypeName)
        {
            // Each call defines a new dynamic assembly and module. It uses the entry assembly's
            // name, or the root type name when there is no entry assembly.
            AssemblyName assemblyName = Assembly.GetEntryAssembly()?.GetName() ?? new AssemblyName(rootTypeName);
            AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            TypeBuilder typeBuilder = moduleBuilder.DefineType(rootTypeName, TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit);

            return typeBuilder;
        }

        /// <summary>
        /// The property uses a plain backing field. For example, "Id" produces the field "_Id" and
        /// the accessors "get_Id" and "set_Id".
        /// </summary>
        private static void CreateProperty(TypeBuilder typeBuilder, string propertyName, Type propertyType)
        {
            FieldBuilder fieldBuilder = typeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
            PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);

            MethodBuilder getter = typeBuilder.DefineMethod("get_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
            ILGenerator getterIl = getter.GetILGenerator();
            // The getter loads this, reads the backing field, and returns its value.
            getterIl.Emit(OpCodes.Ldarg_0);
            getterIl.Emit(OpCodes.Ldfld, fieldBuilder);
            getterIl.Emit(OpCodes.Ret);

            MethodBuilder setter = typeBuilder.DefineMethod("set_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, null, new[] { propertyType });
            ILGenerator setterIl = setter.GetILGenerator();
            Label modifyProperty = setterIl.DefineLabel();
            Label exitSet = setterIl.DefineLabel();

            setterIl.MarkLabel(modifyProperty);

            // The setter loads this and the incoming value, then stores the value into the backing
            // field.
            setterIl.Emit(OpCodes.Ldarg_0);
            setterIl.Emit(OpCodes.Ldarg_1);
            setterIl.Emit(OpCodes.Stfld, fieldBuilder);
            setterIl.Emit(OpCodes.Nop);

            setterIl.MarkLabel(exitSet);
            setterIl.Emit(OpCodes.Ret);

            // Last, we must map the two methods created above to our PropertyBuilder to
            // their corresponding behaviors, "get" and "set" respectively.
            propertyBuilder.SetGetMethod(getter);
            propertyBuilder.SetSetMethod(setter);
        }

        /// <summary>
        /// Array names are recognised only in the spaced form: "Order [ ]" matches but "Order[]"
        /// does not.
        /// </summary>
        private static bool IsArrayType(string propertyName) => propertyName.Contains("[ ]");

        #endregion

        /// <summary>
        /// The properties are redeclared with setters so that IsProcessed can be changed after the
        /// container is created.
        /// </summary>
        private record OperationTypeContainer(OperationTypeDescriptionProxy Descriptor, bool IsProcessed)
        {
            public OperationTypeDescriptionProxy Descriptor { get; set; } = Descriptor;

            public bool IsProcessed { get; set; } = IsProcessed;
        }
    }
}
