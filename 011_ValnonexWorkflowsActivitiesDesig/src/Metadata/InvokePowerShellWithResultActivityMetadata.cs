/*
 * Registers designer attributes on the open generic InvokePowerShell<> type, not on the Activity
 * type argument of the class. Two designer types are loaded by assembly-qualified name and
 * combined through reflection into a feature attribute that lets the designer change the generic
 * argument, with PSObject as the default choice. Parameters and Variables get the dynamic argument
 * dictionary editor, Script the PowerShell text editor and Result an output variables editor.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class InvokePowerShellWithResultActivityMetadata : ActivityMetadata<System.Activities.Activity>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      // Dynamic Activity Typ argument //
      #region Dynamic Activity Typ argument

      Type featureAttributeType = Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
      // If either name fails to resolve, Type.GetType returns null and Activator.CreateInstance
      // then throws, so the registration stops here.
      Type featureType = Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), new Attribute[]
      {
        Activator.CreateInstance(featureAttributeType, featureType) as Attribute
      });


      // Type argument picked when the activity is added without choosing one.
      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), new Attribute[]
      {
        new System.Activities.Presentation.DefaultTypeArgumentAttribute(typeof(System.Management.Automation.PSObject))
      });

      #endregion

      // Parameters and Variables share the same dictionary editor type.
      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), "Parameters",
               new EditorAttribute(typeof(DynamicArgumentDictionaryEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));

      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), "Variables",
               new EditorAttribute(typeof(DynamicArgumentDictionaryEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));

      // Script uses an inline editor in the property grid rather than a dialog.
      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), "Script",
               new EditorAttribute(typeof(PowerShellTextEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));

      builder.AddCustomAttributes(typeof(Valnonex.Workflows.Activities.InvokePowerShell<>), "Result",
               new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
               new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));


    }
  }

}
