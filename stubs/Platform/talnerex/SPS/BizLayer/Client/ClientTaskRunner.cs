// Stand-in for the application platform: runs the validator an action class names before the action.
using System;
using System.Linq;
using talnerex.SPS.BizLayer.Client.Tasks;
using talnerex.SPS.BizLayer.Client.Tasks.Attributes;
using talnerex.SPS.BizLayer.Client.Tasks.Validators;

namespace talnerex.SPS.BizLayer.Client
{
    public static class ClientTaskRunner
    {
        /// <summary>Validates the task with the validator of the action type's <see cref="ActionValidatorAttribute"/> (none: valid).</summary>
        public static void Validate(Type actionType, Task task)
        {
            var attribute = actionType.GetCustomAttributes(typeof(ActionValidatorAttribute), true).Cast<ActionValidatorAttribute>().FirstOrDefault();
            if (attribute == null) return;
            var validator = (TaskGenericValidator)Activator.CreateInstance(attribute.ValidatorType);
            validator.Validate(task);
        }
    }
}
