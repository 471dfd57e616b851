/*
 * After the base class has processed a chosen object reference, rebuilds a run-workflow activity's
 * argument set from the referenced component. For a static reference, argument descriptors are
 * fetched through IXamlComponentService and each becomes an Argument of the described type and
 * direction; any other reference yields an empty set. The new dictionary goes into both the
 * activity's private _arguments field, by reflection, and its Arguments model property. If
 * arguments already exist, the user must answer Yes first.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design
{
    public class RunWorkflowObjectReferenceEditor : ObjectReferenceEditor
    {
        #region Methods

        protected override void ProcessObjectReference(
            System.Activities.Presentation.Model.ModelItem activityModelItem,
            string propertyName,
            System.Activities.Presentation.Model.ModelProperty internalArguments,
            int index,
            ObjectReference objectReference)
        {
            // The base processing runs first, so its handling of internalArguments at the given
            // index happens before the argument set is replaced.
            base.ProcessObjectReference(
                activityModelItem,
                propertyName,
                internalArguments,
                index,
                objectReference);
            ProcessStaticObjectReference(activityModelItem, objectReference);
        }

        private static void ProcessStaticObjectReference(
            System.Activities.Presentation.Model.ModelItem activityModelItem,
            ObjectReference objectReference)
        {
            var argumentsProperty = activityModelItem.Properties["Arguments"];
            // Reflection uses the runtime type; when it has no instance field named _arguments, or
            // the model item has no Arguments property, nothing changes.
            var activityArgumentsPropertyInfo = activityModelItem.GetCurrentValue().GetType()
                .GetField("_arguments", BindingFlags.NonPublic | BindingFlags.Instance);

            if (argumentsProperty != null && activityArgumentsPropertyInfo != null)
            {
                var newArgumentsDictionary = new Dictionary<string, Argument>();
                // For a non-static reference the dictionary stays empty, so confirming removes
                // every argument.
                var staticObjectReference = objectReference as StaticObjectReference;
                if (staticObjectReference != null)
                {
                    var argumentsDescriptors = ServiceFactoryManager.Instance.Execute((IXamlComponentService x) => x
                        .GetComponentArguments(staticObjectReference.Id));

                    foreach (var descriptor in argumentsDescriptors)
                    {
                        // Direction is converted by name through Enum.Parse, so descriptor
                        // direction names must match ArgumentDirection members. A repeated
                        // descriptor name makes Dictionary.Add throw.
                        newArgumentsDictionary.Add(
                            descriptor.Name,
                            Argument.Create(
                                Type.GetType(descriptor.TypeName),
                                (ArgumentDirection)Enum.Parse(
                                    typeof(ArgumentDirection),
                                    descriptor.Direction.ToString())));
                    }
                }

                var actionAllowed = true;
                // When the field holds an empty dictionary or something other than
                // Dictionary<string, Argument>, the change is applied without asking.
                var currentArgumentsDictionary =
                    activityArgumentsPropertyInfo.GetValue(activityModelItem.GetCurrentValue())
                        as Dictionary<string, Argument>;
                if (currentArgumentsDictionary != null && currentArgumentsDictionary.Count > 0)
                {
                    actionAllowed = MessageBox.Show(
                        Properties.Resources.WorkflowChangedConfirmationMessage,
                        "",
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                }

                if (actionAllowed)
                {
                    // Both the activity instance's field and the model property are set, so the
                    // instance and the designer's model tree agree on the arguments.
                    activityArgumentsPropertyInfo.SetValue(
                        activityModelItem.GetCurrentValue(),
                        newArgumentsDictionary);
                    argumentsProperty.SetValue(newArgumentsDictionary);
                }
            }
        }

        #endregion
    }
}
